// Stand-in for the host library of namespace MercatorUi.Forms.Reporting.ReportingClasses: not the project's code (see README).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MercatorTunnel;
using MercatorUi.Forms.Sig;
using MercatorUi.Sig;

namespace MercatorUi.Forms.Reporting.ReportingClasses
{
    public class DialogAskReportingRet
    {
        public string[] ReqSqls { get; }
        public DataRow[] Docum { get; }
        public Dictionary<_SigEnum, SigForm> DicoSigForms { get; }

        public DialogAskReportingRet(bool previsuForce, bool maintreeForce, DataRow[] docum, Dictionary<_SigEnum, SigForm> dicoSigForms)
        {
            Docum = docum;
            DicoSigForms = dicoSigForms;
            ReqSqls = docum.Select(r => r["DO_SQL"].ToString()).ToArray();
        }
    }

    public static class ReportingTools
    {
        public static List<MercatorSqlParam> CreateSqlParameters(ref string[] reqSqls, DataRow[] docum, Dictionary<_SigEnum, SigForm> dicoSigForms) =>
            new List<MercatorSqlParam>();

        public static object GetCustomizer(DataRow docum)
        {
            string name = docum["DO_CUSTOMIZER"].ToString().Trim();
            Type type = name == "" ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
