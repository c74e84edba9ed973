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
    }
}
