/*
 * Reads and writes key=value settings in an INI text file decoded as GB2312. Nothing parsed is
 * kept between calls: every read re-reads the whole file, and every write rewrites it.
 * GetRegistryValue separately reads one value from the Windows registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace midevel
{
    /// <summary>
    /// INI 文件读写（GB2312 文本，托管解析）
    /// </summary>
    public class MideVelIniFile
    {
        private readonly string path;

        public MideVelIniFile(string path)
        {
            this.path = path;
        }

        private static Encoding FileEncoding
        {
            get { return Encoding.GetEncoding("GB2312"); }
        }

        private List<string> ReadLines()
        {
            List<string> lines = new List<string>();
            // A missing file gives an empty list instead of an exception, so reads fall back to
            // their defaults and the first write creates the file.
            if (File.Exists(path))
                lines.AddRange(File.ReadAllLines(path, FileEncoding));
            return lines;
        }

        /// <summary>
        /// 节与键不区分大小写；键不存在或值为空时返回默认值
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            // Holds the section being scanned, and stays null until the first [..] line, so key
            // lines above any header never match a named section.
            string current = null;
            foreach (string raw in ReadLines())
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                // The test eq > 0 skips lines without '=' and lines with an empty key. Only the
                // first '=' splits the line, so a value may itself contain '='.
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(eq + 1).Trim();
                    // The first matching line wins, and an empty value such as "key=" falls back
                    // to the default just like a missing key.
                    return value == "" ? defaultValue : value;
                }
            }
            return defaultValue;
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            string current = null;
            // This is where a new key is inserted. It is set just after the matching header, then
            // moved past each non-blank line of that section. For the lines [A], x=1, blank, [B]
            // it ends at 2, so a new key goes after x=1 and before the blank line.
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                        sectionEnd = i + 1;
                    continue;
                }
                if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    continue;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The whole line is replaced, so the key takes the caller's casing and any
                    // spacing around '=' is lost.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(path, lines.ToArray(), FileEncoding);
                    return;
                }
                if (line != "")
                    sectionEnd = i + 1;
            }
            // When the section is not found, a new header is appended at the end of the file and
            // the key follows it.
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(path, lines.ToArray(), FileEncoding);
        }

        public void WriteString(string section, string key, string value)
        {
            IniWriteValue(section, key, value);
        }

        /// <summary>
        /// 读注册表值，不存在时返回空串
        /// </summary>
        public string GetRegistryValue(string hive, string subKey, string name)
        {
            // Only the exact text HKEY_CURRENT_USER selects the current user; any other hive
            // string reads from HKEY_LOCAL_MACHINE.
            RegistryKey root = hive == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? "" : value.ToString();
            }
        }
    }
}
