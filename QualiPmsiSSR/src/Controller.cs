/*
 * Controller keeps the one open database (a DataAccess), the current Filter and the main window in
 * static fields, and every window handler works through them. Start shows the welcome window while
 * no database is loaded; otherwise it loads the default filter and builds the main window. Closing
 * the welcome window either exits or calls Start again. The menu handlers open dialogs over the
 * main window and then reload its parts. CopyToClipboard turns a list into tab-separated text. A
 * database must be set by LoadDatabase, CreateDatabase or OpenDatabase before Start can build the
 * main window.
 */
using System;
using QualiPmsiSSR.Models;
using QualiPmsiSSR.Views;

namespace QualiPmsiSSR
{
	/// <summary>
	/// Point d'entrée, création et affichage de la fenêtre principale
	/// </summary>
	public static class Controller
	{
		/// <summary>
		/// CreateDatabase appends this suffix when the chosen name lacks it.
		/// </summary>
		public const string FILE_EXTENSION = ".qssr";

        /// <summary>
        /// The filter the main window shows: set by Start, replaced by FilterModel.SaveFilter,
        /// cloned by MainView_ModifyFilter_Clicked and compared by reference after an import.
        /// </summary>
        internal static Filter InstanceFilter;

		/// <summary>
		/// Null until a database is loaded, created or opened; Start and WelcomeView_CloseRequested
		/// branch on it.
		/// </summary>
		private static DataAccess instanceDAO;

		/// <summary>
		/// Null before Start and after MainView_MenuCreateDB_Clicked, which is what makes
		/// ReloadMainView return early.
		/// </summary>
		private static MainView mainView;

		public static void LoadDatabase(string path)
		{
			// A path is ignored if a database is already loaded or if the file fails the QualiPmsi
			// check, and the caller is not told either way.
			if (instanceDAO == null && DataAccess.IsQualiPmsiDatabase(path))
			{
				instanceDAO = new DataAccess(path);
			}
		}

		// Point d'entrée du projet
		public static void Start()
		{
			if (instanceDAO == null)
			{
                // Fenêtre de bienvenue si pas de base de données
                new WelcomeView().Show();
			}
			else
			{
                // The filter is created and loaded before the main window is built, so the
                // handlers that clone or compare InstanceFilter always have one; Load with no name
                // reads the default filter's name from the Option table.
                InstanceFilter = new Filter(instanceDAO);
                InstanceFilter.Load();
				// Affichage de la fenêtre principale
                mainView = new MainView(new MainModel(instanceDAO), new QualityControlModel(instanceDAO));
                mainView.Show();
			}
		}

        /// <summary>
        /// If the welcome window closes with still no database, the application exits; otherwise
        /// the database chosen there is shown through Start.
        /// </summary>
        internal static void WelcomeView_CloseRequested(object sender, Xwt.CloseRequestedEventArgs args)
        {
            if (instanceDAO == null)
            {
                Xwt.Application.Exit();
            }
            else
            {
                Start();
            }
        }

        internal static void ReloadMainView()
        {
            // While a new base is created the main window is still being built: it reads the new
            // table already. Otherwise the old window is disposed, then replaced by a new one
            // built on fresh models over the same database.
            if (mainView == null)
            {
                return;
            }
            mainView.Dispose();
            // Affichage de la fenêtre principale
            mainView = new MainView(new MainModel(instanceDAO), new QualityControlModel(instanceDAO));
            mainView.Show();
        }

