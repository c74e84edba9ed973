/*
 * Fills two ListStores for the filter dialog from the database: the imports and the establishments
 * (FINESS) with their séjour counts. Each row starts ticked if the given filter already holds its
 * code. ReadCheckedRows copies the ticked codes back into Filter. SaveFilter then stores the
 * filter and makes it Controller's current filter, so ReadCheckedRows must run first for the ticks
 * to be saved.
 */
using System;

namespace QualiPmsiSSR.Models
{
	public class FilterModel
	{
        public Xwt.ListStore Imports;
        public Xwt.DataField<bool> ImportsCheckField = new Xwt.DataField<bool>();
        public Xwt.DataField<int> ImportsCodeField = new Xwt.DataField<int>();
        public Xwt.DataField<string> ImportsFilenameField = new Xwt.DataField<string>();
        public Xwt.DataField<string> ImportsTimeField = new Xwt.DataField<string>();
        public Xwt.DataField<int> ImportsSizeField = new Xwt.DataField<int>();

        public Xwt.ListStore Finess;
        public Xwt.DataField<bool> FinessCheckField = new Xwt.DataField<bool>();
        public Xwt.DataField<int> FinessCodeField = new Xwt.DataField<int>();
        public Xwt.DataField<string> FinessNumField = new Xwt.DataField<string>();
        public Xwt.DataField<int> FinessNbSejourField = new Xwt.DataField<int>();

		public Filter Filter;

        public FilterModel(DataAccess dao, Filter filter)
		{
			Filter = filter;

			// An import is identified by its Timestamp, which is used both as its code and,
			// converted from Unix time, as its displayed date.
			var reader = dao.ExecuteReader("select Timestamp,Fichier,Taille from Import");
			Imports = new Xwt.ListStore(ImportsCheckField, ImportsCodeField, ImportsFilenameField, ImportsTimeField, ImportsSizeField);
            while (reader.Read())
			{
                var row = Imports.AddRow();
                // Rows start ticked as the current filter holds them, so an unseen list keeps them.
                Imports.SetValue(row, this.ImportsCheckField, filter.Imports.Contains(reader.GetInt32(0)));
                Imports.SetValue(row, this.ImportsCodeField, reader.GetInt32(0));
                Imports.SetValue(row, this.ImportsFilenameField, reader.GetString(1));
                Imports.SetValue(row, this.ImportsTimeField, DataAccess.DateFromUnixTimestamp(reader.GetInt32(0)).ToString());
                Imports.SetValue(row, this.ImportsSizeField, reader.GetInt32(2));
			}

			// One row per FINESS code, with the number of séjours for it.
			reader = dao.ExecuteReader("select FINESS,count(*) from Sejour group by FINESS");
            Finess = new Xwt.ListStore(FinessCheckField, FinessCodeField, FinessNumField, FinessNbSejourField);
			while (reader.Read())
			{
                var row = Finess.AddRow();
                Finess.SetValue(row, this.FinessCheckField, filter.Finess.Contains(reader.GetInt32(0)));
                Finess.SetValue(row, this.FinessCodeField, reader.GetInt32(0));
                // The code is shown padded to nine digits, for example 12345 gives "000012345".
                Finess.SetValue(row, this.FinessNumField, Convert.ToString(reader[0]).PadLeft(9, '0'));
                Finess.SetValue(row, this.FinessNbSejourField, reader.GetInt32(1));
			}
        }

        /// <summary>
        /// The ticked rows of the import and FINESS lists become the filter's codes; the view then
        /// clears the criteria left unchecked.
        /// </summary>
        public void ReadCheckedRows()
        {
            // New lists are assigned rather than edited, so a filter cloned from
            // Controller.InstanceFilter leaves the shared lists alone.
            this.Filter.Imports = checkedCodes(this.Imports, this.ImportsCheckField, this.ImportsCodeField);
            this.Filter.Finess = checkedCodes(this.Finess, this.FinessCheckField, this.FinessCodeField);
        }

        /// <summary>
        /// Scans the rows in order and keeps the codes of ticked rows; with nothing ticked the list
        /// is empty, and Filter.ToString then drops that criterion.
        /// </summary>
        private static System.Collections.Generic.List<int> checkedCodes(Xwt.ListStore store, Xwt.DataField<bool> check, Xwt.DataField<int> code)
        {
            var codes = new System.Collections.Generic.List<int>();
            for (int row = 0; row < store.RowCount; row++)
            {
                if (store.GetValue(row, check))
                {
                    codes.Add(store.GetValue(row, code));
                }
            }
            return codes;
        }

        public void SaveFilter()
        {
            this.Filter.Save();
            // From here on, the import handler compares against this object and the modify handler
            // clones it.
            Controller.InstanceFilter = this.Filter;
        }
	}
}
