// Stand-in for the host library of namespace MercatorTunnel: not the project's code (see README).
using System.Data;

namespace MercatorTunnel
{
    public class MercatorSqlParam
    {
        internal readonly string Name;
        internal readonly object Value;

        public MercatorSqlParam(string name, object value, SqlDbType type, int size = 0)
        {
            Name = name;
            Value = value;
        }
    }
}
