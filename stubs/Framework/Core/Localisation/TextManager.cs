// Stand-in for the framework's TextManager: the strings table read from Resources/Text/en.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace Core.Localisation
{
    public static class TextManager
    {
        private static Dictionary<string, string> s_strings;

        /// <summary>
        /// An unknown key reads as itself.
        /// </summary>
        public static string Get(string key)
        {
            if (s_strings == null)
            {
                s_strings = Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "en.txt"));
            }
            string text;
            return s_strings.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// One `key=value` a line; the value runs to the end of the line.
        /// </summary>
        private static Dictionary<string, string> Load(string path)
        {
            var strings = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return strings;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    strings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
                }
            }
            return strings;
        }
    }
}
