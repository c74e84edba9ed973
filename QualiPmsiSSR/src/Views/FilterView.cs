/*
 * Shows a dialog where the user builds a stay filter from up to five criteria (presence, entry and
 * exit periods, imported RHS files, FINESS facilities) and saves it through the shared
 * FilterModel. A left-hand check list names the criteria, and selecting a row rebuilds the
 * right-hand frame with either a two-calendar period editor or a checkable list bound to the
 * model's stores. Calendar edits write straight into model.Filter and tick the matching row. On
 * save, criteria of unticked rows are wiped before validation, so the row ticks decide what is
 * kept.
 */
using System;
using Xwt;
using QualiPmsiSSR.Models;
using Selvira.SSR;

namespace QualiPmsiSSR.Views
{
    public class FilterView : Dialog
    {
        private const string TEXT_PERIODE_PRESENCE = "Période de présence";
        private const string TEXT_PERIODE_ENTREE = "Période d'entrée";
        private const string TEXT_PERIODE_SORTIE = "Période de sortie";
        private const string TEXT_LIST_IMPORT = "Fichier RHS importé";
        private const string TEXT_LIST_FINESS = "FINESS établissement";

        /// <summary>
        /// Each row holds a tick in column 0 and a criterion caption in column 1, following the
        /// ListStore field order; the caption doubles as the key that the save and calendar
        /// handlers switch on.
        /// </summary>
        private ListBox checkList;
        private Frame filtreFrame = new Frame();

        /// <summary>
        /// Recreated each time a period panel is built, so the handlers always read the calendars
        /// currently shown.
        /// </summary>
        private Calendar calendar1;
        private Calendar calendar2;
        /// <summary>
        /// Index 0 and 1 show the start and end date texts, 2 and 3 the week numbers of those
        /// dates; they are refilled by the calendar handlers.
        /// </summary>
        private Label[] labels = new Label[4];
        private TextEntry textFiltre = new TextEntry();

        /// <summary>
        /// Shared with the list panels, which bind directly to its stores, so ticks made there land
        /// in the model without any copy step.
        /// </summary>
        private FilterModel model;

        public FilterView(FilterModel model)
            : base()
        {
            this.model = model;
            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Critères de sélection des séjours";
            Width = 600;        // Dessin de la fenêtre
            Resizable = false;  // Impossibilité de changer la taille ...
            initialize();       // Attention à mettre cette instruction APRES Width = xxx
        }

