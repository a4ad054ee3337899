// Stand-in for the Unity engine (PlayerPrefs): written from the scripts' calls and Unity's public documentation. Kept in memory and in Engine.DataPath/prefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // prefs.json: {"int":{key:n,...},"float":{...},"string":{...}}; a key holds one kind at a time.
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };
        static readonly string[] kinds = { "int", "float", "string" };

        static string FilePath => Path.Combine(Engine.DataPath ?? "save", "prefs.json");

        internal static void Reload()
        {
            lock (gate)
            {
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return;
                try
                {
                    if (!(JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject root)) return;
                    foreach (var kind in kinds)
                        if (root[kind] is JsonObject o)
                            foreach (var kv in o)
                                if (kv.Value != null)
                                    values[kv.Key] = kind == "int" ? kv.Value.GetValue<int>() : kind == "float" ? kv.Value.GetValue<float>() : (object)kv.Value.GetValue<string>();
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is IOException)
                {
                    Debug.LogWarning("PlayerPrefs: " + FilePath + " could not be read: " + e.Message);
                }
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                if (values == null) Reload();
                return key != null && values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                if (values == null) Reload();
                values[key] = value;
                // Every Set rewrites prefs.json at once; Unity keeps changes in memory and writes
                // them only on Save or when the application quits.
                Save();
            }
        }

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) { lock (gate) { if (values == null) Reload(); return key != null && values.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (gate) { if (values == null) Reload(); if (key != null && values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (gate) { values = new Dictionary<string, object>(); Save(); } }

        public static void Save()
        {
            lock (gate)
            {
                if (values == null) Reload();
                var root = new JsonObject();
                foreach (var kind in kinds) root[kind] = new JsonObject();
                foreach (var kv in values)
                    root[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] =
                        kv.Value is int i ? JsonValue.Create(i) : kv.Value is float f ? JsonValue.Create(f) : JsonValue.Create((string)kv.Value);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, root.ToJsonString(options));
                File.Move(tmp, FilePath, true);
            }
        }
    }
}
