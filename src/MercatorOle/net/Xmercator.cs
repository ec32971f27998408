/*
 * Exposes Mercator operations to COM clients through a class whose public members form its COM
 * interface. A client first calls Initialize, which works out the dossier path from the ini file
 * or the Knuser and Dossier tables and then builds a MercatorUi.Main that it keeps in _mercMain.
 * Later calls read the static Globals and delegate to Api, ReportingTools and xFunctions. Most
 * failures are not thrown: many methods record a message in _lastError and return false, null or a
 * sentinel, while DocumToXml shows message boxes instead. Terminate or Dispose releases the Main
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using MercatorTunnel;
using MercatorIni;
using MercatorUi;
using MercatorUi.Sig;
using MercatorApi;
using MercatorUi.Forms.Reporting.ReportingClasses;
using MercatorUi.ICustomizers;
using MercatorController;
using App.Login;

namespace MercatorOle.net
{
    /// <summary>
    /// AutoDual gives clients both late binding and an early-bound interface generated from the
    /// public members, so reordering, renaming or changing the signature of a public member changes
    /// the interface that early-bound clients were built against.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class xMercator : IDisposable
    {
        /// <summary>
        /// Holds the message of the last reported failure. Initialize, EvalInGlobals and
        /// EvalFromCode clear it on entry, but the xPv and EvalInParams families only set it, so it
        /// means something only right after a call has signalled failure.
        /// </summary>
        private string _lastError;

        /// <summary>
        /// Set by a successful Initialize. It is null before that, after Terminate, and after a
        /// failed version check, which disposes it straight away.
        /// </summary>
        private MercatorUi.Main _mercMain;
        /// <summary>
        /// Assigned only by InitMercatorExcel. GetDossier and GetPassword dereference it without a
        /// check, so they throw NullReferenceException unless InitMercatorExcel ran first.
        /// </summary>
        private LoginSession _loginSession;

        /// <summary>
        /// A static constructor runs once, before the first instance is built or any static member
        /// is used, so the registration is in place before any member here touches the other
        /// Mercator types.
        /// </summary>
        static xMercator()
        {
            EmbeddedAssemblyLoader.RegisterResourceResolver();
        }

        /// <summary>
        /// Api.IsWeb is static, so creating any instance changes it for every user of Api in the
        /// process, not only for this object.
        /// </summary>
        public xMercator()
        {
            Api.IsWeb = true;
        }

        public string LastError { get { return _lastError; } }

        /// <summary>
        /// Clears _lastError, then turns any exception escaping InitMercatorLocal into a false
        /// result carrying the exception message. True is returned only when InitMercatorLocal
        /// returned true.
        /// </summary>
        public bool Initialize(string mainDir, string userLogin, string userbase, string idDossier)
        {
            _lastError = null;
            bool ret = false;
            try
            {
                ret = InitMercatorLocal(mainDir, userLogin, userbase, idDossier);
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// A null userbase means "resolve it". The user database comes either from the ini USERBASE
        /// value or, when SECURE_PROVIDER is exactly SQLOLEDB after trimming, from the operator's
        /// KN_USERBASE in Knuser. Its Dossier table is then searched for the row whose DO_PROFIL
        /// equals idDossier, and that row's DO_PATH becomes the userbase passed to Main. A non-null
        /// userbase skips all of this.
        /// </summary>
        private bool InitMercatorLocal(string mainDir, string userLogin, string userbase, string idDossier)
        {
            if (userbase == null)
            {
                // mainDir is used exactly as given here; it is only normalised with AddBS further
                // down, after these lookups.
                MercatorIni.IniFile iniFile = new MercatorIni.IniFile(mainDir + EncodedStrings.DecodeString(1));
                string secureProvider = iniFile.IniReadValue("TUNNEL", "SECURE_PROVIDER");
                if (secureProvider.Trim() != "SQLOLEDB")
                    userbase = Api.AddBS(iniFile.IniReadValue("TUNNEL", "USERBASE").Trim());
                else
                {
                    // Api.Zselect returns null on failure, and Api.LastError then holds the
                    // reason, which is prefixed and stored. The login is bound as a Char
                    // parameter, not spliced into the text.
                    DataSet ds = Api.Zselect(mainDir, "Knuser",
                        new MercatorSqlParam("@ID", userLogin, SqlDbType.Char));
                    if (ds == null)
                    {
                        _lastError = "Erreur à la lecture des paramètres de connexion : " + Api.LastError;
                        return false;
                    }
                    // No row means the login is not in Knuser. A row whose KN_USERBASE is blank
                    // after TrimEnd means the operator has no database attached. Both cases fail
                    // with their own message.
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        _lastError = string.Format("Opérateur {0} inconnu dans la base des utilisateurs.", userLogin);
                        return false;
                    }
                    if (ds.Tables[0].Rows[0]["KN_USERBASE"].ToString().TrimEnd() == "")
                    {
                        _lastError = string.Format("L'opérateur {0} n'est relié à aucune base de données.", userLogin);
                        return false;
                    }
                    userbase = Api.AddBS(ds.Tables[0].Rows[0]["KN_USERBASE"].ToString().TrimEnd());
                }
                // Tables[0] is read as the dossier rows and Tables[1] as a row that holds
                // DO_CRYPT. If either table or that row is missing, the index error reaches the
                // catch in Initialize.
                DataSet ds2 = Api.Zselect(userbase, "Dossier");
                if (ds2 == null)
                {
                    _lastError = "Erreur à la lecture des paramètres de connexion : " + Api.LastError;
                    return false;
                }
                // Every stored password is padded to DO_CRYPT characters, and every identifier to
                // 10, before Api.DecryptStr runs. Trailing spaces are trimmed from the result,
                // which is written back only into this in-memory table.
                int cryptLength = Convert.ToInt32(ds2.Tables[1].Rows[0]["DO_CRYPT"]);
                foreach (DataRow r in ds2.Tables[0].Rows)
                    r["DO_PASSWORD"] = Api.DecryptStr(r["DO_PASSWORD"].ToString().PadRight(cryptLength), r["DO_IDENTIF"].ToString().PadRight(10)).TrimEnd();
                // idDossier goes through Api.UnquoteSql before being put between quotes in the
                // DataTable filter. For example, "DEMO" gives DO_PROFIL = 'DEMO'. Only the first
                // matching row is used. With no match, the literal "oldi." is passed on as
                // userbase.
                DataRow[] drDos = ds2.Tables[0].Select(string.Format("DO_PROFIL = '{0}'", Api.UnquoteSql(idDossier)));
                if (drDos.Length == 0)
                    userbase = "oldi.";
                else
                    userbase = drDos[0]["DO_PATH"].ToString().TrimEnd();
            }

            // Main always receives mainDir with a trailing backslash, whichever branch ran above.
            mainDir = Api.AddBS(mainDir);

            try
            {
                // Any exception from the Main constructor is reported with an initialisation
                // prefix and leaves _mercMain null.
                _mercMain = new MercatorUi.Main(mainDir, userLogin, userbase, idDossier);
            }
            catch (Exception ex)
            {
                _lastError = "Erreur à l'initialisation : " + ex.Message;
                return false;
            }
            if (_mercMain == null)
            {
                _lastError = "Erreur à l'initialisation";
                return false;
            }
            // MercatorVersion is read only once Main exists. Below 850, the new Main is disposed
            // and the field cleared, so the object is back to its uninitialised state.
            if (MercatorUi.Globals.MercatorVersion < 850)
            {
                _lastError = "Version de Mercator incorrect";
                _mercMain.Dispose();
                _mercMain = null;
                return false;
            }
            return true;
        }

        public string Test()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, which chooses the x64 or
            // x32 label. The assembly's full path and a decoded trailing string follow it.
            return "MercatorOle .net v : " +
                   (IntPtr.Size == 8 ? "x64" : "x32") +
                   "\r\n" +
                   "Assembly = " + Assembly.GetExecutingAssembly().Location +
                   EncodedStrings.DecodeString(1068);
        }

        /// <summary>
        /// Method form of the LastError property; both return the same field.
        /// </summary>
        public string GetLastError()
        {
            return _lastError;
        }

        /// <summary>
        /// Dispose and Terminate can be called any number of times, because Terminate nulls the
        /// field after disposing it.
        /// </summary>
        public void Dispose()
        {
            Terminate();
        }

        public void Terminate()
        {
            if (_mercMain != null)
                _mercMain.Dispose();
            _mercMain = null;
        }

        public string OsLanguage()
        {
            return Api.OsLanguage().ToString();
        }

        public string GetMercatorOlePath()
        {
            // Folder of the executing assembly, with a trailing backslash added by Api.AddBS.
            return Api.AddBS(Api.JustPath(Assembly.GetExecutingAssembly().Location));
        }

        /// <summary>
        /// Only stores a LoginSession built from the four arguments and always returns true. It
        /// neither creates nor checks _mercMain.
        /// </summary>
        public bool InitMercatorExcel(string langue, string rep_mercator, string dossier, string password)
        {
            _loginSession = new LoginSession(langue, rep_mercator, dossier, password);
            return true;
        }

        public string GetDossier()
        {
            return _loginSession.GetDossier();
        }

        public string GetPassword()
        {
            return _loginSession.GetPassword();
        }

        /// <summary>
        /// Lists report definitions from DOCUM for every Sig in _SigsStatic.Sigs, as one UNION
        /// query with one branch per Sig, filtered by the current user's profile and authorisation.
        /// Each result row becomes a line "DO_IDENTIF;DO_MODULE;O;NOM". An empty string is returned
        /// when the query fails.
        /// </summary>
        public string DocumsForOle()
        {
            string AND_DO_PROFIL = "";
            // A non-empty KN_DOCUMPROFIL restricts every branch to that profile. The filter text
            // is reused unchanged in each UNION branch.
            if (Globals.CurrentUser["KN_DOCUMPROFIL"].ToString() != "")
                AND_DO_PROFIL = "AND DO_PROFIL = '" + Api.UnquoteSql(Globals.CurrentUser["KN_DOCUMPROFIL"].ToString()) + "'\r\n";
            // Users whose KN_AUTORISATION is below 99 only see documents open to '*ALL' or whose
            // DO_USERS contains their level as text. For example, level 5 adds DO_USERS LIKE
            // '%5%'. Level 99 and above adds no such filter.
            if (Convert.ToInt32(Globals.CurrentUser["KN_AUTORISATION"]) < 99)
                AND_DO_PROFIL += "AND ((DO_USERS = '*ALL') OR (DO_USERS LIKE '%" + Globals.CurrentUser["KN_AUTORISATION"].ToString() + "%'))\r\n";

            // order numbers the branches from 1. It suffixes the parameter names (@LANGUE1,
            // @ORDER1, …) so they stay unique across branches, and it becomes column O, which
            // fixes the output order.
            int order = 1;
            StringBuilder sb = new StringBuilder();
            List<MercatorSqlParam> parms = new List<MercatorSqlParam>();
            foreach (Sig sg in _SigsStatic.Sigs)
            {
                // The first branch has nothing before it; every later branch is preceded by UNION,
                // which also drops duplicate rows.
                if (sb.Length > 0)
                    sb.AppendLine("UNION");
                parms.Add(new MercatorSqlParam("@LANGUE" + order, sg.Caption[Globals.Langue], SqlDbType.VarChar));
                parms.Add(new MercatorSqlParam("@ORDER" + order, order, SqlDbType.Int));
                // {0} picks the name column DO_NOM_ followed by Globals.Langue, {1} puts the Sig's
                // module in as a literal, {2} adds the optional filters, and {4} links the branch
                // to its numbered parameters.
                sb.AppendFormat("SELECT @LANGUE{4} AS LGUE, DO_IDENTIF, DO_MODULE, DO_PROFIL, DO_NOM_{0} AS NOM, @ORDER{4} AS O\r\n" +
                    "                FROM DOCUM\r\n" +
                    "                WHERE DO_MODULE = '{1}'\r\n" +
                    "{2}" +
                    "                AND ISNULL(EC_MULTIPLE, 0) = 0\r\n",
                                Globals.Langue, sg.Module, AND_DO_PROFIL, sg.Caption[Globals.Langue], order);
                order++;
            }

            // The UNION becomes a derived table. The outer DISTINCT drops the LGUE column, and the
            // sort on O, DO_PROFIL and NOM keeps documents grouped in Sig order.
            sb.Insert(0, @"
                    SELECT DISTINCT DO_IDENTIF, DO_MODULE, DO_PROFIL, NOM, O
                    FROM
                    (");

            sb.AppendLine(") AS X ORDER BY O, DO_PROFIL, NOM");
            sb.AppendLine();

            DataSet ds = Api.Zselect(Globals.RepData, sb.ToString(), parms, false);
            if (ds == null)
                return "";

            StringBuilder sb2 = new StringBuilder();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Each line ends with CRLF. O is the 1-based position of the Sig within
                // _SigsStatic.Sigs.
                sb2.AppendFormat("{0};{1};{2};{3}\r\n", dr["DO_IDENTIF"], dr["DO_MODULE"], dr["O"], dr["NOM"]);
            }

            return sb2.ToString();
        }

        /// <summary>
        /// Runs the first query of a report definition and writes its first table as an XML data
        /// file and an XSD under RepData\temp\xml, named after newId. The data file path is
        /// returned, or null on any failure. Failures are shown with MessageBox and do not touch
        /// _lastError, so a UI must be available. The Enum.Parse and dialog steps are not wrapped
        /// in try, so their exceptions reach the caller.
        /// </summary>
        public string DocumToXml(string id_docum, string newId)
        {
            // DO_IDENTIF is bound as a fixed-length Char(10) parameter.
            DataSet dsD = Api.Zselect(Globals.RepData, "SELECT * FROM DOCUM WHERE DO_IDENTIF = @ID",
                new MercatorSqlParam("@ID", id_docum, SqlDbType.Char, 10));
            if (dsD == null)
            {
                MessageBox.Show(Api.LastError);
                return null;
            }
            if (dsD.Tables[0].Rows.Count == 0)
            {
                MessageBox.Show(Api.Iif_langue(Globals.Langue, 7));
                return null;
            }
            Api.TrimEndDataTable(dsD.Tables[0]);
            // The DO_MODULE text must name a _SigEnum member. Enum.Parse here is case-sensitive
            // and throws ArgumentException for anything else.
            _SigEnum sigEn = (_SigEnum)Enum.Parse(typeof(_SigEnum), dsD.Tables[0].Rows[0]["DO_MODULE"].ToString());
            Sig sig = _SigsStatic.SigByModule(sigEn);
            // Preview is forced when DO_PREVISU is false; the main-tree option is forced when
            // DO_MAIN_TREE equals 1.
            bool previsuForce = Convert.ToBoolean(dsD.Tables[0].Rows[0]["DO_PREVISU"]) == false;
            bool maintreeForce = Convert.ToInt32(dsD.Tables[0].Rows[0]["DO_MAIN_TREE"]) == 1;
            // The dialog object gets just this one DOCUM row and an empty SigForm dictionary; its
            // ReqSqls supplies the query texts.
            DialogAskReportingRet dlg = new DialogAskReportingRet(previsuForce, maintreeForce, new []{dsD.Tables[0].Rows[0]}, new Dictionary<_SigEnum,MercatorUi.Forms.Sig.SigForm>());
            string[] reqSqls = dlg.ReqSqls;
            // reqSqls is passed by ref, so the call may replace the array. A null result aborts
            // without any message from this method.
            List<MercatorSqlParam> parms = ReportingTools.CreateSqlParameters(ref reqSqls, dlg.Docum, dlg.DicoSigForms);
            if (parms == null)
                return null;
            
            // A customizer implementing IStringUpdater may rewrite only the first query before it
            // runs.
            object customizer = ReportingTools.GetCustomizer(dlg.Docum[0]);
            if (customizer != null && customizer is IStringUpdater)
                reqSqls[0] = ((IStringUpdater)customizer).StringUpdate(reqSqls[0]);

            // Only reqSqls[0] is executed; any further queries are not run here.
            DataSet ds = Api.Zselect(Globals.RepData, reqSqls[0], parms, false);

            if (ds == null)
            {
                MessageBox.Show(Api.LastError);
                return null;
            }

            if (ds.Tables.Count == 0)
            {
                MessageBox.Show("Rien dans le dataset");
                return null;
            }

            try
            {
                // RepData is joined directly to temp\xml\, so it must already end with a
                // backslash.
                if (!Directory.Exists(Globals.RepData + @"temp\xml\"))
                {
                    Directory.CreateDirectory(Globals.RepData + @"temp\xml\");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("The process failed: Creation de " + Globals.RepData + @"temp\xml\toto.txt\r\n" + e.Message);
                return null;
            }

            // A caller-supplied newId decides both file names. WriteXmlSchema overwrites an
            // existing .xsd with the same name.
            if (string.IsNullOrEmpty(newId))
                newId = Api.NewId();

            string fullPathDataXmlFileName = Globals.RepData + @"temp\xml\" + newId + ".xml";
            string fullPathSchemaXmlFileName = Globals.RepData + @"temp\xml\" + newId + ".xsd";

            // DataSetName becomes the root element of the WriteXml output, and the Replace below
            // looks for its closing tag.
            ds.DataSetName = "docum_" + id_docum.PadRight(10) + "_rubrique_" + newId;
            // The table name, the lowercased module name plus "_0", is the element name used for
            // each data row.
            ds.Tables[0].TableName = sigEn.ToString().ToLower() + "_0";

            try
            {
                // The schema is written to its own file, while the data goes to a string first so
                // the root's closing tag can be edited before saving.
                ds.Tables[0].WriteXmlSchema(fullPathSchemaXmlFileName);
                string xml;
                using (StringWriter xmlWriter = new StringWriter())
                {
                    ds.Tables[0].WriteXml(xmlWriter);
                    xml = xmlWriter.ToString();
                }
                // An xs:include pointing at the absolute .xsd path is inserted just before the
                // root's closing tag, so the data file names its schema. Replace changes every
                // occurrence of that closing tag.
                xml = xml.Replace("</" + ds.DataSetName + ">", string.Format("<xs:include xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" schemaLocation=\"{0}\" /></", fullPathSchemaXmlFileName) + ds.DataSetName + ">");
                
                Api.StrToFile(xml, fullPathDataXmlFileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }

            // The existence checks after writing catch a file that was not created. Their messages
            // are chosen by Globals.Langue through Iif_langue.
            if (!File.Exists(fullPathDataXmlFileName))
            {
                MessageBox.Show(string.Format(MercatorUi._Divers.Iif_langue(Globals.Langue, "Fichier data {0} non créé", "Data file file {0} not created", "??? {0}"), fullPathDataXmlFileName));
                return null;
            }
            if (!File.Exists(fullPathSchemaXmlFileName))
            {
                MessageBox.Show(string.Format(MercatorUi._Divers.Iif_langue(Globals.Langue, "Fichier data {0} non créé", "Data file file {0} not created", "??? {0}"), fullPathSchemaXmlFileName));
                return null;
            }
            // The schema path is the same path with .xsd in place of .xml.
            return fullPathDataXmlFileName;
        }

        public bool IsGescom()
        {
            // True whenever Globals.MercatorAppl differs from the default value of its type.
            return Globals.MercatorAppl != default(MercatorAppl);
        }

        public bool IsCpta()
        {
            return Globals.MercatorComptaAvailable;
        }

        /// <summary>
        /// Each xPv wrapper calls xFunctions.xPv afresh and returns one field of the result, so
        /// reading several fields repeats the whole lookup. On a null result, Api.LastError is
        /// copied and a sentinel is returned: false here, -9999.99 for doubles, null for strings
        /// and -9999 for ints.
        /// </summary>
        public bool xPvUtilPrixbase(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return false;
            }
            return pv.UtilPrixbase;
        }

        public double xPvPrixHt(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999.99;
            }
            return pv.PrixHt;
        }

        public double xPvPrixTi(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999.99;
            }
            return pv.PrixTi;
        }

        public double xPvRemise(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999.99;
            }
            return pv.Remise;
        }

        public double xPvTauxTva(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999.99;
            }
            return pv.TauxTva;
        }

        public string xPvDevT(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return null;
            }
            return pv.DevT;
        }

        /// <summary>
        /// A return of -9999 signals failure; check _lastError only in that case.
        /// </summary>
        public int xPvNdecT(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999;
            }
            return pv.NdecT;
        }

        public double xPvColisage(string id_art, int num_tarif, double q)
        {
            xFunctions.xPvRet pv = xFunctions.xPv(id_art, num_tarif, q);
            if (pv == null)
            {
                _lastError = Api.LastError;
                return -9999.99;
            }
            return pv.Colisage;
        }

        /// <summary>
        /// From here to xUser, each method passes its arguments straight to xFunctions and returns
        /// the result unchanged. These methods neither clear nor set _lastError, so failure
        /// behaviour is whatever xFunctions does.
        /// </summary>
        public string xAboPer(string langue, int nPer)
        {
            return xFunctions.xAboPer(langue, nPer);
        }

        public double xAmort(string id_imm, string periode)
        {
            return xFunctions.xAmort(id_imm, periode);
        }

        public DateTime xAmPmToTime(string s)
        {
            return xFunctions.xAmPmToTime(s);
        }

        public double xBalance(string typeAccountGCF, string account1, string account2, string period1, string period2)
        {
            return xFunctions.xBalance(typeAccountGCF, account1, account2, period1, period2);
        }

        public double xBalanceD(string typeAccountGCF, string account1, string account2, DateTime date1, DateTime date2)
        {
            return xFunctions.xBalanceD(typeAccountGCF, account1, account2, date1, date2);
        }

        public double xBalanceAna(int numPlan, string account1, string account2, string period1, string period2)
        {
            return xFunctions.xBalanceAna(numPlan, account1, account2, period1, period2);
        }

        public double xBalanceAnaAna(int numPlan1, string account11, string account12, int numPlan2, string account21, string account22, string period1, string period2)
        {
            return xFunctions.xBalanceAnaAna(numPlan1, account11, account12, numPlan2, account21, account22, period1, period2);
        }

        public double xBalanceDAna(int numPlan, string account1, string account2, DateTime date1, DateTime date2)
        {
            return xFunctions.xBalanceDAna(numPlan, account1, account2, date1, date2);
        }

        public double xBalanceDAnaAna(int numPlan1, string account11, string account12, int numPlan2, string account21, string account22, DateTime date1, DateTime date2)
        {
            return xFunctions.xBalanceDAnaAna(numPlan1, account11, account12, numPlan2, account21, account22, date1, date2);
        }

        public double xBalanceGenAna(string typeAccountGCF, string accountGen1, string accountGen2, int numPlan, string accountAna1, string accountAna2, string period1, string period2)
        {
            return xFunctions.xBalanceGenAna(typeAccountGCF, accountGen1, accountGen2, numPlan, accountAna1, accountAna2, period1, period2);
        }

        public double xBalanceDGenAna(string typeAccountGCF, string accountGen1, string accountGen2, int numPlan, string accountAna1, string accountAna2, DateTime date1, DateTime date2)
        {
            return xFunctions.xBalanceDGenAna(typeAccountGCF, accountGen1, accountGen2, numPlan, accountAna1, accountAna2, date1, date2);
        }

        public string xBicBe(string s)
        {
            return xFunctions.xBicBe(s);
        }

        public double xBudget(string typeAccount, string account1, string account2, string period1, string period2)
        {
            return xFunctions.xBudget(typeAccount, account1, account2, period1, period2);
        }

        public double xBudgetAna(int numPlan, string account1, string account2, string period1, string period2)
        {
            return xFunctions.xBudgetAna(numPlan, account1, account2, period1, period2);
        }

        public double xCa(string typeAccount, string account1, string account2, string period1, string period2)
        {
            return xFunctions.xCa(typeAccount, account1, account2, period1, period2);
        }

        public double xCaD(string typeAccountGCF, string account1, string account2, DateTime date1, DateTime date2)
        {
            return xFunctions.xCaD(typeAccountGCF, account1, account2, date1, date2);
        }

        public string xDepot(string id_depot)
        {
            return xFunctions.xDepot(id_depot);
        }

        public double xCash(string type_va, string id, string journal, long piece)
        {
            return xFunctions.xCash(type_va, id, journal, piece);
        }

        public double xCfield(string id_art, string id_cli)
        {
            return xFunctions.xCfield(id_art, id_cli);
        }

        public string xCondit(int num, string langue)
        {
            return xFunctions.xCondit(num, langue);
        }

        public double xCours(string id_dev)
        {
            return xFunctions.xCours(id_dev);
        }

        public double xCours2(string id_dev, DateTime date)
        {
            // Exposed under its own name, it calls the xCours overload that takes a date.
            return xFunctions.xCours(id_dev, date);
        }
        
        public int xDays(DateTime date1, DateTime date2, int type)
        {
            return xFunctions.xDays(date1, date2, type);
        }

        public string xDelai(string delai, string langue)
        {
            return xFunctions.xDelai(delai, langue);
        }

        public string xDesign(string s_id, string langue)
        {
            return xFunctions.xDesign(s_id, langue);
        }

        public string xDev(string id)
        {
            return xFunctions.xDev(id);
        }
        
        public double xDispo(string idItem, string idDepot, string dispoField)
        {
            return xFunctions.xDispo(idItem, idDepot, dispoField);
        }

        public double xDispoLot(string idItem, string idLot, string idDepot)
        {
            return xFunctions.xDispoLot(idItem, idLot, idDepot);
        }

        public string xEan8CheckDigit(string digits7)
        {
            return xFunctions.xEan8CheckDigit(digits7);
        }

        public string xEan13CheckDigit(string digits12)
        {
            return xFunctions.xEan13CheckDigit(digits12);
        }

        public string xEuro(double d)
        {
            return xFunctions.xEuro(d);
        }

        public string xExercice(int ex)
        {
            return xFunctions.xExercice(ex);
        }

        public string xFamille(string id_famille)
        {
            return xFunctions.xFamille(id_famille);
        }

        public string xGamEnum(string idType, string idEnum, string langue)
        {
            return xFunctions.xGamEnum(idType, idEnum, langue);
        }

        public string xGamTyp(string idType, string langue)
        {
            return xFunctions.xGamTyp(idType, langue);
        }

        public string xHttpDate(DateTime d, int gmtOffset)
        {
            return xFunctions.xHttpDate(d, gmtOffset);
        }

        public string xIbanFromBban(string s, bool withSeparators)
        {
            return xFunctions.xIbanFromBban(s, withSeparators);
        }

        public string xIbanToBban(string s, bool withSeparators)
        {
            return xFunctions.xIbanToBban(s, withSeparators);
        }

        public string xLibTypeDoc(string type_vapcd, int type, string langue)
        {
            return xFunctions.xLibTypeDoc(type_vapcd, type, langue);
        }

        public string xLiees(string type_VAC, string langue, string memo, bool returnAtEndOfLine)
        {
            return xFunctions.xLiees(type_VAC, langue, memo, returnAtEndOfLine);
        }

        public string xLoadFile(string fileName)
        {
            return xFunctions.xLoadFile(fileName);
        }

        public object xLookUp(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup)
        {
            return xFunctions.xLookUp(table_lookup, index_lookup, valeur_lookup, champ_lookup);
        }

        public object xLookUpCond(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup, string compl_where)
        {
            // The Cond, TopCond and NextCond methods map to the xFunctions overloads that take an
            // extra compl_where argument.
            return xFunctions.xLookUp(table_lookup, index_lookup, valeur_lookup, champ_lookup, compl_where);
        }

        public object xLookUpTop(string table_lookup, string index_lookup, string champ_lookup)
        {
            return xFunctions.xLookUpTop(table_lookup, index_lookup, champ_lookup);
        }

        public object xLookUpTopCond(string table_lookup, string index_lookup, string champ_lookup, string compl_where)
        {
            return xFunctions.xLookUpTop(table_lookup, index_lookup, champ_lookup, compl_where);
        }

        public object xLookUpNext(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup)
        {
            return xFunctions.xLookUpNext(table_lookup, index_lookup, valeur_lookup, champ_lookup);
        }

        public object xLookUpNextCond(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup, string compl_where)
        {
            return xFunctions.xLookUpNext(table_lookup, index_lookup, valeur_lookup, champ_lookup, compl_where);
        }

        public string xNom(string sig, string id_sig)
        {
            return xFunctions.xNom(sig, id_sig);
        }

        public string xNombre(long nombre, string langue)
        {
            return xFunctions.xNombre(nombre, langue);
        }

        public string xNombre2(double nombre, string langue, int decimals, string eur, string cent)
        {
            return xFunctions.xNombre2(nombre, langue, decimals, eur, cent);
        }

        public string xNumTva(string legislat)
        {
            return xFunctions.xNumTva(legislat);
        }

        public string xPaiem(int num, string langue)
        {
            return xFunctions.xPaiem(num, langue);
        }

        public string xPlan(int num_plan)
        {
            return xFunctions.xPlan(num_plan);
        }

        public string xPeriode(string pernum, bool withoutExercice)
        {
            return xFunctions.xPeriode(pernum, withoutExercice);
        }

        public DateTime xPrestDateTime(DateTime date, string time)
        {
            return xFunctions.xPrestDateTime(date, time);
        }

        public string xRayon(string id_rayon)
        {
            return xFunctions.xRayon(id_rayon);
        }

        public string xRep(string id_rep)
        {
            return xFunctions.xRep(id_rep);
        }

        public string xSha1(string text)
        {
            return xFunctions.xSha1(text);
        }

        public string xSolde(double d, int n_dec)
        {
            return xFunctions.xSolde(d, n_dec);
        }

        public string xSsFamil(string id_ssfam)
        {
            return xFunctions.xSsFamil(id_ssfam);
        }

        public double xSumLiens(string id_art, string var, string compl_where)
        {
            return xFunctions.xSumLiens(id_art, var, compl_where);
        }

        public double xSurplus(string id_imm, string periode)
        {
            return xFunctions.xSurplus(id_imm, periode);
        }

        public double xSurplusAmort(string id_imm, string periode)
        {
            return xFunctions.xSurplusAmort(id_imm, periode);
        }

        public string xTiers(string id_tiers, string type_cf)
        {
            return xFunctions.xTiers(id_tiers, type_cf);
        }

        public string xTypePaiem(int numType, string langue, bool ignoreZero)
        {
            return xFunctions.xTypePaiem(numType, langue, ignoreZero);
        }

        public string xUser(string id_user)
        {
            return xFunctions.xUser(id_user);
        }

        /// <summary>
        /// Reads a public static property of Globals by exact, case-sensitive name. An unknown name
        /// makes GetProperty return null, and the resulting NullReferenceException is caught,
        /// giving null with a message. Because a null property value also returns null, check
        /// _lastError to tell the two apart.
        /// </summary>
        public object EvalInGlobals(string property)
        {
            this._lastError = null;
            try
            {
                return typeof(Globals).GetProperty(property).GetValue(null,
                    BindingFlags.Static | BindingFlags.Public,
                    null, null, null);

            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Keys are upper-cased before lookup, so "devise" finds the "DEVISE" entry. A stored value
        /// that is not a string throws InvalidCastException out of the cast, and a successful
        /// lookup leaves any earlier _lastError in place.
        /// </summary>
        public string EvalInParams(string key)
        {
            key = key.ToUpper();
            if (Globals.Params.ContainsKey(key))
                return (string)Globals.Params[key];
            else
                _lastError = string.Format("Pas de paramètre défini pour {0}.", key);
            return null;
        }

        /// <summary>
        /// Same lookup rules as EvalInParams, applied to Globals.ParamPos.
        /// </summary>
        public string EvalInParamPos(string key)
        {
            key = key.ToUpper();
            if (Globals.ParamPos.ContainsKey(key))
                return (string)Globals.ParamPos[key];
            else
                _lastError = string.Format("Pas de paramètre de pos défini pour {0}.", key);
            return null;
        }

        /// <summary>
        /// Same lookup rules as EvalInParams, applied to Globals.ParamIdentif.
        /// </summary>
        public string EvalInParamParamIdentif(string key)
        {
            key = key.ToUpper();
            if (Globals.ParamIdentif.ContainsKey(key))
                return (string)Globals.ParamIdentif[key];
            else
                _lastError = string.Format("Pas de paramètre d'identification' défini pour {0}.", key);
            return null;
        }

        /// <summary>
        /// The public overloads take zero to nine arguments and only pack them into an array for
        /// the private worker.
        /// </summary>
        public object EvalFromCode(string assembly, string className, string method)
        {
            return EvalFromCode(assembly, className, method, new object[] { });
        }

        public object EvalFromCode(string assembly, string className, string method, object parameter1)
        {
            return EvalFromCode(assembly, className, method, new object[] { parameter1 });
        }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4, object parameter5)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4, object parameter5, object parameter6)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4, object parameter5, object parameter6, object parameter7)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4, object parameter5, object parameter6, object parameter7, object parameter8)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8 });
         }

         public object EvalFromCode(string assembly, string className, string method, object parameter1, object parameter2, object parameter3, object parameter4, object parameter5, object parameter6, object parameter7, object parameter8, object parameter9)
         {
             return EvalFromCode(assembly, className, method, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9 });
         }

        /// <summary>
        /// Loads an assembly file, creates an instance of className (case-insensitive) through its
        /// parameterless constructor, and invokes a public instance method by name. The method's
        /// result is returned, or null on any failure with the message in _lastError. A void method
        /// also yields null, so check _lastError to tell success from failure.
        /// </summary>
        private object EvalFromCode(string assembly, string className, string method, object[] parameters)
        {
            _lastError = null;
            // A name without a backslash is taken as relative to this assembly's folder.
            // Application.StartupPath is used when Location is empty, as happens for an assembly
            // loaded from bytes.
            if (!assembly.Contains("\\"))
            {
                if (string.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location))
                    assembly = Api.AddBS(Application.StartupPath) + assembly;
                else
                    assembly = Api.AddBS(Api.JustPath(Assembly.GetExecutingAssembly().Location)) + assembly;
            }

            try
            {
                Assembly loadedAssembly = Assembly.LoadFrom(assembly);
                // CreateInstance returns null when the class is not found. The GetType call then
                // throws, and the catch below records the error.
                object instance = loadedAssembly.CreateInstance(className, true);
                // When the name has several public overloads, GetMethod throws
                // AmbiguousMatchException, which is caught like any other error. The arguments
                // must match the chosen method's parameter count and types.
                MethodInfo methodInfo = instance.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                if (methodInfo == null)
                {
                    throw new ApplicationException(string.Format("Method {0} was not found in class {1} of assembly {2}", method, className, assembly));
                }
                return methodInfo.Invoke(instance, parameters);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the invoked method arrive wrapped in
                // TargetInvocationException, so the inner message is appended to show the real
                // cause.
                this._lastError = ex.Message + (ex.InnerException == null ? "" : "\r\n" + ex.InnerException.Message);
            }
            return null;
        }
    }
}
