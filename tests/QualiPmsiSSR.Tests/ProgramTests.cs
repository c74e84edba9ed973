/*
 * Exercises database creation, import, grouping statistics, pricing, quality control and export
 * end to end, each test on a fresh temporary database from NouvelleBase. Importer repeats the
 * import window's steps and is reused by the filter tests; compter reads one value from SQL as an
 * int. The assembly attribute runs the test classes one at a time, as they share static state such
 * as Controller.InstanceFilter.
 */
using System;
using System.IO;
using System.Linq;
using QualiPmsiSSR.Models;
using Selvira.SSR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualiPmsiSSR.Tests
{
    public class ProgramTests
    {
        internal static DataAccess NouvelleBase()
        {
            // A new GUID file name in the temp folder keeps each test's data apart from every
            // other test's.
            return new DataAccess(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Controller.FILE_EXTENSION));
        }

        internal static ImportModel Importer(DataAccess dao, string fichier)
        {
            // Comme ImportView : lecture, enregistrement de chaque séjour, puis filtre de l'import
            var import = new ImportModel(dao, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", fichier));
            // Sample files are read from the data folder beside the test binaries; a refused file
            // fails here, before anything is stored.
            Assert.True(import.LoadFile());
            foreach (var séjour in import.Séjours.Values)
                import.Store(séjour);
            import.StoreFilter();
            return import;
        }

        private static int compter(DataAccess dao, string sql, params object[] parametres)
        {
            // The object returned by ExecuteScalar is converted, so counts and integer columns
            // such as Tarif both come back as int.
            return Convert.ToInt32(dao.ExecuteScalar(sql, parametres));
        }

        [Fact]
        public void CreationOuvertureEtSecteurDeLaBase()
        {
            string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // CreateDatabase adds the .qssr extension itself, which leaves chemin free for the
            // plain text file at the end.
            Assert.True(Controller.CreateDatabase(chemin));
            Assert.True(DataAccess.IsQualiPmsiDatabase(chemin + ".qssr"));
            var dao = new DataAccess(chemin + ".qssr");
            // A new base starts on the GMT_DAF table, with an empty Filtre option and the current
            // schema version.
            Assert.Equal("GMT_DAF", dao.TableGMT);
            Assert.Equal("", dao.ExecuteScalar("select Valeur from Option where Cle='Filtre'"));
            Assert.Equal(DataAccess.VERSION.ToString(), dao.ExecuteScalar("select Valeur from Option where Cle='Version'"));

            // Save(false) must persist: a second DataAccess on the same file reads IsPublic back
            // as false.
            new OptionBaseModel(dao).Save(false);
            Assert.False(new OptionBaseModel(new DataAccess(chemin + ".qssr")).IsPublic);

            // A text file without the extension is not recognised, and OpenDatabase refuses it.
            File.WriteAllText(chemin, "pas une base");
            Assert.False(DataAccess.IsQualiPmsiDatabase(chemin));
            Assert.False(Controller.OpenDatabase(chemin));
        }

        [Fact]
        public void ImportGroupeVuDansLaFenetrePrincipaleEtLeSejour()
        {
            var dao = NouvelleBase();
            var import = Importer(dao, "m1a.txt");
            // Four lines give three séjours, so one séjour carries two RHS; séjour 1 below has
            // weeks 1 and 2.
            Assert.Equal(4, import.LinesRead);
            Assert.Equal(3, import.Séjours.Count);
            Assert.Equal(import.Séjours.Count, compter(dao, "select count(*) from Sejour"));

            var main = new MainModel(dao);
            main.LoadStat();
            Assert.Equal(3, main.BaseNbSejour);
            Assert.Equal(4, main.FiltreNombreRhs);
            Assert.Equal(1, main.FiltreNombreRhsErrone);
            Assert.Equal(1, main.RecetteGmeSansGmtCorrespondant);
            Assert.Equal(2, main.RecetteGmtDzb);
            // 2280 of this sum matches the Tarif of séjour 1 checked below.
            Assert.Equal(2280 + 1920, main.RecetteTarifDzb);
            Assert.Equal(1, main.RecetteNbGmeNiveau1);
            Assert.Equal(1, main.RecetteNbGmeNiveau2);
            Assert.Equal(2, main.GetTypeHospiStats(1).NbSejour);
            Assert.Equal(3, main.GetSejours().RowCount);
            Assert.Equal(3, main.GetPatient().RowCount);
            // The search text "2" on the Numero field selects one RHS row.
            Assert.Equal(1, main.GetRHS(main.WhereFactory("2", MainModel.FieldSearch.Numero)).RowCount);

            // Loads séjour number 1 of FINESS 750000001 back from the base, with its RHS in week
            // order.
            var sejour = new SejourModel(dao, 750000001, 1);
            Assert.Equal("0801A2", sejour.GME);
            Assert.Equal(802, sejour.GMT);
            Assert.Equal(2280, sejour.Séjour.Tarif);
            Assert.True(sejour.Séjour.ProjetTherapeutique);
            Assert.Equal(new DateTime(2015, 12, 28), sejour.Séjour.DateInterChir);
            var rhs = sejour.Séjour.RHS;
            Assert.Equal(new[] { 1, 2 }, rhs.Select(r => r.Semaine));
            Assert.Equal(new[] { "I10", "E119" }, rhs[0].Diagnostics);
            Assert.Equal(143, rhs[0].ActesCSARR[0].Ponderation());
            Assert.Equal("NEKA020-00", rhs[0].ActesCCAM[0].Code);
            // A CCAM act without a documentary extension reads back as a space, not as an empty
            // char.
            Assert.Equal(' ', rhs[0].ActesCCAM[0].ExtDoc);
            Assert.Equal(1, rhs[1].Groupage.CodeRetour);
            Assert.Equal("RHS non groupable (échantillon)", sejour.GetLibCodeRetour(1));
            // Un code absent de la table CodeRetour (échantillon) a un libellé vide
            Assert.Equal("", sejour.GetLibCodeRetour(12));
            // Un acte CCAM enregistré sans extension documentaire
            dao.Execute("update ActeCCAM set ExtDoc=''");
            Assert.Equal(' ', new SejourModel(dao, 750000001, 1).Séjour.RHS[0].ActesCCAM[0].ExtDoc);

            // Une base dont le seul séjour est encore ouvert : ni date de sortie, ni séjour fini
            var ouvert = NouvelleBase();
            Importer(ouvert, "m0a.txt");
            main = new MainModel(ouvert);
            main.LoadStat();
            // An open séjour leaves the first-RHS dates at DateTime.MinValue, the same empty-date
            // value the filters use.
            Assert.Equal(DateTime.MinValue, main.BasePremierRhs);
            Assert.Equal(DateTime.MinValue, main.FiltrePremierRhs);
            Assert.Equal(0, main.GetTypeHospiStats(1).NbSejourFini);
        }

        [Fact]
        public void FormatsNonGroupesEtRefus()
        {
            var dao = NouvelleBase();
            // LoadFile alone only parses into Séjours: four files are loaded in this test and the
            // Import table is still empty at the end.
            var m09 = new ImportModel(dao, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "m09.txt"));
            Assert.True(m09.LoadFile());
            // Séjours is keyed as in 750000001-3.
            var rhs = m09.Séjours["750000001-3"].RHS[0];
            // m09 carries no grouping result, so GME stays empty while MMP and the CCAM fields are
            // still read.
            Assert.Equal("", rhs.Groupage.GME);
            Assert.Equal("M170", rhs.MMP);
            var ccam = rhs.ActesCCAM[0];
            Assert.Equal("ZBQK002", ccam.Code);
            Assert.Equal('A', ccam.ExtDoc);
            Assert.Equal(2, ccam.NbRealisation);
            Assert.Equal(1, ccam.Activite);

            var m19 = new ImportModel(dao, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "m19.txt"));
            Assert.True(m19.LoadFile());
            // m19 carries a grouped GME for the same séjour.
            Assert.Equal("0801A1", m19.Séjours["750000001-3"].RHS[0].Groupage.GME);

            var m0a = new ImportModel(dao, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "m0a.txt"));
            Assert.True(m0a.LoadFile());
            // The open séjour has no end date yet still counts seven days of presence.
            Assert.Equal(DateTime.MinValue, m0a.Séjours["750000001-4"].DateFin);
            Assert.Equal(7, m0a.Séjours["750000001-4"].NbJoursPresent());

            string autre = Path.GetTempFileName();
            File.WriteAllText(autre, "750000001M0B0000001" + new string(' ', 200) + "\n");
            // A line of another format is refused as a whole.
            Assert.False(new ImportModel(dao, autre).LoadFile());
            // Une ligne coupée avant le projet thérapeutique du M0A est refusée de même
            File.WriteAllText(autre, File.ReadAllText(m0a.Filepath).Substring(0, 150) + "\n");
            Assert.False(new ImportModel(dao, autre).LoadFile());
            File.WriteAllText(autre, "");
            var vide = new ImportModel(dao, autre);
            // An empty file is accepted, with zero lines read.
            Assert.True(vide.LoadFile());
            Assert.Equal(0, vide.LinesRead);
            Assert.Equal(0, compter(dao, "select count(*) from Import"));
        }

        private static Séjour séjourDe(int numero, string gme, int jours)
        {
            // Builds one RHS per started week from Monday 4 January 2016, every text field empty;
            // 12 days give a week of seven presences then one of five, 30 days give five RHS with
            // two presences in the last.
            var séjour = new Séjour { FinessEtab = 750000001, Numero = numero, DateDebut = new DateTime(2016, 1, 4) };
            for (int semaine = 0; jours > 0; semaine++, jours -= 7)
            {
                var rhs = new RHS { Semaine = semaine + 1, Annee = 2016, UM = "", Autorisation = "", FPP = "", MMP = "", AE = "" };
                rhs.Groupage.GME = gme;
                for (int i = 0; i < Math.Min(7, jours); i++)
                    rhs.Presences[i] = true;
                séjour.RHS.Add(rhs);
            }
            return séjour;
        }

        [Fact]
        public void ZonesTarifairesEtRemplacement()
        {
            var dao = NouvelleBase();
            var import = new ImportModel(dao, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "m0a.txt"));
            // 0801A1 : DZF 8, FZF 30, TZB 1100, SZB 130, TZF 3900, SZH 120 ; 0801A0 : sans zones
            import.Store(séjourDe(1, "0801A1", 3));
            import.Store(séjourDe(2, "0801A1", 30));
            import.Store(séjourDe(3, "0801A1", 32));
            import.Store(séjourDe(4, "0801A0", 12));
            import.Store(séjourDe(5, "", 12));
            // Against the zones above: 3 days match 1100 + 3 × 130 = 1490, 30 days the flat 3900,
            // 32 days 3900 + 2 × 120 = 4140, and an empty GME 0.
            Assert.Equal(new[] { 1490.0, 3900, 4140, 250, 0 }, Enumerable.Range(1, 5).Select(n => Convert.ToDouble(dao.ExecuteScalar("select Tarif from Sejour where Numero=?", n))));

            import.Store(séjourDe(3, "0801A1", 5));
            // Storing séjour 3 again replaces it: still five séjours, a single RHS and ImportRHS
            // link for it, and 1100 + 5 × 130 = 1750.
            Assert.Equal(5, compter(dao, "select count(*) from Sejour"));
            Assert.Equal(1, compter(dao, "select count(*) from RHS where NumSejour=3"));
            Assert.Equal(1750, compter(dao, "select Tarif from Sejour where Numero=3"));
            Assert.Equal(1, compter(dao, "select count(*) from ImportRHS where RHS_ID in (select ID from RHS where NumSejour=3)"));

            // Changer de secteur recalcule le tarif de chaque séjour sur l'autre table (OQN : 0801A1
            // TZB 950, SZB 110 ; 0801A0 TZF 210), revenir le rétablit
            new OptionBaseModel(dao).Save(false);
            // The same call that set IsPublic to false switches pricing to the other table: 3 days
            // of 0801A1 now match 950 + 3 × 110 = 1280.
            Assert.Equal(new[] { 1280.0, 210 }, new[] { 1, 4 }.Select(n => Convert.ToDouble(dao.ExecuteScalar("select Tarif from Sejour where Numero=?", n))));
            new OptionBaseModel(dao).Save(true);
            // Save(true) brings back the first table's tariffs.
            Assert.Equal(new[] { 1490.0, 250 }, new[] { 1, 4 }.Select(n => Convert.ToDouble(dao.ExecuteScalar("select Tarif from Sejour where Numero=?", n))));
        }

        [Fact]
        public void ControleQualite()
        {
            var dao = NouvelleBase();
            Importer(dao, "m1a.txt");
            var model = new QualityControlModel(dao);
            // Every key must begin with "l1: " or "l2: ", and every query must run on this base
            // without throwing.
            Assert.True(model.Queries.Count >= 4);
            foreach (var requête in model.Queries)
            {
                Assert.Matches("^l[12]: ", requête.Key);
                model.ExecQuery(requête.Value);
            }
            // One row each, in line with the one erroneous RHS and the one GME without GMT that
            // the import test counts for m1a.
            Assert.Equal(1, model.ExecQuery(model.FindQueryEndWith("RHS dont le code retour n'est pas nul")).RowCount);
            Assert.Equal(1, model.ExecQuery(model.FindQueryEndWith("Séjours dont le GME n'a pas de GMT")).RowCount);
        }

        [Fact]
        public void ExportReimporte()
        {
            var dao = NouvelleBase();
            Importer(dao, "m1a.txt");
            string fichier = Path.GetTempFileName();
            var export = new ExportModel(dao, fichier);
            export.LoadSéjours();
            // Lignes turns each séjour id, FINESS then number, into its file lines, all written to
            // one file.
            File.WriteAllLines(fichier, export.Séjours.SelectMany(export.Lignes));

            var copie = NouvelleBase();
            // Path.Combine returns an absolute second path unchanged, so Importer reads the temp
            // file rather than a file under data.
            var import = Importer(copie, Path.GetFullPath(fichier));
            Assert.Equal(3, import.Séjours.Count);
            foreach (var numero in export.Séjours)
            {
                var avant = new SejourModel(dao, numero[0], numero[1]).Séjour;
                var après = new SejourModel(copie, numero[0], numero[1]).Séjour;
                Assert.Equal(avant.DateNaissance, après.DateNaissance);
                Assert.Equal(avant.ProjetTherapeutique, après.ProjetTherapeutique);
                Assert.Equal(avant.RHS.Count, après.RHS.Count);
                for (int i = 0; i < avant.RHS.Count; i++)
                {
                    Assert.Equal(avant.RHS[i].Presences, après.RHS[i].Presences);
                    // FPP, AE and the physical score are compared as one concatenated string.
                    Assert.Equal(avant.RHS[i].FPP + avant.RHS[i].AE + avant.RHS[i].ScorePhysique(), après.RHS[i].FPP + après.RHS[i].AE + après.RHS[i].ScorePhysique());
                    Assert.Equal(avant.RHS[i].Diagnostics, après.RHS[i].Diagnostics);
                    Assert.Equal(avant.RHS[i].ActesCSARR.Select(a => a.ToString()), après.RHS[i].ActesCSARR.Select(a => a.ToString()));
                    // CCAM acts are compared on code, extension and date only.
                    Assert.Equal(avant.RHS[i].ActesCCAM.Select(a => a.Code + a.ExtDoc + a.DateRealisation), après.RHS[i].ActesCCAM.Select(a => a.Code + a.ExtDoc + a.DateRealisation));
                }
            }
        }
    }
}
