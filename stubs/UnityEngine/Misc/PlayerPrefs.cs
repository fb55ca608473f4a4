// Stand-in for UnityEngine.PlayerPrefs (Unity engine): named ints, floats and strings, kept in the file
// PlayerPrefs.txt in the folder named by SOV_DATA (default ./userdata), one "type key value" line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Path.GetFullPath(Environment.GetEnvironmentVariable("SOV_DATA") ?? "userdata"), "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split(' ');
                            if (parts.Length == 3)
                            {
                                s_values[Uri.UnescapeDataString(parts[1])] = Parse(parts[0], Uri.UnescapeDataString(parts[2]));
                            }
                        }
                    }
                }
                return s_values;
            }
        }

        private static object Parse(string type, string text)
        {
            if (type == "int")
            {
                return int.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == "float")
            {
                return float.Parse(text, CultureInfo.InvariantCulture);
            }
            return text;
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : (pair.Value is float ? "float" : "string");
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + " " + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(text));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }
    }
}
