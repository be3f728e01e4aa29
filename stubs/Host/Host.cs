// The example host: does the engine's part and no more. It starts the server stand-in on loopback, loads scene 0
// (Splash) and scene 1 (the root object with SceneManager and the managers found on it) when the scripts ask,
// and runs frames until the scripts quit or the frame count given on the command line (default 600) is reached.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Host {
	public static void Main(string[] args) {
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		GameServer server = GameServer.Start();
		Engine.onLoadLevel = Scenes.Load;
		Engine.onLoadPrefab = Prefabs.Fill;
		Scenes.Load(0);
		for (int i = 0; i < frames && !Engine.quit; i++) { Engine.RunFrame(); Watch(); }
		Console.WriteLine("[Host] stopped after " + Time.frameCount + " frames" + (Engine.quit ? " (quit)" : ""));
		server.Stop();
	}

	static string s_scene = "";
	static HashSet<Popup> s_popups = new HashSet<Popup>();

	// What a player would see change: the scene SceneManager shows and each popup shown.
	static void Watch() {
		UnityEngine.Object scene = UnityEngine.Object.FindObjectOfType(typeof(Scene));
		string name = scene != null ? scene.GetType().Name : "";
		if (name != s_scene && name != "") Console.WriteLine("[Host] scene " + name);
		s_scene = name;
		HashSet<Popup> shown = new HashSet<Popup>(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(Popup)), o => (Popup)o));
		foreach (Popup p in shown) if (!s_popups.Contains(p)) Console.WriteLine("[Host] popup " + p.GetType().Name);
		s_popups = shown;
	}
}

// The two scenes, as the engine would load them: objects first, inspector fields set, then Awake/OnEnable.
public static class Scenes {
	static readonly Type[] kMainScene = { typeof(SceneManager), typeof(NetworkManager), typeof(DradevoManager),
		typeof(GCMManager), typeof(AtlasManager), typeof(BillingManager), typeof(ColorManager), typeof(FontManager),
		typeof(MissionManager), typeof(PopupManager), typeof(ProfileManager), typeof(ShopUnlockManager),
		typeof(GuideManager), typeof(ShotManager), typeof(SoundManager), typeof(ExLocalization) };
	// ExLocalization.SetLanguage takes a language only when its inspector holds the string file of that name.
	static readonly string[] kLanguageFiles = { "StringInfo_Kor", "StringInfo_Eng", "StringInfo_ChnSim", "StringInfo_Chn", "StringInfo_Jpn" };

	public static void Load(int level) {
		Console.WriteLine("[Host] loading scene " + level);
		GameObject root = new GameObject(level == 0 ? "Splash" : "Root");
		root.SetActive(false);
		if (level == 1) root.AddComponent<AudioSource>();	// SoundManager plays through its object's audio
		foreach (Type t in level == 0 ? new Type[] { typeof(Splash) } : kMainScene) {
			Component c = Add(root, t);
			if (c is NetworkManager) {
				((NetworkManager)c).ServerType = NetworkManager.GameServerType.kLocalTestServer;
				((NetworkManager)c).m_marketCode = MarketCode.GOOGLE;	// the market Splash names too
			}
			if (c is ExLocalization) ((ExLocalization)c).m_LanguageTextAssets = Array.ConvertAll(kLanguageFiles, n => (TextAsset)Resources.Load("Xml/" + n, typeof(TextAsset)));
			Prefabs.FillScene(c);
			FillBlanks(c);
		}
		root.SetActive(true);
	}

	internal static Component Add(GameObject go, Type t) {
		return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(go, null);
	}

	// Gives the null inspector fields of c what a scene would hold: blank child objects for GameObject, Transform and
	// component fields (their own fields filled the same way, two levels deep), and, as Unity's deserializer does,
	// empty arrays and lists and new instances of [Serializable] classes (their fields filled the same way).
	public static void FillBlanks(Component c) { FillBlanks(c, 2); }

	static void FillBlanks(Component c, int depth) { FillBlanks(c, c, depth); }

	// o is the component or a [Serializable] object it holds; blank objects go under the component.
	internal static void FillBlanks(object o, Component c, int depth) {
		for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(o) != null) continue;
				object v = Blank(c, f.Name, f.FieldType, depth);
				if (v != null) f.SetValue(o, v);
			}
	}

	static object Blank(Component owner, string name, Type type, int depth) {
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
		if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)) {
			GameObject go = new GameObject(name);
			go.transform.parent = owner.transform;
			if (type == typeof(GameObject)) return go;
			if (type == typeof(Transform)) return go.transform;
			go.SetActive(false);
			Component c = Add(go, type);
			if (depth > 0) FillBlanks(c, depth - 1);
			go.SetActive(true);
			return c;
		}
		if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null) {
			object o = Activator.CreateInstance(type);
			FillBlanks(o, owner, depth);
			return o;
		}
		return null;
	}
}
