// Replacement of the NGUI toolkit: widgets (UIWidget, UILabel, UISprite, UIFilledSprite, UITexture),
// their resources (UIAtlas, UIFont) and UIPanel, UIRoot. They keep what the scripts set and read.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing is drawn or batched here, unlike NGUI: widgets, panels and fonts only store what scripts
/// set, so colour, fill amount and clip range change no output.
/// </summary>
public class UIWidget : MonoBehaviour {
	[SerializeField] Color m_color = Color.white;

	public Color color {
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha {
		get { return m_color.a; }
		set { Color c = m_color; c.a = value; m_color = c; }
	}

	// The widget's size is its scale, as in NGUI 2.
	public virtual void MakePixelPerfect() {
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}
}

public class UIFont : MonoBehaviour {
	public int size = 16;
}

public class UIAtlas : MonoBehaviour {
	[System.Serializable]
	public class Sprite {
		public string name = "";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();
	[SerializeField] UIAtlas m_replacement;

	// A reference atlas hands everything on to its replacement.
	public UIAtlas replacement {
		get { return m_replacement; }
		set { m_replacement = (value == this) ? null : value; }
	}

	public Sprite GetSprite(string name) {
		if (m_replacement != null) return m_replacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i) {
			if (spriteList[i].name == name) return spriteList[i];
		}
		return null;
	}
}

public class UILabel : UIWidget {
	public UIFont font;
	[SerializeField] string m_text = "";

	public string text {
		get { return m_text; }
		set { if (value != null) m_text = value; }
	}

	// Printed size in units of the font size: narrow glyphs half an em, wide ones a full em.
	public Vector2 relativeSize {
		// NGUI measures printed text with the font's glyphs, but no font is consulted here, so
		// "ab\ncde" gives (1.5, 2) whatever font is set.
		get {
			string[] lines = m_text.Split('\n');
			float width = 0f;
			for (int i = 0; i < lines.Length; ++i) {
				float w = 0f;
				foreach (char c in lines[i]) w += (c < 0x1100) ? 0.5f : 1f;
				width = Mathf.Max(width, w);
			}
			return new Vector2(width, lines.Length);
		}
	}
}

public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName;
	[SerializeField] float m_fillAmount = 1f;

	public float fillAmount {
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}

	public UIAtlas.Sprite GetAtlasSprite() {
		return (atlas != null) ? atlas.GetSprite(spriteName) : null;
	}

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp == null) return;
		transform.localScale = new Vector3(Mathf.Round(sp.outer.width), Mathf.Round(sp.outer.height), 1f);
	}
}

public class UIFilledSprite : UISprite {
}

public class UITexture : UIWidget {
	[SerializeField] Material m_material;
	[SerializeField] Texture m_texture;

	public Material material {
		get { return m_material; }
		set { m_material = value; }
	}

	public Texture mainTexture {
		get { return (m_material != null && m_material.mainTexture != null) ? m_material.mainTexture : m_texture; }
		set { m_texture = value; if (m_material != null) m_material.mainTexture = value; }
	}

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		transform.localScale = new Vector3(tex.width, tex.height, 1f);
	}
}

public class UIPanel : MonoBehaviour {
	public Vector4 clipRange = Vector4.zero;
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour {
	static List<UIRoot> m_roots = new List<UIRoot>();

	void OnEnable() { m_roots.Add(this); }
	void OnDisable() { m_roots.Remove(this); }

	public static void Broadcast(string funcName, object param) {
		for (int i = 0; i < m_roots.Count; ++i) {
			if (m_roots[i] != null) m_roots[i].BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}
