/*
 * MainModel reads stays from the Sejour table and their weekly summaries from the RHS table
 * through one DataAccess object, then exposes the results as public fields and as Xwt ListStore
 * grids. LoadStat fills the whole-database Base fields, then calls loadStatFiltre for the Filtre
 * and Recette fields, which are restricted by the SQL fragment in Controller.InstanceFilter.
 * GetTypeHospiStats, GetSejours and GetPatient apply the same filter. GetRHS applies only the
 * condition it is given, which WhereFactory can build. Each grid method replaces its DataField
 * column fields, so a view must read them after the call.
 */
namespace QualiPmsiSSR.Models
{
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using Xwt;

    public class MainModel
    {
        /// <summary>
        /// Taken from dao.Database once in the constructor and never refreshed afterwards.
        /// </summary>
        public string BaseNomDatabase;
        /// <summary>
        /// Filled once by the constructor and never reassigned.
        /// </summary>
        public readonly Dictionary<string, string> Requêtes;
        /// <summary>
        /// Base fields describe the whole database, ignoring the filter. When Sejour is empty,
        /// LoadStat updates only this count and leaves the other Base fields as they were.
        /// </summary>
        public int BaseNbSejour;
        public int BaseNbRhs;
        public System.DateTime BasePremierRhs;
        public System.DateTime BaseDernierRhs;
        /// <summary>
        /// Distinct FINESS values from Sejour, cleared and refilled on each LoadStat that finds
        /// stays.
        /// </summary>
        public List<int> BaseFiness = new List<int>();
        /// <summary>
        /// Filtre fields are written only by loadStatFiltre, which LoadStat runs only when the base
        /// has stays.
        /// </summary>
        public int FiltreNombreRhs;
        public int FiltreNombreRhsErrone;
        public int FiltreNbSejour;
        public System.DateTime FiltrePremierRhs;
        public System.DateTime FiltreDernierRhs;
        /// <summary>
        /// Each Gmt/Tarif pair is a stay count and its summed tariff for one duration band: Dzf in
        /// range, Dzh above, Dzb below. Sums are converted to int.
        /// </summary>
        public int RecetteGmtDzf;
        public int RecetteTarifDzf;
        public int RecetteGmtDzh;
        public int RecetteTarifDzh;
        public int RecetteGmtDzb;
        public int RecetteTarifDzb;
        /// <summary>
        /// Counts distinct filtered stay numbers whose Sejour.GMT is 0.
        /// </summary>
        public int RecetteGmeSansGmtCorrespondant;
        public int RecetteTotalGmtFacture;
        public int RecetteTarifTotalGmt;
        /// <summary>
        /// Count and tariff per level, taken from the GME suffix. They are reset to zero at the
        /// start of every loadStatFiltre.
        /// </summary>
        public int RecetteNbGmeZeroJour;
        public int RecetteTarifGmeZeroJour;
        public int RecetteNbGmeNiveau1;
        public int RecetteTarifGmeNiveau1;
        public int RecetteNbGmeNiveau2;
        public int RecetteTarifGmeNiveau2;

        /// <summary>
        /// Column fields are replaced by new instances on every GetPatient, GetSejours or GetRHS
        /// call. Only the instances set by the latest call belong to the store it returned.
        /// </summary>
        public DataField<string> ColumnPatientTypeHospi;
        public DataField<string> ColumnPatientCodePostal;
        public DataField<char> ColumnPatientSexe;
        public DataField<string> ColumnPatientDateNaiss;
        public DataField<int> ColumnPatientAge;
        public DataField<int> ColumnPatientNbSejour;
        public DataField<int> ColumnPatientNbRhs;
        public DataField<int> ColumnPatientNbJours;
        public DataField<string> ColumnPatientDateEntre;
        public DataField<string> ColumnPatientDateSortie;
        public DataField<string> ColumnPatientIntervChir;
        public DataField<bool> ColumnPatientProjetTherap;

        public DataField<int> ColumnSejourFiness;
        public DataField<int> ColumnSejourNum;
        public DataField<int> ColumnSejourNumAdmin;
        public DataField<string> ColumnSejourDateNaissance;
        public DataField<char> ColumnSejourSexe;
        public DataField<string> ColumnSejourCodePostal;
        public DataField<string> ColumnSejourDateDebut;
        public DataField<string> ColumnSejourDateFin;
        public DataField<string> ColumnSejourGME;
        public DataField<string> ColumnSejourGMT;
        public DataField<string> ColumnSejourLib;
        public DataField<int> ColumnSejourNbRHS;
        public DataField<int> ColumnSejourNbJour;
        public DataField<double> ColumnSejourPrix;
        public DataField<string> ColumnSejourType;

