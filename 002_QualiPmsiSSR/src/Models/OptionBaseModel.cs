namespace QualiPmsiSSR.Models
{
    /// <summary>
    /// Switches the tariff table between the public (GMT_DAF) and private (GMT_OQN) tables.
    /// </summary>
    public class OptionBaseModel
    {
        public bool IsPublic;
        private DataAccess dao;

        public OptionBaseModel(DataAccess dao)
        {
            this.dao = dao;
            // Any table name other than GMT_DAF is treated as private.
            this.IsPublic = dao.TableGMT == "GMT_DAF";
        }

        public void Save(bool isPublic)
        {
            var tableGmt = isPublic ? "GMT_DAF" : "GMT_OQN";
            // The choice is persisted first and the in-memory table name updated after, so an
            // exception from Execute leaves the current table unchanged.
            this.dao.Execute("update Option set Valeur=? where Cle=?", tableGmt, "Tarif");
            this.dao.TableGMT = tableGmt;
        }
    }
}
