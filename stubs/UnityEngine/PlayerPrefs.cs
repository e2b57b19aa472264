// Stand-in for UnityEngine.PlayerPrefs (Unity engine): ints and strings by key, kept in
// <folder>/playerprefs.json, the folder the PLAYERPREFS_DIR environment variable names, else
// <LocalApplicationData>/unity-standin-prefs; Engine.Reset reloads from the file. Every change is
// written at once, so Save has nothing left to do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_store;

        static PlayerPrefs()
        {
            Engine.onReset += () => s_store = null;
        }

        private static string folder
        {
            get
            {
                string l_env = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                return !string.IsNullOrEmpty(l_env) ? l_env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin-prefs");
            }
        }

        private static string path => Path.Combine(folder, "playerprefs.json");

        private static Store store
        {
            get
            {
                if (s_store == null)
                {
                    s_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return s_store;
            }
        }

        private static void write()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonSerializer.Serialize(store));
        }

        // A key holds one type: setting it as another drops the old value, as in Unity.
        private static void remove(string p_key)
        {
            store.ints.Remove(p_key);
            store.strings.Remove(p_key);
        }

        public static int GetInt(string p_key, int p_default = 0) => store.ints.TryGetValue(p_key, out int l_v) ? l_v : p_default;
        public static string GetString(string p_key, string p_default = "") => store.strings.TryGetValue(p_key, out string l_v) ? l_v : p_default;

        public static void SetInt(string p_key, int p_value) { remove(p_key); store.ints[p_key] = p_value; write(); }
        public static void SetString(string p_key, string p_value) { remove(p_key); store.strings[p_key] = p_value ?? string.Empty; write(); }

        public static void Save() { }
    }
}