        public DataField<int> ColumnRhsFiness;
        public DataField<int> ColumnRhsNumSejour;
        public DataField<int> ColumnRhsAnnee;
        public DataField<int> ColumnRhsSemaine;
        public DataField<string> ColumnRhsGme;
        public DataField<int> ColumnRhsGmt;
        public DataField<int> ColumnRhsPresence;
        public DataField<string> ColumnRhsUm;
        public DataField<string> ColumnRhsAutorisation;
        public DataField<string> ColumnRhsModeEntre;
        public DataField<string> ColumnRhsProvenance;
        public DataField<string> ColumnRhsModeSortie;
        public DataField<string> ColumnRhsDestination;
        public DataField<string> ColumnRhsFPP;
        public DataField<string> ColumnRhsLibelleFPP;
        public DataField<string> ColumnRhsMMP;
        public DataField<string> ColumnRhsLibelleMMP;
        public DataField<string> ColumnRhsAE;
        public DataField<string> ColumnRhsLibelleAE;

        private DataAccess dao;

        /// <summary>
        /// The query dictionary is loaded from Requêtes.sql under Program.Directory and
        /// DataAccess.FOLDER.
        /// </summary>
        public MainModel(DataAccess dao)
        {
            this.dao = dao;
            this.BaseNomDatabase = dao.Database;
            this.Requêtes = DataAccess.GetQueries(Path.Combine(Program.Directory, DataAccess.FOLDER, "Requêtes.sql"));
        }

        public void LoadStat()
        {
            // This stay count gates the whole method. With zero stays nothing below runs, and the
            // filtered statistics are not recomputed.
            this.BaseNbSejour = System.Convert.ToInt32(this.dao.ExecuteScalar("select count(*) from Sejour"));
            if (this.BaseNbSejour != 0)
            {
                this.BaseFiness.Clear();
                var r = this.dao.ExecuteReader("select distinct FINESS from Sejour");
                while (r.Read())
                {
                    this.BaseFiness.Add(r.GetInt32(0));
                }

                // max(DateSortie) takes every RHS row. Only the minimum below excludes zero dates,
                // so an unset exit date cannot become the earliest one.
                r = this.dao.ExecuteReader("select count(*),max(DateSortie) from RHS");
                r.Read();
                this.BaseNbRhs = r.GetInt32(0);
                this.BaseDernierRhs = DataAccess.DateFromInteger(r.GetInt32(1));
                var premier = this.dao.ExecuteScalar("select min(DateSortie) from RHS where DateSortie > 0");
                // When no RHS has a positive DateSortie the scalar is DBNull, and 0 is passed to
                // DateFromInteger instead.
                this.BasePremierRhs = DataAccess.DateFromInteger(premier == System.DBNull.Value ? 0 : System.Convert.ToInt32(premier));
                this.loadStatFiltre();
            }
        }

