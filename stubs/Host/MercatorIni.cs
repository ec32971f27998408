// Stand-in for the host library of namespace MercatorIni: not the project's code (see README).
using System.Collections.Generic;
using System.IO;

namespace MercatorIni
{
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        private List<string> Lines() => File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();

        // Index of the key's line in the section, or -(the index where a new key goes) - 1; int.MinValue when the section is absent.
        private static int Find(List<string> lines, string section, string key)
        {
            int start = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", System.StringComparison.OrdinalIgnoreCase));
            if (start < 0)
                return int.MinValue;
            int i = start + 1;
            for (; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
                if (lines[i].Split('=')[0].Trim().Equals(key, System.StringComparison.OrdinalIgnoreCase))
                    return i;
            return -i - 1;
        }

        public string IniReadValue(string section, string key)
        {
            List<string> lines = Lines();
            int i = Find(lines, section, key);
            return i >= 0 ? lines[i].Substring(lines[i].IndexOf('=') + 1) : "";
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = Lines();
            int i = Find(lines, section, key);
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (i == int.MinValue)
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            else
                lines.Insert(-i - 1, key + "=" + value);
            File.WriteAllLines(path, lines);
        }
    }
}
