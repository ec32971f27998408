// Stand-in for the host library of namespace MercatorApi: not the project's code (see README).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using MercatorTunnel;

namespace MercatorApi
{
    public enum ApiLangues { an_francais, an_anglais, an_neerlandais }

    public static class Api
    {
        public static ApiLangues ApiLangue { get; set; }
        public static bool IsWeb { get; set; }
        public static string LastError { get; set; }

        public static string AddBS(string path) =>
            path.EndsWith("/") || path.EndsWith("\\") ? path : path + Path.DirectorySeparatorChar;

        public static string JustPath(string file) => Path.GetDirectoryName(file);

        public static string IsNull(string s) => s ?? "";

        public static string UnquoteSql(string s) => s.Replace("'", "''");

        public static string NewId() => Guid.NewGuid().ToString("N");

        public static void StrToFile(string text, string file) => File.WriteAllText(file, text);

        public static void TrimEndDataTable(DataTable table)
        {
            foreach (DataRow row in table.Rows)
                foreach (DataColumn col in table.Columns)
                    if (row[col] is string s)
                        row[col] = s.TrimEnd();
        }

        public static char OsLanguage()
        {
            string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return lang == "fr" ? 'F' : lang == "nl" ? 'N' : 'E';
        }

        public static string Iif_langue(string langue, int n)
        {
            string[] texts = n == 1 ? new[] { "Annuler", "Cancel", "Annuleren" }
                : n == 7 ? new[] { "Document introuvable", "Document not found", "Document niet gevonden" }
                : new[] { "", "", "" };
            return MercatorUi._Divers.Iif_langue(langue, texts[0], texts[1], texts[2]);
        }

        public static string DecryptStr(string text, string key)
        {
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] - key[i % key.Length]);
            return new string(chars);
        }

        public static DataSet Zselect(string dir, string sql, params MercatorSqlParam[] parameters) =>
            Zselect(dir, sql, new List<MercatorSqlParam>(parameters), false);

        public static DataSet Zselect(string dir, string sql, List<MercatorSqlParam> parameters, bool unused)
        {
            try
            {
                using (var connection = new SqliteConnection("Data Source=" + Path.Combine(dir, "data.db") + ";FailIfMissing=True"))
                // src/ writes the host's SQL Server dialect: its ISNULL(a, b) is SQLite's IFNULL(a, b).
                using (var command = new SqliteCommand(Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase), connection))
                {
                    foreach (MercatorSqlParam p in parameters)
                        command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                    var ds = new DataSet();
                    connection.Open();
                    new SqliteDataAdapter(command).Fill(ds);
                    return ds;
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }
    }
}
