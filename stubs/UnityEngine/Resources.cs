// Stand-in for the Unity engine: Resources and TextAsset. Text files come from the Resources folder of the build
// output; a prefab gets its contents from the host (Engine.onLoadPrefab); any other asset loads as a blank placeholder
// of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {

/// <summary>
/// PlayerPrefs is stored in a tab-separated text file, at the path in UNITY_PLAYERPREFS or beside
/// the build. The file is read on first use and written only by Save.
/// </summary>
public class TextAsset : Object {
	internal byte[] m_bytes = new byte[0];
	public string text { get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
	public byte[] bytes { get { return m_bytes; } }
}

public static class Resources {
	internal static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
	static HashSet<string> s_logged = new HashSet<string>();

	public static Object Load(string path, Type type) {
		string key = path + "|" + type.FullName;
		Object o;
		if (s_cache.TryGetValue(key, out o) && o) return o;
		string file = Find(path);
		if (file != null && type.IsAssignableFrom(typeof(TextAsset))) {
			o = new TextAsset { name = Path.GetFileName(path), m_bytes = File.ReadAllBytes(file) };
		} else {
			// A path with no matching text file gives a blank placeholder and never null, unlike
			// Unity, where Resources.Load returns null for a missing asset.
			o = Placeholder(Path.GetFileName(path), type == typeof(Object) ? typeof(GameObject) : type);
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			s_cache[key] = o;
			if (!(go != null && Engine.onLoadPrefab != null && Engine.onLoadPrefab(path, go)) && s_logged.Add(path))
				Debug.Log("[Resources] placeholder for " + path);
		}
		s_cache[key] = o;
		return o;
	}

	static string Find(string path) {
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
		if (!Directory.Exists(dir)) return null;
		foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) return f;
		return null;
	}

	// A blank asset: a game object outside the scene (holding the component when one is asked), or a plain object.
	static Object Placeholder(string name, Type type) {
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
			GameObject go = new GameObject(name, false);
			if (type == typeof(GameObject)) return go;
			return type == typeof(Transform) ? go.transform : go.AddComponent(type);
		}
		Object o = (Object)Activator.CreateInstance(type, true);
		o.name = name;
		return o;
	}

	/// <summary>
	/// Nothing is unloaded and the returned operation is already done, unlike Unity, which frees
	/// unused assets.
	/// </summary>
	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
}

public static class PlayerPrefs {
	internal static Dictionary<string, string> s_prefs;

	static string FilePath {
		get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }
	}
	// One "key<TAB>value" a line; tabs, new lines and backslashes escaped.
	static Dictionary<string, string> Prefs {
		get {
			if (s_prefs != null) return s_prefs;
			s_prefs = new Dictionary<string, string>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath)) {
					int tab = line.IndexOf('\t');
					if (tab > 0) s_prefs[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
				}
			return s_prefs;
		}
	}
	static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
	static string Unescape(string s) {
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
			char c = s[++i];
			b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
		}
		return b.ToString();
	}

	public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
	public static void DeleteKey(string key) { Prefs.Remove(key); }
	public static void DeleteAll() { Prefs.Clear(); }
	public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
	public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
	public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
	public static int GetInt(string key) { return GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { string v; int i; return Prefs.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
	public static float GetFloat(string key) { return GetFloat(key, 0); }
	public static float GetFloat(string key, float defaultValue) {
		string v; float f;
		return Prefs.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
	}
	public static string GetString(string key) { return GetString(key, ""); }
	public static string GetString(string key, string defaultValue) { string v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }
	public static void Save() {
		if (s_prefs == null) return;
		StringBuilder b = new StringBuilder();
		foreach (KeyValuePair<string, string> p in s_prefs) b.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
		File.WriteAllText(FilePath, b.ToString());
	}
}
}
