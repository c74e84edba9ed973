/*
 * Checks that saved filters narrow what the main window model counts, driving FilterModel the way
 * the filter dialog does and re-reading one MainModel after each change. Both tests go through the
 * static Controller.InstanceFilter, which SaveFilter and Load replace, so each step depends on the
 * filter the step before left current.
 */
using System;
using System.Threading;
using QualiPmsiSSR.Models;
using Xunit;

namespace QualiPmsiSSR.Tests
{
    public class FilterTests
    {
        private static int sejoursDuFiltre(MainModel main)
        {
            // Un même modèle, rechargé comme la fenêtre principale le fait à chaque changement
            main.LoadStat();
            return main.GetSejours().RowCount;
        }

        /// <summary>
        /// Sets the check column on every row: true only where the code column equals valeur, false
        /// elsewhere, so earlier checks are cleared and an unmatched value leaves nothing checked.
        /// </summary>
        private static void cocher(Xwt.ListStore store, Xwt.DataField<bool> check, Xwt.DataField<int> code, int valeur)
        {
            for (int row = 0; row < store.RowCount; row++)
                store.SetValue(row, check, store.GetValue(row, code) == valeur);
        }

        [Fact]
        public void FiltresSurImportFinessEtPeriodes()
        {
            // Deux imports (à une seconde d'écart, le code d'un import est son horodatage), deux FINESS
            var dao = ProgramTests.NouvelleBase();
            ProgramTests.Importer(dao, "m1a.txt");
            // Importer ends with StoreFilter, which leaves a current filter on the new import; its
            // code is kept for the asserts below.
            int importM1a = Controller.InstanceFilter.Imports[0];
            // 1100 ms is just over one second, so the two imports cannot get the same code.
            Thread.Sleep(1100);
            ProgramTests.Importer(dao, "m09.txt");
            var main = new MainModel(dao);
            // The filter left by the second import shows one séjour, not the three of m1a.
            Assert.Equal(1, sejoursDuFiltre(main));

            // Nouveau filtre sur le premier fichier, comme FilterView avec une ligne cochée
            var model = new FilterModel(dao, new Filter(dao));
            Assert.Equal(2, model.Imports.RowCount);
            cocher(model.Imports, model.ImportsCheckField, model.ImportsCodeField, importM1a);
            model.ReadCheckedRows();
            model.Filter.Name = "Premier fichier";
            model.SaveFilter();
            // The saved filter becomes current: the same MainModel, reloaded, now counts the three
            // séjours of m1a.
            Assert.Equal(3, sejoursDuFiltre(main));

            // Modification du filtre courant : son import reste coché, le FINESS 920000002 s'ajoute
            model = new FilterModel(dao, Controller.InstanceFilter.Clone());
            cocher(model.Finess, model.FinessCheckField, model.FinessCodeField, 920000002);
            model.ReadCheckedRows();
            model.Filter.Name = "Un établissement";
            model.SaveFilter();
            Assert.Equal(new[] { importM1a }, Controller.InstanceFilter.Imports);
            Assert.Equal(new[] { 920000002 }, Controller.InstanceFilter.Finess);
            Assert.Equal(1, sejoursDuFiltre(main));
            Assert.Equal(0, main.RecetteNbGmeNiveau1 + main.RecetteNbGmeNiveau2);

            // Périodes de présence, d'entrée et de sortie
            var filtre = new Filter(dao) { Name = "Entrés le 5 janvier", DateEntree1 = new DateTime(2016, 1, 5), DateEntree2 = new DateTime(2016, 1, 5) };
            // No further save follows, yet the later date changes on filtre are seen on reload, so
            // these asserts rely on the saved object remaining the current filter;
            // DateTime.MinValue clears a bound.
            new FilterModel(dao, filtre).SaveFilter();
            Assert.Equal(1, sejoursDuFiltre(main));
            filtre.DateEntree1 = filtre.DateEntree2 = DateTime.MinValue;
            filtre.DateSortie1 = new DateTime(2016, 1, 6);
            filtre.DateSortie2 = new DateTime(2016, 1, 8);
            Assert.Equal(3, sejoursDuFiltre(main));
            filtre.DateSortie1 = filtre.DateSortie2 = DateTime.MinValue;
            filtre.DatePresent1 = filtre.DatePresent2 = new DateTime(2016, 1, 11);
            Assert.Equal(1, sejoursDuFiltre(main));
            // Une période sans séjour remet à zéro les chiffres du filtre précédent
            filtre.DatePresent1 = filtre.DatePresent2 = new DateTime(2015, 1, 1);
            Assert.Equal(0, sejoursDuFiltre(main));
            // The figures are summed, so any single one left over from the previous filter makes
            // this fail.
            Assert.Equal(0, main.FiltreNbSejour + main.FiltreNombreRhsErrone + main.RecetteGmtDzb + main.RecetteTarifTotalGmt + main.RecetteNbGmeNiveau2);
            Assert.Equal(DateTime.MinValue, main.FiltreDernierRhs);

            // Passer d'un filtre à l'autre depuis le menu remplace ses listes
            Controller.InstanceFilter.Load("Un établissement");
            // Loading by name replaces the lists instead of merging them: after the
            // one-establishment filter, Finess comes back empty.
            Controller.InstanceFilter.Load("Premier fichier");
            Assert.Empty(Controller.InstanceFilter.Finess);
            Assert.Equal(3, sejoursDuFiltre(main));
        }

        [Fact]
        public void SuppressionDuFiltreCourant()
        {
            var dao = ProgramTests.NouvelleBase();
            ProgramTests.Importer(dao, "m09.txt");
            var seul = Controller.InstanceFilter;
            // Deleting the only filter leaves its row in place.
            seul.DeleteMe();
            Assert.Empty(seul.GetOtherFilters());
            Assert.Equal(1, Convert.ToInt32(dao.ExecuteScalar("select count(*) from Filtre")));

            var autre = new Filter(dao) { Name = "Autre", Sexe = 1 };
            autre.Save();
            autre.DeleteMe();
            // After Autre is saved and deleted, an empty name falls back to the remaining filter,
            // and the table still holds one row.
            Controller.InstanceFilter.Load("");
            Assert.Equal(seul.Name, Controller.InstanceFilter.Name);
            Assert.Equal(1, Convert.ToInt32(dao.ExecuteScalar("select count(*) from Filtre")));
        }
    }
}
