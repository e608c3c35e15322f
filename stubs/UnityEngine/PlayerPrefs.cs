// Stand-in for Unity's PlayerPrefs: key/value pairs kept in a text file (GAME_PREFS_FILE, default
// playerprefs.txt), loaded on first use and written on every change, so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string path;

		static Dictionary<string, string> data {
			get {
				if (values != null) return values;
				path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
				if (string.IsNullOrEmpty(path)) path = "playerprefs.txt";
				values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (var line in File.ReadAllLines(path, Encoding.UTF8)) {
						var tab = line.IndexOf('\t');
						if (tab > 0) values[unescape(line.Substring(0, tab))] = unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string unescape(string s) {
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				var c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static void set(string key, string value) { lock (typeof(PlayerPrefs)) { data[key] = value; Save(); } }
		static string get(string key) { lock (typeof(PlayerPrefs)) { string v; return data.TryGetValue(key, out v) ? v : null; } }

		public static string GetString(string key, string defaultValue) { return get(key) ?? defaultValue; }
		public static void SetString(string key, string value) { set(key, value ?? ""); }
		/// <summary>
		/// All kinds share one text store, so SetString("k", "42") followed by GetInt("k", 0) gives
		/// 42, where Unity keeps ints, floats and strings apart.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { int v; return int.TryParse(get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue) { float v; return float.TryParse(get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		public static void Save() {
			lock (typeof(PlayerPrefs)) {
				var b = new StringBuilder();
				foreach (var kv in data) b.Append(escape(kv.Key)).Append('\t').Append(escape(kv.Value)).Append('\n');
				var dir = Path.GetDirectoryName(Path.GetFullPath(path));
				Directory.CreateDirectory(dir);
				File.WriteAllText(path, b.ToString(), new UTF8Encoding(false));
			}
		}

		internal static void reset() { lock (typeof(PlayerPrefs)) values = null; }
	}
}
