// Stands in for Unity's engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> s_values = new Dictionary<string, JToken>();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JToken>();
        }

        public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => s_values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Float ? (float)v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;

        public static void SetInt(string key, int value) => Set(key, new JValue(value));

        public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));

        public static void SetString(string key, string value) => Set(key, new JValue(value));

        public static bool HasKey(string key) => s_values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            s_values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_values, Formatting.Indented));
        }

        /// <summary>
        /// Each set, like each delete, writes the whole file at once, while Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        private static void Set(string key, JToken value)
        {
            s_values[key] = value;
            Save();
        }
    }
}
