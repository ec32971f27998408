// Stand-in for the host library of namespace MercatorUi: not the project's code (see README).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Humanizer;
using MercatorApi;
using MercatorController;
using MercatorTunnel;

namespace MercatorUi
{
    public class Main : IDisposable
    {
        public Main(string repMercator, string userLogin, string repData, string idDossier)
        {
            DataSet user = Api.Zselect(repMercator, "SELECT * FROM KNUSER WHERE KN_IDENTIF = @ID", new MercatorSqlParam("@ID", userLogin, SqlDbType.Char));
            if (user == null)
                throw new ApplicationException(Api.LastError);
            if (user.Tables[0].Rows.Count == 0)
                throw new ApplicationException("Opérateur " + userLogin + " inconnu.");
            DataSet parms = Api.Zselect(repData, "SELECT TYPE, ID, VALEUR FROM PARAMS");
            if (parms == null)
                throw new ApplicationException(Api.LastError);
            Globals.RepData = Api.AddBS(repData);
            Globals.CurrentUser = user.Tables[0].Rows[0];
            Globals.Langue = Globals.CurrentUser["KN_LANGUE"].ToString().Trim();
            Dictionary<string, object> Of(string type) => parms.Tables[0].Rows.Cast<DataRow>()
                .Where(r => r["TYPE"].ToString() == type).ToDictionary(r => r["ID"].ToString().ToUpper(), r => r["VALEUR"]);
            Globals.Params = Of("");
            Globals.ParamPos = Of("POS");
            Globals.ParamIdentif = Of("IDENTIF");
            Globals.MercatorAppl = Globals.Params.TryGetValue("APPL", out object appl)
                ? (MercatorAppl)Enum.Parse(typeof(MercatorAppl), appl.ToString(), true) : MercatorAppl.Aucune;
            Globals.MercatorComptaAvailable = Globals.Params.TryGetValue("COMPTA", out object compta) && compta.ToString() == "1";
        }

        public void Dispose()
        {
            Globals.RepData = Globals.Langue = null;
            Globals.CurrentUser = null;
            Globals.Params = Globals.ParamPos = Globals.ParamIdentif = null;
            Globals.MercatorAppl = MercatorAppl.Aucune;
            Globals.MercatorComptaAvailable = false;
        }
    }

    public static class Globals
    {
        public static string RepData { get; internal set; }
        public static string Langue { get; internal set; }
        public static DataRow CurrentUser { get; internal set; }
        public static Dictionary<string, object> Params { get; internal set; }
        public static Dictionary<string, object> ParamPos { get; internal set; }
        public static Dictionary<string, object> ParamIdentif { get; internal set; }
        public static MercatorAppl MercatorAppl { get; internal set; }
        public static bool MercatorComptaAvailable { get; internal set; }
        public static int MercatorVersion => 850;
    }

    public static class _Divers
    {
        public static string Iif_langue(string langue, string fr, string en, string nl)
        {
            string l = (langue ?? "").ToUpper();
            return l == "F" ? fr : l == "N" ? nl : en;
        }
    }
    public static class xFunctions
    {
        public class xPvRet
        {
            public bool UtilPrixbase;
            public double PrixHt, PrixTi, Remise, TauxTva, Colisage;
            public string DevT;
            public int NdecT;
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // The query's first table, each value bound as @P0, @P1...; null, with Api.LastError, on an SQL error.
        private static DataTable Table(string sql, params object[] values)
        {
            DataSet ds = Api.Zselect(Globals.RepData, sql, values.Select((v, i) => new MercatorSqlParam("@P" + i, v, SqlDbType.Variant)).ToArray());
            return ds?.Tables[0];
        }

        private static DataRow Row(string sql, params object[] values)
        {
            DataTable table = Table(sql, values);
            if (table == null)
                return null;
            if (table.Rows.Count > 0)
                return table.Rows[0];
            Api.LastError = "Aucune ligne : " + sql;
            return null;
        }

        private static object Value(string sql, params object[] values)
        {
            DataRow row = Row(sql, values);
            return row == null || row[0] is DBNull ? null : row[0];
        }

        private static string Text(string sql, params object[] values) => Value(sql, values)?.ToString().TrimEnd() ?? "";
        private static double Number(string sql, params object[] values) => Convert.ToDouble(Value(sql, values) ?? 0.0, Inv);
        private static double Sum(string column, string table, string where, params object[] values) => Number($"SELECT TOTAL({column}) FROM {table} WHERE {where}", values);
        private static string Name(string table, object id) => Text($"SELECT NOM FROM {table} WHERE ID = @P0", id);
        private static string NameL(string table, string langue, object id) => Text($"SELECT NOM_{langue.ToUpper()} FROM {table} WHERE ID = @P0", id);
        private static string And(string compl_where) => string.IsNullOrWhiteSpace(compl_where) ? "" : " AND (" + compl_where + ")";
        private static string D(DateTime d) => d.ToString("yyyy-MM-dd", Inv);
        private static string Digits(string s) => new string(s.Where(char.IsDigit).ToArray());
        private static CultureInfo Culture(string langue) => new CultureInfo(_Divers.Iif_langue(langue, "fr", "en", "nl"));

