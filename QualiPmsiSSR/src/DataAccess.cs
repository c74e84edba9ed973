using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace QualiPmsiSSR
{
    //Accès à la base SQLite
    public class DataAccess
    {
        //Numero de version de la base de travail, le numero s'incrémente quand une modification des tables est faite
        public const int VERSION = 2;

        //Le dossier database contient le scripts SQL qui fabriquent les tables lors de la création d'une nouvelle base de travail
        public const string FOLDER = "database";

        //LE TableGMT indique quelle table est chargée pour effectuer les calculs ET radios
        public string TableGMT;

        //Le fichier choisi en base de travail
        public readonly string Database;

        //QualiPMSI standard chargera une seconde base contenant les CM.
        //Mais le GMT ne relatant pas le CM en SSR, nous n'avons pas besoin d'utiliser cette propriété
        private string database2;

        //Virtual connection to database
        private DbConnection connection;

        public DataAccess (string path)
        {
            //Si le fichier n'existe pas, on crée une nouvelle base de travail en SQLite autrement,
            //On se connecte à la base indiquée
            if(File.Exists(path))
            {
                // Journal and synchronous writes are off for speed; a crash during a write can
                // leave the work base corrupt.
                connection = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF");
                connection.Open();
            }
            else
            {
                // A new file gets the tables from the script and the current version in the Option
                // table.
                SQLiteConnection.CreateFile(path);
                connection = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF");
                connection.Open();
                createTables();
            }

            //Les tables des variables de travail sont en dur dans l'application pour éviter de polluer le répertoire de QualiPMSI SSR
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = "attach ? as QualiPMSI";
            var attachPath = cmd.CreateParameter();
            attachPath.Value = Path.Combine(Program.Directory, FOLDER, "QualiPMSI.db");
            cmd.Parameters.Add(attachPath);
            cmd.ExecuteNonQuery();
            database2 = "QualiPMSI";
            Database = Path.GetFileName(path);

            //Lance la tables des séjours SSR
            TableGMT = ExecuteScalar("select Valeur from Option where Cle=?", "Tarif").ToString();
        }

        //Crée les tables de la base de travail selon le fihcier Tables.SQL
        private void createTables()
        {
            // Statements are split on GO lines or on a semicolon at line end, so a statement must
            // not end with a semicolon followed by more text on the same line.
            string[] sqls = File.ReadAllText(Path.Combine(Program.Directory, FOLDER, "Tables.sql")).Split(new string[] { "\nGO", "\ngo", "\nGo", "\ngO", ";\n", ";\r" }, StringSplitOptions.RemoveEmptyEntries);
            DbCommand cmd = connection.CreateCommand();
            foreach (var sql in sqls)
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            cmd.CommandText = "insert into Option (Cle,Valeur) VALUES ('Version','" + VERSION + "')";
            cmd.ExecuteNonQuery();
        }

        //Vérifie si le fichier pourrait être une base de travail de type QualiPMSI SSR
        public static bool IsQualiPmsiDatabase(string path)
        {
            DbConnection connection = null;
            try
            {
                if(File.Exists(path))
                {
                    connection = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF");
                    connection.Open();
                    DbCommand cmd = connection.CreateCommand();
                    cmd.CommandText = "select Valeur from Option where Cle='Version'";
                    int version = Convert.ToInt32(cmd.ExecuteScalar());
                    connection.Close();
                    // A base from a newer program version, with a version above VERSION, is
                    // rejected, as is a missing or zero version.
                    if (version > 0 && version <= VERSION)
                    {
                        return true;
                    }
                }
            } catch(Exception)
            {
                //La base est verrouillée ou ne semble pas être une base de travail
                connection?.Close();
            }
            return false;
        }

        //Lance une requête renvoyant le premier résultat
        public object ExecuteScalar(string sql, params object[] parameters)
        {
            DbCommand cmd = connection.CreateCommand();
            // The SQL passes through string.Format, so {0} becomes the attached database name and
            // {1} the GMT table; literal braces must be doubled.
            cmd.CommandText = string.Format(sql, database2, TableGMT);
            foreach (var parm in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = parm;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteScalar();
        }

        //Lance une requête renvoyant des résultats en plusieurs lignes
        public DbDataReader ExecuteReader(string sql, params object[] parameters)
        {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, database2, TableGMT);
            foreach (var parm in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = parm;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteReader();
        }

        //Lance une commande sans tenir compte du résultat
        //ne pas oublier de passer les paramètres de manière procédurale pour profiter de la protection contre l'injection sql
        //exemple ExecuteNonQuery("Delete from X where id = ?", 5);
        public int Execute(string sql, params object[] parameters)
        {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, database2, TableGMT);
            foreach (var parm in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = parm;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteNonQuery();
        }

        //Prépare un DbCommand à être rejouer plusieurs fois de suite avec de nouveaux paramètres
        public DbCommand Prepare(string sql)
        {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, database2, TableGMT);
            // One empty parameter is created per question mark, counted on the raw text, so a
            // question mark inside a string literal also adds a parameter.
            foreach (var c in sql)
            {
                if(c=='?')
                {
                    cmd.Parameters.Add(cmd.CreateParameter());
                }
            }
            cmd.Prepare();
            return cmd;
        }

        //Extraction des requêtes SQL
        public static Dictionary<string, string> GetQueries(string filepath)
        {
            var list = new Dictionary<string, string>();
            StreamReader sr = new StreamReader(filepath);
            string line = sr.ReadLine();
            string header = "";
            while (line != null)
            {
                // Each "--" line opens a new query whose name is the rest of the line; a duplicate
                // name throws, and lines before the first header are dropped.
                if(line.StartsWith("--"))
                {
                    header = line.Substring(2).Trim();
                    list.Add(header, "");
                }
                else if(!string.IsNullOrWhiteSpace(line) && header != "")
                {
                    // Lines are joined with spaces, so a "--" comment inside a query body would
                    // start a new query instead.
                    list[header] += line + " ";
                }
                line = sr.ReadLine();
            }
            sr.Close();
            return list;
        }

        //Piur convetir les dates SelviRa
        public static DateTime DateFromInteger(int yyyymmdd)
        {
            // Values below 1000-01-01, such as 0, stand for no date; 20240315 gives 2024-03-15,
            // and an impossible day like 20240231 throws.
            if (yyyymmdd < 10000101)
            {
                return DateTime.MinValue;
            }
            if (yyyymmdd > 99991231)
            {
                return DateTime.MaxValue;
            }
            //yyyyMMdd
            string date = yyyymmdd.ToString();
            return new DateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6, 2)));
        }

        public static string DateStringFromInteger(int yyyymmdd)
        {
            if (yyyymmdd < 10000101 || yyyymmdd > 99991231)
            {
                return "";
            }
            //yyyyMMdd
            string date = yyyymmdd.ToString();
            // Returns dd/MM/yyyy, for example 20240315 gives "15/03/2024".
            return date.Substring(6, 2) + "/" + date.Substring(4, 2) + "/" + date.Substring(0, 4);
        }

        public static int DateToInteger(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return 0;
            }
            // For example 2024-03-15 gives 20240315; MinValue maps to 0, matching DateFromInteger.
            return date.Year * 10000 + date.Month * 100 + date.Day;//yyyyMMdd
        }

        public static int DateToUnixTimestamp(DateTime date)
        {
            // Int seconds since 1970 overflow after 2038, and Kind is ignored, so local dates are
            // treated as UTC.
            return (int)date.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static DateTime DateFromUnixTimestamp(int timestamp)
        {
            return new DateTime(1970, 1, 1).AddSeconds(timestamp);
        }
    }
}
