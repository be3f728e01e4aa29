// Stand-in for the Unity engine: Camera, with plain orthographic conversions between screen, viewport and world
// (the camera's own scale does not change what it sees, as in Unity).
namespace UnityEngine {

/// <summary>
/// Every camera here is orthographic over the whole screen; Unity's perspective projection and
/// viewport rect are not modelled.
/// </summary>
public class Camera : Behaviour {
	public float orthographicSize = 1;

	public static Camera main {
		get {
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) { Camera c = go.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
			return null;
		}
	}

	Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
	float aspect { get { return pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1; } }

	public Vector3 ViewportToWorldPoint(Vector3 v) {
		Vector3 s = transform.lossyScale;
		return transform.TransformPoint(new Vector3((v.x * 2 - 1) * orthographicSize * aspect / s.x, (v.y * 2 - 1) * orthographicSize / s.y, v.z / s.z));
	}
	public Vector3 WorldToViewportPoint(Vector3 w) {
		Vector3 l = Vector3.Scale(transform.InverseTransformPoint(w), transform.lossyScale);
		return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
	}
	public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
	public Vector3 ScreenToWorldPoint(Vector3 p) { Rect r = pixelRect; return ViewportToWorldPoint(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z)); }
	public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
}
}
