// Stand-in for Unity's PlayerPrefs, written from this project's callers, with no device storage: the values live
// in memory and Save writes them as JSON to the file named by the PLAYERPREFS_FILE setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        static Store store;

        static Store data
        {
            get
            {
                if (store == null) Reload();
                return store;
            }
        }

        static string path
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(file) ? "PlayerPrefs.prefs" : file;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            data.strings.Remove(key);
            data.ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return data.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            data.ints.Remove(key);
            data.strings[key] = value;
        }

        public static void DeleteAll()
        {
            store = new Store();
        }

        public static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(data, options));
        }

        /// <summary>Forgets unsaved values and reads the file again (an empty store when there is none or it is empty).</summary>
        internal static void Reload()
        {
            store = File.Exists(path) && new FileInfo(path).Length > 0 ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
        }
    }
}
