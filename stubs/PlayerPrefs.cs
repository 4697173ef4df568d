// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed keys in memory; Save() writes them to
// a JSON file (FilePath) that is read on first use. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath = "playerprefs.prefs";
        static Dictionary<string, object> data;

        // Setting it unloads the keys in memory; the next use reads the new file.
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; data = null; }
        }

        internal static void Unload() => data = null;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null) data = Load();
                return data;
            }
        }

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return d;
            var inv = CultureInfo.InvariantCulture;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath)))
            {
                string type = kv.Value[0], value = kv.Value[1];
                d[kv.Key] = type == "int" ? int.Parse(value, inv) : type == "float" ? float.Parse(value, inv) : (object)value;
            }
            return d;
        }

        /// <summary>
        /// Only this call writes the file. Unity also saves PlayerPrefs by itself when the
        /// application quits, which this stub never does.
        /// </summary>
        public static void Save()
        {
            // Each key: [type, value], type "int", "float" or "string".
            var entries = new SortedDictionary<string, string[]>(StringComparer.Ordinal);
            foreach (var kv in Data)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                entries[kv.Key] = new[] { type, value };
            }
            string full = Path.GetFullPath(filePath);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            string tmp = full + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, full, true);
        }

        public static int GetInt(string key, int defaultValue = 0)
            => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();
    }
}
