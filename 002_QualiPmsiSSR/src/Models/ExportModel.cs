namespace QualiPmsiSSR.Models
{
    /*
	 * Cette classe est le modele ecran d'export
	 */
    public class ExportModel
    {
        private DataAccess dao;

        public readonly string Filepath;

        /// <summary>
        /// Holds the database access and the target file path for the export window.
        /// </summary>
        public ExportModel(DataAccess dao, string path)
        {
            this.dao = dao;
            this.Filepath = path;
        }
    }
}