        private void initialize()
        {
            VBox box = new VBox();

            HBox head = new HBox();
            Label labelFiltre = new Label("Nom du filtre :");
            textFiltre.Text = model.Filter.Name;
            head.PackStart(labelFiltre);
            head.PackStart(textFiltre, true);

            HBox splitter = new HBox();
            splitter.MarginTop = 5;

            checkList = new ListBox();
            checkList.MinWidth = 200;
            DataField<string> checkName = new DataField<string>();
            DataField<bool> checkBool = new DataField<bool>();
            ListStore checkStore = new ListStore(checkBool, checkName);
            checkList.DataSource = checkStore;

            CheckBoxCellView checkView = new CheckBoxCellView(checkBool);
            checkView.Editable = true;
            checkView.Name = "check";
            TextCellView nameView = new TextCellView(checkName);
            checkView.Name = "name";
            checkList.Views.Add(checkView);
            checkList.Views.Add(nameView);

            // A row starts ticked when its criterion already holds a value: a period counts as set
            // when its first date differs from DateTime.MinValue, a list when it has at least one
            // entry.
            int row = checkStore.AddRow();
            checkStore.SetValue<bool>(row, checkBool, model.Filter.DatePresent1 != DateTime.MinValue);
            checkStore.SetValue<string>(row, checkName, TEXT_PERIODE_PRESENCE);
            row = checkStore.AddRow();
            checkStore.SetValue<bool>(row, checkBool, model.Filter.DateEntree1 != DateTime.MinValue);
            checkStore.SetValue<string>(row, checkName, TEXT_PERIODE_ENTREE);
            row = checkStore.AddRow();
            checkStore.SetValue<bool>(row, checkBool, model.Filter.DateSortie1 != DateTime.MinValue);
            checkStore.SetValue<string>(row, checkName, TEXT_PERIODE_SORTIE);
            row = checkStore.AddRow();
            checkStore.SetValue<bool>(row, checkBool, model.Filter.Imports.Count != 0);
            checkStore.SetValue<string>(row, checkName, TEXT_LIST_IMPORT);
            row = checkStore.AddRow();
            checkStore.SetValue<bool>(row, checkBool, model.Filter.Finess.Count != 0);
            checkStore.SetValue<string>(row, checkName, TEXT_LIST_FINESS);

            // Row order here must match the indexes 0 to 4 switched on in
            // checkList_SelectionChanged.
            splitter.PackStart(checkList);
            splitter.PackStart(filtreFrame, true);

            // The handler is attached before SelectRow so that this first selection runs it and
            // fills the frame.
            checkList.SelectionChanged += checkList_SelectionChanged;
            checkList.SelectRow(0);         // Affichage du premier filtre (période de présence) après sélection

            HBox footer = new HBox();
            footer.MarginTop = 5;

            Button toutDecocher = new Button("Tout décocher");
            toutDecocher.MinWidth = 150;
            toutDecocher.Clicked += toutDecocher_Clicked;

            Button enregistrer = new Button("Enregistrer");
            enregistrer.MinWidth = 150;
            enregistrer.Clicked += enregistrer_Clicked;

            footer.PackStart(toutDecocher);
            footer.PackEnd(enregistrer);

            box.PackStart(head);
            box.PackStart(splitter);
            box.PackStart(footer);

            Content = box;
        }

        /// <summary>
        /// Clears the criteria of every unchecked row, then refuses to save unless a row is checked
        /// and the filter holds at least one criterion.
        /// </summary>
        private void enregistrer_Clicked(object sender, EventArgs e)
        {
            bool verif = true;
            // Runs before unticked rows are cleared below, so an import or FINESS criterion whose
            // row is unticked ends up empty whatever this call put into it.
            model.ReadCheckedRows();

            // verif stays true only when no row is ticked. Ticked rows are kept as they are; every
            // unticked row resets its criterion, e.g. with only the entry period ticked, presence
            // and exit dates go back to MinValue and both lists are cleared.
            for (int row = 0; row < checkList.DataSource.RowCount; row++)
            {
                if (Convert.ToBoolean(checkList.DataSource.GetValue(row, 0)))
                {
                    verif = false;
                    continue;
                }

                switch ((string)checkList.DataSource.GetValue(row, 1))
                {
                    case TEXT_PERIODE_PRESENCE:
                        model.Filter.DatePresent1 = model.Filter.DatePresent2 = DateTime.MinValue;
                        break;

                    case TEXT_PERIODE_ENTREE:
                        model.Filter.DateEntree1 = model.Filter.DateEntree2 = DateTime.MinValue;
                        break;

                    case TEXT_PERIODE_SORTIE:
                        model.Filter.DateSortie1 = model.Filter.DateSortie2 = DateTime.MinValue;
                        break;

                    case TEXT_LIST_IMPORT:
                        model.Filter.Imports.Clear();
                        break;

                    case TEXT_LIST_FINESS:
                        model.Filter.Finess.Clear();
                        break;
                }
            }

            /* Vérifie que l'ont ait coché au moins un paramètre pour filtrer les séjours */

            if (verif || model.Filter.ToString() == "()")
            {
                MessageDialogXP.ShowWarning("Vous devez filtrer les séjours sur au moins un paramètre", null);
                return;
            }

            /* Dans le cas où le nom du filtre n'est pas renseigné */

            if (string.IsNullOrWhiteSpace(textFiltre.Text))
            {
                // The generated name is written back to the text box and then copied into the
                // filter just below.
                textFiltre.Text = model.Filter.GetName();
            }

            /* Dans tous les autres cas, on valide l'enregistrement du filtre */

            model.Filter.Name = textFiltre.Text;
            model.SaveFilter();

            Close();
        }

