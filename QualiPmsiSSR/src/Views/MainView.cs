/*
 * Builds and drives the application's main window: a notebook with a summary tab, patient, stay
 * and RHS grids, and a quality-control tab, under a menu bar. The summary labels and
 * per-hospitalisation-type boxes are filled by LoadRésumé from MainModel statistics. The patient
 * and stay grids are bound lazily on first mouse entry and rebound by LoadListViews after a filter
 * change. The RHS grid is filled only by its search button. Widgets live in fixed arrays indexed
 * by position, and those indices are the contract between the builders and the loaders. Most menu
 * actions are handed to the static Controller, while the filter menu is rebuilt from
 * Controller.InstanceFilter.
 */
using QualiPmsiSSR.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xwt;
using Xwt.Drawing;

namespace QualiPmsiSSR.Views
{
	/// <summary>
	/// Main window. It keeps a reference to the MainModel it was given and reads statistics, grid
	/// data and column descriptors from it on demand.
	/// </summary>
	public class MainView : Xwt.Window
	{
		private const string URL_BUG_TRACKER = "https://bugtracker.example/issues/new";
		/// <summary>
		/// Base title captured once in the constructor, so LoadFilter can append the filter name
		/// without piling up suffixes over repeated calls.
		/// </summary>
		private readonly string beginTitle;
		/// <summary>
		/// Tab container; tab positions are fixed by the constructor, and listSejourSelectRows
		/// relies on the stays tab being at index 2.
		/// </summary>
		private Notebook notebook;
		/// <summary>
		/// Three grids: index 0 patients, 1 stays, 2 RHS.
		/// </summary>
		private ListView[] listViews;
		private VBox boxResumeHospi;
		/// <summary>
		/// Source of every statistic, data source and column descriptor shown in this window.
		/// </summary>
		private MainModel model;
		/// <summary>
		/// Sex filter for the patient search: item 0 is empty, 1 is female, 2 is male.
		/// </summary>
		private ComboBox comboSexe;
		/// <summary>
		/// Twenty entries addressed by index: 0 postal code, 1 stay number, 5 to 18 the RHS search
		/// criteria, 19 birth date.
		/// </summary>
		private TextEntry[] textEntries;
		/// <summary>
		/// Twenty-two value labels placed by initializeResume and written by LoadRésumé. Index 0
		/// holds the total GMT amount, 1 to 4 the whole-base figures, and 5 to 21 the filtered
		/// figures.
		/// </summary>
		private Label[] labels;
		/// <summary>
		/// Kept as a field so LoadFilter can clear and refill its submenu after each filter change.
		/// </summary>
		private MenuItem menuFilter;

		public MainView(MainModel mainModel, QualityControlModel qualityControlModel)
		{
			this.notebook = new Notebook();
			// The array sizes here fix the indices used by every builder and loader below; a new
			// entry or label needs a larger array.
			this.listViews = new ListView[3];
			this.comboSexe = new ComboBox();
			this.textEntries = new TextEntry[20];
			this.labels = new Label[22];
			this.menuFilter = new MenuItem();
			this.model = mainModel;

			Icon = Program.Icon;
			Title = beginTitle = "QualiPMSI SSR  -  " + mainModel.BaseNomDatabase;
			// The window fills the primary screen minus a border. For example, a 1920 by 1080
			// screen gives a 1880 by 960 window placed at (20, 50).
			Width = Desktop.PrimaryScreen.Bounds.Size.Width - 40d;
			Height = Desktop.PrimaryScreen.Bounds.Size.Height - 120d;
			X = 20d;
			Y = 50d;
			PaddingBottom = PaddingLeft = PaddingRight = PaddingTop = 2d;

			// Closing the window goes through the same Controller handler as the Quitter menu
			// item.
			CloseRequested += Controller.MainView_CloseRequested;

			// Every label, entry and list view must exist before the initialize methods run,
			// because they pack these array elements rather than creating their own.
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i] = new Label();
			}
			for (int i = 0; i < textEntries.Length; i++)
			{
				this.textEntries[i] = new TextEntry();
				this.textEntries[i].MinHeight = 20d;
			}
			for (int i = 0; i < listViews.Length; i++)
			{
				this.listViews[i] = new ListView();
			}
			// Must run before LoadFilter, which fills the filter submenu created here.
			initializeMenu();
			VBox resumeExamen = initializeResume();
			// Initially empty box under the general summary, sharing its spacing; addInfoTypeHospi
			// fills it, and LoadRésumé clears it on every refresh.
			this.boxResumeHospi = new VBox()
			{
				Spacing = resumeExamen.Spacing,
				MarginTop = 0d
			};
			VBox vBoxResume = new VBox();
			vBoxResume.PackStart(resumeExamen);
			vBoxResume.PackStart(boxResumeHospi);

