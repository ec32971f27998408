// Stand-in for the host library of namespace MercatorUi.Sig: not the project's code (see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MercatorUi.Sig
{
    public enum _SigEnum { CLI, FOU, STOCK }

    public class Sig
    {
        public _SigEnum Module { get; }
        public Dictionary<string, string> Caption { get; }

        internal Sig(_SigEnum module)
        {
            Module = module;
            Caption = new Dictionary<string, string> { { "F", module.ToString() }, { "E", module.ToString() }, { "N", module.ToString() } };
        }
    }

    public static class _SigsStatic
    {
        public static readonly List<Sig> Sigs = Enum.GetValues(typeof(_SigEnum)).Cast<_SigEnum>().Select(m => new Sig(m)).ToList();

        public static Sig SigByModule(_SigEnum module) => Sigs.First(s => s.Module == module);
    }
}