        private void toutDecocher_Clicked(object sender, EventArgs e)
        {
            // Only the ticks change; the criteria values stay in the model until Enregistrer
            // clears the unticked ones.
            for (int row = 0; row < checkList.DataSource.RowCount; row++)
            {
                checkList.DataSource.SetValue(row, 0, false);
            }
        }

        /// <summary>
        /// Builds a fresh period editor for the given bounds and returns it as the frame content.
        /// Only date1 decides whether a period exists; when it is MinValue both calendars default
        /// to the first week of the current year, the second calendar being six days after the
        /// first, and date2 is ignored.
        /// </summary>
        private Table showFilterPeriode(DateTime date1, DateTime date2)
        {
            calendar1 = new Calendar();
            calendar2 = new Calendar();
            // Attached before the dates are set, so any ValueChanged raised by those assignments
            // fills the date and week labels.
            calendar1.ValueChanged += calendar1_ValueChanged;
            calendar2.ValueChanged += calendar2_ValueChanged;

            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = new Label();
            }

            labels[0].TextAlignment = Alignment.Center;
            labels[1].TextAlignment = Alignment.Start;
            labels[2].TextAlignment = Alignment.End;
            labels[3].TextAlignment = Alignment.End;

            /*
             * Pas de période sélectionnée = par défaut semaine de l'année en cours
             */

            if (date1 == DateTime.MinValue)
            {
                calendar1.Date = Selvira.SSR.Date.FirstDayOfWeek(DateTime.Today.Year, 1);
                calendar2.Date = calendar1.Date.AddDays(6);
            }
            else
            {
                calendar1.Date = date1;
                calendar2.Date = date2;
            }

            // Attached only after the starting dates are set, so any event raised by that setup
            // does not write into the model or tick the row.
            calendar1.ValueChanged += calendar_ValueChanged;
            calendar2.ValueChanged += calendar_ValueChanged;

            /*
             * Résultat à gauche
                Texte entre le       |  Texte et le
                Zone Calendar1       |  Zone Calendar2
                Texte semaine numéro |  Texte semaine numéro         
             */

            Table table = new Table();

            table.DefaultColumnSpacing = table.DefaultRowSpacing = 0;
            table.Add(labels[0], 0, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);
            table.Add(labels[1], 1, 0, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);
            table.Add(calendar1, 0, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);
            table.Add(calendar2, 1, 1, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);
            table.Add(labels[2], 0, 2, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);
            table.Add(labels[3], 1, 2, 1, 1, false, false, WidgetPlacement.Fill, WidgetPlacement.Fill, -1, -1, -1, -1, -1);

            return table;
        }

        void calendar1_ValueChanged(object sender, EventArgs e)
        {
            // The trailing and leading spaces make labels 0 and 1 read as one sentence across the
            // two columns.
            labels[0].Text = "entre le " + calendar1.Date.ToShortDateString() + " ";
            labels[2].Text = "Semaine " + Selvira.SSR.Date.WeekNumber(calendar1.Date);

            // Keeps the start no later than the end: if the start moves to day 10 while the end is
            // day 5, the end becomes day 10. That assignment runs calendar2_ValueChanged, whose
            // own check is then false, so the two handlers do not bounce.
            if (calendar1.Date > calendar2.Date)
            {
                calendar2.Date = calendar1.Date;
            }
        }

        void calendar2_ValueChanged(object sender, EventArgs e)
        {
            labels[1].Text = " et le " + calendar2.Date.ToShortDateString();
            labels[3].Text = "Semaine " + Selvira.SSR.Date.WeekNumber(calendar2.Date);

            // Mirror rule of calendar1_ValueChanged: an end set before the start drags the start
            // back to the same day.
            if (calendar2.Date < calendar1.Date)
            {
                calendar1.Date = calendar2.Date;
            }
        }

        /*
         * Force l'activation de la case à cocher (à gauche) du filtre associé lors du changement de la période sélectionnée
         */

