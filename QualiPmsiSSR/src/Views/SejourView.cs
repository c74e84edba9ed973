/*
 * Builds a window that shows one stay (the model's Séjour) and lets the user browse its weekly RHS
 * records. The constructor creates the shared widget arrays. Then initialize lays out a patient,
 * stay and grouping header, a navigation bar, and three columns: a week calendar, the unit and
 * dependence fieldset, and scrolling tables for diagnostics, CSARR acts and CCAM acts. Selecting a
 * calendar row calls loadRHS, which fills the fieldset, rebuilds the three tables from that RHS
 * and may refresh the grouping labels. The widget fields are shared by all these methods, so every
 * builder must run before loadRHS writes to the widgets it placed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Xwt;
using Xwt.Drawing;
using Selvira.SSR;
using Colors = Xwt.Drawing.Colors;

namespace QualiPmsiSSR.Views
{	
	public class SejourView : Window
	{		
		// components and variables 
		QualiPmsiSSR.Models.SejourModel model;
		
		/// <summary>
		/// Shared by every SejourView instance and filled once by initializeStaticCache; each index
		/// refers to the icon file loaded at that position there.
		/// </summary>
		static Image[] images;
		
		/// <summary>
		/// Six dependence sliders: the constructor limits them to 1..4 in whole steps, so the
		/// physical score ranges from 4 to 16 and the cognitive score from 2 to 8.
		/// </summary>
		HSlider[] sliders                   = new HSlider[6];
		/// <summary>
		/// Fixed slots by index: 0 and 1 scores, 2 navigation bar, 3 to 6 and 11 to 16 grouping and
		/// tariff lines, 7 and 8 entry and exit dates, 9 and 10 exit-field captions, 17 the stay
		/// remark line.
		/// </summary>
		Label[] labels                      = new Label[18];
		/// <summary>
		/// textEntries[0] holds the RHS medical unit shown in the fieldset.
		/// </summary>
		TextEntry[] textEntries             = new TextEntry[2];
		ComboBoxEntry comboType             = new ComboBoxEntry();
		CheckBox checkLitsoins              = new CheckBox();
		/// <summary>
		/// Slots 0 to 3 are entry mode, provenance, exit mode and destination, filled from the
		/// matching model lists in initializeFieldset.
		/// </summary>
		ComboBox[] comboBoxes               = new ComboBox[5];
		/// <summary>
		/// Built in initializeCalendar with one text column for the week and seven boolean columns
		/// for Monday to Sunday, one row per RHS.
		/// </summary>
		ListStore calendarStore;
		ListView calendarList               = new ListView();
		DataField<string> calendarWeekColumn = new DataField<string>();
		DataField<bool>[] calendarDayColumns = new DataField<bool>[7];
		
		Xwt.Table tableDiag                 = new Xwt.Table();
		/// <summary>
		/// Parallel column lists: item k of each list is the widget in data row k+1 of the table,
		/// because row 0 is the header. The Add*Row methods rely on the list count to choose that
		/// row.
		/// </summary>
		List<TextEntry> tableDiagCol1       = new List<TextEntry>();
		List<ComboBox> tableDiagCol2        = new List<ComboBox> ();
		
		/// <summary>
		/// Eight columns: code, modulator, weighting, intervenant, three counts and date, in the
		/// same order as the header built in initializeTables.
		/// </summary>
		Xwt.Table tableCSARR                = new Xwt.Table();
		List<TextEntry> tableCSARRcol1      = new List<TextEntry>();
		List<ComboBox> tableCSARRcol2       = new List<ComboBox> ();
		List<Label> tableCSARRcol3          = new List<Label>();
		List<ComboBox> tableCSARRcol4       = new List<ComboBox> ();
		List<SpinButton> tableCSARRcol5     = new List<SpinButton>();
		List<SpinButton> tableCSARRcol6     = new List<SpinButton>();
		List<SpinButton> tableCSARRcol7     = new List<SpinButton>();
		List<Label> tableCSARRcol8          = new List<Label>();
		
		/// <summary>
		/// Seven columns: code, extension, weighting, activity, phase, count and an editable date
		/// text entry.
		/// </summary>
		Xwt.Table tableCCAM                 = new Xwt.Table();
		List<TextEntry> tableCCAMcol1       = new List<TextEntry>();
		List<ComboBox> tableCCAMcol2        = new List<ComboBox> ();
		List<SpinButton> tableCCAMcol3      = new List<SpinButton>();
		List<SpinButton> tableCCAMcol4      = new List<SpinButton>();
		List<SpinButton> tableCCAMcol5      = new List<SpinButton>();
		List<SpinButton> tableCCAMcol6      = new List<SpinButton>();
		List<TextEntry> tableCCAMcol7      = new List<TextEntry>();
		
		
		public SejourView (QualiPmsiSSR.Models.SejourModel model)
		{
			this.model = model;
			
			// Each slider is created and bound before any layout method places it, because
			// initializeFieldset adds these exact instances to its tables.
			for (int i=0; i< sliders.Length; i++) {
				sliders[i] = new HSlider ();
				sliders[i].MaximumValue = 4;
				sliders[i].MinimumValue = 1;
				sliders[i].StepIncrement = 1;
				sliders[i].SnapToTicks = true;
				// Wired once: sliders 0 to 3 give the physical score, 4 and 5 the cognitive one.
				sliders[i].ValueChanged += (i < 4) ? (EventHandler) SlidersPhyChanged : SlidersCogChanged;
			}
			
			// All labels must exist before initialize runs, since the info builders set text and
			// styles on fixed slots.
			for (int i=0; i< labels.Length; i++)
				labels[i] = new Label ();
			
			for (int i=0; i< textEntries.Length; i++)
				textEntries[i] = new TextEntry ();
			
			for (int i=0; i< comboBoxes.Length; i++)
				comboBoxes[i] = new ComboBox ();
			
			this.Icon = Program.Icon;			
			this.Width  = 1024;
			this.Height = 680;
			this.BackgroundColor = Colors.White;
			this.Padding = new WidgetSpacing (0, 0, 0, 0);
			// The title is taken from the stay's number, administrative number and establishment
			// FINESS once, at construction.
			this.Title = "Séjour "+model.Séjour.Numero+"  -  N° administratif: "
						+model.Séjour.NumAdmin+"  -  FINESS établissement: "
						+model.Séjour.FinessEtab;
			// load only one instance of images for the application
			if (images == null) 
				initializeStaticCache();
			
			// initialize runs only after the images cache exists, because the info panels read
			// images by index.
			initialize ();
		}
		
		
		// Static initializer
		
		static void initializeStaticCache()
		{
			// Every icon is scaled to 0.3 of its file size once here, so later windows reuse the
			// scaled Image objects.
			images = new Image[13];
			images[0]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "PatientMale.png")).Scale (0.3);
			images[1]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "MedicalFolder.png")).Scale (0.3);
			images[2]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "MedicalReport.png")).Scale (0.3);
			images[3]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "InvoicePaidDoc.png")).Scale (0.3);
			images[4]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "PatientFemale.png")).Scale (0.3);
			images[5]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "Angel.png")).Scale (0.3);
			images[6]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "Baby.png")).Scale (0.3);
			images[7]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "ChildMale.png")).Scale (0.3);
			images[8]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "ChildFemale.png")).Scale (0.3);
			images[9]  = Image.FromFile (Path.Combine (Program.Directory, "icons", "RetireeMale.png")).Scale (0.3);
			images[10] = Image.FromFile (Path.Combine (Program.Directory, "icons", "RetireeFemale.png")).Scale (0.3);
			images[11] = Image.FromFile (Path.Combine (Program.Directory, "icons", "TeenagerMale.png")).Scale (0.3);
			images[12] = Image.FromFile (Path.Combine (Program.Directory, "icons", "TeenagerFemale.png")).Scale (0.3);
		}
		
		// Initialization
		
		void initialize ()
		{			
			// Two-by-four grid: column 0 and 2 hold icons, columns 1 and 3 hold the text panels
			// beside them (patient and stay on the left, GME and GMT with buttons on the right).
			Table panelInfo  = new Table ();			
			panelInfo.MarginLeft = panelInfo.MarginRight = 15; 
			panelInfo.MarginBottom = panelInfo.MarginTop = 10;
			
			// The age is computed once and passed to both the text panel and the icon choice so
			// they agree.
			int age = model.Séjour.AgePatient();
			
			// The final false, false arguments stop the patient panel from expanding, keeping its
			// column at natural width.
			panelInfo.Add (initializeInfoPatient(age), 1, 0, 1, 1, false, false);
			panelInfo.Add (new ImageView(initializeInfoPatientImage(age)), 0, 0, 1, 1);
			panelInfo.Add (initializeInfoHospi(), 1, 1, 1, 1);
			panelInfo.Add (new ImageView(images[1]), 0, 1, 1, 1);
			panelInfo.Add (initializeInfoGME(), 3, 0, 1, 1);
			panelInfo.Add (new ImageView(images[2]), 2, 0, 1, 1);
			
			HBox panelInfoGMT = new HBox ();
			panelInfoGMT.PackStart (initializeInfoGMT());
			panelInfoGMT.PackEnd (initializeInfoButton());
			panelInfo.Add (panelInfoGMT, 3, 1, 1, 1, true, false);
			
			panelInfo.Add (new ImageView(images[3]), 2, 1, 1, 1);
			
			// ajout de la barre de navigation
			labels[2].BackgroundColor = Colors.LightGray;
			labels[2].TextAlignment = Alignment.Center;
			labels[2].TextColor = Colors.White;
			labels[2].MinHeight = 20;
			
			// ajout des panels avec les données du RHS
			HBox panelRhs = new HBox();			
			// initializeCalendar runs after initializeInfoHospi on purpose for labels[17]: a unit
			// change or PIE found there overwrites the therapeutic-project remark.
			panelRhs.PackStart (initializeCalendar ());
			panelRhs.PackStart (initializeFieldset ());
			panelRhs.PackStart (initializeScrollTables(), true);
			
			// ajout de tous les panels
			VBox panelFrame = new VBox ();
			panelFrame.Spacing = 0;
			panelFrame.PackStart (panelInfo);
			panelFrame.PackStart (labels[2]);
			// Only panelRhs is packed with expand true, so extra window height goes to the
			// calendar, fieldset and tables.
			panelFrame.PackStart (panelRhs, true);
			
			this.Content    = panelFrame;
		}
		
		VBox initializeInfoGME ()
		{
			VBox pane = new VBox();
			pane.Spacing = 2;
			// Order of slots 3, 4, 5, 11 is the top-to-bottom order of GME line, GMT wording,
			// scores and red return-code line.
			pane.PackStart (labels[3]);
			pane.PackStart (labels[4]);
			pane.PackStart (labels[5]);
			pane.PackStart (labels[11]);
			labels[11].TextColor = Colors.Red;
			return pane;
		}
		
		VBox initializeInfoGMT ()
		{			
			// Only the left tariff labels get a fixed width, so the supplement labels on the right
			// line up in both rows.
			labels[13].MinWidth = labels[14].MinWidth = 200;
			HBox zone1 = new HBox();
			zone1.PackStart (labels[13]);
			zone1.PackStart (labels[15]);
			
			HBox zone2 = new HBox();
			zone2.PackStart (labels[14]);
			zone2.PackStart (labels[16]);
			
			VBox panel = new VBox();			
			panel.Spacing = 2;
			panel.PackStart (labels[12]);
			panel.PackStart (zone1);
			panel.PackStart (zone2);			
			panel.PackStart (labels[6]);
			
			return panel;
		}
		
		VBox initializeInfoPatient (int age)
		{
			Label nom = new Label ();
			// Example: a woman aged 5 gives "Patiente de 5 ans"; age 1 gives "Patient de 1 an"
			// with no plural; age 0 gives "de moins d'un an".
			string ligne1 = "Patient";
			
			if (model.Séjour.Sexe == Sexe.Féminin)
				ligne1 += "e";
			
			if (age < 1)
				 ligne1 += " de moins d'un an";
			
			else ligne1 += " de "+age+" an";
			
			if (age > 1) ligne1 += "s";			
			nom.Markup = "<b>"+ligne1+"</b>";
			
			VBox panel = new VBox();			
			panel.Spacing = 2;
			panel.MarginRight = 100;
			panel.PackStart (nom);
			panel.PackStart (new Label ("Date de naissance :  "+model.Séjour.DateNaissance.ToShortDateString()));
			// Left-padding with zeros keeps five digits, so a postal code stored as 1000 displays
			// as 01000.
			panel.PackStart (new Label ("Code postal :  "+model.Séjour.CodePostal.ToString().PadLeft(5,'0')));
			
			// DateTime.MinValue marks a missing surgery date, in which case the italic line is
			// omitted.
			if (model.Séjour.DateInterChir != DateTime.MinValue) {
				Label labelInterChir = new Label();
				labelInterChir.Markup = "<i>Intervention chirurgicale le "
										+model.Séjour.DateInterChir.ToShortDateString()+"</i>";
				panel.PackStart (labelInterChir);
			}
			
			return panel;
		}
		
		Image initializeInfoPatientImage (int age)
		{
			// rhs de décêt
			if (model.Séjour.ModeSortie () == '9') return images[5];
			
			// n-né
			if (age < 2) return images[6];
			
			// enfant/adolescent/adulte/fin-de-vie des deux sexes
			if (model.Séjour.Sexe == Sexe.Féminin) {	
				// Thresholds are checked in order: under 10, under 18, over 74, otherwise adult.
				// For example, a woman aged 80 gets images[10] and one aged 40 images[4].
				if (age < 10)  return images[8];
				if (age < 18)  return images[12];
				if (age > 74)  return images[10];
				
				return images[4];
				
			} else if (model.Séjour.Sexe == Sexe.Masculin) {
				if (age < 10)  return images[7];
				if (age < 18)  return images[11];
				if (age > 74)  return images[9];
				
				return images[0];
			}
			 
			// Reached only when Sexe is neither Féminin nor Masculin, and reuses the same icon as
			// the exit-mode-'9' case.
			return images[5];
		}
		
		VBox initializeInfoHospi ()
		{
			VBox panel = new VBox();			
			panel.Spacing = 2;
			
			Label typeSéjour = new Label ();			
			typeSéjour.Markup = "<b>"+model.GetTypeHospitalisation()+"</b>";
			panel.PackStart (typeSéjour);
			
			// A DateFin of DateTime.MinValue means the stay is still open, so only the start date
			// is shown.
			if (model.Séjour.DateFin == DateTime.MinValue)
				panel.PackStart (new Label ("Séjour en cours depuis le "+model.Séjour.DateDebut.ToShortDateString()));
			
			else panel.PackStart (new Label ("Séjour du "+model.Séjour.DateDebut.ToShortDateString()
								+" au "+model.Séjour.DateFin.ToShortDateString()));
			
			// The same present-day count is labelled journées for full hospitalisation and venues
			// for any other type.
			if (model.Séjour.TypeHospi == TypeHospitalisation.HospitalisationComplète) {
				panel.PackStart (new Label ("Présence :  "+model.Séjour.NbJoursPresent()+" journées"));
			} else {
				panel.PackStart (new Label ("Présence :  "+model.Séjour.NbJoursPresent()+" venues"));			
			}
			
			if (model.Séjour.ProjetTherapeutique) {
				// labels[17] is left empty when the flag is false, but still packed so
				// initializeCalendar can write into it later.
				labels[17].Markup = "<i>Poursuite du même projet thérapeutique</i>";
			}
			panel.PackStart (labels[17]);
			
			return panel;
		}
		
		VBox initializeInfoButton ()
		{
			Button groupage = new Button ("Grouper le séjour");
			Button racin    = new Button ("Revenir au codage initial");
			// Both buttons are created disabled and no click handler is attached to either.
			groupage.Sensitive = racin.Sensitive = false;
			groupage.MinWidth = racin.MinWidth = 160;
			VBox panel = new VBox();
			// PackEnd stacks from the bottom, so racin ends below groupage in the panel.
			panel.PackEnd(racin);
			panel.PackEnd(groupage);
			return panel;
		}
		
		VBox initializeCalendar ()
		{
			// Calendar statistics RHS
			for (int i=0; i<calendarDayColumns.Length;i++) 
				calendarDayColumns[i] = new DataField<bool>();
			
			// The field order here must match the AddRow/SetValue calls below and the column
			// headers added next.
			calendarStore = new ListStore (
									calendarWeekColumn,
									calendarDayColumns[0],
									calendarDayColumns[1],
									calendarDayColumns[2],
									calendarDayColumns[3],
									calendarDayColumns[4],
									calendarDayColumns[5],
									calendarDayColumns[6]
								);
			calendarList.DataSource = calendarStore;
			calendarList.Columns.Add ("Semaine", calendarWeekColumn);
			calendarList.Columns.Add ("lu", calendarDayColumns[0]);
			calendarList.Columns.Add ("ma", calendarDayColumns[1]);
			calendarList.Columns.Add ("me", calendarDayColumns[2]);
			calendarList.Columns.Add ("je", calendarDayColumns[3]);
			calendarList.Columns.Add ("ve", calendarDayColumns[4]);
			calendarList.Columns.Add ("sa", calendarDayColumns[5]);
			calendarList.Columns.Add ("di", calendarDayColumns[6]);
			
			// contrôle du séjour : indication de changement d'UM
			// + contrôle du séjour : indication de PIE
			string UM = model.Séjour.RHS[0].UM;
			foreach (RHS rhs in model.Séjour.RHS) {				
				if (rhs.UM != UM)
					labels[17].Markup = "<i>Changement d'unité médicale "+UM+"→"+rhs.UM+"</i>";
				// Checked after the unit test in the same pass, so for one RHS the PIE message
				// wins, and across RHS the last matching record sets the final text.
				if (rhs.ContientPrestationInterEtablissement ())
					labels[17].Markup = "<i>Prestation inter-établissement (PIE)</i>";
				
				int i = calendarStore.AddRow();
				// The week cell reads year-week, for example 2023-7, with no zero padding.
				calendarStore.SetValue (i, calendarWeekColumn,    rhs.Annee+"-"+rhs.Semaine);
				// Presences index 0 to 6 maps to the lu..di columns in that order.
				calendarStore.SetValue (i, calendarDayColumns[0], rhs.Presences[0]);
				calendarStore.SetValue (i, calendarDayColumns[1], rhs.Presences[1]);
				calendarStore.SetValue (i, calendarDayColumns[2], rhs.Presences[2]);
				calendarStore.SetValue (i, calendarDayColumns[3], rhs.Presences[3]);
				calendarStore.SetValue (i, calendarDayColumns[4], rhs.Presences[4]);
				calendarStore.SetValue (i, calendarDayColumns[5], rhs.Presences[5]);
				calendarStore.SetValue (i, calendarDayColumns[6], rhs.Presences[6]);
			}
					
			// calendar style
			calendarList.BorderVisible = false;
			calendarList.SelectionMode = SelectionMode.Single;
			calendarList.GridLinesVisible = GridLines.None;
			calendarList.BackgroundColor = Colors.LightGray;
			// Bound after all rows are added, so filling the store does not trigger loadRHS.
			calendarList.SelectionChanged += calendarList_SelectionChanged;
			calendarList.Margin = 0;
			
			VBox container = new VBox();
			container.BackgroundColor = Colors.LightGray;
			container.PackStart (calendarList, true);
			container.MinWidth = 275;
			
			return container;
		}
		
		VBox initializeFieldset ()
		{
			// Global content
			VBox panelInfo = new VBox();
			
			// Champs d'informations sur l'UM et les modes d'entrée et sortie
			VBox settings2 = new VBox ();
			settings2.MarginTop = 5;
			settings2.Spacing = 2;
			// The frame wraps settings2, so widgets packed into settings2 later in this method
			// still appear inside it.
			Frame groupSettings2 = new Frame (settings2);
			groupSettings2.Label = "Unité médicale";
			groupSettings2.PaddingRight = 0;
			
			Label lbl11 = new Label ("UM :");
			HBox hBox11 = new HBox ();
			hBox11.PackStart (lbl11);
			hBox11.PackEnd (textEntries[0]);					
			settings2.PackStart (hBox11);
			
			Label lbl12 = new Label ("Type :");
			lbl12.TooltipText = "Type d'autorisation";
			HBox hBox12 = new HBox ();
			hBox12.PackStart (lbl12);
			hBox12.PackEnd (comboType);
			settings2.PackStart (hBox12);
			// The type combo is a ComboBoxEntry, so loadRHS can also show an autorisation text
			// that is not in this list.
			foreach (string s in model.Autorisations) {
				comboType.Items.Add (s);
			}
			// comboType's width is the reference copied to the four mode and destination combos
			// below.
			comboType.MinWidth = textEntries[0].MinWidth = 130;
			
			checkLitsoins.Label = "Lit soins paliatifs";
			checkLitsoins.MarginLeft = 60;
			labels[7].MarginTop = 4;
			Label lbl5 = new Label ("Mode :");
			lbl5.TooltipText = "Mode d'entré";
			
			// The palliative checkbox is packed before the rows built further down, so it appears
			// right under the type line.
			settings2.PackStart (checkLitsoins);					
			foreach (string s in model.ModesEntree) {
				comboBoxes[0].Items.Add (s);
			}
			
			Label lbl6 = new Label ("Prov. :");
			lbl6.TooltipText = "Provenance";
			foreach (string s in model.Provenances) {
				comboBoxes[1].Items.Add (s);
			}
			
			// labels[8], [9], [10] and comboBoxes[2] and [3] are placed here but hidden or shown
			// per RHS by loadRHS depending on its exit date.
			labels[8].MarginTop = 5;
			labels[10].Text = "Mode :";
			labels[10].TooltipText = "Mode de sortie";
			
			foreach (string s in model.ModesSortie) {
				comboBoxes[2].Items.Add (s);
			}
			labels[9].Text = "Dest. :";
			labels[9].TooltipText = "Destination";
			foreach (string s in model.Destinations) {
				comboBoxes[3].Items.Add (s);
			}
			
			// Layout for entry fields
			HBox hBox2 = new HBox ();
			hBox2.PackStart (labels[7]);
			settings2.PackStart (hBox2);
			
			HBox hBox3 = new HBox ();
			hBox3.PackStart (lbl5);
			hBox3.PackEnd (comboBoxes[0]);
			settings2.PackStart (hBox3);
			
			HBox hBox4 = new HBox ();
			hBox4.PackStart (lbl6);
			hBox4.PackEnd (comboBoxes[1]);
			settings2.PackStart (hBox4);
			
			HBox hBox4b = new HBox ();
			hBox4b.PackStart (labels[8]);
			settings2.PackStart (hBox4b);
			
			HBox hBox3b = new HBox ();
			hBox3b.PackStart (labels[10]);
			hBox3b.PackEnd (comboBoxes[2]);
			settings2.PackStart (hBox3b);
			
			HBox hBox4c = new HBox ();
			hBox4c.PackStart (labels[9]);
			hBox4c.PackEnd (comboBoxes[3]);
			settings2.PackStart (hBox4c);
			
			
			// entry fields size adjustments
			comboBoxes[0].MinWidth = comboBoxes[1].MinWidth = comboType.MinWidth;
			comboBoxes[2].MinWidth = comboBoxes[3].MinWidth = comboType.MinWidth;
			
			// Champs pour la dépendance physique
			VBox settings3 = new VBox ();
			settings3.MarginTop = 5;
			Frame groupSettings3 = new Frame (settings3);
			groupSettings3.Label = "Dépendance Physique";
			groupSettings3.PaddingRight = 0;
			
			Label lbl7 = new Label ("Habillage :");
			Label lbl8 = new Label ("Déplacement :");
			Label lbl9 = new Label ("Alimentation :");
			Label lbl10 = new Label ("Continence :");
			Label opt1 = new Label();
			// The spaced digits form a manual scale under the 1..4 slider, with labels[0] showing
			// the score to its left.
			opt1.Text = "1      2      3      4";
			lbl8.MarginRight = 10;
			
			Table table3 = new Table();
			table3.DefaultRowSpacing = 3;
			table3.Add (lbl7, 0, 0, 1, 1);
			table3.Add (sliders[0], 1, 0, 1, 1);
			table3.Add (lbl8, 0, 1, 1, 1);
			table3.Add (sliders[1], 1, 1, 1, 1);
			table3.Add (lbl9, 0, 2, 1, 1);
			table3.Add (sliders[2], 1, 2, 1, 1);
			table3.Add (lbl10, 0, 3, 1, 1);
			table3.Add (sliders[3], 1, 3, 1, 1);
			table3.Add (labels[0], 0, 4, 1, 1);
			table3.Add (opt1, 1, 4, 1, 1);
			settings3.PackStart (table3);
			
			// Champs pour la dépendance cognitive
			VBox settings4 = new VBox ();
			settings4.MarginTop = 5;
			Frame groupSettings4 = new Frame (settings4);
			groupSettings4.Label = "Dépendance Cognitive";
			groupSettings4.PaddingRight = 0;
			
			Label lbl13 = new Label ("Comportement :");
			Label lbl14 = new Label ("Relation :");
			Label opt2 = new Label();
			
			// Same manual 1..4 scale as the physical block, with labels[1] holding the cognitive
			// score.
			opt2.Text = "1      2      3      4";
			
			Table table4 = new Table();
			table4.DefaultRowSpacing = 3;
			table4.Add (lbl13, 0, 0, 1, 1);
			table4.Add (sliders[4], 1, 0, 1, 1);
			table4.Add (lbl14, 0, 1, 1, 1);
			table4.Add (sliders[5], 1, 1, 1, 1);
			table4.Add (labels[1], 0, 2, 1, 1);
			table4.Add (opt2, 1, 2, 1, 1);
			settings4.PackStart (table4);
			
			panelInfo.PackStart (groupSettings2);
			panelInfo.PackStart (groupSettings3);
			panelInfo.PackStart (groupSettings4);
			return panelInfo;
		}
		
		ScrollView initializeScrollTables ()
		{
			VBox content = new VBox();
			content.Spacing = 15;
			
			// The content box is given to the scroll view before the tables fill, and horizontal
			// scrolling is disabled so wide rows must fit MinWidth.
			ScrollView panel = new ScrollView(content);
			panel.MinHeight             = 500;
			panel.MinWidth              = 565;
			panel.HorizontalScrollPolicy= ScrollPolicy.Never;
			
			// Builds the header rows now so the tables show headers before any RHS is selected;
			// loadRHS calls it again to reset them.
			initializeTables();
			
			content.PackStart (tableDiag);
			content.PackStart (tableCSARR);
			content.PackStart (tableCCAM);
			
			return panel;
		}
		
		// Auxiliary methods
		
		void initializeTables ()
		{
			// Clearing the tables drops every widget, header included, and the column lists with
			// them. The header rows are then rebuilt at row 0, and data rows start at row 1.
			tableDiag.Clear();
			tableCCAM.Clear();
			tableCSARR.Clear();
			tableDiagCol1.Clear(); tableDiagCol2.Clear();
			tableCSARRcol1.Clear(); tableCSARRcol2.Clear(); tableCSARRcol3.Clear(); tableCSARRcol4.Clear();
			tableCSARRcol5.Clear(); tableCSARRcol6.Clear(); tableCSARRcol7.Clear(); tableCSARRcol8.Clear();
			tableCCAMcol1.Clear(); tableCCAMcol2.Clear(); tableCCAMcol3.Clear(); tableCCAMcol4.Clear();
			tableCCAMcol5.Clear(); tableCCAMcol6.Clear(); tableCCAMcol7.Clear();
			
			tableDiag.DefaultColumnSpacing = tableCCAM.DefaultColumnSpacing = tableCSARR.DefaultColumnSpacing = 0;
			tableDiag.DefaultRowSpacing    = tableCCAM.DefaultRowSpacing    = tableCSARR.DefaultRowSpacing    = 0;
			tableDiag.BackgroundColor      = tableCCAM.BackgroundColor      = tableCSARR.BackgroundColor      = Colors.WhiteSmoke;
			
			// Diagnostics table
			Label lbldiag       = new Label();
			lbldiag.Markup      = "<b> Diagnostics CIM10</b>";
			lbldiag.MinHeight   = 20;
			
			Label lbltypediag   = new Label ("Type");
			lbltypediag.MinWidth = 60;
			
			// Only the code header expands, so spare width goes to the code column and the type
			// column stays near 60 pixels.
			tableDiag.Add (lbldiag, 0, 0, 1, 1, true, false);
			tableDiag.Add (lbltypediag, 1, 0, 1, 1);
			tableDiag.MarginTop = 10;
			
			// CSARR table
			Label lblcsarr      = new Label();
			lblcsarr.Markup     = "<b> Actes CSARR</b>";
			lblcsarr.MinHeight  = 20;
			
			Label l1   = new Label ("Mod.");
			l1.TooltipText  = "Modulateur ou étape";
			l1.MinWidth     = 40;
			
			Label l2   = new Label ("P.");
			l2.TooltipText  = "Pondération";
			l2.MinWidth     = 20;
			
			Label l3   = new Label ("Intervenant");
			Label l4   = new Label ("NbInt");
			l4.TooltipText = "Nombre d'intervenant";
			Label l5   = new Label ("NbPat");
			l5.TooltipText = "Nombre de patient";
			Label l6   = new Label ("NbRéa");
			l6.TooltipText = "Nombre de réalisation";
			Label l7   = new Label ("Date");
			l7.TooltipText = "Date réalisation";
			
			// Header columns 0 to 7 here must line up with the column indexes used in AddCSARRrow.
			tableCSARR.Add (lblcsarr, 0, 0, 1, 1, true, false);
			tableCSARR.Add (l1, 1, 0, 1, 1);
			tableCSARR.Add (l2, 2, 0, 1, 1);
			tableCSARR.Add (l3, 3, 0, 1, 1);
			tableCSARR.Add (l4, 4, 0, 1, 1);
			tableCSARR.Add (l5, 5, 0, 1, 1);
			tableCSARR.Add (l6, 6, 0, 1, 1);
			tableCSARR.Add (l7, 7, 0, 1, 1);
			
			// CCAM table
			Label lblccam       = new Label();
			lblccam.Markup      = "<b> Actes CCAM</b>";
			lblccam.MinHeight   = 20;
			
			Label lcc   = new Label ("Ext");
			Label lcp   = new Label ("Pondé");
			Label lcct  = new Label ("Activ");
			Label lchp  = new Label ("Phas");
			Label lccd  = new Label ("NbR");
			Label lcch  = new Label ("Date");
			
			// Header columns 0 to 6 must line up with the column indexes used in AddCCAMRow.
			tableCCAM.Add (lblccam, 0, 0, 1, 1, true, false);
			tableCCAM.Add (lcc, 1, 0, 1, 1);
			tableCCAM.Add (lcp, 2, 0, 1, 1);
			tableCCAM.Add (lcct, 3, 0, 1, 1);
			tableCCAM.Add (lchp, 4, 0, 1, 1);
			tableCCAM.Add (lccd, 5, 0, 1, 1);
			tableCCAM.Add (lcch, 6, 0, 1, 1);
		}
		
		void updateInfoGroupage (RHS rhs)
		{
			// For full hospitalisation the scores come from the first RHS and RR points from the
			// whole stay; otherwise they come from the RHS passed in.
			if (model.Séjour.TypeHospi == TypeHospitalisation.HospitalisationComplète) {
				// The bold tag opened here is closed only after the GME and GMT code are appended
				// below, so both steps must stay together.
				labels[3].Markup = "<b>GME du séjour :  ";
				labels[5].TooltipText = "Scores du 1er RHS et points RR du séjour";
				labels[5].Text    = "Score physique = "+model.Séjour.RHS[0].ScorePhysique()+"     "
				                    +"Score cognitif = "+model.Séjour.RHS[0].ScoreCognitif()+"     "
				                    +"Points RR = "+model.Séjour.ScoreRR();
			} else {
				labels[3].Markup  = "<b>GME du RHS :  ";
				labels[5].TooltipText = "Scores et points de RR du RHS";
				labels[5].Text    = "Score physique = "+rhs.ScorePhysique()+"     "
				                    +"Score cognitif = "+rhs.ScoreCognitif()+"     "
				                    +"Points RR = "+rhs.ScoreRR();
			}
			
			QualiPmsiSSR.Models.InfosGMT igmt = model.GetInfosGMT (rhs.Groupage.GME);
			// The GMT code is zero-padded to four digits, so code 42 shows as 0042.
			labels[3].Markup += rhs.Groupage.GME+"            GMT facturé :  "
								+igmt.Code.ToString().PadLeft(4,'0')+"</b>";
			
			// The return-code line is written only when the code is non-zero, and emptied otherwise.
			if (rhs.Groupage.CodeRetour != 0)
				labels[11].Text   = "Code retour: "+rhs.Groupage.CodeRetour
									+" - "+model.GetLibCodeRetour(rhs.Groupage.CodeRetour);
			else
				labels[11].Text   = "";
			
			// When the GMT code is 0, labels 4 and 12 to 16 keep whatever text they already had.
			if (igmt.Code != 0) {				
				// Long wording is cut to 100 characters: for a 120-character text, the first 90
				// characters, an ellipsis, and the last 9 are shown, with the full text in the
				// tooltip.
				if (igmt.Libellé.Length > 100) {
					labels[4].TooltipText = igmt.Libellé;
					labels[4].Text    = igmt.Libellé.Substring(0, 90)
										+"…"+igmt.Libellé.Substring(igmt.Libellé.Length -9);
				} else {
					labels[4].TooltipText = null;
					labels[4].Text    = igmt.Libellé;
				}
			
				// A forfait zone start of 0 means the GMT has no tariff zones, so the range
				// sentence is replaced.
				if (igmt.DébutZoneForfaitaire == 0)
					labels[12].Text   = "Forfait sans zones de tarification";
				else
					labels[12].Text   = "Zone forfaitaire entre "+igmt.DébutZoneForfaitaire
										+" et "+igmt.FinZoneForfaitaire+" journées de présence";
				
				// The {0:C} format uses the current culture's currency symbol and rounding.
				labels[13].Text   = string.Format ("Tarif zone forfaitaire :  {0:C}",igmt.TarifZoneForfaitaire);
				labels[14].Text   = string.Format ("Tarif zone basse :  {0:C}",igmt.TarifZoneBasse);
				labels[15].Text   = string.Format ("Supplément zone haute :  {0:C}",igmt.SupplémentZoneHaute);
				labels[16].Text   = string.Format ("Supplément zone basse :  {0:C}",igmt.SupplémentZoneBasse);
			}
				
			// The stay total is spread over present days: for example 3000 over 20 days gives 150
			// per day.
			double tarifParJour = model.Séjour.Tarif / model.Séjour.NbJoursPresent();			
			labels[6].Markup = string.Format ("<b>Total facturé :  {0:C2} </b> soit {1:C2} par jour",
			                                   model.Séjour.Tarif,tarifParJour);
		}
		
		public void SelectRHS (int annee, int semaine)
		{
			// With a non-positive year or week the first row is selected; otherwise the counter
			// stops at the index of the first RHS matching both year and week.
			int rowToSelect = 0;
			
			if (annee > 0 && semaine > 0) {
				foreach (RHS rhs in model.Séjour.RHS) {
					if (rhs.Annee == annee && rhs.Semaine == semaine) { break; } 
					rowToSelect++;
				}
			}
			
			// Selecting the row raises SelectionChanged, which is what actually loads the RHS.
			calendarList.SelectRow (rowToSelect);
		}
		
		void loadRHS (int index)
		{
			RHS rhs = model.Séjour.RHS[index];
			
			// For full hospitalisation the grouping is per stay, so it is drawn only while
			// labels[3] has no markup yet. For other types it is redrawn for each RHS.
			if (model.Séjour.TypeHospi != TypeHospitalisation.HospitalisationComplète || string.IsNullOrEmpty(labels[3].Markup))
				updateInfoGroupage (rhs);
			
			// affiche le numéro du RHS dans la barre de navigation
			labels[2].Markup = "<b>RHS n° "+(index+1)+" / "+model.Séjour.RHS.Count+"</b>";
			
			
			textEntries[0].Text     = rhs.UM;
			// Codes are mapped to the first list entry starting with them, so a short code shows
			// its full label; an unmatched code is shown as is.
			comboType.SelectedText  = ItemStartWith (rhs.Autorisation, model.Autorisations);
			checkLitsoins.Active    = rhs.LitSoinPalliatif;
			labels[7].Text          = "Entré le "+rhs.DateEntree.ToShortDateString();
			comboBoxes[0].SelectedText= ItemStartWith (rhs.ModeEntree, model.ModesEntree);
			comboBoxes[1].SelectedText= ItemStartWith (rhs.Provenance, model.Provenances);
			
			// A DateSortie of DateTime.MinValue means no exit yet, so the exit date, mode and
			// destination rows are hidden together.
			if (rhs.DateSortie == DateTime.MinValue) {
				labels[9].Visible     = false;
				labels[8].Visible     = labels[10].Visible = false;
				comboBoxes[2].Visible = comboBoxes[3].Visible = false;
			} else {
				labels[9].Visible     = true;
				labels[8].Visible     = labels[10].Visible = true;
				comboBoxes[2].Visible = comboBoxes[3].Visible = true;
				
				labels[8].Text          = "Sortie le "+rhs.DateSortie.ToShortDateString();
				comboBoxes[2].SelectedText= ItemStartWith (rhs.ModeSortie, model.ModesSortie);
				comboBoxes[3].SelectedText= ItemStartWith (rhs.Destination, model.Destinations);
			}
			
			// Dépendance physique
			sliders[0].Value = rhs.DependanceHabillage;
			sliders[1].Value = rhs.DependanceDeplacement;
			sliders[2].Value = rhs.DependanceAlimentation;
			sliders[3].Value = rhs.DependanceContinence;
			// Called directly so the score matches the loaded values, even when setting Value
			// changes nothing.
			SlidersPhyChanged();
			
			// Dépendance cognitive
			sliders[4].Value = rhs.DependanceComportement;
			sliders[5].Value = rhs.DependanceRelation;
			SlidersCogChanged();
			
			// Diagnostics
			initializeTables();			
			// Each diagnosis shows code - label when the CIM10 dictionary has the code, and the
			// bare code otherwise.
			AddDiagRow ((model.Cim10.ContainsKey(rhs.FPP))? rhs.FPP+" - "+model.Cim10[rhs.FPP] : rhs.FPP, "FPP");
			AddDiagRow ((model.Cim10.ContainsKey(rhs.MMP))? rhs.MMP+" - "+model.Cim10[rhs.MMP] : rhs.MMP, "MMP");
			// AE is optional, so its row is added only when present, which shifts the following
			// DAS rows up.
			if (!string.IsNullOrEmpty (rhs.AE)) AddDiagRow ((model.Cim10.ContainsKey(rhs.AE))? rhs.AE+" - "+model.Cim10[rhs.AE] : rhs.AE, "AE");
			foreach (string g in rhs.Diagnostics) {
				AddDiagRow ((model.Cim10.ContainsKey(g))? g+" - "+model.Cim10[g] : g, "DAS");
			}
			// The trailing empty row is where the user types a new diagnosis; filling it adds
			// another through AddDiagEntries.
			AddDiagRow();
			
			// Actes CSARR
			foreach (ActeCSARR v in rhs.ActesCSARR) {				
				AddCSARRrow ((model.Csarr.ContainsKey(v.Code))? v.Code+" - "+model.Csarr[v.Code] : v.Code,
				             v.ModulateurLieu+v.ModulateurPatient1+v.ModulateurPatient2+v.Appareillage+v.ExtDoc,
				             v.Ponderation(),
				             v.Intervenant,
				             v.NbIntervenant,
				             v.NbPatient,
				             v.NbRealisation,
				             v.DateRealisation);
			}
			// Trailing blank CSARR row with the same defaults AddCSARRentries uses, dated at the
			// RHS entry date.
			AddCSARRrow ("","",0,88,1,1,1,rhs.DateEntree);
			
			// Actes CCAM
			foreach (ActeCCAM w in rhs.ActesCCAM) {
				// The code is stripped of "-00" before the dictionary lookup, and the stripped
				// form is what is displayed.
				string code = w.Code.Replace("-00","");
				AddCCAMRow ((model.Ccam.ContainsKey(code))? code+" - "+model.Ccam[code] : code,
				             w.ExtDoc.ToString(),
				             w.Ponderation(),
				             w.Activite,
				             w.Phase,
				             w.NbRealisation,
				             w.DateRealisation);
			}
			AddCCAMRow ("","",0,0,0,0,rhs.DateEntree);
		}
		
		// Actions
		
		void SlidersPhyChanged (object sender=null, EventArgs e=null)
		{
			// Slider values are doubles added before concatenation, so four sliders at 2 display
			// "score = 8".
			labels[0].Markup = "score = "+(sliders[0].Value + sliders[1].Value
			         + sliders[2].Value + sliders[3].Value);
		}
		void SlidersCogChanged (object sender=null, EventArgs e=null)
		{
			labels[1].Markup = "score = "+(sliders[4].Value + sliders[5].Value);
		}
		
		void AddDiagEntries (object sender, EventArgs e)
		{
			// Only the last row is checked, so typing into an earlier row never adds rows; a new
			// blank row is appended once the last one gets text.
			if (!string.IsNullOrEmpty (tableDiagCol1 [tableDiagCol1.Count-1].Text))
				AddDiagRow();
		}
		void AddDiagRow (string code="", string type="")
		{
			// Input code diag
			AutoCompleteTextBox textEntry = new AutoCompleteTextBox(model.Cim10);		
			// The text is set before the Changed handler is attached, so filling a loaded code
			// does not trigger a new row.
			textEntry.TextEntry.Text = code;			
			textEntry.TextEntry.Changed += AddDiagEntries;
			tableDiagCol1.Add (textEntry.TextEntry);
			
			// Select Type
			ComboBox comboBox = new ComboBox();
			
			foreach (string s in model.DiagTypes) {
				comboBox.Items.Add (s);
			}
			// With no type given, the first three rows receive fixed types by position and every
			// later row defaults to DAS.
			if (string.IsNullOrEmpty(type)) {
				type="DAS";
				switch (tableDiagCol2.Count) {
					case 0: type="FFP"; break;
					case 1: type="MMP"; break;
					case 2: type="AE"; break;
				}
			}
			comboBox.SelectedText = type;
			tableDiagCol2.Add (comboBox);
			
			// ajout à la table
			tableDiag.Add (textEntry, 0, tableDiagCol1.Count, 1, 1);
			tableDiag.Add (comboBox, 1, tableDiagCol2.Count, 1, 1);
		}
		
		void AddCSARRentries (object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (tableCSARRcol1 [tableCSARRcol1.Count-1].Text))
				AddCSARRrow("","",0,88,1,1,1,model.Séjour.DateDebut);
		}
		void AddCSARRrow (string code, string module, int ponderation,
		                  int intervenant, int nbIntervenant, int nbPatient,
		                  int nbRealisation, DateTime date)
		{
			// Input code acte
			AutoCompleteTextBox textEntry = new AutoCompleteTextBox(model.Csarr);
			// As with diagnoses, the handler is attached after the initial text is set so loading
			// does not add rows.
			textEntry.TextEntry.Text = code; textEntry.TextEntry.Changed += AddCSARRentries;			
			tableCSARRcol1.Add (textEntry.TextEntry);
			
			// Select Modulateur
			ComboBox comboBox = new ComboBox();
			comboBox.Items.Add ("");
			comboBox.Items.Add ("ZV");
			comboBox.Items.Add ("ME");
			comboBox.Items.Add ("QM");
			comboBox.Items.Add ("TF");
			comboBox.Items.Add ("RW");
			comboBox.Items.Add ("HW");
			comboBox.Items.Add ("LJ");
			comboBox.Items.Add ("XH");
			comboBox.Items.Add ("EZ");
			comboBox.SelectedText = module;
			// Any modulator change calls Show on the whole CSARR table.
			comboBox.SelectionChanged += delegate {
				tableCSARR.Show();
			};
			tableCSARRcol2.Add (comboBox);
			
			// Show Ponderation
			Label label1 = new Label (ponderation.ToString());
			label1.BackgroundColor = Colors.White;
			label1.MarginTop = label1.MarginBottom = 1;
			label1.TextAlignment = Alignment.Center;
			tableCSARRcol3.Add (label1);
			
			// Select Intervenant
			ComboBoxEntry comboBox2 = new ComboBoxEntry ();
			comboBox2.MinWidth = 60;
			foreach (string s in model.Intervenants) {
				comboBox2.Items.Add (s);
			}
			// The intervenant number is matched against the end of the list entries, so the first
			// entry ending with that number is selected.
			comboBox2.SelectedText = ItemEndWith(intervenant.ToString(), model.Intervenants);
			tableCSARRcol4.Add (comboBox2);
			
			// Input nb intervenant
			SpinButton spin = new SpinButton(); 
			// Counts are limited to 1..99 whole values.
			spin.Digits = 0;	spin.MinimumValue = 1;	spin.MaximumValue = 99; 
			spin.IncrementValue = 1;	spin.Value = nbIntervenant;
			tableCSARRcol5.Add (spin);
			
			// Input nb patient
			SpinButton spin2 = new SpinButton();
			spin2.Digits = 0;	spin2.MinimumValue = 1;	spin2.MaximumValue = 99; 
			spin2.IncrementValue = 1;	spin2.Value = nbPatient;
			tableCSARRcol6.Add (spin2);
			
			// Input nb réa
			SpinButton spin3 = new SpinButton(); 
			spin3.Digits = 0;	spin3.MinimumValue = 1;	spin3.MaximumValue = 99; 
			spin3.IncrementValue = 1;	spin3.Value = nbRealisation;
			tableCSARRcol7.Add (spin3);
			
			// Date réalisation
			Label date2 = new Label (date.ToShortDateString());
			date2.BackgroundColor = Colors.White;
			date2.MarginTop = date2.MarginBottom = 1;
			tableCSARRcol8.Add (date2);
			
			// ajout à la table (+1 to take into account the header row)
			int i = tableCSARRcol1.Count;
			tableCSARR.Add (textEntry, 0, i, 1, 1);
			tableCSARR.Add (comboBox, 1, i, 1, 1);
			tableCSARR.Add (label1, 2, i, 1, 1);
			tableCSARR.Add (comboBox2, 3, i, 1, 1);
			tableCSARR.Add (spin, 4, i, 1, 1);
			tableCSARR.Add (spin2, 5, i, 1, 1);
			tableCSARR.Add (spin3, 6, i, 1, 1);
			tableCSARR.Add (date2, 7, i, 1, 1);
		}
		
		void AddCCAMentries (object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (tableCCAMcol1 [tableCCAMcol1.Count-1].Text))
				AddCCAMRow("","",0,0,0,0,model.Séjour.DateDebut);
		}
		void AddCCAMRow (string code, string extension, int ponderation,
		                 int activite, int phase, int nbRealisation,
		                 DateTime date)
		{
			// Input code acte
			AutoCompleteTextBox textEntry = new AutoCompleteTextBox(model.Ccam);
			textEntry.TextEntry.Text = code; textEntry.TextEntry.Changed += AddCCAMentries;
			tableCCAMcol1.Add (textEntry.TextEntry);
			
			// Extension documentaire
			ComboBox combobox = new ComboBox();
			// This combo gets no items, so only the given extension is set as its selected text.
			combobox.SelectedText = extension;
			tableCCAMcol2.Add (combobox);
			
			// Input ponderation
			SpinButton spin = new SpinButton();
			// Weighting accepts 0..300, activity 0..5, phase 0..3 and count 1..99.
			spin.Digits = 0;	spin.MinimumValue = 0;	spin.MaximumValue = 300; 
			spin.Value = ponderation;	spin.IncrementValue = 1;
			tableCCAMcol3.Add (spin);
			
			// Input activite
			SpinButton spin2 = new SpinButton();
			spin2.Digits = 0;	spin2.MinimumValue = 0;	spin2.MaximumValue = 5; 
			spin2.IncrementValue = 1;	spin2.Value = activite;
			tableCCAMcol4.Add (spin2);
			
			// Input phase
			SpinButton spin3 = new SpinButton();
			spin3.Digits = 0;	spin3.MinimumValue = 0;	spin3.MaximumValue = 3; 
			spin3.IncrementValue = 1;	spin3.Value = phase;
			tableCCAMcol5.Add (spin3);
			
			// Input nb réa
			SpinButton spin4 = new SpinButton();
			spin4.Digits = 0;	spin4.MinimumValue = 1;	spin4.MaximumValue = 99; 
			spin4.IncrementValue = 1;	spin4.Value = nbRealisation;
			tableCCAMcol6.Add (spin4);
			
			// Date réalisation
			TextEntry date3=new TextEntry();
			// The date is editable text here, unlike the CSARR date label, and shows a placeholder
			// when cleared.
			date3.PlaceholderText="jj/mm/aaaa"; date3.Text=date.ToShortDateString();
			tableCCAMcol7.Add (date3);
			
			// ajout à la table (+1 to take into account the header row)
			int i = tableCCAMcol1.Count;
			tableCCAM.Add (textEntry, 0, i, 1, 1);
			tableCCAM.Add (combobox, 1, i, 1, 1);
			tableCCAM.Add (spin, 2, i, 1, 1);
			tableCCAM.Add (spin2, 3, i, 1, 1);
			tableCCAM.Add (spin3, 4, i, 1, 1);
			tableCCAM.Add (spin4, 5, i, 1, 1);
			tableCCAM.Add (date3, 6, i, 1, 1);
		}
		
		void calendarList_SelectionChanged (object sender, EventArgs e)
		{
			ListView list = (ListView) sender;
			// A cleared selection (row -1) keeps the RHS shown.
			if (list.SelectedRow < 0) return;
			// The wait cursor covers the rebuilding of all three tables in loadRHS.
			list.Cursor = CursorType.Wait;
			loadRHS (list.SelectedRow);
			list.Cursor = CursorType.Arrow;
		}
		
		// Utils
		
		static public string ItemStartWith (string text, string[] array)
		{
			// Returns the first element starting with text, or text itself when none matches; an
			// empty text matches the first element.
			foreach (string s in array) {
				if (s.StartsWith(text)) return s;
			}				
			return text;
		}
		/// <summary>
		/// Compares only the first character, for example 'A' selects the first item beginning with
		/// A; with no match the character is returned as a string.
		/// </summary>
		static public string ItemStartWith (char firstChar, string[] array)
		{
			foreach (string s in array) {
				if (s[0] == firstChar) return s;
			}				
			return firstChar.ToString();
		}
		
		/// <summary>
		/// Returns the first element ending with text, or text itself when none matches.
		/// </summary>
		static public string ItemEndWith (string text, string[] array)
		{
			foreach (string s in array) {
				if (s.EndsWith(text)) return s;
			}				
			return text;
		}
		
	}
}
