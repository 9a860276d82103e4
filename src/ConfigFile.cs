/*
 * Parses UTF-8 INI text into maps from section name to key-value pairs, and answers lookups with
 * defaults from the caller; Load must run first and replaces all earlier data.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// INI reader: "[section]" lines open a section, "key=value" lines fill it, ";" and "#" start comments.
/// </summary>
public class ConfigFile
{
    private Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

    public void Load(byte[] utf8)
    {
        sections.Clear();
        Dictionary<string, string> current = null;
        foreach (string raw in Encoding.UTF8.GetString(utf8).Split('\n'))
        {
            // Trim also drops the carriage return of CRLF endings, and cutting the byte-order mark
            // lets the first line's '[' or ';' be seen.
            string line = raw.Trim().TrimStart('\uFEFF');
            if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                continue;
            if (line[0] == '[' && line.EndsWith("]"))
            {
                current = new Dictionary<string, string>();
                // A repeated section replaces the earlier one, and "[ a ]" is stored as "a".
                sections[line.Substring(1, line.Length - 2).Trim()] = current;
                continue;
            }
            int eq = line.IndexOf('=');
            // Lines with no '=', lines that start with '=', and lines before any header are
            // dropped; "k = a=b" stores k as "a=b".
            if (eq > 0 && current != null)
                current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }

    public string GetString(string section, string key, string defaultValue)
    {
        Dictionary<string, string> values;
        string value;
        if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            return value;
        return defaultValue;
    }

    public bool GetBool(string section, string key, bool defaultValue)
    {
        string value = GetString(section, key, null);
        if (value == null)
            return defaultValue;
        // Only "1" or "true" in any case gives true; a present "yes" gives false, not the default.
        return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    public Dictionary<string, Dictionary<string, string>> GetSectionList()
    {
        return sections;
    }
}