        /// <summary>
        /// The extension test is case-sensitive: "base" becomes "base.qssr", and "base.QSSR"
        /// becomes "base.QSSR.qssr". Any file of that name is deleted first. Any exception gives
        /// false, and instanceDAO then keeps its previous value.
        /// </summary>
        internal static bool CreateDatabase(string filename)
        {
            try
            {
                if (!filename.EndsWith(FILE_EXTENSION))
                {
                    filename += FILE_EXTENSION;
                }
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
                instanceDAO = new DataAccess(filename);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Unlike LoadDatabase, this replaces a database that is already open.
        /// </summary>
        internal static bool OpenDatabase(string filename)
        {
            if (!DataAccess.IsQualiPmsiDatabase(filename))
            {
                return false;
            }
            try
            {
                instanceDAO = new DataAccess(filename);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        internal static void MainView_CloseRequested(object sender, EventArgs e)
        {
            Xwt.Application.Exit();
        }

        internal static void MainView_MenuAbout_Clicked(object sender, EventArgs e)
        {
            AboutView about = new AboutView(new AboutModel());
            about.Run(mainView);
        }

        internal static void MainView_Import_Clicked(object sender, EventArgs e)
        {
            Xwt.OpenFileDialog dialog = new Xwt.OpenFileDialog("Sélectionnez un fichier RHS à importer au format M09,M19,M0A,M1A");
            dialog.Filters.Add(new Xwt.FileDialogFilter("Tous les fichiers", "*.*"));
            dialog.Multiselect = false;
            if (dialog.Run())
            {
                // Only the reference is kept, so the later test reloads the lists only when the
                // import set a new Filter object as InstanceFilter; changes made inside the same
                // object do not trigger it.
                var filtre = InstanceFilter;
                var view = new ImportView(new ImportModel(instanceDAO, dialog.FileName));
                view.Run(mainView);
                // rafraîchissement des vues ; les listes suivent le filtre qu'un import réussi a
                // rendu courant
                mainView.LoadFilter();
                mainView.LoadRésumé();
                if (InstanceFilter != filtre)
                {
                    mainView.LoadListViews();
                }
            }
        }

        internal static void MainView_Export_Clicked(object sender, EventArgs e)
        {
            Xwt.SaveFileDialog dialog = new Xwt.SaveFileDialog("Exporter les séjours du filtre au format M0A");
            dialog.Filters.Add(new Xwt.FileDialogFilter("Tous les fichiers", "*.*"));
            if (dialog.Run())
            {
                var view = new ExportView(new ExportModel(instanceDAO, dialog.FileName));
                view.Run(mainView);
            }
        }

        internal static void MainView_BaseOption_Clicked(object sender, EventArgs e)
        {
            var view = new OptionBaseView();
            view.Load(new OptionBaseModel(instanceDAO));
            view.Run(mainView);
        }

        /// <summary>
        /// Runs the options dialog with no owner window, then tells the user the new base is empty.
        /// </summary>
        internal static void MainView_NewEmptyBase()
        {
            var view = new OptionBaseView();
            view.Load(new OptionBaseModel(instanceDAO));
            view.Run();
            QualiPmsiSSR.Views.MessageDialogXP.ShowMessage("Votre base de travail est vide. Vous pouvez, depuis le menu de la fenêtre principale (en haut à gauche), importer des séjours à partir d'un fichier RHS", null);
        }

        internal static void MainView_NewFilter_Clicked(object sender, EventArgs e)
        {
            // A new filter starts from an empty Filter, so every criterion is unset until the
            // dialog fills it.
            var view = new FilterView(new FilterModel(instanceDAO, new Filter(instanceDAO)));
            view.Run(mainView);
            // rafraîchissement des vues
            mainView.LoadFilter();
            mainView.LoadRésumé();
            mainView.LoadListViews();
        }

        internal static void MainView_ModifyFilter_Clicked(object sender, EventArgs e)
        {
            // The copy shares its Finess and Imports lists with the current filter;
            // FilterModel.ReadCheckedRows replaces those lists instead of editing them, so the
            // current filter is not changed.
            var view = new FilterView(new FilterModel(instanceDAO, InstanceFilter.Clone()));
            view.Run(mainView);
            // rafraîchissement des vues
            mainView.LoadFilter();
            mainView.LoadRésumé();
            mainView.LoadListViews();
        }

        internal static void OpenSejour(int finess, int numero, int annee = 0,int semaine = 0)
        {
            // annee and semaine default to 0 and are passed unchanged to SelectRHS.
            var view = new SejourView(new SejourModel(instanceDAO, finess, numero));
            view.SelectRHS(annee, semaine);
            view.Show();
        }

        internal static void MainView_MenuCreateDB_Clicked(object sender, EventArgs e)
        {
            // The window is only hidden, not disposed; setting mainView to null makes
            // ReloadMainView do nothing until Start builds a new window.
            mainView.Hide();
            mainView = null;
            new WelcomeView().Show();
        }

        internal static void MainView_AppOption_Clicked(object sender, EventArgs e)
        {
            OptionAppView view = new OptionAppView();
            view.Run(mainView);
        }

        internal static void CopyToClipboard(Xwt.ListViewColumnCollection columns, Xwt.IListDataSource listStore)
        {
            // Collects the column titles in display order and passes them to the string overload.
            string[] column_list = new string[columns.Count];
            for (int i = 0; i < columns.Count; i++)
            {
                column_list[i] = columns[i].Title;
            }
            CopyToClipboard(column_list, listStore);
        }

        internal static void CopyToClipboard(string[] columns, Xwt.IListDataSource listStore)
        {
            // A null store shows a warning and leaves the clipboard unchanged.
            if (listStore == null)
            {
                Views.MessageDialogXP.ShowWarning("Aucune ligne à copier.", null);
                return;
            }
            // The capacity is only a starting size; the builder grows if the text is longer.
            System.Text.StringBuilder str = new System.Text.StringBuilder(500000);
            foreach (var col in columns)
            {
                // Every title, the last one included, is followed by a tab, so each line ends with
                // a tab.
                str.Append(col + "\t");
            }
            str.AppendLine();
            for (int i = 0; i < listStore.RowCount; i++)
            {
                for (int j = 0; j < columns.Length; j++)
                {
                    // Values are read by column index j, so the titles must be in the same order
                    // as the store's fields; a null value would throw when ToString is called on
                    // it.
                    var val = listStore.GetValue(i, j).ToString();
                    switch (val)
                    {
                        // Booleans become text: False gives an empty cell and True gives "oui".
                        // For example the row (12, True, False) gives "12\toui\t\t".
                        case "False":
                            break;
                        case "True":
                            str.Append("oui");
                            break;
                        default:
                            str.Append(val);
                            break;
                    }
                    str.Append("\t");
                }
                str.AppendLine();
            }
            Xwt.Clipboard.SetData(str.ToString());
        }
	}
}
