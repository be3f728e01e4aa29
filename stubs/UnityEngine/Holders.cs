// Stand-in for the Unity engine: materials, textures, sprites, audio, animation, 2D physics, particles, asset bundles,
// movies and the Android bridge, as plain holders of the members the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>
/// Shader.Find never fails here: any name, even an unknown one, gives a new Shader, whereas Unity
/// returns null when no shader has that name.
/// </summary>
public class Shader : Object {
	public static Shader Find(string name) { return new Shader { name = name }; }
}
public class Material : Object {
	public Texture mainTexture;
	public Material(Shader shader) { }
	public Material(Material source) { mainTexture = source.mainTexture; name = source.name; }
	internal Material() { }
}
public class Texture : Object {
	public int width, height;
}
public class Texture2D : Texture {
	public Texture2D(int width, int height) { this.width = width; this.height = height; }
	internal Texture2D() { }
}
public class Sprite : Object {
	public Texture2D texture;
	public Rect rect;
}
public class Renderer : Component {
	public string sortingLayerName = "Default";
}
public class SpriteRenderer : Renderer {
	public Sprite sprite;
	public Color color = Color.white;
}
public class TrailRenderer : Renderer { }

public class AudioClip : Object { }
public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1;
	/// <summary>
	/// These calls make no sound and change no state here, unlike Unity, which actually plays the
	/// clip.
	/// </summary>
	public void Play() { }
	public void Pause() { }
	public void Stop() { }
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
}

public class Animator : Behaviour {
	public float speed = 1;
	public void Play(string stateName, int layer, float normalizedTime) { }
	public void SetTrigger(string name) { }
}
public class ParticleSystem : Component {
	public void Simulate(float t, bool withChildren, bool restart) { }
}
public class Rigidbody2D : Component {
	public Vector2 velocity;
}
public class Collider2D : Behaviour { }
public class CircleCollider2D : Collider2D {
	public float radius = 0.5f;
}

public class AssetBundle : Object {
	public Object mainAsset;
	public void Unload(bool unloadAllLoadedObjects) { }
}
public static class Caching {
	public static bool ready { get { return true; } }
}

public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
public static class Handheld {
	/// <summary>
	/// Returns true at once after logging, and no movie is shown; Unity pauses the game during
	/// playback.
	/// </summary>
	public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) {
		Debug.Log("[Handheld] PlayFullScreenMovie " + path);
		return true;
	}
}

// No Android exists here: no class or activity is found, so what is asked of Java answers the default.
public class AndroidJavaObject : IDisposable {
	public void Call(string methodName, params object[] args) { Answer(methodName, args); }
	public T Call<T>(string methodName, params object[] args) { object r = Answer(methodName, args); return r is T ? (T)r : default(T); }
	public virtual T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	public T GetStatic<T>(string fieldName) { return default(T); }
	public void Dispose() { }
	protected virtual object Answer(string methodName, object[] args) { return null; }
}
public class AndroidJavaClass : AndroidJavaObject {
	// The Java classes that a plug-in's stand-in supplies, by the end of their name: the object their getInstance gives.
	public static Dictionary<string, Func<AndroidJavaObject>> plugins = new Dictionary<string, Func<AndroidJavaObject>>();
	Func<AndroidJavaObject> m_instance;
	public AndroidJavaClass(string className) { foreach (KeyValuePair<string, Func<AndroidJavaObject>> p in plugins) if (className.EndsWith(p.Key)) m_instance = p.Value; }
	public override T CallStatic<T>(string methodName, params object[] args) {
		object r = methodName == "getInstance" && m_instance != null ? m_instance() : null;
		return r is T ? (T)r : default(T);
	}
}
}

namespace UnityEngine.SocialPlatforms {
public interface ISocialPlatform { }
}
