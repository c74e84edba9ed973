/*
 * Loads a set of named SQL queries from a file in the program's data folder when the model is
 * built, lets callers pick one by key suffix, and runs a query into an Xwt ListStore whose columns
 * all hold strings. ExecQuery also records on the instance the column fields and names of the
 * result it built. A view must therefore read Columns and ColumnNames after the ExecQuery call
 * that produced the store it shows, since the next call replaces them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Xwt;

namespace QualiPmsiSSR.Models
{
	public class QualityControlModel
	{
		#region Private fields
		
		private const string FILENAME = "Requêtes.sql";
		
		#endregion
		
		#region Private
		
		DataAccess dao;
		
		#endregion
		
		#region Public fields
		
		public readonly Dictionary<string,string> Queries;
		public DataField<string>[] Columns;
		public string[] ColumnNames;
		
		#endregion
		
		#region Contructor
		
		public QualityControlModel(DataAccess dao)
		{
			this.dao = dao;
			Queries = DataAccess.GetQueries(Path.Combine(Program.Directory,DataAccess.FOLDER,FILENAME));
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Find query end with key.
		/// </summary>
		/// <param name="name">Key.</param>
		public string FindQueryEndWith(string name)
		{
			foreach (var query in Queries) {
				// The first key in the dictionary's enumeration order that ends with the name
				// wins. An unmatched name yields an empty string, not null.
				if(query.Key.EndsWith(name)) return query.Value;
			}
			return "";
		}
		
		/// <summary>
		/// Execute query.
		/// </summary>
		/// <param name="sql">Query.</param>
		public ListStore ExecQuery(string sql)
		{
			// {0} and {1} are written back as themselves, so they survive for dao.ExecuteReader,
			// while {2} receives Controller.InstanceFilter. Any other literal brace in a query
			// must be doubled, or string.Format throws.
			DbDataReader reader = dao.ExecuteReader(string.Format(sql,"{0}","{1}",Controller.InstanceFilter));
			Columns = new DataField<string>[reader.FieldCount];
			ColumnNames = new string[reader.FieldCount];
			for (int i = 0; i < Columns.Length; i++) {
				Columns[i] = new DataField<string>();
				ColumnNames[i] = reader.GetName(i);
			}
			ListStore store = new ListStore(Columns);
			while(reader.Read())
			{
				int row = store.AddRow();
				for (int i = 0; i < reader.FieldCount; i++) {
					// Every value becomes a string; a database NULL arrives as DBNull, which
					// Convert.ToString turns into an empty string.
					store.SetValue(row,Columns[i],Convert.ToString(reader[i]));
				}
			}
			reader.Close();
			return store;
		}
		#endregion 
	}
}
