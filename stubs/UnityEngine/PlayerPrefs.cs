// Stand-in for Unity's PlayerPrefs (UnityEngine): working replacement (a JSON file in persistentDataPath), written for this headless build.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : null;
                    prefs = prefs ?? new Dictionary<string, JsonElement>();
                }
                return prefs;
            }
        }
        internal static void Reload() { prefs = null; }

        public static void SetInt(string key, int value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }
        public static void DeleteAll() { Prefs.Clear(); }
        /// <summary>
        /// Only this call writes the file, while Unity also saves PlayerPrefs on its own when the
        /// application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
    }
}
