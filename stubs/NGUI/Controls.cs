// Replacement of the NGUI toolkit: controls (UIButtonMessage, UIImageButton, UIInput, UISlider, UISpriteAnimation).
// Input reaches them as the messages NGUI sends (OnClick, OnPress).
using System.Collections.Generic;
using UnityEngine;

// On click, sends functionName with its own game object to the target (its own game object when none).
public class UIButtonMessage : MonoBehaviour {
	public static AudioClip audioClipDefault;

	public GameObject target;
	public string functionName;

	void OnClick() {
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;

	void OnEnable() { if (target != null) target.spriteName = normalSprite; }
	void OnPress(bool pressed) { if (target != null) target.spriteName = pressed ? pressedSprite : normalSprite; }
}

public class UIInput : MonoBehaviour {
	public UILabel label;
	[SerializeField] string m_text = "";
	[SerializeField] string m_defaultText = "";

	public string text {
		get { return m_text; }
		set { m_text = value ?? ""; UpdateLabel(); }
	}

	public string defaultText {
		get { return m_defaultText; }
		set { m_defaultText = value ?? ""; UpdateLabel(); }
	}

	void UpdateLabel() {
		if (label != null) label.text = (m_text.Length == 0) ? m_defaultText : m_text;
	}
}

// The foreground shows the value: a filled sprite by its fill, anything else by its scale.
public class UISlider : MonoBehaviour {
	public enum Direction { Horizontal, Vertical }

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	[SerializeField] float m_value = 1f;
	bool m_sized = false;
	Vector3 m_fullSize;

	public float sliderValue {
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); UpdateForeground(); }
	}

	void Start() { UpdateForeground(); }

	void UpdateForeground() {
		if (foreground == null) return;
		UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
		if (filled != null) { filled.fillAmount = m_value; return; }
		if (!m_sized) { m_sized = true; m_fullSize = foreground.localScale; }
		Vector3 s = m_fullSize;
		if (direction == Direction.Horizontal) s.x *= m_value; else s.y *= m_value;
		foreground.localScale = s;
	}
}

// Plays the atlas sprites whose names start with namePrefix, in name order.
public class UISpriteAnimation : MonoBehaviour {
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite m_sprite;
	List<string> m_names = new List<string>();
	int m_index = 0;
	float m_delta = 0f;

	void Start() {
		m_sprite = GetComponent<UISprite>();
		if (m_sprite == null || m_sprite.atlas == null) return;
		UIAtlas atlas = m_sprite.atlas;
		while (atlas.replacement != null) atlas = atlas.replacement;
		foreach (UIAtlas.Sprite sp in atlas.spriteList) {
			if (string.IsNullOrEmpty(namePrefix) || sp.name.StartsWith(namePrefix)) m_names.Add(sp.name);
		}
		m_names.Sort(System.StringComparer.Ordinal);
	}

	void Update() {
		if (m_names.Count < 2 || framesPerSecond <= 0) return;
		m_delta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (m_delta >= rate) {
			m_delta -= rate;
			if (++m_index >= m_names.Count) {
				if (!loop) { m_index = m_names.Count - 1; enabled = false; return; }
				m_index = 0;
			}
			m_sprite.spriteName = m_names[m_index];
			m_sprite.MakePixelPerfect();
		}
	}
}
