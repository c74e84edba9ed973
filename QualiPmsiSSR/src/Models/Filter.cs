/*
 * Filter holds the criteria for séjours: date ranges for presence, entry and exit, FINESS codes,
 * import ids and sex. A date equal to DateTime.MinValue means that criterion is unset. A filter is
 * saved by name in the Filtre table. The Option row with key 'Filtre' holds the name of the
 * default filter, and Load (when the filter is found), Save and DeleteMe update it. ToString
 * produces the SQL condition the filter applies, and GetName produces a label for display.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace QualiPmsiSSR.Models
{
	// Filtre séjours / patients/patientes
	public class Filter
	{
		public string Name;

		public List<int> Finess = new List<int>();

		public List<int> Imports = new List<int>();

		public System.DateTime DatePresent1;

		public System.DateTime DatePresent2;

		public System.DateTime DateEntree1;

		public System.DateTime DateEntree2;

		public System.DateTime DateSortie1;

		public System.DateTime DateSortie2;

		/// <summary>
		/// Only 1 and 2 are used by GetName and ToString; any other value means no sex criterion.
		/// </summary>
		public byte Sexe;

		/// <summary>
		/// Used by Load, Save, DeleteMe and GetOtherFilters; a clone shares the same instance.
		/// </summary>
		private DataAccess dao;

		public Filter(DataAccess dao)
		{
			this.dao = dao;
		}

		/// <summary>
		/// A non-blank Name wins. Otherwise the label describes only the first criterion set,
		/// checked in this order: presence, entry, exit, imports, FINESS. A date range counts only
		/// when both of its bounds are set. For example, with Sexe 2 and both entry dates set, the
		/// label reads "Patientes entrées entre le … et …".
		/// </summary>
		public string GetName()
		{
			if (!string.IsNullOrWhiteSpace(Name))
			{
				return Name;
			}

			var pluriel = "Séjours";
            string accord = "s";

			if (Sexe == 1)
			{
				pluriel = "Patients";
			}
			else if (Sexe == 2)
			{
				pluriel = "Patientes";
                accord = "es";
			}

			if (DatePresent1 != System.DateTime.MinValue && DatePresent2 != System.DateTime.MinValue)
			{
                return pluriel + " présent" + accord + " entre le " + DatePresent1.ToShortDateString() + " et " + DatePresent2.ToShortDateString();
			}
			if (DateEntree1 != System.DateTime.MinValue && DateEntree2 != System.DateTime.MinValue)
			{
				return pluriel + " entré" + accord + " entre le " + DateEntree1.ToShortDateString() + " et " + DateEntree2.ToShortDateString();
			}
			if (DateSortie1 != System.DateTime.MinValue && DateSortie2 != System.DateTime.MinValue)
			{
				return pluriel + " sorti" + accord + " entre le " + DateSortie1.ToShortDateString() + " et " + DateSortie2.ToShortDateString();
			}

			if (Imports.Count > 0)
            {
                return pluriel + " importé" + accord + " le " + string.Join(", ", Imports);
			}
			
			if (Finess.Count > 0)
			{
                return pluriel + " de l'établissement " + string.Join(", ", Finess);
			}
			return pluriel;
		}

		/// <summary>
		/// The lists are cleared in place, so a clone that shares them is cleared too.
		/// </summary>
		public void Reset()
		{
			Name = "";
			DatePresent1 = System.DateTime.MinValue;
			DatePresent2 = System.DateTime.MinValue;
			DateEntree1 = System.DateTime.MinValue;
			DateEntree2 = System.DateTime.MinValue;
			DateSortie1 = System.DateTime.MinValue;
			DateSortie2 = System.DateTime.MinValue;
			Finess.Clear();
			Imports.Clear();
			Sexe = 0;
		}

		public Filter Clone()
		{
			// A shallow copy: Finess, Imports and dao are shared with the original.
			return (Filter)MemberwiseClone();
		}

		/// <summary>
		/// With no name given, the name of the default filter stored in Option is used. If no
		/// Filtre row has that name, the fields keep their values and the default is not changed.
		/// </summary>
		public void Load(string name = "")
		{
			Name = name;
			if (string.IsNullOrEmpty(Name))
			{
				Name = System.Convert.ToString(dao.ExecuteScalar("select Valeur from Option where Cle=?", "Filtre"));
			}

			var reader = dao.ExecuteReader("select DatePresent1,DatePresent2,DateEntree1,DateEntree2,DateSortie1,DateSortie2,Sexe,Import,FINESS from Filtre where Nom=?", Name);
			if (reader.Read())
			{
				DatePresent1 = DataAccess.DateFromInteger(reader.GetInt32(0));
				DatePresent2 = DataAccess.DateFromInteger(reader.GetInt32(1));
				DateEntree1 = DataAccess.DateFromInteger(reader.GetInt32(2));
				DateEntree2 = DataAccess.DateFromInteger(reader.GetInt32(3));
				DateSortie1 = DataAccess.DateFromInteger(reader.GetInt32(4));
				DateSortie2 = DataAccess.DateFromInteger(reader.GetInt32(5));
				Sexe = System.Convert.ToByte(reader[6]);

				var imports = reader[7].ToString();
				// Imports and FINESS are stored as comma-separated integers; empty entries are
				// skipped and the stored values replace those of the previous filter.
				Imports.Clear();
				Finess.Clear();
				// For example "12,34" gives Imports [12, 34]; int.Parse throws on any entry that
				// is not a number.
				foreach (var import in imports.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					Imports.Add(int.Parse(import));
				}

				var finess = reader[8].ToString();
				foreach (var f in finess.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					Finess.Add(int.Parse(f));
				}

				// modification du filtre par défaut
				dao.Execute("update Option set Valeur=? where Cle='Filtre'", Name);
			}
		}

		/// <summary>
		/// The lists are saved as comma-joined text, for example [3, 7] gives "3,7". If the insert
		/// fails for any reason, such as an existing row with the same name, the row with that Nom
		/// is updated instead. Either way, this filter then becomes the default.
		/// </summary>
		public void Save()
		{
			var imports = "";
			var finess = "";
			foreach (var import in Imports)
			{
				imports += imports.Length == 0 ? import.ToString() : ("," + import);
			}
			foreach (var f in Finess)
			{
				finess += finess.Length == 0 ? f.ToString() : ("," + f);
			}
			try
			{
				dao.Execute("insert into Filtre(Nom,Import,FINESS,Sexe,DatePresent1,DatePresent2,DateEntree1,DateEntree2,DateSortie1,DateSortie2) values (?,?,?,?,?,?,?,?,?,?)",
				Name, imports, finess, Sexe,
				DataAccess.DateToInteger(DatePresent1), DataAccess.DateToInteger(DatePresent2),
				DataAccess.DateToInteger(DateEntree1), DataAccess.DateToInteger(DateEntree2),
				DataAccess.DateToInteger(DateSortie1), DataAccess.DateToInteger(DateSortie2));
			}
			catch (System.Exception)
			{
				// The parameters follow this statement's column order, which differs from the
				// order used by the insert.
				dao.Execute("update Filtre set DatePresent1=?,DatePresent2=?,DateEntree1=?,DateEntree2=?,DateSortie1=?,DateSortie2=?,Sexe=?,FINESS=?,Import=? where Nom=?",
				DataAccess.DateToInteger(DatePresent1), DataAccess.DateToInteger(DatePresent2),
				DataAccess.DateToInteger(DateEntree1), DataAccess.DateToInteger(DateEntree2),
				DataAccess.DateToInteger(DateSortie1), DataAccess.DateToInteger(DateSortie2),
				Sexe, finess, imports, Name);
			}

			// modification du filtre par défaut
			dao.Execute("update Option set Valeur=? where Cle='Filtre'", Name);
		}

		/// <summary>
		/// The last remaining filter is never deleted. After a delete, the first name from
		/// GetOtherFilters becomes the default, and this object keeps its fields.
		/// </summary>
		public void DeleteMe()
		{
			var others = GetOtherFilters();
			if (others.Length > 0)
			{
				dao.Execute("delete from Filtre where Nom=?", Name);
				dao.Execute("update Option set Valeur=? where Cle='Filtre'", others[0]);
			}
		}

		public string[] GetOtherFilters()
		{
			var lst = new List<string>();
			// Returns every stored name except this one, in the order the query returns them.
			var reader = dao.ExecuteReader("select Nom from Filtre where Nom <> ?", Name);
			while (reader.Read())
			{
				lst.Add(reader.GetString(0));
			}
			return lst.ToArray();
		}

		/// <summary>
		/// Each criterion that is set becomes one bracketed condition, and they are joined with
		/// "and". For example, Finess [1, 2] and Sexe 1 give "(Sejour.FINESS in (1,2)) and
		/// (Sexe=1)". With no criterion set, the result is "()".
		/// </summary>
		public override string ToString()
		{
			var filterList = new List<string>();

			// A séjour is present if it starts in the range, ends in the range, or starts before
			// and ends after it. Only the first date is tested to decide whether this criterion is
			// used.
			if (DatePresent1 != System.DateTime.MinValue)
			{
				filterList.Add("(DateDebut between " + DataAccess.DateToInteger(DatePresent1) + " and " + DataAccess.DateToInteger(DatePresent2) + ") or (DateFin between " + DataAccess.DateToInteger(DatePresent1) + " and " + DataAccess.DateToInteger(DatePresent2) + ") or (DateDebut < " + DataAccess.DateToInteger(DatePresent1) + " and DateFin > " + DataAccess.DateToInteger(DatePresent2) + ")");
			}

			if (DateEntree1 != System.DateTime.MinValue)
			{
				filterList.Add("DateDebut between " + DataAccess.DateToInteger(DateEntree1) + " and " + DataAccess.DateToInteger(DateEntree2));
			}

			if (DateSortie1 != System.DateTime.MinValue)
			{
				filterList.Add("DateFin between " + DataAccess.DateToInteger(DateSortie1) + " and " + DataAccess.DateToInteger(DateSortie2));
			}

			if (Finess.Count > 0)
			{
				// Sejour and RHS both have a FINESS column: the séjour's one is filtered.
				string vals = "Sejour.FINESS in (" + Finess[0];
				for (int i = 1; i < Finess.Count; i++)
				{
					vals += "," + Finess[i];
				}
				filterList.Add(vals + ")");
			}

			if (Imports.Count > 0)
			{
				// Import ids are matched through ImportRHS, which links each RHS id to the imports
				// that brought it in.
				string import = "RHS.ID in (select RHS_ID from ImportRHS where Import in (" + Imports[0];
				for (int i = 1; i < Imports.Count; i++)
				{
					import += "," + Imports[i];
				}
				filterList.Add(import + "))");
			}

			if (Sexe == 1 || Sexe == 2)
			{
				filterList.Add("Sexe=" + Sexe);
			}
			return "(" + string.Join(") and (", filterList) + ")";
		}
	}
}
