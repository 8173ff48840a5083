// Stand-in for Unity: UnityEngine.PlayerPrefs (only what the game calls). Kept in
// playerprefs.json under Application.persistentDataPath: read on first use (and again if that
// folder changes), written after every change and on Save().
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps PlayerPrefs in the platform's own store, such as the registry on Windows,
        /// rather than in a JSON file, so values here and Unity's never meet.
        /// </summary>
        private const string FileName = "playerprefs.json";
        private static readonly object Gate = new object();

        // Values are int, float or string; like Unity, a getter of another type sees the default.
        private static Dictionary<string, object> _values;
        private static string _loadedPath;

        public static bool HasKey(string key)
        {
            lock (Gate)
                return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (Gate)
            {
                if (Values().Remove(key))
                    Write();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void Save()
        {
            lock (Gate)
            {
                Values();
                Write();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
                return Values().TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
        }

        private static void Set(string key, object value)
        {
            lock (Gate)
            {
                Values()[key] = value;
                Write();
            }
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        private static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (_values != null && _loadedPath == path)
                return _values;
            _values = new Dictionary<string, object>();
            _loadedPath = path;
            if (File.Exists(path))
            {
                foreach (var property in JObject.Parse(File.ReadAllText(path)).Properties())
                {
                    switch (property.Value.Type)
                    {
                        case JTokenType.Integer:
                            _values[property.Name] = property.Value.Value<int>();
                            break;
                        case JTokenType.Float:
                            _values[property.Name] = property.Value.Value<float>();
                            break;
                        case JTokenType.String:
                            _values[property.Name] = property.Value.Value<string>();
                            break;
                    }
                }
            }
            return _values;
        }

        // Written to a temporary file first, then moved over the old one.
        private static void Write()
        {
            var json = new JObject();
            foreach (var pair in _values)
                json[pair.Key] = JToken.FromObject(pair.Value);
            string temp = _loadedPath + ".tmp";
            File.WriteAllText(temp, json.ToString(Formatting.Indented));
            if (File.Exists(_loadedPath))
                File.Replace(temp, _loadedPath, null);
            else
                File.Move(temp, _loadedPath);
        }
    }
}
