// Stand-in for the Unity engine: GameObject and Component (components, activation, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>
/// Destroyed objects are handled quietly here: calls on them are ignored or find nothing, whereas
/// Unity throws MissingReferenceException on access to a destroyed GameObject.
/// </summary>
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public sealed class GameObject : Object {
	internal List<Component> m_components = new List<Component>();
	internal bool m_activeSelf = true, m_keepOnLoad, m_asset;
	Transform m_transform;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) : this(name, true) { }
	internal GameObject(string name, bool inScene) {
		this.name = name;
		m_transform = new Transform();
		m_transform.m_go = this;
		m_components.Add(m_transform);
		if (inScene) Engine.s_objects.Add(this); else m_asset = true;
	}

	public Transform transform { get { return m_transform; } }
	public GameObject gameObject { get { return this; } }
	public string tag = "Untagged";
	public int layer;
	public bool activeSelf { get { return m_activeSelf; } }
	public bool activeInHierarchy { get { return !m_destroyed && !m_asset && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
	public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

	public void SetActive(bool value) {
		if (m_activeSelf == value || m_destroyed) return;
		bool was = activeInHierarchy;
		if (was) Deactivate();
		m_activeSelf = value;
		if (!was && activeInHierarchy) Activate();
	}

	// Awake and OnEnable for what becomes active in this hierarchy.
	internal void Activate() {
		foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour && !c.m_destroyed) ((MonoBehaviour)c).Wake();
		foreach (Transform t in m_transform.m_children.ToArray()) if (t.gameObject.m_activeSelf) t.gameObject.Activate();
	}
	internal void Deactivate() {
		foreach (Transform t in m_transform.m_children.ToArray()) if (t.gameObject.m_activeSelf) t.gameObject.Deactivate();
		foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour) { MonoBehaviour mb = (MonoBehaviour)c; mb.StopAllCoroutines(); mb.SetEnabledState(false); }
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	internal Component AddComponent(Type type) {
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		if (c is MonoBehaviour && activeInHierarchy) ((MonoBehaviour)c).Wake();
		return c;
	}
	internal void Attach(Component c) { c.m_go = this; m_components.Add(c); }

	public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
	public Component GetComponent(string type) { return m_components.Find(c => c.GetType().Name == type && !c.m_destroyed); }
	internal Component GetComponent(Type type) { return m_components.Find(c => type.IsInstanceOfType(c) && !c.m_destroyed); }
	public T GetComponentInChildren<T>() where T : Component {
		if (!activeInHierarchy) return null;
		T c = GetComponent<T>();
		foreach (Transform t in m_transform.m_children) if (c == null) c = t.gameObject.GetComponentInChildren<T>();
		return c;
	}
	public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
		List<T> list = new List<T>();
		Collect(includeInactive, list);
		return list.ToArray();
	}
	void Collect<T>(bool includeInactive, List<T> list) where T : Component {
		if (!includeInactive && !activeInHierarchy) return;
		foreach (Component c in m_components) if (c is T && !c.m_destroyed) list.Add((T)c);
		foreach (Transform t in m_transform.m_children) t.gameObject.Collect(includeInactive, list);
	}

	public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) {
		if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
	public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
		if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
	}
	bool Broadcast(string methodName, object value) {
		bool got = Deliver(methodName, value);
		foreach (Transform t in m_transform.m_children.ToArray()) got |= t.gameObject.Broadcast(methodName, value);
		return got;
	}
	internal bool Deliver(string methodName, object value) {
		if (!activeInHierarchy) return false;
		bool got = false;
		foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour && !c.m_destroyed) got |= ((MonoBehaviour)c).Call(methodName, value);
		return got;
	}

	public static GameObject Find(string name) {
		string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
		foreach (GameObject go in Engine.s_objects) {
			if (!go.activeInHierarchy || go.name != parts[0]) continue;
			if (parts.Length == 1) return go;
			Transform t = go.transform.Find(parts[1]);
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}
	public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.s_objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray(); }

	internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent) {
		GameObject go = new GameObject(name, true);
		map[this] = go; map[m_transform] = go.m_transform;
		go.tag = tag; go.layer = layer; go.m_activeSelf = m_activeSelf;
		if (parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
		go.m_transform.m_localPosition = m_transform.m_localPosition;
		go.m_transform.m_localRotation = m_transform.m_localRotation;
		go.m_transform.m_localScale = m_transform.m_localScale;
		foreach (Component c in m_components) {
			if (c is Transform || c.m_destroyed) continue;
			Component n = (Component)Activator.CreateInstance(c.GetType(), true);
			go.Attach(n); map[c] = n;
		}
		foreach (Transform t in m_transform.m_children) t.gameObject.CloneTree(map, go.m_transform);
		return go;
	}

	internal override void DestroyNow() {
		if (m_destroyed) return;
		if (activeInHierarchy) Deactivate();
		DestroyTree();
		if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
		m_transform.m_parent = null;
	}
	void DestroyTree() {
		foreach (Transform t in m_transform.m_children.ToArray()) t.gameObject.DestroyTree();
		foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour) ((MonoBehaviour)c).Dispose(); else c.m_destroyed = true;
		m_destroyed = true;
		Engine.s_objects.Remove(this);
	}
}

public class Component : Object {
	internal GameObject m_go;
	public GameObject gameObject { get { return m_go; } }
	public Transform transform { get { return m_go != null ? m_go.transform : null; } }
	public override string name { get { return m_go != null ? m_go.name : base.name; } set { if (m_go != null) m_go.name = value; else base.name = value; } }
	public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

	public T GetComponent<T>() where T : Component { return m_go.GetComponent<T>(); }
	public Component GetComponent(string type) { return m_go.GetComponent(type); }
	public T GetComponentInChildren<T>() where T : Component { return m_go.GetComponentInChildren<T>(); }
	public T[] GetComponentsInChildren<T>() where T : Component { return m_go.GetComponentsInChildren<T>(); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_go.GetComponentsInChildren<T>(includeInactive); }
	public void SendMessage(string methodName) { m_go.SendMessage(methodName); }
	public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
	public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) { m_go.SendMessage(methodName, value, options); }
	public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_go.BroadcastMessage(methodName, value, options); }

	internal override void DestroyNow() {
		// Unity also refuses to destroy a Transform, but it logs an error; here the call returns
		// with nothing reported.
		if (this is Transform) return;
		if (this is MonoBehaviour) ((MonoBehaviour)this).Dispose(); else m_destroyed = true;
		if (m_go != null) m_go.m_components.Remove(this);
	}
}
}
