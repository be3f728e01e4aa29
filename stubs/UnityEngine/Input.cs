// Stand-in for the Unity engine: Input. Nothing is pressed unless a caller (host or test) sets the public state.
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode { None = 0, Escape = 27 }

public struct Touch {
	public Vector2 position { get; set; }
}

public static class Input {
	// Settable state: keys pressed this frame (cleared after each frame), mouse buttons held, mouse position, touches.
	public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	public static readonly bool[] mouseButtons = new bool[3];
	public static Touch[] touches = new Touch[0];
	public static Vector3 mousePosition { get; set; }

	public static int touchCount { get { return touches.Length; } }
	public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	public static bool GetMouseButton(int button) { return mouseButtons[button]; }

	internal static void EndFrame() { keysDown.Clear(); }
	internal static void Clear() { keysDown.Clear(); touches = new Touch[0]; mousePosition = Vector3.zero; for (int i = 0; i < 3; i++) mouseButtons[i] = false; }
}
}