        private const string Gen = "TYPE = @P0 AND COMPTE BETWEEN @P1 AND @P2";
        private const string Ana = "PLAN = @P0 AND ANA BETWEEN @P1 AND @P2";
        private const string AnaAna = Ana + " AND PLAN2 = @P3 AND ANA2 BETWEEN @P4 AND @P5";
        private const string GenAna = Gen + " AND PLAN = @P3 AND ANA BETWEEN @P4 AND @P5";
        private const string Per3 = " AND PERIODE BETWEEN @P3 AND @P4", Date3 = " AND DATE BETWEEN @P3 AND @P4";
        private const string Per6 = " AND PERIODE BETWEEN @P6 AND @P7", Date6 = " AND DATE BETWEEN @P6 AND @P7";

        public static xPvRet xPv(string id_art, int num_tarif, double q)
        {
            DataRow art = Row("SELECT PRIX, TVA, DEVISE, NDEC, COLISAGE FROM STOCK WHERE ID = @P0", id_art);
            DataTable tarif = art == null ? null : Table("SELECT PRIX, REMISE FROM TARIF WHERE ID_ART = @P0 AND NUM_TARIF = @P1 AND QTE_MIN <= @P2 ORDER BY QTE_MIN DESC LIMIT 1", id_art, num_tarif, q);
            if (tarif == null)
                return null;
            var pv = new xPvRet { UtilPrixbase = tarif.Rows.Count == 0, TauxTva = Convert.ToDouble(art["TVA"]), DevT = art["DEVISE"].ToString(),
                NdecT = Convert.ToInt32(art["NDEC"]), Colisage = Convert.ToDouble(art["COLISAGE"]) };
            double prix = Convert.ToDouble(pv.UtilPrixbase ? art["PRIX"] : tarif.Rows[0]["PRIX"]);
            pv.Remise = pv.UtilPrixbase ? 0 : Convert.ToDouble(tarif.Rows[0]["REMISE"]);
            pv.PrixHt = Math.Round(prix * (1 - pv.Remise / 100), pv.NdecT);
            pv.PrixTi = pv.PrixHt * (1 + pv.TauxTva / 100);
            return pv;
        }

        public static string xDepot(string id) => Name("DEPOT", id);
        public static string xDev(string id) => Name("DEV", id);
        public static string xFamille(string id) => Name("FAMILLE", id);
        public static string xSsFamil(string id) => Name("SSFAMIL", id);
        public static string xRayon(string id) => Name("RAYON", id);
        public static string xRep(string id) => Name("REP", id);
        public static string xUser(string id) => Name("USERS", id);
        public static string xPlan(int num_plan) => Name("PLAN", num_plan);
        public static string xExercice(int ex) => Name("EXERCICE", ex);
        public static string xNumTva(string legislat) => Name("NUMTVA", legislat);
        public static string xNom(string sig, string id_sig) => Name(sig, id_sig);
        public static string xTiers(string id_tiers, string type_cf) => Name(type_cf.ToUpper() == "F" ? "FOU" : "CLI", id_tiers);
        public static string xBicBe(string s) => Name("BICBE", Digits(s).Substring(0, 3));
        public static string xDesign(string s_id, string langue) => NameL("STOCK", langue, s_id);
        public static string xCondit(int num, string langue) => NameL("CONDIT", langue, num);
        public static string xPaiem(int num, string langue) => NameL("PAIEM", langue, num);
        public static string xDelai(string delai, string langue) => NameL("DELAI", langue, delai);
        public static string xAboPer(string langue, int nPer) => NameL("ABOPER", langue, nPer);
        public static string xGamTyp(string idType, string langue) => NameL("GAMTYP", langue, idType);
        public static string xTypePaiem(int numType, string langue, bool ignoreZero) => ignoreZero && numType == 0 ? "" : NameL("TYPEPAIEM", langue, numType);
        public static string xGamEnum(string idType, string idEnum, string langue) =>
            Text($"SELECT NOM_{langue.ToUpper()} FROM GAMENUM WHERE ID_TYPE = @P0 AND ID = @P1", idType, idEnum);
        public static string xLibTypeDoc(string type_vapcd, int type, string langue) =>
            Text($"SELECT NOM_{langue.ToUpper()} FROM TYPEDOC WHERE VAPCD = @P0 AND ID = @P1", type_vapcd, type);

