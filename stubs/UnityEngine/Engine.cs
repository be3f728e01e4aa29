// Stand-in for the Unity engine: the frame driver (Engine), Time, Application, Screen, Debug.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine {

// Not a Unity class: the host and the tests run frames through it.
public static class Engine {
	public static float frameStep = 1f / 30f;
	public static Action<int> onLoadLevel;
	public static Func<string, GameObject, bool> onLoadPrefab;	// fills a prefab the scripts load; false: unknown path
	public static bool quit;

	internal static List<GameObject> s_objects = new List<GameObject>();
	internal static List<Coroutine> s_coroutines = new List<Coroutine>();
	internal static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
	internal static Stopwatch s_clock = Stopwatch.StartNew();
	static double s_paced;
	static float s_fixed;
	static int s_level = -1;
	static AsyncOperation s_levelOp;

	public static void RunFrame() {
		// Wait until real time has caught up with game time (a late frame does not make the next ones hurry).
		double now = s_clock.Elapsed.TotalSeconds;
		s_paced = Math.Max(s_paced + frameStep, now);
		if (s_paced > now) Thread.Sleep(TimeSpan.FromSeconds(s_paced - now));
		Time.frameCount++;
		// Game time moves by the fixed frameStep scaled by timeScale, however long the real frame
		// took, while Unity measures deltaTime from the real frame time.
		Time.deltaTime = frameStep * Time.timeScale;
		Time.time += Time.deltaTime;

		List<MonoBehaviour> all = Behaviours();
		foreach (MonoBehaviour mb in all) if (mb.updatable && !mb.m_started) { mb.m_started = true; mb.Call("Start", null); }
		for (s_fixed += Time.deltaTime; s_fixed >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; s_fixed -= Time.fixedDeltaTime)
			foreach (MonoBehaviour mb in all) if (mb.updatable && mb.m_started) mb.Call("FixedUpdate", null);
		foreach (MonoBehaviour mb in all) if (mb.updatable && mb.m_started) mb.Call("Update", null);
		s_coroutines.RemoveAll(c => c.m_done);
		foreach (Coroutine c in s_coroutines.ToArray()) if (!c.m_done && c.m_frame != Time.frameCount) c.Step();
		foreach (MonoBehaviour mb in all) if (mb.updatable && mb.m_started) mb.Call("LateUpdate", null);
		Input.EndFrame();

		foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
			if (d.Value <= Time.time) { s_destroys.Remove(d); if (d.Key) d.Key.DestroyNow(); }
		if (s_level >= 0) {
			int level = s_level; AsyncOperation op = s_levelOp;
			s_level = -1; s_levelOp = null;
			// No scene is loaded, unlike Unity: the roots not kept on load are destroyed and
			// onLoadLevel is left to build the level.
			foreach (GameObject go in s_objects.ToArray()) if (go.transform.parent == null && !go.m_keepOnLoad) go.DestroyNow();
			Debug.Log("[Application] LoadLevel " + level);
			if (onLoadLevel != null) onLoadLevel(level);
			if (op != null) op.m_done = true;
		}
	}

	static List<MonoBehaviour> Behaviours() {
		List<MonoBehaviour> list = new List<MonoBehaviour>();
		foreach (GameObject go in s_objects.ToArray()) foreach (Component c in go.m_components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
		return list;
	}

	internal static AsyncOperation LoadLevel(int level) {
		s_level = level;
		return s_levelOp = new AsyncOperation();
	}

	public static void Reset() {
		foreach (GameObject go in s_objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
		s_objects.Clear(); s_coroutines.Clear(); s_destroys.Clear();
		s_level = -1; s_levelOp = null; s_fixed = 0; s_paced = 0; s_clock.Restart();
		quit = false;
		Time.time = Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
		Input.Clear();
		Resources.s_cache.Clear();
		PlayerPrefs.s_prefs = null;
	}

	internal static object Invoke(object target, MethodInfo m, object[] args) {
		try { return m.Invoke(target, args); }
		catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
	}
	internal static void LogException(Exception e) { Console.WriteLine("[Exception] " + e); }
}

public static class Time {
	public static float time, deltaTime;
	public static float timeScale = 1, fixedDeltaTime = 0.02f;
	public static int frameCount;
	public static float realtimeSinceStartup { get { return (float)Engine.s_clock.Elapsed.TotalSeconds; } }
	/// <summary>
	/// Always frameStep here, while Unity gives the real unscaled frame time.
	/// </summary>
	public static float unscaledDeltaTime { get { return Engine.frameStep; } }
}

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

public static class Application {
	/// <summary>
	/// A fixed platform and language here; Unity reports the device's own.
	/// </summary>
	public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
	public static string persistentDataPath {
		get { string p = Path.Combine(Path.GetTempPath(), "unity-persistent"); Directory.CreateDirectory(p); return p; }
	}
	public static void LoadLevel(int index) { Engine.LoadLevel(index); }
	public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadLevel(index); }
	/// <summary>
	/// Only logs, while Unity opens the URL.
	/// </summary>
	public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
	public static void Quit() { Debug.Log("[Application] Quit"); Engine.quit = true; PlayerPrefs.Save(); }
}

public static class Screen {
	/// <summary>
	/// Settable fields with a fixed portrait size here; Unity's are read-only and report the
	/// display.
	/// </summary>
	public static int width = 720, height = 1280;
}

public static class Debug {
	public static bool isDebugBuild { get { return true; } }
	public static bool developerConsoleVisible;
	public static void Log(object message) { Console.WriteLine(message); }
	public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
	public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
}
}
