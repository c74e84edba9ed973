/*
 * Gathers the séjours that match the current filter and turns each one into fixed-width M0A text,
 * one line per weekly RHS. LoadSéjours must run before Séjours is read or Lignes is fed. Lignes
 * reloads each séjour through SejourModel and yields its lines lazily.
 */
using System.Collections.Generic;
using System.Linq;
using Selvira.SSR;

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
        /// FINESS and number of each séjour of the current filter, filled by LoadSéjours.
        /// </summary>
        public readonly List<int[]> Séjours = new List<int[]>();

        /// <summary>
        /// Holds the database access and the target file path for the export window.
        /// </summary>
        public ExportModel(DataAccess dao, string path)
        {
            this.dao = dao;
            this.Filepath = path;
        }

        public void LoadSéjours()
        {
            // The filter's text is the where condition, and it names Sejour.FINESS and RHS.ID, so
            // the join is needed. Distinct keeps a séjour with several RHS to one row.
            var r = this.dao.ExecuteReader("select distinct Sejour.FINESS,Sejour.Numero from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " order by Sejour.FINESS,Sejour.Numero");
            while (r.Read())
            {
                // Each entry is FINESS first and number second, the order Lignes reads back.
                this.Séjours.Add(new[] { r.GetInt32(0), r.GetInt32(1) });
            }
        }

        /// <summary>
        /// One non-grouped M0A line per week of the séjour, in the layout that ImportModel reads.
        /// </summary>
        public IEnumerable<string> Lignes(int[] séjour)
        {
            // Each call loads the whole séjour again, so the lines are built only as the caller
            // enumerates them.
            var s = new SejourModel(this.dao, séjour[0], séjour[1]).Séjour;
            foreach (var rhs in s.RHS)
            {
                // Numbers are zero-padded on the left and codes space-padded on the right, so
                // FINESS 12345 gives "000012345" and séjour 42 gives "0000042". The counts come
                // before the lists of diagnostics and acts, and the therapeutic project is written
                // "1" when true and "2" otherwise.
                yield return s.FinessEtab.ToString().PadLeft(9, '0') + "M0A" + s.Numero.ToString().PadLeft(7, '0')
                    + s.NumAdmin.ToString().PadRight(20) + new string(' ', 12)
                    + Date.ToString(s.DateDebut) + Date.ToString(s.DateFin) + Date.ToString(s.DateNaissance)
                    + (int)s.Sexe + s.CodePostal.ToString().PadLeft(5, '0') + (int)s.TypeHospi
                    + Date.ToString(rhs.DateEntree) + rhs.ModeEntree + rhs.Provenance
                    + Date.ToString(rhs.DateSortie) + rhs.ModeSortie + rhs.Destination
                    + rhs.Semaine.ToString().PadLeft(2, '0') + rhs.Annee.ToString().PadLeft(4, '0')
                    + string.Concat(rhs.Presences.Select(present => present ? "1" : "0"))
                    + rhs.UM.PadRight(4) + rhs.Autorisation.PadRight(3) + Date.ToString(s.DateInterChir)
                    + rhs.FPP.PadRight(8) + rhs.MMP.PadRight(8) + rhs.AE.PadRight(8)
                    + rhs.DependanceHabillage + rhs.DependanceDeplacement + rhs.DependanceAlimentation
                    + rhs.DependanceContinence + rhs.DependanceComportement + rhs.DependanceRelation
                    + rhs.Diagnostics.Count.ToString().PadLeft(2, '0') + rhs.ActesCSARR.Count.ToString().PadLeft(3, '0')
                    + rhs.ActesCCAM.Count.ToString().PadLeft(2, '0') + (s.ProjetTherapeutique ? "1" : "2")
                    + string.Concat(rhs.Diagnostics.Select(das => das.PadRight(8)))
                    + string.Concat(rhs.ActesCSARR.Select(acte => acte.ToString()))
                    + string.Concat(rhs.ActesCCAM.Select(acte => Date.ToString(acte.DateRealisation) + acte.Code.PadRight(10)
                        + acte.Phase + acte.Activite + acte.ExtDoc + acte.NbRealisation.ToString().PadLeft(2, '0')));
            }
        }
    }
}