        public static string xPeriode(string pernum, bool withoutExercice)
        {
            DataRow row = Row("SELECT P.NOM, E.NOM FROM PERIODE P LEFT JOIN EXERCICE E ON E.ID = P.EXERCICE WHERE P.ID = @P0", pernum);
            return row == null ? "" : withoutExercice ? row[0].ToString() : (row[1] + " " + row[0]).Trim();
        }

        public static string xLiees(string type_VAC, string langue, string memo, bool returnAtEndOfLine) =>
            string.Join(returnAtEndOfLine ? Environment.NewLine : ", ", memo.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => id.Trim() + " " + xDesign(id.Trim(), langue)));

        public static object xLookUp(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup, string compl_where = "") =>
            Value($"SELECT {champ_lookup} FROM {table_lookup} WHERE {index_lookup} = @P0{And(compl_where)} LIMIT 1", valeur_lookup);
        public static object xLookUpTop(string table_lookup, string index_lookup, string champ_lookup, string compl_where = "") =>
            Value($"SELECT {champ_lookup} FROM {table_lookup} WHERE 1 = 1{And(compl_where)} ORDER BY {index_lookup} LIMIT 1");
        public static object xLookUpNext(string table_lookup, string index_lookup, object valeur_lookup, string champ_lookup, string compl_where = "") =>
            Value($"SELECT {champ_lookup} FROM {table_lookup} WHERE {index_lookup} > @P0{And(compl_where)} ORDER BY {index_lookup} LIMIT 1", valeur_lookup);

        public static double xBalance(string typeAccountGCF, string account1, string account2, string period1, string period2) =>
            Sum("MONTANT", "ECRITURE", Gen + Per3, typeAccountGCF, account1, account2, period1, period2);
        public static double xBalanceD(string typeAccountGCF, string account1, string account2, DateTime date1, DateTime date2) =>
            Sum("MONTANT", "ECRITURE", Gen + Date3, typeAccountGCF, account1, account2, D(date1), D(date2));
        public static double xBalanceAna(int numPlan, string account1, string account2, string period1, string period2) =>
            Sum("MONTANT", "ECRITURE", Ana + Per3, numPlan, account1, account2, period1, period2);
        public static double xBalanceDAna(int numPlan, string account1, string account2, DateTime date1, DateTime date2) =>
            Sum("MONTANT", "ECRITURE", Ana + Date3, numPlan, account1, account2, D(date1), D(date2));
        public static double xBalanceAnaAna(int numPlan1, string account11, string account12, int numPlan2, string account21, string account22, string period1, string period2) =>
            Sum("MONTANT", "ECRITURE", AnaAna + Per6, numPlan1, account11, account12, numPlan2, account21, account22, period1, period2);
        public static double xBalanceDAnaAna(int numPlan1, string account11, string account12, int numPlan2, string account21, string account22, DateTime date1, DateTime date2) =>
            Sum("MONTANT", "ECRITURE", AnaAna + Date6, numPlan1, account11, account12, numPlan2, account21, account22, D(date1), D(date2));
        public static double xBalanceGenAna(string typeAccountGCF, string accountGen1, string accountGen2, int numPlan, string accountAna1, string accountAna2, string period1, string period2) =>
            Sum("MONTANT", "ECRITURE", GenAna + Per6, typeAccountGCF, accountGen1, accountGen2, numPlan, accountAna1, accountAna2, period1, period2);
        public static double xBalanceDGenAna(string typeAccountGCF, string accountGen1, string accountGen2, int numPlan, string accountAna1, string accountAna2, DateTime date1, DateTime date2) =>
            Sum("MONTANT", "ECRITURE", GenAna + Date6, typeAccountGCF, accountGen1, accountGen2, numPlan, accountAna1, accountAna2, D(date1), D(date2));
        public static double xCa(string typeAccount, string account1, string account2, string period1, string period2) =>
            Sum("CA", "ECRITURE", Gen + Per3, typeAccount, account1, account2, period1, period2);
        public static double xCaD(string typeAccountGCF, string account1, string account2, DateTime date1, DateTime date2) =>
            Sum("CA", "ECRITURE", Gen + Date3, typeAccountGCF, account1, account2, D(date1), D(date2));
        public static double xBudget(string typeAccount, string account1, string account2, string period1, string period2) =>
            Sum("MONTANT", "BUDGET", Gen + Per3, typeAccount, account1, account2, period1, period2);
        public static double xBudgetAna(int numPlan, string account1, string account2, string period1, string period2) =>
            Sum("MONTANT", "BUDGET", "PLAN = @P0 AND COMPTE BETWEEN @P1 AND @P2" + Per3, numPlan, account1, account2, period1, period2);
        public static double xCash(string type_va, string id, string journal, long piece) =>
            Sum("MONTANT", "PAIEMENT", "TYPE_VA = @P0 AND ID = @P1 AND JOURNAL = @P2 AND PIECE = @P3", type_va, id, journal, piece);
        public static double xSumLiens(string id_art, string var, string compl_where) =>
            Sum(var, "LIENS", "ID_ART = @P0" + And(compl_where), id_art);

