/*
 * Builds the application's Xwt windows against a fresh database imported from m1a.txt, then
 * inspects them. The first test opens each window the way the controller does and checks the
 * assembly metadata shown in the About window. The second test reads private fields by reflection
 * to check what the stay sheet shows for a partial hospitalisation, and checks that an import of
 * an unreadable file reports the error. Both tests call Xwt.Application.Initialize first and need
 * a display.
 */
using System.Collections;
using System.Reflection;
using System.Threading;
using QualiPmsiSSR.Models;
using QualiPmsiSSR.Views;
using Xunit;

namespace QualiPmsiSSR.Tests
{
    public class ViewTests
    {
        [Fact]
        public void FenetresConstruitesSurUneBase()
        {
            // Fenêtres construites comme le contrôleur les ouvre (affichage nécessaire : DISPLAY)
            Xwt.Application.Initialize();
            var dao = ProgramTests.NouvelleBase();
            var import = ProgramTests.Importer(dao, "m1a.txt");
            new WelcomeView().Show();
            var main = new MainView(new MainModel(dao), new QualityControlModel(dao));
            main.LoadListViews();
            var sejour = new SejourView(new SejourModel(dao, 750000001, 1));
            sejour.SelectRHS(2016, 2);
            new FilterView(new FilterModel(dao, Controller.InstanceFilter.Clone()));
            new ImportView(import);
            new ExportView(new ExportModel(dao, "export.txt"));
            new OptionBaseView().Load(new OptionBaseModel(dao));
            new OptionAppView();

            var about = new AboutModel();
            new AboutView(about);
            Assert.Equal("QualiPMSI SSR", about.AssemblyProduct());
            Assert.Equal("Selvira", about.AssemblyCompany());
            Assert.Equal(1, about.AssemblyVersion().Major);
        }

        /// <summary>
        /// Reads a private instance field by name. A renamed field makes GetField return null, so
        /// the call throws and the test fails.
        /// </summary>
        private static object champ(object vue, string nom)
        {
            return vue.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vue);
        }

        [Fact]
        public void FicheSejourEtImportEnErreur()
        {
            Xwt.Application.Initialize();
            var dao = ProgramTests.NouvelleBase();
            ProgramTests.Importer(dao, "m1a.txt");
            // Hospitalisation partielle : la semaine 2 a le code retour 1, la semaine 1 aucun
            dao.Execute("update Sejour set TypeHospi=2 where Numero=1");
            var sejour = new SejourView(new SejourModel(dao, 750000001, 1));
            sejour.SelectRHS(2016, 2);
            // Week 2 is selected before week 1, so the checks below show that switching weeks
            // replaces the earlier week's rows rather than adding to them.
            sejour.SelectRHS(2016, 1);
            var labels = (Xwt.Label[])champ(sejour, "labels");
            // Index 11 holds the return code, which is empty for week 1.
            Assert.Equal("", labels[11].Text);
            // FPP, MMP, deux DAS et la ligne vide de la semaine 1, sans celles de la semaine 2
            Assert.Equal(5, ((IList)champ(sejour, "tableDiagCol1")).Count);
            // Une sélection effacée garde le RHS affiché
            ((Xwt.ListView)champ(sejour, "calendarList")).UnselectAll();
            // The header still shows RHS 1, the last one selected.
            Assert.Equal("<b>RHS n° 1 / 2</b>", labels[2].Markup);

            // Un fichier illisible : le message de l'erreur remplace le chargement
            var import = new ImportView(new ImportModel(dao, "/absent/m1a.txt"));
            string statut = null;
            // The UI context is captured here because the timer callback runs on a pool thread.
            // Post sends the label read and Close back to the UI thread. Close ends Run, so statut
            // is set before the assert. The Infinite period makes the timer fire only once, after
            // 1500 ms.
            var ui = SynchronizationContext.Current;
            using (new Timer(_ => ui.Post(__ => { statut = ((Xwt.Label[])champ(import, "labels"))[1].Text; import.Close(); }, null), null, 1500, Timeout.Infinite))
                import.Run();
            Assert.Contains("m1a.txt", statut);
        }
    }
}
