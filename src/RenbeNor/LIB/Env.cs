/*
 * Reads and writes single settings in an INI file of [section] headers and key=value lines. Each
 * call rereads the whole file into a list, FindKey locates the key, and SetEnv rewrites or inserts
 * one line, then writes every line back. Section and key names match ignoring case and surrounding
 * spaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RenbeNor.LIB
{
    /// <summary>
    /// INI 환경설정 읽기/쓰기 ([섹션] 아래 키=값)
    /// </summary>
    static public class Env
    {
        /// <summary>
        /// 실행파일 옆의 RenbeNor.ini
        /// </summary>
        public static string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenbeNor.ini");

        /// <summary>
        /// 설정값을 읽어 sb에 덮어쓴다. 값이 없으면 sb는 빈 문자열이 된다.
        /// </summary>
        public static void GetEnv(string section, string key, StringBuilder sb)
        {
            sb.Clear();
            List<string> lines = ReadLines();
            int i = FindKey(lines, section, key);
            if (i > -1)
            {
                // Everything after the first '=' is the value, trimmed: "Port = 5000 " gives
                // "5000", and "a=b=c" gives "b=c".
                sb.Append(lines[i].Substring(lines[i].IndexOf('=') + 1).Trim());
            }
        }

        /// <summary>
        /// 설정값을 쓴다. 파일의 다른 내용은 그대로 둔다.
        /// </summary>
        public static void SetEnv(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, section, key);
            if (i > -1)
            {
                lines[i] = key + "=" + value;
            }
            else
            {
                int s = lines.FindIndex(q => IsSection(q, section));
                if (s < 0)
                {
                    lines.Add("[" + section + "]");
                    s = lines.Count - 1;
                }
                //섹션의 마지막 항목 다음에 추가
                int end = s + 1;
                // Scans up to the next header, moving s to each non-blank line, so the key lands
                // after the section's last entry and blank lines stay before the next header: for
                // "[A]", "x=1", "", "[B]" the new line goes in at index 2.
                while (end < lines.Count && !lines[end].Trim().StartsWith("["))
                {
                    if (lines[end].Trim() != "") { s = end; }
                    end++;
                }
                lines.Insert(s + 1, key + "=" + value);
            }
            File.WriteAllLines(filePath, lines);
        }

        private static List<string> ReadLines()
        {
            return File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            return string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        //섹션 안의 키 줄 번호, 없으면 -1
        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    // Every header line resets inSection, so a key only matches between its own
                    // header and the next one. Lines before the first header never match, and if a
                    // section repeats, the first match wins.
                    inSection = IsSection(line, section);
                }
                else if (inSection && line.Contains("=") && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