        private void calendar_ValueChanged(object sender, EventArgs e)
        {
            // The frame caption tells which period the calendars are editing; both bounds are
            // written together on every change.
            switch (filtreFrame.Label)
            {
                case TEXT_PERIODE_PRESENCE:
                    model.Filter.DatePresent1 = calendar1.Date;
                    model.Filter.DatePresent2 = calendar2.Date;
                    break;

                case TEXT_PERIODE_ENTREE:
                    model.Filter.DateEntree1 = calendar1.Date;
                    model.Filter.DateEntree2 = calendar2.Date;
                    break;

                case TEXT_PERIODE_SORTIE:
                    model.Filter.DateSortie1 = calendar1.Date;
                    model.Filter.DateSortie2 = calendar2.Date;
                    break;
            }
 
            // Finds the check-list row with the same caption and ticks it, so an edited period is
            // kept on save.
            for (int row = 0; row < checkList.DataSource.RowCount; row++)
            {
                if ((string)checkList.DataSource.GetValue(row, 1) == filtreFrame.Label)
                {
                    checkList.DataSource.SetValue(row, 0, true);
                    break;
                }
            }
        }

        private ListView showFilterListRhsImport()
        {
            // Ticks in the first column edit model.ImportsCheckField in model.Imports directly;
            // nothing is copied back when the panel is replaced.
            ListView listView = new ListView();
            listView.MinHeight = 200;
            listView.DataSource = model.Imports;
            listView.GridLinesVisible = GridLines.Horizontal;

            CheckBoxCellView checkView = new CheckBoxCellView(model.ImportsCheckField);
            checkView.Editable = true;

            listView.Columns.Add("", checkView);
            listView.Columns.Add("Nom du fichier", model.ImportsFilenameField);
            listView.Columns.Add("Date et heure", model.ImportsTimeField);
            listView.Columns.Add("Taille (octets)", model.ImportsSizeField);

            // Rows whose code is in Filter.Imports come pre-ticked from FilterModel.
            return listView;
        }

        private ListView showFilterListFiness()
        {
            // Same binding scheme as the import list, over model.Finess and its fields.
            ListView listView = new ListView();
            listView.MinHeight = 200;
            listView.DataSource = model.Finess;
            listView.GridLinesVisible = GridLines.Horizontal;

            CheckBoxCellView checkView = new CheckBoxCellView(model.FinessCheckField);
            checkView.Editable = true;

            listView.Columns.Add("", checkView);
            listView.Columns.Add("Code", model.FinessCodeField);
            listView.Columns.Add("FINESS", model.FinessNumField);
            listView.Columns.Add("Nb séjours", model.FinessNbSejourField);

            // Same pre-ticking for facilities, done by FilterModel.
            return listView;
        }

        private void checkList_SelectionChanged(object sender, EventArgs e)
        {
            // Removes the previous panel before a new one is built; period panels also replace the
            // shared calendar and label fields.
            filtreFrame.Clear();

            ListBox listBox = (ListBox)sender;
            switch (listBox.SelectedRow)
            {
                case 0:
                    filtreFrame.Label = TEXT_PERIODE_PRESENCE;
                    filtreFrame.Content = showFilterPeriode(model.Filter.DatePresent1, model.Filter.DatePresent2);
                    break;

                case 1:
                    filtreFrame.Label = TEXT_PERIODE_ENTREE;
                    filtreFrame.Content = showFilterPeriode(model.Filter.DateEntree1, model.Filter.DateEntree2);
                    break;

                case 2:
                    filtreFrame.Label = TEXT_PERIODE_SORTIE;
                    filtreFrame.Content = showFilterPeriode(model.Filter.DateSortie1, model.Filter.DateSortie2);
                    break;

                case 3:
                    filtreFrame.Label = TEXT_LIST_IMPORT;
                    filtreFrame.Content = showFilterListRhsImport();
                    break;

                case 4:
                    filtreFrame.Label = TEXT_LIST_FINESS;
                    filtreFrame.Content = showFilterListFiness();
                    break;
            }
        }
    }
}