			// Icons are read from the icons folder under Program.Directory and scaled down for
			// display.
			ImageView hospitalImage = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "HospitalBuilding1.png")).Scale(0.4));
			ImageView questionnaireImage = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "Questionnaire.png")).Scale(0.5));
			hospitalImage.VerticalPlacement = WidgetPlacement.Start;
			questionnaireImage.HorizontalPlacement = questionnaireImage.HorizontalPlacement = WidgetPlacement.Center;
			hospitalImage.MarginTop = hospitalImage.MarginLeft = questionnaireImage.MarginLeft = hospitalImage.MarginRight = questionnaireImage.MarginRight = 20d;
			hospitalImage.MarginBottom = 40d;

			VBox vBoxImages = new VBox();
			vBoxImages.PackStart(hospitalImage);
			vBoxImages.PackStart(questionnaireImage);

			HBox hBoxResume = new HBox();
			hBoxResume.PackStart(vBoxImages);
			hBoxResume.PackStart(vBoxResume);

			// The order of these Add calls sets the tab indices: 0 summary, 1 patients, 2 stays, 3
			// RHS, 4 quality control.
			this.notebook.Add(hBoxResume, "          Résumé          ");
			this.notebook.Add(initializePatient(), "          Patients          ");
			this.notebook.Add(initializeSéjour(), "          Séjours          ");
			this.notebook.Add(initializeRHS(), "          RHS          ");
			this.notebook.Add(new QualityControlView(qualityControlModel), "          Contrôle qualité          ");
			this.notebook.TabOrientation = NotebookTabOrientation.Top;
			Content = notebook;
			// Filter menu and title first, then statistics. On an empty base, LoadRésumé disables
			// the notebook and hands over to Controller.MainView_NewEmptyBase.
			LoadFilter();
			LoadRésumé();
		}

		/// <summary>
		/// Initialisation du menu principal de la fenêtre
		/// </summary>
		private void initializeMenu()
		{
			// Builds four top-level menus: file, options, filter and help. The filter menu is left
			// empty here.
			Menu menu = new Menu();
			MenuItem menuFile = new MenuItem("Fichier");
			menuFile.SubMenu = new Menu();
			menu.Items.Add(menuFile);

			MenuItem menuBase = new MenuItem("Créer une nouvelle base de travail SSR");
			menuBase.Clicked += Controller.MainView_MenuCreateDB_Clicked;
			menuFile.SubMenu.Items.Add(menuBase);

			MenuItem menuRhs = new MenuItem("Importer un fichier RHS dans la base");
			menuFile.SubMenu.Items.Add(menuRhs);
			menuRhs.Clicked += Controller.MainView_Import_Clicked;

			MenuItem menuExport = new MenuItem("Exporter le filtre au format RHS");
			menuFile.SubMenu.Items.Add(menuExport);
			menuExport.Clicked += Controller.MainView_Export_Clicked;

			menuFile.SubMenu.Items.Add(new SeparatorMenuItem());

			MenuItem menuExit = new MenuItem("Quitter");
			// Quitting reuses the window's close handler, so both paths behave the same.
			menuExit.Clicked += Controller.MainView_CloseRequested;
			menuFile.SubMenu.Items.Add(menuExit);

			MenuItem menuOptions = new MenuItem("Options");
			menuOptions.SubMenu = new Menu();
			menu.Items.Add(menuOptions);

			MenuItem menuBaseOption = new MenuItem("Base de travail");
			menuBaseOption.Clicked += Controller.MainView_BaseOption_Clicked;
			menuOptions.SubMenu.Items.Add(menuBaseOption);

			MenuItem menuAppOption = new MenuItem("Application");
			menuAppOption.Clicked += Controller.MainView_AppOption_Clicked;
			menuOptions.SubMenu.Items.Add(menuAppOption);

			// The filter submenu is only created and labelled here; its items come from
			// LoadFilter, which runs after every filter change.
			menuFilter.SubMenu = new Menu();
			menuFilter.Label = "Filtre";
			menu.Items.Add(menuFilter);

			MenuItem menuHelp = new MenuItem("Aide");
			menuHelp.SubMenu = new Menu();
			menu.Items.Add(menuHelp);

			MenuItem menuAbout = new MenuItem("A propos...");
			menuAbout.Clicked += Controller.MainView_MenuAbout_Clicked;
			menuHelp.SubMenu.Items.Add(menuAbout);

			// Opens the bug-tracker address in the system's default handler; where the runtime
			// does not hand a URL to the desktop (Mono), xdg-open is given it.
			MenuItem menuBugReport = new MenuItem("Signaler un bug");
			menuBugReport.Clicked += delegate (object sender, EventArgs e)
			{
				try
				{
					Process.Start(URL_BUG_TRACKER);
				}
				catch (System.ComponentModel.Win32Exception)
				{
					Process.Start("xdg-open", URL_BUG_TRACKER);
				}
			};
			menuHelp.SubMenu.Items.Add(menuBugReport);
			// Installs the finished menu bar on the window.
			MainMenu = menu;
		}
		/// <summary>
		/// Ajoute les filtres dans le menu principal
		/// </summary>
		public void LoadFilter()
		{
			// The title changes only when the current filter has a name; otherwise it keeps
			// whatever it last showed.
			if (!string.IsNullOrEmpty(Controller.InstanceFilter.Name))
			{
				Title = beginTitle + "  -  Filtre: " + Controller.InstanceFilter.Name;
			}
			// Read once and used for both the delete item and the separator. This keeps the two
			// decisions consistent within one rebuild.
			string[] otherFilters = Controller.InstanceFilter.GetOtherFilters();
			// Clearing first lets this method run after each filter change without duplicating
			// items. For example, with current filter A and others B and C the menu becomes:
			// modify, delete, new, separator, B, C.
			menuFilter.SubMenu.Items.Clear();
			MenuItem menuModify = new MenuItem("Modifier le filtre actuel");
			menuModify.Clicked += Controller.MainView_ModifyFilter_Clicked;
			menuFilter.SubMenu.Items.Add(menuModify);
			// Deletion is offered only when other filters exist, so the current filter is never
			// the last one. menuDelete_Clicked checks the same rule again.
			if (otherFilters.Length > 0)
			{
				MenuItem menuDelete = new MenuItem("Supprimer le filtre actuel");
				menuDelete.Clicked += this.menuDelete_Clicked;
				menuFilter.SubMenu.Items.Add(menuDelete);
			}
			MenuItem menuNew = new MenuItem("Nouveau filtre");
			menuNew.Clicked += Controller.MainView_NewFilter_Clicked;
			menuFilter.SubMenu.Items.Add(menuNew);
			// The separator appears only when at least one other filter will be listed under it.
			if (otherFilters.Length > 0)
			{
				menuFilter.SubMenu.Items.Add(new SeparatorMenuItem());
			}
			// Each item's label is the filter name. menuChange_Clicked loads the filter back from
			// that label, so the two must stay identical.
			foreach (string current in otherFilters)
			{
				MenuItem menu = new MenuItem(current);
				menuFilter.SubMenu.Items.Add(menu);
				menu.Clicked += this.menuChange_Clicked;
			}
		}
		/// <summary>
		/// Suppression du filtre
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuDelete_Clicked(object sender, EventArgs e)
		{
			// The filter list is read again at click time rather than trusting the state from when
			// the menu was built.
			if (Controller.InstanceFilter.GetOtherFilters().Length == 0)
			{
				MessageDialogXP.ShowError("Impossible de supprimer le dernier filtre car vous devez toujours en utiliser un", null);
				return;
			}
			// Nothing is deleted unless the user confirms in the dialog.
			if (MessageDialogXP.Confirm("Voulez-vous vraiment supprimer le filtre: " + Controller.InstanceFilter.Name, null))
			{
				// Deletes the current filter, loads with an empty name, then rebuilds the menu,
				// statistics and grids in that order, so each view reflects the newly loaded
				// filter.
				Controller.InstanceFilter.DeleteMe();
				Controller.InstanceFilter.Load("");
				LoadFilter();
				LoadRésumé();
				LoadListViews();
			}
		}
		/// <summary>
		/// Change de filtre
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuChange_Clicked(object sender, EventArgs e)
		{
			// The sender is the clicked filter item, whose label is the filter name passed to
			// Load.
			MenuItem menu = (MenuItem)sender;
			Controller.InstanceFilter.Load(menu.Label);
			// Same refresh sequence as after a deletion: menu and title, then statistics, then
			// grids.
			LoadFilter();
			LoadRésumé();
			LoadListViews();
		}
		/// <summary>
		/// Met à jour les différentes grilles d'informations
		/// </summary>
		public void LoadListViews()
		{
			// Columns are cleared before each bind because the bind methods append columns.
			// Without the clear, every refresh would add a duplicate set. Both grids are bound
			// here even if their tabs were never visited.
			listViews[0].Columns.Clear();
			bindListViewPatient();
			listViews[1].Columns.Clear();
			bindListViewSéjour();
		}
		/// <summary>
		/// Met à jour les indicateurs
		/// </summary>
		public void LoadRésumé()
		{
			// Re-enabled on every call; it is disabled again below only when the base holds no
			// stay.
			notebook.Sensitive = true;
			// addInfoTypeHospi only appends, so the previous per-type sections must be removed
			// first.
			boxResumeHospi.Clear();
			// Must run before any of the model's Base, Filtre or Recette properties below are
			// read.
			model.LoadStat();

			labels[2].Text = this.model.BaseNbSejour.ToString();
			labels[3].Text = this.model.BaseNbRhs.ToString();

			// With zero stays only the two totals are refreshed. The other labels keep their
			// previous text, no per-type section is built, and control goes to
			// Controller.MainView_NewEmptyBase.
			if (this.model.BaseNbSejour == 0)
			{
				notebook.Sensitive = false;
				Controller.MainView_NewEmptyBase();
				return;
			}
			// FINESS values are joined with commas and no spaces; for example, two establishments
			// show as "x,y".
			labels[1].Text = string.Join(",", this.model.BaseFiness);
			labels[4].Text = this.model.BasePremierRhs.ToShortDateString() + " - " + this.model.BaseDernierRhs.ToShortDateString();
			labels[5].Text = this.model.FiltreNbSejour.ToString();
			labels[6].Text = this.model.FiltreNombreRhs.ToString();
			// The error count is appended only when positive. For example, 120 RHS with 3 in error
			// show as "120 dont 3 en erreur".
			if (this.model.FiltreNombreRhsErrone > 0)
			{
				labels[6].Text = labels[6].Text + " dont " + this.model.FiltreNombreRhsErrone.ToString() + " en erreur";
			}
			labels[7].Text = this.model.FiltrePremierRhs.ToShortDateString() + " - " + this.model.FiltreDernierRhs.ToShortDateString();
			labels[8].Text = this.model.RecetteGmtDzf.ToString();
			// C0 formats the amount as currency with no decimals, using the current culture.
			labels[9].Text = string.Format("{0:C0}", this.model.RecetteTarifDzf);
			labels[10].Text = this.model.RecetteGmtDzh.ToString();
			labels[11].Text = string.Format("{0:C0}", this.model.RecetteTarifDzh);
			labels[12].Text = this.model.RecetteGmtDzb.ToString();
			labels[13].Text = string.Format("{0:C0}", this.model.RecetteTarifDzb);
			labels[14].Text = this.model.RecetteNbGmeZeroJour.ToString();
			labels[15].Text = string.Format("{0:C0}", this.model.RecetteTarifGmeZeroJour);
			labels[16].Text = this.model.RecetteNbGmeNiveau1.ToString();
			labels[17].Text = string.Format("{0:C0}", this.model.RecetteTarifGmeNiveau1);
			labels[18].Text = this.model.RecetteNbGmeNiveau2.ToString();
			labels[19].Text = string.Format("{0:C0}", this.model.RecetteTarifGmeNiveau2);
			labels[20].Text = this.model.RecetteGmeSansGmtCorrespondant.ToString();
			labels[21].Text = this.model.RecetteTotalGmtFacture.ToString();
			// labels[0] is the amount placed at the end of the last summary row, after the count
			// in labels[21].
			labels[0].Text = string.Format("{0:C0}", this.model.RecetteTarifTotalGmt);

			// Hospitalisation types 1 to 4 are queried in turn. A section is added only for a type
			// with at least one patient, so an absent type leaves no empty block.
			InfosStat infosStat = this.model.GetTypeHospiStats(1);
			if (infosStat.NbPatient > 0)
			{
				addInfoTypeHospi(infosStat, "Hospitalisations complètes");
			}
			infosStat = this.model.GetTypeHospiStats(2);
			if (infosStat.NbPatient > 0)
			{
				addInfoTypeHospi(infosStat, "Hospitalisations partielles de jour");
			}
			infosStat = this.model.GetTypeHospiStats(3);
			if (infosStat.NbPatient > 0)
			{
				addInfoTypeHospi(infosStat, "Hospitalisations partielles de nuit");
			}
			infosStat = this.model.GetTypeHospiStats(4);
			if (infosStat.NbPatient > 0)
			{
				addInfoTypeHospi(infosStat, "Séances");
			}
		}
		/// <summary>
		/// Met à jour la boite d'informations sur le type d'hospitalisation
		/// </summary>
		/// <param name="stat">Statistiques au sujet du type d'hospitalisation</param>
		/// <param name="title">Le titre à ajouter</param>
		private void addInfoTypeHospi(InfosStat stat, string title)
		{
			// Appends a title and five rows to boxResumeHospi. The caller is responsible for
			// clearing that box first.
			Label titleLabel = new Label();
			titleLabel.TextColor = Colors.Blue;
			titleLabel.Markup = "<b>" + title + "</b>";
			titleLabel.MarginTop = 9d;

			HBox hBoxPatient = new HBox();
			Label labelPatient = new Label("Nombre de patients");
			Label labelResultPatient = new Label(stat.NbPatient.ToString());
			hBoxPatient.PackStart(labelPatient);
			hBoxPatient.PackStart(labelResultPatient);
			hBoxPatient.MouseExited += hBox_OnMouseExited;
			hBoxPatient.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxSejour = new HBox();
			Label labelSejour = new Label("Nombre de séjours");
			Label labelResultSejour = new Label(stat.NbSejour.ToString());
			Label labelTarifSejour = new Label(stat.TarifSejour.ToString("C0"));
			hBoxSejour.PackStart(labelSejour);
			hBoxSejour.PackStart(labelResultSejour);
			hBoxSejour.PackStart(labelTarifSejour);
			hBoxSejour.MouseExited += hBox_OnMouseExited;
			hBoxSejour.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxSejourFini = new HBox();
			Label labelSejourFini = new Label("Nombre de séjours terminés");
			Label labelResultSejourFini = new Label(stat.NbSejourFini.ToString());
			Label labelTarifSejourFini = new Label(stat.TarifSejourFini.ToString("C0"));
			hBoxSejourFini.PackStart(labelSejourFini);
			hBoxSejourFini.PackStart(labelResultSejourFini);
			hBoxSejourFini.PackStart(labelTarifSejourFini);
			hBoxSejourFini.MouseExited += hBox_OnMouseExited;
			hBoxSejourFini.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxRHS = new HBox();
			Label labelRHS = new Label("Nombre de RHS");
			Label labelResultRHS = new Label(stat.NbRHS.ToString());
			hBoxRHS.PackStart(labelRHS);
			hBoxRHS.PackStart(labelResultRHS);
			hBoxRHS.MouseExited += hBox_OnMouseExited;
			hBoxRHS.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxJour = new HBox();
			Label labelJour = new Label("Nombre de journées de présence");
			Label labelResultJour = new Label(stat.NbJour.ToString());
			hBoxJour.PackStart(labelJour);
			hBoxJour.PackStart(labelResultJour);
			hBoxJour.MouseExited += hBox_OnMouseExited;
			hBoxJour.MouseEntered += hBox_OnMouseEntered;

			// The same 350 and 200 widths as initializeResume keep these rows aligned with the
			// general summary.
			labelPatient.MinWidth = labelSejour.MinWidth = labelSejourFini.MinWidth = labelRHS.MinWidth = labelJour.MinWidth = 350d;
			labelPatient.MarginLeft = labelSejour.MarginLeft = labelSejourFini.MarginLeft = labelRHS.MarginLeft = labelJour.MarginLeft = 10d;
			// Only the two rows that carry an amount get a fixed-width count, so their amounts
			// line up.
			labelResultSejour.MinWidth = labelResultSejourFini.MinWidth = 200d;

			this.boxResumeHospi.PackStart(titleLabel);
			this.boxResumeHospi.PackStart(hBoxPatient);
			this.boxResumeHospi.PackStart(hBoxSejour);
			this.boxResumeHospi.PackStart(hBoxSejourFini);
			this.boxResumeHospi.PackStart(hBoxRHS);
			this.boxResumeHospi.PackStart(hBoxJour);
		}
		/// <summary>
		/// Crée la boite d'informations générales
		/// </summary>
		/// <returns></returns>
		private VBox initializeResume()
		{
			// Builds the static part of the summary. Each row pairs a fixed caption with one or
			// two labels from the labels array, which LoadRésumé later fills by index.
			Label labelIndic1 = new Label();
			labelIndic1.TextColor = Colors.Blue;
			labelIndic1.Markup = "<b>Informations sur toute la base de travail</b>";
			labelIndic1.MarginTop = 10d;

			HBox hBoxIndic111 = new HBox();
			Label lab_indic_111 = new Label("FINESS établissement(s)");
			hBoxIndic111.PackStart(lab_indic_111);
			hBoxIndic111.PackStart(labels[1]);
			hBoxIndic111.MouseExited += hBox_OnMouseExited;
			hBoxIndic111.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic112 = new HBox();
			Label lab_indic_112 = new Label("Nombre total de séjours");
			hBoxIndic112.PackStart(lab_indic_112);
			hBoxIndic112.PackStart(labels[2]);
			hBoxIndic112.MouseExited += hBox_OnMouseExited;
			hBoxIndic112.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic113 = new HBox();
			Label lab_indic_113 = new Label("Nombre total de RHS");
			hBoxIndic113.PackStart(lab_indic_113);
			hBoxIndic113.PackStart(labels[3]);
			hBoxIndic113.MouseExited += hBox_OnMouseExited;
			hBoxIndic113.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic114 = new HBox();
			Label lab_indic_114 = new Label("Période de sortie des RHS");
			hBoxIndic114.PackStart(lab_indic_114);
			hBoxIndic114.PackStart(labels[4]);
			hBoxIndic114.MouseExited += hBox_OnMouseExited;
			hBoxIndic114.MouseEntered += hBox_OnMouseEntered;

			Label labelIndic2 = new Label();
			labelIndic2.Markup = "<b>Informations sur les séjours sélectionnés (filtre)</b>";
			labelIndic2.TextColor = Colors.Blue;
			labelIndic2.MarginTop = 30d;

			HBox hBoxIndic121 = new HBox();
			Label lab_indic_121 = new Label("Nombre de séjours");
			hBoxIndic121.PackStart(lab_indic_121);
			hBoxIndic121.PackStart(labels[5]);
			hBoxIndic121.MouseExited += hBox_OnMouseExited;
			hBoxIndic121.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic122 = new HBox();
			Label lab_indic_122 = new Label("Nombre de RHS");
			hBoxIndic122.PackStart(lab_indic_122);
			hBoxIndic122.PackStart(labels[6]);
			hBoxIndic122.MouseExited += hBox_OnMouseExited;
			hBoxIndic122.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic123 = new HBox();
			Label lab_indic_123 = new Label("Période de sortie des RHS");
			hBoxIndic123.PackStart(lab_indic_123);
			hBoxIndic123.PackStart(labels[7]);
			hBoxIndic123.MouseExited += hBox_OnMouseExited;
			hBoxIndic123.MouseEntered += hBox_OnMouseEntered;

			// Rows from here on hold a count label followed by an amount label: 8 and 9, 10 and
			// 11, and so on.
			HBox hBoxIndic124 = new HBox();
			Label lab_indic_124 = new Label("GMT dans la zone forfaitaire");
			hBoxIndic124.PackStart(lab_indic_124);
			hBoxIndic124.PackStart(labels[8]);
			hBoxIndic124.PackStart(labels[9]);
			hBoxIndic124.MouseExited += hBox_OnMouseExited;
			hBoxIndic124.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic125 = new HBox();
			Label lab_indic_125 = new Label("GMT dans la zone haute");
			hBoxIndic125.PackStart(lab_indic_125);
			hBoxIndic125.PackStart(labels[10]);
			hBoxIndic125.PackStart(labels[11]);
			hBoxIndic125.MouseExited += hBox_OnMouseExited;
			hBoxIndic125.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic126 = new HBox();
			Label lab_indic_126 = new Label("GMT dans la zone basse");
			hBoxIndic126.PackStart(lab_indic_126);
			hBoxIndic126.PackStart(labels[12]);
			hBoxIndic126.PackStart(labels[13]);
			hBoxIndic126.MouseExited += hBox_OnMouseExited;
			hBoxIndic126.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic127 = new HBox();
			Label lab_indic_127 = new Label("GME zéro jour");
			hBoxIndic127.PackStart(lab_indic_127);
			hBoxIndic127.PackStart(labels[14]);
			hBoxIndic127.PackStart(labels[15]);
			hBoxIndic127.MouseExited += hBox_OnMouseExited;
			hBoxIndic127.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic128 = new HBox();
			Label lab_indic_128 = new Label("GME niveau 1");
			hBoxIndic128.PackStart(lab_indic_128);
			hBoxIndic128.PackStart(labels[16]);
			hBoxIndic128.PackStart(labels[17]);
			hBoxIndic128.MouseExited += hBox_OnMouseExited;
			hBoxIndic128.MouseEntered += hBox_OnMouseEntered;

			HBox hBoxIndic129 = new HBox();
			Label lab_indic_129 = new Label("GME niveau 2");
			hBoxIndic129.PackStart(lab_indic_129);
			hBoxIndic129.PackStart(labels[18]);
			hBoxIndic129.PackStart(labels[19]);
			hBoxIndic129.MouseExited += hBox_OnMouseExited;
			hBoxIndic129.MouseEntered += hBox_OnMouseEntered;

			// This row shows a count only, with no amount label.
			HBox hBoxIndic1210 = new HBox();
			Label lab_indic_1210 = new Label("GME sans GMT correspondant");
			hBoxIndic1210.PackStart(lab_indic_1210);
			hBoxIndic1210.PackStart(labels[20]);
			hBoxIndic1210.MouseExited += hBox_OnMouseExited;
			hBoxIndic1210.MouseEntered += hBox_OnMouseEntered;

			// The total row pairs count labels[21] with amount labels[0].
			HBox hBoxIndic1211 = new HBox();
			Label lab_indic_1211 = new Label("Total GMT facturés");
			hBoxIndic1211.PackStart(lab_indic_1211);
			hBoxIndic1211.PackStart(labels[21]);
			hBoxIndic1211.PackStart(labels[0]);
			hBoxIndic1211.MouseExited += hBox_OnMouseExited;
			hBoxIndic1211.MouseEntered += hBox_OnMouseEntered;

			// A 10-point left margin and 350-point minimum width on every caption align the value
			// columns across all rows.
			lab_indic_111.MarginLeft = lab_indic_112.MarginLeft = lab_indic_113.MarginLeft = lab_indic_114.MarginLeft = lab_indic_121.MarginLeft = lab_indic_122.MarginLeft = lab_indic_123.MarginLeft = lab_indic_124.MarginLeft = lab_indic_125.MarginLeft = lab_indic_126.MarginLeft = lab_indic_127.MarginLeft = lab_indic_128.MarginLeft = lab_indic_129.MarginLeft = lab_indic_1210.MarginLeft = lab_indic_1211.MarginLeft = 10d;
			lab_indic_111.MinWidth = lab_indic_112.MinWidth = lab_indic_113.MinWidth = lab_indic_114.MinWidth = lab_indic_121.MinWidth = lab_indic_122.MinWidth = lab_indic_123.MinWidth = lab_indic_124.MinWidth = lab_indic_125.MinWidth = lab_indic_126.MinWidth = lab_indic_127.MinWidth = lab_indic_128.MinWidth = lab_indic_129.MinWidth = lab_indic_1210.MinWidth = lab_indic_1211.MinWidth = 350d;
			// Each count that is followed by an amount gets a 200-point minimum width, so the
			// amounts form a column.
			labels[8].MinWidth = labels[10].MinWidth = labels[12].MinWidth = labels[14].MinWidth = labels[16].MinWidth = labels[18].MinWidth = labels[21].MinWidth = 200d;
			VBox result = new VBox();
			// This spacing is copied into boxResumeHospi by the constructor.
			result.Spacing = 2;
			result.MarginBottom = 0;
			result.PackStart(labelIndic1);
			result.PackStart(hBoxIndic111);
			result.PackStart(hBoxIndic112);
			result.PackStart(hBoxIndic113);
			result.PackStart(hBoxIndic114);
			result.PackStart(labelIndic2);
			result.PackStart(hBoxIndic121);
			result.PackStart(hBoxIndic122);
			result.PackStart(hBoxIndic123);
			result.PackStart(hBoxIndic124);
			result.PackStart(hBoxIndic125);
			result.PackStart(hBoxIndic126);
			result.PackStart(hBoxIndic127);
			result.PackStart(hBoxIndic128);
			result.PackStart(hBoxIndic129);
			result.PackStart(hBoxIndic1210);
			result.PackStart(hBoxIndic1211);
			return result;
		}
		/// <summary>
		/// Initialisation de l'onglet patient
		/// </summary>
		/// <returns></returns>
		private VBox initializePatient()
		{
			//ListView
			listViews[0].HeadersVisible = true;
			listViews[0].GridLinesVisible = GridLines.Both;
			// Activating a patient row switches to the stays tab and selects that patient's stays.
			listViews[0].RowActivated += listPatient_RowDoubleClick;

			//filtre
			Label lab_sexe = new Label("Sexe :");
			comboSexe.MinWidth = 80d;
			// The empty first item is index 0, which the patient search rejects as "no sex
			// chosen".
			comboSexe.Items.Add("");
			comboSexe.Items.Add("♀ Féminin");
			comboSexe.Items.Add("♂ Masculin");

			Label lab_cp = new Label("Code Postal :");
			Label lab_ddn = new Label("Date de naissance :");
			Button buttonSearch = new Button("Rechercher");
			Button buttonCopy = new Button("Copier toutes les lignes pour Excel");

			// Birth-date entry. Its LostFocus handler turns eight typed characters into
			// JJ/MM/AAAA.
			textEntries[19].PlaceholderText = "JJ/MM/AAAA";
			textEntries[19].LostFocus += textDateNaissance_LostFocus;
			comboSexe.MarginRight = textEntries[0].MarginRight = 20d;

			ImageView imageView3 = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "GenderFemaleBody.png")).Scale(0.1));
			ImageView imageView4 = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "GenderMaleBody.png")).Scale(0.1));
			imageView3.MarginLeft = 9d;
			imageView4.MarginRight = 20d;

			HBox hBox = new HBox();
			hBox.PackStart(imageView3);
			hBox.PackStart(imageView4);
			hBox.PackStart(lab_sexe);
			hBox.PackStart(comboSexe);
			hBox.PackStart(lab_ddn);
			hBox.PackStart(textEntries[19]);
			hBox.PackStart(lab_cp);
			hBox.PackStart(textEntries[0]);
			hBox.PackStart(buttonSearch);
			hBox.PackEnd(buttonCopy);

			VBox vBox = new VBox();
			vBox.PackStart(hBox);
			vBox.PackStart(this.listViews[0], true);

			// The grid is bound lazily, the first time the mouse enters the tab's content.
			vBox.MouseEntered += onEnteredPatient;
			buttonSearch.Clicked += buttonSearchPatient_Clicked;
			buttonCopy.Clicked += delegate (object sender, EventArgs e)
			{
				// Copies whatever columns and data source the patient grid holds at the moment of
				// the click.
				Controller.CopyToClipboard(listViews[0].Columns, listViews[0].DataSource);
			};
			return vBox;
		}
		/// <summary>
		/// Formatage de la date saisie en JJMMAAAA
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textDateNaissance_LostFocus(object sender, EventArgs e)
		{
			TextEntry textEntry = (TextEntry)sender;
			// Only a text of exactly 8 characters is reformatted; for example, "05031962" becomes
			// "05/03/1962". Any other length, including an already formatted 10-character date, is
			// left unchanged. The characters are not checked to be digits.
			if (textEntry.Text.Length == 8)
			{
				string day = textEntry.Text.Substring(0, 2);
				string month = textEntry.Text.Substring(2, 2);
				string year = textEntry.Text.Substring(4, 4);
				textEntry.Text = day + "/" + month + "/" + year;
			}
		}
		/// <summary>
		/// passe à la recherche du séjour d'un patient à 2 clics
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listPatient_RowDoubleClick(object sender, ListViewRowEventArgs e)
		{
			ListView listView = (ListView)sender;
			// The wait cursor is shown while the stays grid is searched.
			listView.Cursor = CursorType.Wait;
			// Reads postal code, sex and birth date from the selected patient row, using the
			// model's column indices, and passes them on as match keys.
			listSejourSelectRows(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnPatientCodePostal.Index).ToString(), Convert.ToChar(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnPatientSexe.Index)), listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnPatientDateNaiss.Index).ToString());
			listView.Cursor = CursorType.Arrow;
		}
		/// <summary>
		/// List des séjours en rapport avec le patient
		/// </summary>
		/// <param name="codePostal"></param>
		/// <param name="sexe"></param>
		/// <param name="dateNaissance"></param>
		private void listSejourSelectRows(string codePostal, char sexe, string dateNaissance)
		{
			// Switches to the stays tab and makes sure its grid is bound, since that tab may never
			// have received a mouse entry.
			notebook.CurrentTabIndex = 2;
			onEnteredSéjour();
			listViews[1].UnselectAll();
			int indexCodePostal = model.ColumnSejourCodePostal.Index;
			int indexSexe = model.ColumnSejourSexe.Index;
			int indexDateNaissance = model.ColumnSejourDateNaissance.Index;
			// Every matching row is selected, which the grid's multiple selection mode allows. The
			// view ends scrolled to the last match. Birth date and postal code are compared as
			// strings, so both grids must format them the same way.
			for (int i = 0; i < listViews[1].DataSource.RowCount; i++)
			{
				if (listViews[1].DataSource.GetValue(i, indexDateNaissance).ToString() == dateNaissance && listViews[1].DataSource.GetValue(i, indexCodePostal).ToString() == codePostal && Convert.ToChar(listViews[1].DataSource.GetValue(i, indexSexe)) == sexe)
				{
					listViews[1].ScrollToRow(i);
					listViews[1].SelectRow(i);
				}
			}
			this.listViews[1].SetFocus();
		}
		/// <summary>
		/// Rechercher une ligne
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonSearchPatient_Clicked(object sender, EventArgs e)
		{
			// Only the sex choice and a 5-character postal code are required. The birth date is
			// compared as typed, after any LostFocus reformatting.
			if (this.comboSexe.SelectedIndex < 1 || this.textEntries[0].Text.Length != 5)
			{
				MessageDialogXP.ShowWarning("Tous les champs doivent être renseignés", null);
				return;
			}
			int indexCodePostal = model.ColumnPatientCodePostal.Index;
			int indexSexe = model.ColumnPatientSexe.Index;
			int indexDateNaissance = model.ColumnPatientDateNaiss.Index;
			string text = textEntries[19].Text;
			for (int i = 0; i < listViews[0].DataSource.RowCount; i++)
			{
				// Sex is matched by first character: the cell's first character against the first
				// character of the chosen combo item, which is its symbol. The loop stops at the
				// first matching row, so only one row is selected.
				if (Convert.ToString(this.listViews[0].DataSource.GetValue(i, indexDateNaissance)) == text && this.listViews[0].DataSource.GetValue(i, indexSexe).ToString()[0] == this.comboSexe.SelectedText[0] && Convert.ToString(this.listViews[0].DataSource.GetValue(i, indexCodePostal)) == this.textEntries[0].Text)
				{
					this.listViews[0].UnselectAll();
					this.listViews[0].ScrollToRow(i);
					this.listViews[0].SelectRow(i);
					this.listViews[0].SetFocus();
					return;
				}
			}
			MessageDialogXP.ShowWarning("Aucun résultat trouvé", null);
		}
		/// <summary>
		/// Si le source des données patients est null, on construit les données
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onEnteredPatient(object sender, EventArgs e)
		{
			// Binds only when the grid has no data source yet. After that, only LoadListViews
			// rebinds it.
			if (this.listViews[0].DataSource == null)
			{
				this.bindListViewPatient();
			}
		}
		/// <summary>
		/// Construction des données des patients
		/// </summary>
		private void bindListViewPatient()
		{
			// The data source is set before the columns. Columns are appended, so a rebind must be
			// preceded by Columns.Clear, as in LoadListViews.
			this.listViews[0].DataSource = this.model.GetPatient();
			this.listViews[0].Columns.Add(" Code postal ", this.model.ColumnPatientCodePostal);
			this.listViews[0].Columns.Add(" Sexe ", this.model.ColumnPatientSexe);
			this.listViews[0].Columns.Add(" Date naissance ", this.model.ColumnPatientDateNaiss);
			this.listViews[0].Columns.Add("  Age  ", this.model.ColumnPatientAge);
			this.listViews[0].Columns.Add("    Type hospi.    ", this.model.ColumnPatientTypeHospi);
			this.listViews[0].Columns.Add(" Nb séjours ", this.model.ColumnPatientNbSejour);
			this.listViews[0].Columns.Add(" Nb RHS ", this.model.ColumnPatientNbRhs);
			this.listViews[0].Columns.Add(" Nb jours ", this.model.ColumnPatientNbJours);
			this.listViews[0].Columns.Add(" 1er date entrée ", this.model.ColumnPatientDateEntre);
			this.listViews[0].Columns.Add(" Dernière date sortie ", this.model.ColumnPatientDateSortie);
			this.listViews[0].Columns.Add(" Intervention chir. ", this.model.ColumnPatientIntervChir);
			this.listViews[0].Columns.Add(" Projet thérapeutique ", this.model.ColumnPatientProjetTherap);
		}
		/// <summary>
		/// Initialisation de l'onglet séjour
		/// </summary>
		/// <returns></returns>
		private VBox initializeSéjour()
		{
			// Builds the stays tab: a number search bar above a multi-select grid that opens a
			// stay on double click.
			ImageView imageView1 = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "CaduceusStarBlue.png")).Scale(0.11));
			imageView1.MarginLeft = 9d;
			imageView1.MarginRight = 20d;
			// Replaces the entry that the constructor created at index 1 with a fresh one.
			this.textEntries[1] = new TextEntry();
			Label lab_num = new Label("Numéro de séjour ou administratif :");
			Button button_copier_tout = new Button("Copier toutes les lignes pour Excel");
			button_copier_tout.Clicked += delegate (object sender, EventArgs e)
			{
				Controller.CopyToClipboard(this.listViews[1].Columns, this.listViews[1].DataSource);
			};
			Button button_num = new Button("Rechercher");
			button_num.MarginLeft = 20d;
			button_num.Clicked += rechercherSéjour;
			HBox hBoxfiltre = new HBox();
			hBoxfiltre.PackStart(imageView1);
			hBoxfiltre.PackStart(lab_num);
			hBoxfiltre.PackStart(this.textEntries[1]);
			hBoxfiltre.PackStart(button_num);
			hBoxfiltre.PackEnd(button_copier_tout);
			this.listViews[1].HeadersVisible = true;
			this.listViews[1].GridLinesVisible = GridLines.Both;
			// Multiple selection lets listSejourSelectRows highlight every stay of a patient at
			// once.
			this.listViews[1].SelectionMode = SelectionMode.Multiple;
			this.listViews[1].TooltipText = "Double clic pour ouvrir un séjour";
			this.listViews[1].RowActivated += listSejour_RowDoubleClick;
			VBox hBox = new VBox();
			hBox.PackStart(hBoxfiltre);
			hBox.PackStart(this.listViews[1], true);
			hBox.MouseEntered += this.onEnteredSéjour;
			return hBox;
		}
		/// <summary>
		/// Recherche d'un séjour
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rechercherSéjour(object sender, EventArgs e)
		{
			// A row matches when either the stay number or the administrative number equals the
			// typed text exactly as a string. Only the first match is selected; with no match a
			// warning is shown.
			int indexNum = this.model.ColumnSejourNum.Index;
			int indexNumAdmin = this.model.ColumnSejourNumAdmin.Index;
			for (int i = 0; i < this.listViews[1].DataSource.RowCount; i++)
			{
				if (this.listViews[1].DataSource.GetValue(i, indexNum).ToString() == this.textEntries[1].Text || this.listViews[1].DataSource.GetValue(i, indexNumAdmin).ToString() == this.textEntries[1].Text)
				{
					this.listViews[1].UnselectAll();
					this.listViews[1].ScrollToRow(i);
					this.listViews[1].SelectRow(i);
					this.listViews[1].SetFocus();
					return;
				}
			}
			MessageDialogXP.ShowWarning("Aucun résultat ne correspond à votre recherche", null);
		}
		/// <summary>
		/// Si le source des données séjours est null, on construit les données
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onEnteredSéjour(object sender = null, EventArgs e = null)
		{
			if (this.listViews[1].DataSource == null)
			{
				this.bindListViewSéjour();
			}
		}
		/// <summary>
		/// Construction des séjours
		/// </summary>
		private void bindListViewSéjour()
		{
			// Same pattern as bindListViewPatient: data first, then appended columns whose Index
			// values the searches rely on.
			this.listViews[1].DataSource = this.model.GetSejours();
			this.listViews[1].Columns.Add("FINESS", this.model.ColumnSejourFiness);
			this.listViews[1].Columns.Add(" N° séjour ", this.model.ColumnSejourNum);
			this.listViews[1].Columns.Add("N° admin.", this.model.ColumnSejourNumAdmin);
			this.listViews[1].Columns.Add(" Sexe ", this.model.ColumnSejourSexe);
			this.listViews[1].Columns.Add(" Date naissance ", this.model.ColumnSejourDateNaissance);
			this.listViews[1].Columns.Add(" Code postal ", this.model.ColumnSejourCodePostal);
			this.listViews[1].Columns.Add(" Type hosp. ", this.model.ColumnSejourType);
			this.listViews[1].Columns.Add("Date début", this.model.ColumnSejourDateDebut);
			this.listViews[1].Columns.Add("Date fin", this.model.ColumnSejourDateFin);
			this.listViews[1].Columns.Add(" Nb RHS ", this.model.ColumnSejourNbRHS);
			this.listViews[1].Columns.Add(" Nb jour ", this.model.ColumnSejourNbJour);
			this.listViews[1].Columns.Add("Prix", this.model.ColumnSejourPrix);
			this.listViews[1].Columns.Add("GME", this.model.ColumnSejourGME);
			this.listViews[1].Columns.Add("GMT", this.model.ColumnSejourGMT);
			this.listViews[1].Columns.Add("Libellé", this.model.ColumnSejourLib);
		}
		/// <summary>
		/// Initialisation de l'onglet RHS
		/// </summary>
		/// <returns></returns>
		private VBox initializeRHS()
		{
			ImageView imageView = new ImageView(Image.FromFile(System.IO.Path.Combine(Program.Directory, "icons", "CalendarPeriod.png")).Scale(0.25));
			imageView.MarginLeft = imageView.MarginRight = 9d;
			// The fourteen RHS criteria use entries 5 to 18. buttonSearchRhs reads them by these
			// same indices.
			this.textEntries[5].PlaceholderText = "Numéro séjour";
			this.textEntries[6].PlaceholderText = "Année";
			this.textEntries[7].PlaceholderText = "Semaine";
			this.textEntries[8].PlaceholderText = "GME";
			this.textEntries[9].PlaceholderText = "GMT";
			this.textEntries[10].PlaceholderText = "UM";
			this.textEntries[11].PlaceholderText = "Type autorisation";
			this.textEntries[12].PlaceholderText = "Mode Entré";
			this.textEntries[13].PlaceholderText = "Provenance";
			this.textEntries[14].PlaceholderText = "Mode Sortie";
			this.textEntries[15].PlaceholderText = "Destination";
			this.textEntries[16].PlaceholderText = "FPP";
			this.textEntries[17].PlaceholderText = "MMP";
			this.textEntries[18].PlaceholderText = "AE";
			// The criteria sit in a grid of seven columns and two rows. The first two numbers of
			// each Add are its column and row.
			Table table = new Table();
			table.Add(this.textEntries[5], 0, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[6], 1, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[7], 2, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[8], 3, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[9], 4, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[10], 5, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[11], 6, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[12], 0, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[13], 1, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[14], 2, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[15], 3, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[16], 4, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[17], 5, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			table.Add(this.textEntries[18], 6, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1.0, -1.0, -1.0, -1.0, -1.0);
			Button buttonFiltre = new Button("Rechercher dans toute la base");
			buttonFiltre.Clicked += this.buttonSearchRhs_Clicked;
			Button button_copier_tout = new Button("Copier les lignes pour Excel");
			button_copier_tout.Clicked += delegate (object sender, EventArgs e)
			{
				Controller.CopyToClipboard(this.listViews[2].Columns, this.listViews[2].DataSource);
			};
			VBox vBox = new VBox();
			vBox.PackStart(buttonFiltre);
			vBox.PackStart(button_copier_tout);
			HBox hBoxfiltre = new HBox();
			hBoxfiltre.PackStart(imageView);
			hBoxfiltre.PackStart(table);
			hBoxfiltre.PackEnd(vBox);
			// The RHS grid stays empty and without columns until the first search.
			this.listViews[2].HeadersVisible = true;
			this.listViews[2].GridLinesVisible = GridLines.Both;
			this.listViews[2].RowActivated += listRHS_RowDoubleClick;
			VBox hBox = new VBox();
			hBox.PackStart(hBoxfiltre);
			hBox.PackStart(this.listViews[2], true);
			return hBox;
		}
		/// <summary>
		/// Recherche des RHS
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonSearchRhs_Clicked(object sender, EventArgs e)
		{
			// Each non-empty field adds one clause from model.WhereFactory, and the clauses are
			// joined with " and ". For example, filling GME and UM gives "gmeClause and umClause".
			// With no field filled, an empty condition string is passed to GetRHS.
			List<string> list = new List<string>();
			if (!string.IsNullOrEmpty(this.textEntries[5].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[5].Text, MainModel.FieldSearch.Numero));
			}
			if (!string.IsNullOrEmpty(this.textEntries[6].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[6].Text, MainModel.FieldSearch.Annee));
			}
			if (!string.IsNullOrEmpty(this.textEntries[7].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[7].Text, MainModel.FieldSearch.Semaine));
			}
			if (!string.IsNullOrEmpty(this.textEntries[8].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[8].Text, MainModel.FieldSearch.GME));
			}
			if (!string.IsNullOrEmpty(this.textEntries[9].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[9].Text, MainModel.FieldSearch.GMT));
			}
			if (!string.IsNullOrEmpty(this.textEntries[10].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[10].Text, MainModel.FieldSearch.UM));
			}
			if (!string.IsNullOrEmpty(this.textEntries[11].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[11].Text, MainModel.FieldSearch.Autorisation));
			}
			if (!string.IsNullOrEmpty(this.textEntries[12].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[12].Text, MainModel.FieldSearch.ModeEntre));
			}
			if (!string.IsNullOrEmpty(this.textEntries[13].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[13].Text, MainModel.FieldSearch.Provenance));
			}
			if (!string.IsNullOrEmpty(this.textEntries[14].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[14].Text, MainModel.FieldSearch.ModeSortie));
			}
			if (!string.IsNullOrEmpty(this.textEntries[15].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[15].Text, MainModel.FieldSearch.Destination));
			}
			if (!string.IsNullOrEmpty(this.textEntries[16].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[16].Text, MainModel.FieldSearch.FPP));
			}
			if (!string.IsNullOrEmpty(this.textEntries[17].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[17].Text, MainModel.FieldSearch.MMP));
			}
			if (!string.IsNullOrEmpty(this.textEntries[18].Text))
			{
				list.Add(this.model.WhereFactory(this.textEntries[18].Text, MainModel.FieldSearch.AE));
			}
			this.listViews[2].DataSource = this.model.GetRHS(string.Join(" and ", list));
			// Columns are added only on the first search; later searches just swap the data source
			// under the existing columns.
			if (this.listViews[2].Columns.Count == 0)
			{
				this.listViews[2].Columns.Add("FINESS", this.model.ColumnRhsFiness);
				this.listViews[2].Columns.Add("N° séjour", this.model.ColumnRhsNumSejour);
				this.listViews[2].Columns.Add("Année", this.model.ColumnRhsAnnee);
				this.listViews[2].Columns.Add("Semaine", this.model.ColumnRhsSemaine);
				this.listViews[2].Columns.Add("GME", this.model.ColumnRhsGme);
				this.listViews[2].Columns.Add("  GMT  ", this.model.ColumnRhsGmt);
				this.listViews[2].Columns.Add("Présence", this.model.ColumnRhsPresence);
				this.listViews[2].Columns.Add("UM", this.model.ColumnRhsUm);
				this.listViews[2].Columns.Add("Type", this.model.ColumnRhsAutorisation);
				this.listViews[2].Columns.Add("ME", this.model.ColumnRhsModeEntre);
				this.listViews[2].Columns.Add("Prov", this.model.ColumnRhsProvenance);
				this.listViews[2].Columns.Add("MS", this.model.ColumnRhsModeSortie);
				this.listViews[2].Columns.Add("Dest", this.model.ColumnRhsDestination);
				this.listViews[2].Columns.Add("FPP", this.model.ColumnRhsFPP);
				this.listViews[2].Columns.Add("Libellé FPP", this.model.ColumnRhsLibelleFPP);
				this.listViews[2].Columns.Add("MMP", this.model.ColumnRhsMMP);
				this.listViews[2].Columns.Add("Libellé MMP", this.model.ColumnRhsLibelleMMP);
				this.listViews[2].Columns.Add("AE", this.model.ColumnRhsAE);
				this.listViews[2].Columns.Add("Libellé AE", this.model.ColumnRhsLibelleAE);
			}
			// The warning is shown over this window whenever the query returns no row.
			if (this.listViews[2].DataSource.RowCount == 0)
			{
				MessageDialogXP.ShowWarning("Aucun résultat trouvé", this);
			}
		}
		/// <summary>
		/// Changement de couleur de fond de boite quand la souris est dessus
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void hBox_OnMouseEntered(object sender, EventArgs args)
		{
			// Shared by every summary row: the row under the mouse is highlighted in light blue.
			HBox hBox = (HBox)sender;
			hBox.BackgroundColor = Colors.LightBlue;
		}
		/// <summary>
		/// voir la fonction hBox_OnMouseEntered
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void hBox_OnMouseExited(object sender, EventArgs args)
		{
			// Restores a transparent background when the mouse leaves, undoing
			// hBox_OnMouseEntered.
			HBox hBox = (HBox)sender;
			hBox.BackgroundColor = Colors.Transparent;
		}
		/// <summary>
		/// Ouvre un séjour
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listSejour_RowDoubleClick(object sender, EventArgs e)
		{
			ListView listView = (ListView)sender;
			listView.Cursor = CursorType.Wait;
			// Opens the selected stay from its FINESS and stay number. Year and week are passed as
			// zero, unlike listRHS_RowDoubleClick.
			Controller.OpenSejour(Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnSejourFiness.Index)), Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnSejourNum.Index)), 0, 0);
			listView.Cursor = CursorType.Arrow;
		}
		/// <summary>
		/// Ouvre une RHS
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listRHS_RowDoubleClick(object sender, EventArgs e)
		{
			ListView listView = (ListView)sender;
			listView.Cursor = CursorType.Wait;
			// Opens the stay of the selected RHS, passing that row's FINESS, stay number, year and
			// week, all converted to integers.
			Controller.OpenSejour(Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnRhsFiness.Index)), Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnRhsNumSejour.Index)), Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnRhsAnnee.Index)), Convert.ToInt32(listView.DataSource.GetValue(listView.SelectedRow, this.model.ColumnRhsSemaine.Index)));
			listView.Cursor = CursorType.Arrow;
		}
	}
}