        public static double xAmort(string id_imm, string periode) => Number("SELECT AMORT FROM AMORT WHERE ID_IMM = @P0 AND PERIODE = @P1", id_imm, periode);
        public static double xSurplus(string id_imm, string periode) => Number("SELECT SURPLUS FROM AMORT WHERE ID_IMM = @P0 AND PERIODE = @P1", id_imm, periode);
        public static double xSurplusAmort(string id_imm, string periode) => Number("SELECT SURPLUS_AMORT FROM AMORT WHERE ID_IMM = @P0 AND PERIODE = @P1", id_imm, periode);
        public static double xDispo(string idItem, string idDepot, string dispoField) => Number($"SELECT {dispoField} FROM DISPO WHERE ID_ART = @P0 AND ID_DEPOT = @P1", idItem, idDepot);
        public static double xDispoLot(string idItem, string idLot, string idDepot) => Number("SELECT QTE FROM LOT WHERE ID_ART = @P0 AND ID_LOT = @P1 AND ID_DEPOT = @P2", idItem, idLot, idDepot);
        public static double xCfield(string id_art, string id_cli) => Number("SELECT VALEUR FROM CFIELD WHERE ID_ART = @P0 AND ID_CLI = @P1", id_art, id_cli);
        public static double xCours(string id_dev) => Number("SELECT COURS FROM COURS WHERE ID_DEV = @P0 ORDER BY DATE DESC LIMIT 1", id_dev);
        public static double xCours(string id_dev, DateTime date) => Number("SELECT COURS FROM COURS WHERE ID_DEV = @P0 AND DATE <= @P1 ORDER BY DATE DESC LIMIT 1", id_dev, D(date));

        private static string CheckDigit(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
                sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            return ((10 - sum % 10) % 10).ToString();
        }

        public static string xEan8CheckDigit(string digits7) => CheckDigit(digits7);
        public static string xEan13CheckDigit(string digits12) => CheckDigit(digits12);

        public static string xIbanFromBban(string s, bool withSeparators)
        {
            string bban = Digits(s);
            int rest = 0;
            foreach (char c in bban + "111400")
                rest = (rest * 10 + c - '0') % 97;
            string iban = "BE" + (98 - rest).ToString("00") + bban;
            return withSeparators ? string.Join(" ", Enumerable.Range(0, (iban.Length + 3) / 4).Select(i => iban.Substring(i * 4, Math.Min(4, iban.Length - i * 4)))) : iban;
        }

        public static string xIbanToBban(string s, bool withSeparators)
        {
            string bban = s.Replace(" ", "").Substring(4);
            return withSeparators ? bban.Substring(0, 3) + "-" + bban.Substring(3, 7) + "-" + bban.Substring(10) : bban;
        }

        public static string xSha1(string text)
        {
            using (var sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
        }

        public static string xHttpDate(DateTime d, int gmtOffset) => d.AddHours(-gmtOffset).ToString("r", Inv);

        public static int xDays(DateTime date1, DateTime date2, int type)
        {
            if (type == 0)
                return (date2.Date - date1.Date).Days;
            int days = 0;
            for (DateTime d = date1.Date.AddDays(1); d <= date2.Date; d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                    days++;
            return days;
        }

        public static DateTime xAmPmToTime(string s) => DateTime.ParseExact(s.Trim(), "h:mm tt", Inv);
        public static DateTime xPrestDateTime(DateTime date, string time) => date.Date + DateTime.ParseExact(time.Trim(), "HH:mm", Inv).TimeOfDay;

        public static string xLoadFile(string fileName)
        {
            try
            {
                return File.ReadAllText(fileName);
            }
            catch (Exception ex)
            {
                Api.LastError = ex.Message;
                return "";
            }
        }

        public static string xEuro(double d) => d.ToString("0.00", Inv) + " EUR";
        public static string xSolde(double d, int n_dec) => Math.Abs(d).ToString("F" + n_dec, Inv) + (d < 0 ? " C" : " D");
        public static string xNombre(long nombre, string langue) => nombre.ToWords(Culture(langue));

        public static string xNombre2(double nombre, string langue, int decimals, string eur, string cent)
        {
            long units = (long)Math.Truncate(nombre);
            long cents = (long)Math.Round(Math.Abs(nombre - units) * Math.Pow(10, decimals));
            CultureInfo culture = Culture(langue);
            return units.ToWords(culture) + " " + eur + " " + cents.ToWords(culture) + " " + cent;
        }
    }
}