        /// <summary>
        /// Returns counts for one TypeHospi value under the current filter. typeHospi binds to the
        /// "?" parameter of each query. When no patient matches, only NbPatient is assigned.
        /// </summary>
        public InfosStat GetTypeHospiStats(int typeHospi)
        {
            var r_infos = new InfosStat();
            // There is no patient identifier, so a patient is one distinct (DateNaissance, Sexe,
            // CodePostal) triple across the filtered rows.
            r_infos.NbPatient = System.Convert.ToInt32(dao.ExecuteScalar("select count(*) from (select distinct DateNaissance,Sexe,CodePostal from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and TypeHospi=?)", typeHospi));
            if (r_infos.NbPatient != 0)
            {
                // The join yields one row per RHS, so distinct (FINESS, Numero, Tarif) is needed
                // to count each stay once. Example: a stay with 3 RHS rows and tariff 1000 adds 1
                // to the count and 1000 to the sum, not 3 and 3000.
                var r = dao.ExecuteReader("select count(*),sum(Tarif) from (select distinct Sejour.FINESS,Sejour.Numero,Sejour.Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and TypeHospi=?)", typeHospi);
                r.Read();
                r_infos.NbSejour = r.GetInt32(0);
                r_infos.TarifSejour = System.Convert.ToInt32(r[1]);

                // Same as above, limited to finished stays, those with a non-zero dateFin.
                r = dao.ExecuteReader("select count(*),sum(Tarif) from (select distinct Sejour.FINESS,Sejour.Numero,Sejour.Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and dateFin != 0 and TypeHospi=?)", typeHospi);
                r.Read();
                r_infos.NbSejourFini = r.GetInt32(0);
                // With no finished stays, sum(Tarif) is DBNull and 0 is stored.
                r_infos.TarifSejourFini = r[1] == System.DBNull.Value ? 0 : System.Convert.ToInt32(r[1]);

                // One join row per RHS, so this counts RHS rows, not stays.
                r_infos.NbRHS = System.Convert.ToInt32(dao.ExecuteScalar("select count(*) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + " and TypeHospi=?", typeHospi));
                // Total present days over the filtered RHS rows of this type.
                r_infos.NbJour = System.Convert.ToInt32(dao.ExecuteScalar("select sum(NbJourPresent) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + " and TypeHospi=?", typeHospi));
            }

            return r_infos;
        }


        /// <summary>
        /// Computes the filtered counts and the revenue breakdowns. When the filter matches no
        /// summary every other Filtre and Recette field reads zero (dates DateTime.MinValue).
        /// </summary>
        private void loadStatFiltre()
        {
            // Count and latest exit date over the filtered RHS/Sejour join. The count decides
            // between the early return and the full computation.
            var r = this.dao.ExecuteReader("select count(*),max(DateSortie) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter);
            r.Read();
            this.FiltreNombreRhs = r.GetInt32(0);
            // The level counters are reset here, before the branch, because the grouped query
            // below may return no row for a level. Without this, a level could keep a value from
            // an earlier filter.
            this.RecetteNbGmeZeroJour = this.RecetteTarifGmeZeroJour = this.RecetteNbGmeNiveau1 = this.RecetteTarifGmeNiveau1 = this.RecetteNbGmeNiveau2 = this.RecetteTarifGmeNiveau2 = 0;
            if (this.FiltreNombreRhs == 0)
            {
                // On an empty result every remaining field is zeroed explicitly. The queries
                // below, which would otherwise overwrite them, do not run.
                this.FiltreNombreRhsErrone = this.FiltreNbSejour = this.RecetteGmeSansGmtCorrespondant = this.RecetteTotalGmtFacture = this.RecetteTarifTotalGmt = 0;
                this.RecetteGmtDzf = this.RecetteTarifDzf = this.RecetteGmtDzh = this.RecetteTarifDzh = this.RecetteGmtDzb = this.RecetteTarifDzb = 0;
                this.FiltrePremierRhs = this.FiltreDernierRhs = System.DateTime.MinValue;
                return;
            }

            this.FiltreDernierRhs = DataAccess.DateFromInteger(r.GetInt32(1));
            // Counts filtered RHS rows whose CodeRetour is non-zero.
            this.FiltreNombreRhsErrone = System.Convert.ToInt32(this.dao.ExecuteScalar("select count(*) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where RHS.CodeRetour <> 0 and " + Controller.InstanceFilter));
            // Distinctness is on NumSejour alone, without FINESS.
            this.FiltreNbSejour = System.Convert.ToInt32(this.dao.ExecuteScalar("select count(distinct NumSejour) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter));
            var premier = this.dao.ExecuteScalar("select min(DateSortie) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where DateSortie > 0 and " + Controller.InstanceFilter);
            // As in LoadStat, a DBNull minimum becomes 0 before conversion.
            this.FiltrePremierRhs = DataAccess.DateFromInteger(premier == System.DBNull.Value ? 0 : System.Convert.ToInt32(premier));
            this.RecetteGmeSansGmtCorrespondant = System.Convert.ToInt32(this.dao.ExecuteScalar("select count(distinct Sejour.Numero) from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where Sejour.GMT=0 and " + Controller.InstanceFilter));
            // The subquery picks the numbers of the filtered stays. The outer query then sums the
            // tariffs of those stays with a non-zero GMT, one row per Sejour row. A DBNull sum
            // becomes 0 below.
            r = this.dao.ExecuteReader("select count(*),sum(Tarif) from Sejour where GMT != 0 and Numero in (select NumSejour from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + ")");
            r.Read();
            this.RecetteTotalGmtFacture = r.GetInt32(0);
            this.RecetteTarifTotalGmt = r[1] == System.DBNull.Value ? 0 : System.Convert.ToInt32(r[1]);
            // substr(GME,6) keeps the characters from the sixth position on, counting from 1.
            // Example: a six-character code ending in 1 falls in group "1".
            r = this.dao.ExecuteReader("select substr(GME,6), count(*), sum(Tarif) from Sejour where GMT != 0 and Numero in (select NumSejour from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + ") group by substr(GME,6)");
            while (r.Read())
            {
                // Only suffixes "0", "1" and "2" are read; any other group is skipped. A level
                // with no rows in this result stays at 0.
                switch (r.GetString(0))
                {
                    case "0":
                        this.RecetteNbGmeZeroJour = r.GetInt32(1);
                        this.RecetteTarifGmeZeroJour = System.Convert.ToInt32(r[2]);
                        break;
                    case "1":
                        this.RecetteNbGmeNiveau1 = r.GetInt32(1);
                        this.RecetteTarifGmeNiveau1 = System.Convert.ToInt32(r[2]);
                        break;
                    case "2":
                        this.RecetteNbGmeNiveau2 = r.GetInt32(1);
                        this.RecetteTarifGmeNiveau2 = System.Convert.ToInt32(r[2]);
                        break;
                }
            }

            // Duration bands use the stay's summed present days against the tariff row's DZF..FZF
            // range. FZF 0 means no upper bound, so from DZF on the stay is in range. Example: DZF
            // 10, FZF 30, 25 days gives this band, and 35 days gives the high band below. A stay
            // with no row in the tariff table has null bounds and falls into none of the three
            // bands.
            r = this.dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code where " + Controller.InstanceFilter + " group by Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where (nbJour between DZF and FZF) or (FZF = 0 and nbJour >= DZF)");
            r.Read();
            this.RecetteGmtDzf = r.GetInt32(0);
            this.RecetteTarifDzf = r[1] == System.DBNull.Value ? 0 : System.Convert.ToInt32(r[1]);

            // High band. The FZF <> 0 test keeps stays whose tariff row has no upper bound out of
            // this band. Those stays were already counted in range above once they reach DZF.
            r = this.dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code where " + Controller.InstanceFilter + " group by Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where nbJour > FZF and FZF <> 0");
            r.Read();
            this.RecetteGmtDzh = r.GetInt32(0);
            this.RecetteTarifDzh = r[1] == System.DBNull.Value ? 0 : System.Convert.ToInt32(r[1]);

            // Low band. Example: DZF 10 and 4 present days lands here. Any comparison with a null
            // DZF is not true, so stays with no tariff row stay out.
            r = this.dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code where " + Controller.InstanceFilter + " group by Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where nbJour < DZF");
            r.Read();
            this.RecetteGmtDzb = r.GetInt32(0);
            this.RecetteTarifDzb = r[1] == System.DBNull.Value ? 0 : System.Convert.ToInt32(r[1]);
        }

        /// <summary>
        /// Builds one grid row per filtered stay. The stay's RHS rows are grouped, giving their
        /// count and their summed present days.
        /// </summary>
        public ListStore GetSejours()
        {
            this.ColumnSejourFiness = new DataField<int>();
            this.ColumnSejourNum = new DataField<int>();
            this.ColumnSejourNumAdmin = new DataField<int>();
            this.ColumnSejourDateNaissance = new DataField<string>();
            this.ColumnSejourSexe = new DataField<char>();
            this.ColumnSejourCodePostal = new DataField<string>();
            this.ColumnSejourDateDebut = new DataField<string>();
            this.ColumnSejourDateFin = new DataField<string>();
            this.ColumnSejourGME = new DataField<string>();
            this.ColumnSejourGMT = new DataField<string>();
            this.ColumnSejourLib = new DataField<string>();
            this.ColumnSejourNbRHS = new DataField<int>();
            this.ColumnSejourNbJour = new DataField<int>();
            this.ColumnSejourPrix = new DataField<double>();
            this.ColumnSejourType = new DataField<string>();

            // This argument order fixes the store's column order. SetValue addresses values by
            // field, not by position, so the fill order below need not match it.
            var store = new ListStore(this.ColumnSejourFiness, this.ColumnSejourNum, this.ColumnSejourNumAdmin, this.ColumnSejourSexe, this.ColumnSejourDateNaissance, this.ColumnSejourCodePostal, this.ColumnSejourType, this.ColumnSejourDateDebut, this.ColumnSejourDateFin, this.ColumnSejourNbRHS, this.ColumnSejourNbJour, this.ColumnSejourPrix, this.ColumnSejourGME, this.ColumnSejourGMT, this.ColumnSejourLib);
            // The tariff table is left-joined, so a stay whose GMT has no matching code still
            // appears. Its Libelle is DBNull, which Convert.ToString turns into an empty string.
            var r = this.dao.ExecuteReader("select Sejour.FINESS,Numero,CodePostal,Sexe,DateNaissance,NumAdmin,DateDebut,DateFin,Sejour.GME,Sejour.GMT,T.Libelle,count(*),sum(NbJourPresent),Tarif,TypeHospi from Sejour left outer join {0}.{1} T on Sejour.GMT=T.Code inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " group by Sejour.FINESS,Numero,CodePostal,Sexe,DateNaissance,NumAdmin,DateDebut,DateFin,Sejour.GME,Sejour.GMT,T.Libelle,Tarif,TypeHospi order by Sejour.FINESS,CodePostal,DateNaissance,Sexe,DateDebut");
            while (r.Read())
            {
                var row = store.AddRow();
                // Sexe code 1 shows ♂, 2 shows ♀, and any other value shows ?.
                switch (r.GetInt32(3))
                {
                    case 1:
                        store.SetValue(row, this.ColumnSejourSexe, '♂');
                        break;
                    case 2:
                        store.SetValue(row, this.ColumnSejourSexe, '♀');
                        break;
                    default:
                        store.SetValue(row, this.ColumnSejourSexe, '?');
                        break;
                }

                store.SetValue(row, this.ColumnSejourFiness, r.GetInt32(0));
                store.SetValue(row, this.ColumnSejourNum, r.GetInt32(1));
                // The postal code is stored as an integer, so left padding restores leading zeros.
                // Example: 1000 becomes "01000".
                store.SetValue(row, this.ColumnSejourCodePostal, r.GetInt32(2).ToString().PadLeft(5, '0'));
                store.SetValue(row, this.ColumnSejourDateNaissance, DataAccess.DateStringFromInteger(r.GetInt32(4)));
                store.SetValue(row, this.ColumnSejourNumAdmin, r.GetInt32(5));
                store.SetValue(row, this.ColumnSejourDateDebut, DataAccess.DateStringFromInteger(r.GetInt32(6)));
                store.SetValue(row, this.ColumnSejourDateFin, DataAccess.DateStringFromInteger(r.GetInt32(7)));
                store.SetValue(row, this.ColumnSejourGME, r.GetString(8));
                // GMT is padded to four digits. Example: 42 becomes "0042".
                store.SetValue(row, this.ColumnSejourGMT, r.GetInt32(9).ToString().PadLeft(4, '0'));
                store.SetValue(row, this.ColumnSejourLib, System.Convert.ToString(r[10]));
                store.SetValue(row, this.ColumnSejourNbRHS, r.GetInt32(11));
                store.SetValue(row, this.ColumnSejourNbJour, r.GetInt32(12));
                // The tariff is read as a double here, whereas the statistics convert sums to int.
                store.SetValue(row, this.ColumnSejourPrix, r.GetDouble(13));
                store.SetValue(row, this.ColumnSejourType, getLibHospi(r.GetInt32(14)));
            }

            return store;
        }

        /// <summary>
        /// Maps TypeHospi codes 1 to 4 to short labels. Any other code gives an empty string.
        /// </summary>
        private static string getLibHospi(int type)
        {
            switch (type)
            {
                case 1:
                    return "HC";
                case 2:
                    return "HP jour";
                case 3:
                    return "HP nuit";
                case 4:
                    return "Séance";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds one grid row per patient, keyed by (CodePostal, Sexe, DateNaissance). Each row
        /// aggregates all of that patient's filtered stays and RHS rows.
        /// </summary>
        public ListStore GetPatient()
        {
            this.ColumnPatientTypeHospi = new DataField<string>();
            this.ColumnPatientCodePostal = new DataField<string>();
            this.ColumnPatientSexe = new DataField<char>();
            this.ColumnPatientDateNaiss = new DataField<string>();
            this.ColumnPatientAge = new DataField<int>();
            this.ColumnPatientNbSejour = new DataField<int>();
            this.ColumnPatientNbRhs = new DataField<int>();
            this.ColumnPatientNbJours = new DataField<int>();
            this.ColumnPatientDateEntre = new DataField<string>();
            this.ColumnPatientDateSortie = new DataField<string>();
            this.ColumnPatientIntervChir = new DataField<string>();
            this.ColumnPatientProjetTherap = new DataField<bool>();

            var store = new ListStore(this.ColumnPatientCodePostal, this.ColumnPatientSexe, this.ColumnPatientDateNaiss, this.ColumnPatientAge, this.ColumnPatientTypeHospi, this.ColumnPatientNbSejour, this.ColumnPatientNbRhs, this.ColumnPatientNbJours, this.ColumnPatientDateEntre, this.ColumnPatientDateSortie, this.ColumnPatientIntervChir, this.ColumnPatientProjetTherap);
            // min(DateDebut) is the first entry and max(DateFin) the last exit. min and max of
            // TypeHospi drive the type label, and max(DateInterChir) gives the latest surgery
            // date.
            var r = this.dao.ExecuteReader("select CodePostal,Sexe,DateNaissance,min(TypeHospi),max(TypeHospi),count(distinct Numero),count(*),sum(NbJourPresent),min(DateDebut),max(DateFin),max(DateInterChir),min(ProjetTherapeutique) from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " group by CodePostal,Sexe,DateNaissance order by CodePostal,Sexe,DateNaissance");
            while (r.Read())
            {
                var dateNaissance = DataAccess.DateFromInteger(r.GetInt32(2));
                var dateEntree = DataAccess.DateFromInteger(r.GetInt32(8));
                // Age at first entry is the year difference, minus one if the birthday has not yet
                // come that year. Example: born 1950-06-15, entry 2020-03-01 gives 70 at first.
                // AddYears(-70) gives 1950-03-01, which is before the birth date, so the age
                // becomes 69.
                var age = dateEntree.Year - dateNaissance.Year;
                if (dateNaissance > dateEntree.AddYears(-age))
                {
                    age--;
                }

                var row = store.AddRow();
                var type1 = r.GetInt32(3);
                var type2 = r.GetInt32(4);
                // Only the lowest and highest codes are shown. Example: codes 1, 2 and 3 display
                // "HC + HP nuit", and code 2 is not named.
                if (type1 == type2)
                {
                    store.SetValue(row, this.ColumnPatientTypeHospi, getLibHospi(type1));
                }
                else
                {
                    store.SetValue(row, this.ColumnPatientTypeHospi, getLibHospi(type1) + " + " + getLibHospi(type2));
                }

                switch (r.GetInt32(1))
                {
                    case 1:
                        store.SetValue(row, this.ColumnPatientSexe, '♂');
                        break;
                    case 2:
                        store.SetValue(row, this.ColumnPatientSexe, '♀');
                        break;
                    default:
                        store.SetValue(row, this.ColumnPatientSexe, '?');
                        break;
                }

                store.SetValue(row, this.ColumnPatientDateNaiss, dateNaissance.ToShortDateString());
                store.SetValue(row, this.ColumnPatientCodePostal, r.GetInt32(0).ToString().PadLeft(5, '0'));
                store.SetValue(row, this.ColumnPatientAge, age);
                store.SetValue(row, this.ColumnPatientNbSejour, r.GetInt32(5));
                store.SetValue(row, this.ColumnPatientNbRhs, r.GetInt32(6));
                store.SetValue(row, this.ColumnPatientNbJours, r.GetInt32(7));
                store.SetValue(row, this.ColumnPatientDateEntre, dateEntree.ToShortDateString());
                store.SetValue(row, this.ColumnPatientDateSortie, DataAccess.DateStringFromInteger(r.GetInt32(9)));
                store.SetValue(row, this.ColumnPatientIntervChir, DataAccess.DateStringFromInteger(r.GetInt32(10)));
                // True only when the smallest ProjetTherapeutique value over the patient's rows is
                // 1. With 0/1 values, every row must be 1.
                store.SetValue(row, this.ColumnPatientProjetTherap, r.GetInt32(11) == 1);
            }

            return store;
        }

        /// <summary>
        /// Returns a SQL condition on one column, meant as the where argument of GetRHS. Numeric
        /// columns go through sqlNumber and text columns through sqlText. Every FieldSearch member
        /// has a case; the empty default means no condition.
        /// </summary>
        public string WhereFactory(string value, FieldSearch column)
        {
            switch (column)
            {
                case FieldSearch.Numero:
                    return "Sejour.Numero = " + sqlNumber(value);
                case FieldSearch.Annee:
                    return "RHS.Annee = " + sqlNumber(value);
                case FieldSearch.Semaine:
                    return "RHS.Semaine = " + sqlNumber(value);
                case FieldSearch.GME:
                    return "RHS.GME = " + sqlText(value);
                case FieldSearch.GMT:
                    return "RHS.GMT = " + sqlText(value);
                case FieldSearch.UM:
                    return "RHS.UM = " + sqlText(value);
                case FieldSearch.Autorisation:
                    return "RHS.Autorisation = " + sqlText(value);
                case FieldSearch.ModeEntre:
                    return "RHS.ModeEntree = " + sqlNumber(value);
                case FieldSearch.Provenance:
                    return "RHS.Provenance = " + sqlNumber(value);
                case FieldSearch.ModeSortie:
                    return "RHS.ModeSortie = " + sqlNumber(value);
                case FieldSearch.Destination:
                    return "RHS.Destination = " + sqlNumber(value);
                case FieldSearch.FPP:
                    return "RHS.FPP = " + sqlText(value);
                case FieldSearch.MMP:
                    return "RHS.MMP = " + sqlText(value);
                case FieldSearch.AE:
                    return "RHS.AE = " + sqlText(value);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Quotes a value as a SQL string literal by doubling embedded single quotes. Null becomes
        /// ''. Example: O'Neil gives 'O''Neil'.
        /// </summary>
        private static string sqlText(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// A value that parses as a long is emitted in its canonical digits. Example: " 042" gives
        /// 42. Anything else is quoted as text, so "abc" gives 'abc'.
        /// </summary>
        private static string sqlNumber(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : sqlText(value);
        }

        /// <summary>
        /// Unlike the other grid methods, this one does not add Controller.InstanceFilter. The rows
        /// listed depend only on the where argument, and an empty one lists every joined RHS row.
        /// </summary>
        public ListStore GetRHS(string where = "")
        {
            if (!string.IsNullOrEmpty(where))
            {
                where = " where " + where;
            }

            this.ColumnRhsFiness = new DataField<int>();
            this.ColumnRhsNumSejour = new DataField<int>();
            this.ColumnRhsAnnee = new DataField<int>();
            this.ColumnRhsSemaine = new DataField<int>();
            this.ColumnRhsGme = new DataField<string>();
            this.ColumnRhsGmt = new DataField<int>();
            this.ColumnRhsPresence = new DataField<int>();
            this.ColumnRhsUm = new DataField<string>();
            this.ColumnRhsAutorisation = new DataField<string>();
            this.ColumnRhsModeEntre = new DataField<string>();
            this.ColumnRhsProvenance = new DataField<string>();
            this.ColumnRhsModeSortie = new DataField<string>();
            this.ColumnRhsDestination = new DataField<string>();
            this.ColumnRhsFPP = new DataField<string>();
            this.ColumnRhsLibelleFPP = new DataField<string>();
            this.ColumnRhsMMP = new DataField<string>();
            this.ColumnRhsLibelleMMP = new DataField<string>();
            this.ColumnRhsAE = new DataField<string>();
            this.ColumnRhsLibelleAE = new DataField<string>();
            var store = new ListStore(this.ColumnRhsFiness, this.ColumnRhsNumSejour, this.ColumnRhsAnnee, this.ColumnRhsSemaine, this.ColumnRhsGme, this.ColumnRhsGmt, this.ColumnRhsPresence, this.ColumnRhsUm, this.ColumnRhsAutorisation, this.ColumnRhsModeEntre, this.ColumnRhsProvenance, this.ColumnRhsModeSortie, this.ColumnRhsDestination, this.ColumnRhsFPP, this.ColumnRhsLibelleFPP, this.ColumnRhsMMP, this.ColumnRhsLibelleMMP, this.ColumnRhsAE, this.ColumnRhsLibelleAE);
            // Each of FPP, MMP and AE gets its own CIM10 alias, so each code gets its own label.
            // Left joins keep RHS rows whose code has no label.
            var r = this.dao.ExecuteReader(" select RHS.FINESS,Numero,RHS.Annee,RHS.Semaine,RHS.GME,RHS.GMT,NbJourPresent as 'Présence',RHS.UM,Autorisation,RHS.ModeEntree,Provenance,RHS.ModeSortie,Destination,RHS.FPP,T1.Libelle as 'Libellé FPP',RHS.MMP,T2.Libelle as 'Libellé MMP',RHS.AE,T4.Libelle as 'Libellé AE' from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join CIM10 as T1 on RHS.FPP=T1.Code left outer join CIM10 as T2 on RHS.MMP=T2.Code left outer join CIM10 as T4 on RHS.AE=T4.Code left outer join  {0}.{1} as T3 on RHS.GMT=T3.Code" + where + " order by RHS.FINESS,Numero,RHS.Annee,RHS.Semaine,DateEntree");
            while (r.Read())
            {
                var row = store.AddRow();
                var libFPP = System.Convert.ToString(r[14]);
                // Labels over 40 characters are cut to 39 plus an ellipsis, so a shown label never
                // exceeds 40. Example: a 50-character label shows 39 characters and "…". A DBNull
                // label becomes an empty string.
                if (libFPP.Length > 40)
                {
                    store.SetValue(row, this.ColumnRhsLibelleFPP, libFPP.Substring(0, 39) + "…");
                }
                else
                {
                    store.SetValue(row, this.ColumnRhsLibelleFPP, libFPP);
                }

                var libMMP = System.Convert.ToString(r[16]);
                if (libMMP.Length > 40)
                {
                    store.SetValue(row, this.ColumnRhsLibelleMMP, libMMP.Substring(0, 39) + "…");
                }
                else
                {
                    store.SetValue(row, this.ColumnRhsLibelleMMP, libMMP);
                }

                var libAE = System.Convert.ToString(r[18]);
                if (libAE.Length > 40)
                {
                    store.SetValue(row, this.ColumnRhsLibelleAE, libAE.Substring(0, 39) + "…");
                }
                else
                {
                    store.SetValue(row, this.ColumnRhsLibelleAE, libAE);
                }

                store.SetValue(row, this.ColumnRhsFiness, r.GetInt32(0));
                store.SetValue(row, this.ColumnRhsNumSejour, r.GetInt32(1));
                store.SetValue(row, this.ColumnRhsAnnee, r.GetInt32(2));
                store.SetValue(row, this.ColumnRhsSemaine, r.GetInt32(3));
                store.SetValue(row, this.ColumnRhsGme, r.GetString(4));
                store.SetValue(row, this.ColumnRhsGmt, r.GetInt32(5));
                store.SetValue(row, this.ColumnRhsPresence, r.GetInt32(6));
                store.SetValue(row, this.ColumnRhsUm, r.GetString(7));
                store.SetValue(row, this.ColumnRhsAutorisation, r.GetString(8));
                store.SetValue(row, this.ColumnRhsModeEntre, r.GetString(9));
                store.SetValue(row, this.ColumnRhsProvenance, r.GetString(10));
                store.SetValue(row, this.ColumnRhsModeSortie, r.GetString(11));
                store.SetValue(row, this.ColumnRhsDestination, r.GetString(12));
                store.SetValue(row, this.ColumnRhsFPP, r.GetString(13));
                store.SetValue(row, this.ColumnRhsMMP, r.GetString(15));
                store.SetValue(row, this.ColumnRhsAE, r.GetString(17));
            }

            return store;
        }

        /// <summary>
        /// Selects the column that WhereFactory tests. A new member needs its own case there, or it
        /// yields an empty condition.
        /// </summary>
        public enum FieldSearch
        {
            Numero,
            Annee,
            Semaine,
            GME,
            GMT,
            UM,
            Autorisation,
            ModeEntre,
            Provenance,
            ModeSortie,
            Destination,
            FPP,
            MMP,
            AE
        }
    }
}
