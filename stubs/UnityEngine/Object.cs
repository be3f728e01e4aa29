// Stand-in for the Unity engine: Object (lifetime, Instantiate, Destroy, Find) and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

/// <summary>
/// Mimics Unity's Object: equality treats destroyed objects as null, Destroy queues objects on
/// Engine.s_destroys, and Instantiate clones a game object tree and copies its serialized fields by
/// reflection.
/// </summary>
public class Object {
	static int s_nextId;
	internal bool m_destroyed;
	int m_id = ++s_nextId;
	string m_name = "";

	public virtual string name { get { return m_name; } set { m_name = value; } }
	public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	public override bool Equals(object o) { return this == o as Object; }
	public override int GetHashCode() { return m_id; }

	static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
	public static bool operator ==(Object a, Object b) {
		if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
		return ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return Alive(o); }

	public static Object Instantiate(Object original) { return Clone(original); }

	public static void Destroy(Object obj) { Destroy(obj, 0); }
	public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
	public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }
	/// <summary>
	/// The flag is ignored here, so assets are destroyed like anything else, unlike Unity, which
	/// refuses to destroy an asset unless the flag is true.
	/// </summary>
	public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
	public static void DontDestroyOnLoad(Object obj) {
		GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
		if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
	}

	public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
	public static Object[] FindObjectsOfType(Type type) {
		List<Object> list = new List<Object>();
		foreach (GameObject go in Engine.s_objects.ToArray()) {
			if (!go.activeInHierarchy) continue;
			if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
			foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
		}
		return list.ToArray();
	}

	internal virtual void DestroyNow() { m_destroyed = true; }

	// Instantiate: clone the game object hierarchy, copy what Unity serializes, remap references inside the clone.
	static Object Clone(Object original) {
		if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
		if (go == null) {
			// An original that is not a game object or component is copied with MemberwiseClone,
			// so non-serialized fields keep their values, unlike Unity, which copies only
			// serialized data.
			Object copy = (Object)original.MemberwiseClone();
			copy.m_id = ++s_nextId; copy.name = original.name + "(Clone)";
			return copy;
		}
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject root = go.CloneTree(map, null);
		foreach (KeyValuePair<Object, Object> p in map) {
			if (p.Key is Behaviour) ((Behaviour)p.Value).m_enabled = ((Behaviour)p.Key).m_enabled;
			if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, p.Key.GetType().Assembly == typeof(Object).Assembly, 0);
		}
		root.name = go.name + "(Clone)";
		root.transform.position = go.transform.position; root.transform.rotation = go.transform.rotation;
		if (root.activeInHierarchy) root.Activate();
		return map[original];
	}

	static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all, int depth) {
		for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, all, depth));
			}
		}
	}

	static bool Serializable(Type t) {
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
		if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
		return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
	}

	static object CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth) {
		if (v == null) return null;
		if (v is Object) { Object c; return map.TryGetValue((Object)v, out c) ? c : v; }
		Type t = v.GetType();
		if (t.IsValueType || v is string || depth > 7) return v;
		if (v is Array) {
			Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, all, depth + 1), i);
			return n;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			IList l = (IList)Activator.CreateInstance(t);
			foreach (object o in (IList)v) l.Add(CopyValue(o, map, all, depth + 1));
			return l;
		}
		if (!all && t.IsDefined(typeof(SerializableAttribute), false)) {
			object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, map, false, depth + 1);
			return n;
		}
		return v;
	}
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
