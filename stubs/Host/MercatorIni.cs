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

        // The key's line in the section, or -1; end is where the section ends, -1 when the section is absent.
        private static int Find(List<string> lines, string section, string key, out int end)
        {
            end = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", System.StringComparison.OrdinalIgnoreCase));
            if (end < 0)
                return -1;
            for (end++; end < lines.Count && !lines[end].TrimStart().StartsWith("["); end++)
                if (lines[end].Split('=')[0].Trim().Equals(key, System.StringComparison.OrdinalIgnoreCase))
                    return end;
            return -1;
        }

        public string IniReadValue(string section, string key)
        {
            List<string> lines = Lines();
            int i = Find(lines, section, key, out _);
            return i >= 0 ? lines[i].Substring(lines[i].IndexOf('=') + 1) : "";
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = Lines();
            int i = Find(lines, section, key, out int end);
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (end < 0)
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            else
                lines.Insert(end, key + "=" + value);
            File.WriteAllLines(path, lines);
        }
    }
}
