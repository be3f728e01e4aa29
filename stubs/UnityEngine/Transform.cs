// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum Space { World, Self }

public class Transform : Component, IEnumerable {
	internal Transform m_parent;
	internal List<Transform> m_children = new List<Transform>();
	internal Vector3 m_localPosition = Vector3.zero, m_localScale = Vector3.one;
	internal Quaternion m_localRotation = Quaternion.identity;

	// Setting the parent keeps the world position, rotation and scale, as in Unity 4.
	public Transform parent {
		get { return m_parent; }
		set {
			Transform p = value;
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			position = pos; rotation = rot;
			Vector3 ps = p != null ? p.lossyScale : Vector3.one;
			m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			bool now = gameObject.activeInHierarchy;
			if (was && !now) gameObject.Deactivate();
			else if (!was && now) gameObject.Activate();
		}
	}
	static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

	internal Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
	public int childCount { get { return m_children.Count; } }
	public Transform GetChild(int index) { return m_children[index]; }
	/// <summary>
	/// Enumerates a copy of the children, so reparenting inside the loop skips none; Unity's
	/// enumerator reads the children by index as it goes.
	/// </summary>
	public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.m_children) if (c.name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}

	public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
	public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
	public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
	public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
	public Vector3 position {
		get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
		set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
		set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	/// <summary>
	/// Internal here, as are root, TransformPoint and InverseTransformPoint, all of which Unity
	/// makes public.
	/// </summary>
	internal Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

	internal Vector3 TransformPoint(Vector3 p) {
		Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
		return m_parent == null ? v : m_parent.TransformPoint(v);
	}
	internal Vector3 InverseTransformPoint(Vector3 p) {
		if (m_parent != null) p = m_parent.InverseTransformPoint(p);
		Vector3 v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
		return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
	}

	public void Translate(Vector3 v) { Translate(v.x, v.y, v.z, Space.Self); }
	public void Translate(float x, float y, float z) { Translate(x, y, z, Space.Self); }
	public void Translate(float x, float y, float z, Space space) { Vector3 v = new Vector3(x, y, z); position += space == Space.World ? v : rotation * v; }
	public void Rotate(float x, float y, float z) { m_localRotation = m_localRotation * Quaternion.Euler(x, y, z); }
	public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }
}
}
