// Replacement of the NGUI toolkit: UITweener and the tweens (position, scale, rotation, alpha, color) and SpringPanel.
// They run in Update over the engine's frames (Time.deltaTime, or the frame itself where they ignore the time scale) and
// call their finish callbacks.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;	// as NGUI's: a tween runs on while the game is paused (Time.timeScale 0)
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool m_started = false;
	float m_wait = 0f;
	float m_factor = 0f;
	float m_direction = 1f;

	float amountPerDelta { get { return m_direction * ((duration > 0f) ? 1f / duration : 1000f); } }

	void Start() { Update(); }

	void Update() {
		float delta = ignoreTimeScale ? Engine.frameStep : Time.deltaTime;
		if (!m_started) { m_started = true; m_wait = delay; delta = 0f; }
		if (m_wait > 0f) { m_wait -= delta; if (m_wait > 0f) return; delta = -m_wait; m_wait = 0f; }

		m_factor += amountPerDelta * delta;
		if (style == Style.Loop) {
			if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
		} else if (style == Style.PingPong) {
			if (m_factor > 1f) { m_factor = 1f - (m_factor - Mathf.Floor(m_factor)); m_direction = -m_direction; }
			else if (m_factor < 0f) { m_factor = -m_factor; m_factor -= Mathf.Floor(m_factor); m_direction = -m_direction; }
		}

		if (style == Style.Once && (m_factor > 1f || m_factor < 0f)) {
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) {
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			if ((m_factor == 1f && m_direction > 0f) || (m_factor == 0f && m_direction < 0f)) enabled = false;
		} else {
			Sample(m_factor, false);
		}
	}

	public void Sample(float factor, bool isFinished) {
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(val, isFinished);
	}

	public void Play(bool forward) {
		m_direction = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction, waiting out the delay again.
	public void Reset() {
		m_started = false;
		m_factor = (m_direction < 0f) ? 1f : 0f;
		Sample(m_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Unlike NGUI's Begin, which sets eventReceiver and callWhenFinished to null, this one keeps
	/// the values an earlier tween left on the component.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.m_started = false;
		comp.duration = duration;
		comp.m_factor = 0f;
		comp.m_direction = 1f;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	public Vector3 position {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation {
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}
}

// Alpha of the widget on the same object, else of its panel.
public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	public float alpha {
		get {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return (p != null) ? p.alpha : 0f;
		}
		set {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.alpha = value; return; }
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
}

public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color {
		get { UIWidget w = GetComponent<UIWidget>(); return (w != null) ? w.color : Color.black; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }
}

// Moves a panel to a target local position a step per frame, shifting its clip range to match.
public class SpringPanel : MonoBehaviour {
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update() {
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
		if ((after - target).magnitude < 0.01f) { after = target; enabled = false; }
		UIDraggablePanel.Shift(gameObject, after - before);
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
