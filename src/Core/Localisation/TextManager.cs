/*
 * Loads every JSON string table under the localisation resources folder into one dictionary and
 * answers lookups from it. Get loads the tables on first use. Files are read in Directory.GetFiles
 * order, so when two files share a key, the file read later wins.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Core.Localisation
{
    /// <summary>
    /// Localised strings from every table in Resources/Localisation; a missing key reads as itself.
    /// </summary>
    public static class TextManager
    {
        private static Dictionary<string, string> s_strings;

        public static void Initialize()
        {
            s_strings = new Dictionary<string, string>();
            foreach (string file in Directory.GetFiles(Path.Combine(EngineHost.ResourcesRoot, "Localisation"), "*.json"))
            {
                foreach (KeyValuePair<string, string> pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                {
                    s_strings[pair.Key] = pair.Value;
                }
            }
        }

        public static string Get(string key)
        {
            if (s_strings == null)
            {
                Initialize();
            }
            string text;
            // A null key returns null rather than throwing. A missing key returns the key itself,
            // so "GDPR.Title" with no entry shows "GDPR.Title".
            return key != null && s_strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
