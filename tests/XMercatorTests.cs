/*
 * Tests drive xMercator only through its public methods, against SQLite databases built fresh for
 * each test. The constructor makes a unique temp folder with a main database holding the single
 * user ADMIN and a dossier database, both created from schema.sql beside the test assembly. Open
 * inserts the rows a test needs and then initializes the session. Dispose terminates the session
 * and deletes the whole folder. Parallel runs are turned off for the assembly, so no two tests
 * share the session globals at the same time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Mono.Data.Sqlite;
using MercatorOle.net;
using MercatorUi.ICustomizers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// EvalFromCode loads this class from Tests.dll and calls Join with both string arguments.
    /// </summary>
    public class Calculator
    {
        public string Join(string a, string b) => a + "+" + b;
    }

    /// <summary>
    /// This class is named in a DOCUM row's DO_CUSTOMIZER column. It rewrites the document's SQL to
    /// keep only item A2. For example, "SELECT ID, NOM FROM STOCK ORDER BY ID" becomes "SELECT ID,
    /// NOM FROM STOCK WHERE ID = 'A2' ORDER BY ID".
    /// </summary>
    public class OnlyA2 : IStringUpdater
    {
        public string StringUpdate(string s) => s.Replace("ORDER BY", "WHERE ID = 'A2' ORDER BY");
    }

    // Each test opens a session as an OLE client does, on a main folder (KNUSER) and a dossier folder made under the temp folder.
    public class XMercatorTests : IDisposable
    {
        /// <summary>
        /// The unique folder name keeps each test's databases apart. data is built from the parent
        /// of this path in the constructor.
        /// </summary>
        private readonly string main = Path.Combine(Path.GetTempPath(), "mercator-" + Guid.NewGuid().ToString("N"), "main");
        private readonly string data;
        private readonly xMercator mercator = new xMercator();

        public XMercatorTests()
        {
            data = Path.Combine(Path.GetDirectoryName(main), "data");
            // Creates the main database from the schema and adds ADMIN with language F, which the
            // session test later reads back as Langue.
            Sql(main, "INSERT INTO KNUSER VALUES ('ADMIN', 'F', '', 99);");
            // Empty SQL on a folder that has no database yet still runs the schema, so the dossier
            // database exists before any Open.
            Sql(data, "");
        }

        public void Dispose()
        {
            mercator.Terminate();
            // Deleting the parent removes both databases and the temp/xml output that DocumToXml
            // writes under the dossier folder.
            Directory.Delete(Path.GetDirectoryName(main), true);
        }

        private static void Sql(string dir, string sql)
        {
            Directory.CreateDirectory(dir);
            // The schema runs only when data.db is missing. When the file exists and the SQL is
            // empty, nothing runs at all, so a second Open() leaves the rows as they are.
            bool create = !File.Exists(Path.Combine(dir, "data.db"));
            if (!create && sql == "")
                return;
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(dir, "data.db")))
            using (var command = new SqliteCommand((create ? File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")) : "") + sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private void Open(string rows = "")
        {
            // Rows go in before Initialize, because the dossier's PARAMS are read when the session
            // opens. Calling Open again re-initializes, so rows added later take effect.
            Sql(data, rows);
            Assert.True(mercator.Initialize(main, "ADMIN", data, "DOS"), mercator.LastError);
        }

        [Fact]
        public void Session_opens_on_the_user_of_the_main_folder_and_the_dossier_folder_and_Terminate_closes_it()
        {
            Open();
            // RepData keeps a trailing separator, hence data + "/" on a platform whose separator
            // is "/".
            Assert.Equal(data + "/", mercator.EvalInGlobals("RepData"));
            Assert.Equal("F", mercator.EvalInGlobals("Langue"));
            mercator.Terminate();
            // After Terminate, the globals read as null.
            Assert.Null(mercator.EvalInGlobals("RepData"));
        }

        [Fact]
        public void Session_refuses_an_unknown_user()
        {
            Assert.False(mercator.Initialize(main, "NOBODY", data, "DOS"));
            // An unknown login makes Initialize return false instead of throwing, with the French
            // initialization-error text at the start of LastError.
            Assert.StartsWith("Erreur à l'initialisation", mercator.LastError);
        }

        [Fact]
        public void OsLanguage_follows_the_UI_culture_and_GetMercatorOlePath_is_the_library_folder()
        {
            // The UI culture is restored in finally, so the cultures set in the loop do not leak
            // into later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                foreach (var pair in new[] { ("fr-BE", "F"), ("nl-BE", "N"), ("en-US", "E") })
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(pair.Item1);
                    Assert.Equal(pair.Item2, mercator.OsLanguage());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            Assert.Equal(Path.GetDirectoryName(typeof(xMercator).Assembly.Location) + "/", mercator.GetMercatorOlePath());
        }

        [Fact]
        public void IsGescom_and_IsCpta_follow_the_dossier_params()
        {
            Open();
            Assert.False(mercator.IsGescom());
            Assert.False(mercator.IsCpta());
            // The second Open adds APPL = Gescom and COMPTA = 1 to the dossier's PARAMS and
            // re-initializes, which turns both checks true.
            Open("INSERT INTO PARAMS VALUES ('', 'APPL', 'Gescom'), ('', 'COMPTA', '1');");
            Assert.True(mercator.IsGescom());
            Assert.True(mercator.IsCpta());
        }

        [Fact]
        public void Eval_reads_globals_and_params_by_name_and_reports_what_is_missing()
        {
            // A row with TYPE '' lands in Params, 'POS' in ParamPos and 'IDENTIF' in ParamIdentif.
            // Lowercase names find the uppercase ids, so the lookup ignores case.
            Open("INSERT INTO PARAMS VALUES ('', 'SOCIETE', 'Demo'), ('POS', 'CAISSE', '01'), ('IDENTIF', 'TVA', 'BE0123456749');");
            Assert.Equal("Demo", mercator.EvalInParams("societe"));
            Assert.Equal("01", mercator.EvalInParamPos("caisse"));
            Assert.Equal("BE0123456749", mercator.EvalInParamParamIdentif("tva"));
            // A missing global property gives null and sets LastError. SOCIETE exists only in
            // Params, so asking ParamPos for it gives null, and LastError names the key in upper
            // case.
            Assert.Null(mercator.EvalInGlobals("NoSuchProperty"));
            Assert.NotNull(mercator.LastError);
            Assert.Null(mercator.EvalInParamPos("societe"));
            Assert.Contains("SOCIETE", mercator.LastError);
        }

        [Fact]
        public void EvalFromCode_calls_a_class_of_an_assembly_beside_the_library()
        {
            // Tests.dll is found beside the library, and the remaining arguments go to Join. An
            // unknown method name gives null and a LastError that names it.
            Assert.Equal("a+b", mercator.EvalFromCode("Tests.dll", "Tests.Calculator", "Join", "a", "b"));
            Assert.Null(mercator.LastError);
            Assert.Null(mercator.EvalFromCode("Tests.dll", "Tests.Calculator", "Split", "a", "b"));
            Assert.Contains("Split", mercator.LastError);
        }

        [Fact]
        public void DocumToXml_writes_the_rows_of_the_documents_sql_and_its_customizers_sql()
        {
            // Both documents run the same SQL. CLOUS_SEUL differs only by its customizer,
            // Tests.OnlyA2, which filters the rows down to Clou.
            Open("INSERT INTO STOCK (ID, NOM) VALUES ('A1', 'Marteau'), ('A2', 'Clou');" +
                 "INSERT INTO DOCUM VALUES ('LISTE', 'STOCK', '', 'Liste', 'List', 'Lijst', '*ALL', 0, 1, 0, 'SELECT ID, NOM FROM STOCK ORDER BY ID', '')," +
                 "('CLOUS_SEUL', 'STOCK', '', 'Clous', 'Nails', 'Nagels', '*ALL', 0, 1, 0, 'SELECT ID, NOM FROM STOCK ORDER BY ID', 'Tests.OnlyA2');");
            // The returned path names the XML file written under data/temp/xml, with an .xsd of
            // the same name beside it.
            string path = mercator.DocumToXml("LISTE", "x1");
            Assert.EndsWith("x1.xml", path);
            string xml = File.ReadAllText(Path.Combine(data, "temp", "xml", "x1.xml"));
            Assert.Contains("<NOM>Marteau</NOM>", xml);
            Assert.Contains("<NOM>Clou</NOM>", xml);
            Assert.True(File.Exists(Path.Combine(data, "temp", "xml", "x1.xsd")));
            mercator.DocumToXml("CLOUS_SEUL", "x2");
            xml = File.ReadAllText(Path.Combine(data, "temp", "xml", "x2.xml"));
            Assert.DoesNotContain("Marteau", xml);
            Assert.Contains("<NOM>Clou</NOM>", xml);
            // An id of the full ten characters names the root element as written, so the schema's include goes inside it.
            var document = new XmlDocument();
            document.LoadXml(xml);
            Assert.EndsWith("x2.xsd", document.DocumentElement.LastChild.Attributes["schemaLocation"].Value);
        }

        [Fact]
        public void DocumsForOle_lists_the_single_documents_of_each_module_in_the_modules_order()
        {
            // Rows with EC_MULTIPLE 0 or NULL are listed, while MULTI with 1 is left out. Each
            // line reads identifier;module;number;French name and ends with CRLF, the last line
            // included. The number counts the module's place from 1, so CLI gives 1 and STOCK
            // gives 3.
            Open("INSERT INTO DOCUM (DO_IDENTIF, DO_MODULE, DO_PROFIL, DO_NOM_F, DO_USERS, EC_MULTIPLE) VALUES ('LISTE', 'STOCK', '', 'Liste', '*ALL', 0)," +
                 "('CLIENTS', 'CLI', '', 'Clients', '*ALL', NULL), ('MULTI', 'CLI', '', 'Multiple', '*ALL', 1);");
            Assert.Equal("CLIENTS;CLI;1;Clients\r\nLISTE;STOCK;3;Liste\r\n", mercator.DocumsForOle());
        }

        [Fact]
        public void xPv_takes_the_tariff_row_that_the_quantity_reaches_and_reports_an_unknown_item()
        {
            // For tariff 1 of item A1, the row reached from quantity 1 has price 18 with no
            // discount, and the row reached from 10 has price 18 with a 10% discount. Quantity 12
            // therefore gives 18 × 0.9 = 16.2, and with 21% VAT, 16.2 × 1.21 = 19.602. Tariff 2
            // has no rows, so the item's base price of 20 is used.
            Open("INSERT INTO STOCK (ID, PRIX, TVA, DEVISE, NDEC, COLISAGE) VALUES ('A1', 20, 21, 'EUR', 2, 6);" +
                 "INSERT INTO TARIF VALUES ('A1', 1, 1, 18, 0), ('A1', 1, 10, 18, 10);");
            Assert.Equal(18, mercator.xPvPrixHt("A1", 1, 2));
            Assert.Equal(0, mercator.xPvRemise("A1", 1, 2));
            Assert.Equal(16.2, mercator.xPvPrixHt("A1", 1, 12), 6);
            Assert.Equal(19.602, mercator.xPvPrixTi("A1", 1, 12), 6);
            Assert.Equal(10, mercator.xPvRemise("A1", 1, 12));
            Assert.True(mercator.xPvUtilPrixbase("A1", 2, 12));
            Assert.Equal(20, mercator.xPvPrixHt("A1", 2, 12));
            Assert.Null(mercator.LastError);
            // An unknown item gives -9999.99 and sets LastError.
            Assert.Equal(-9999.99, mercator.xPvPrixHt("ZZ", 1, 1));
            Assert.NotNull(mercator.LastError);
        }

        [Fact]
        public void Name_and_lookup_functions_read_the_row_asked_for()
        {
            Open("INSERT INTO STOCK (ID, NOM, NOM_F, NOM_E) VALUES ('A1', 'Marteau', 'Marteau', 'Hammer'), ('A2', 'Clou', 'Clou', 'Nail'), ('A3', 'Vis', 'Vis', 'Screw');" +
                 "INSERT INTO CLI VALUES ('T1', 'Client');INSERT INTO FOU VALUES ('T1', 'Fournisseur');");
            Assert.Equal("Marteau", mercator.xDesign("A1", "F"));
            Assert.Equal("Hammer", mercator.xDesign("A1", "E"));
            Assert.Equal("Client", mercator.xTiers("T1", "C"));
            Assert.Equal("Fournisseur", mercator.xTiers("T1", "F"));
            // The extra condition is added to the WHERE clause. ID <> 'A1' still finds Clou, which
            // is A2, and returns Nail. ID = 'A1' matches no row and returns null.
            Assert.Equal("Nail", mercator.xLookUpCond("STOCK", "NOM", "Clou", "NOM_E", "ID <> 'A1'"));
            Assert.Null(mercator.xLookUpCond("STOCK", "NOM", "Clou", "NOM_E", "ID = 'A1'"));
            // xLookUpNext returns the first row whose ID sorts after A2, which is A3 (Vis).
            Assert.Equal("Vis", mercator.xLookUpNext("STOCK", "ID", "A2", "NOM"));
        }

        [Fact]
        public void Sum_functions_add_the_rows_within_their_ranges()
        {
            Open("INSERT INTO ECRITURE VALUES ('G', '700000', 1, 'CF1', 0, '', '202601', '2026-01-15', 1000, 0), ('G', '700100', 1, 'CF2', 0, '', '202602', '2026-02-10', 500, 0)," +
                 "('G', '700000', 1, 'CF1', 0, '', '202603', '2026-03-10', 70, 0), ('G', '604000', 1, 'CF1', 0, '', '202602', '2026-02-12', -300, 0), ('C', '700000', 1, 'CF1', 0, '', '202601', '2026-01-15', 9, 0);" +
                 "INSERT INTO COURS VALUES ('USD', '2026-01-01', 1.08), ('USD', '2026-02-01', 1.1);");
            // The first check adds the G rows with accounts 700000 to 799999 over the first two
            // periods: 1000 + 500 = 1500. The C row worth 9 is excluded by its type. The second
            // check covers accounts 600000 to 799999 over periods two and three: 500 − 300 + 70 =
            // 270.
            Assert.Equal(1500, mercator.xBalance("G", "700000", "799999", "202601", "202602"));
            Assert.Equal(270, mercator.xBalance("G", "600000", "799999", "202602", "202603"));
            // Plan 1 with analytic account CF1 over the three months keeps 1000 + 70 − 300 = 770.
            // The 500 booked on CF2 is left out.
            Assert.Equal(770, mercator.xBalanceDGenAna("G", "600000", "799999", 1, "CF1", "CF1", new DateTime(2026, 1, 1), new DateTime(2026, 3, 31)));
            // A date between the two USD rates takes the earlier rate, 1.08. A date equal to the
            // later rate's date takes that rate, 1.1.
            Assert.Equal(1.08, mercator.xCours2("USD", new DateTime(2026, 1, 31)));
            Assert.Equal(1.1, mercator.xCours2("USD", new DateTime(2026, 2, 1)));
        }

        [Fact]
        public void Computed_functions()
        {
            // Weighting the digits 3 and 1 in turn from the right gives 89, so the check digit is
            // (10 − 9) % 10 = 1.
            Assert.Equal("1", mercator.xEan13CheckDigit("400638133393"));
            // Dashes are dropped, the mod-97 check of the digits gives BE68, and the separators
            // group the result by fours.
            Assert.Equal("BE68 5390 0754 7034", mercator.xIbanFromBban("539-0075470-34", true));
            Assert.Equal("BE68539007547034", mercator.xIbanFromBban("539007547034", false));
            // 21.5 splits into 21 units and 50 hundredths. 21.05 gives 5 hundredths, written
            // "five".
            Assert.Equal("vingt et un euros cinquante cents", mercator.xNombre2(21.5, "F", 2, "euros", "cents"));
            Assert.Equal("twenty-one euro five cent", mercator.xNombre2(21.05, "E", 2, "euro", "cent"));
        }
    }
}
