/*
 * Scrolls and stacks a set of background sprites, and fades an EffectIcon's color from white to
 * black and back. Init caches the SpriteRenderer, SpriteScroll and SpriteFill of each m_uiBg
 * entry, and must run before Reset or SetScroll use those arrays. SetFadeOut and SetFadeIn record
 * the current time and switch the step. Update then derives the color from the time elapsed since
 * that switch. Fade-in returns to kPlay on its own, while fade-out stays in its step until another
 * setter is called.
 */
using UnityEngine;

public class GameBgScroll : MonoBehaviour {
	#region Define

	/// <summary>
	/// Color change per second, so a full fade takes 0.5 s. For example, 0.25 s into a fade-out
	/// gives 1 - 2 * 0.25 = 0.5 of white.
	/// </summary>
	private const float kFadeInOutColorDelta = 2f;
	#endregion


	public GameObject[] m_uiBg;
	
	private SpriteRenderer[] m_sprite;
	private SpriteScroll[] m_spriteScroll;
	private SpriteFill[] m_spriteFill;

	private SpriteChangeStep m_changeStep;
	private EffectIcon m_effectIcon;
	/// <summary>
	/// Time.time at the last SetFadeIn or SetFadeOut; both fade steps measure their progress from
	/// it.
	/// </summary>
	private float m_setStateTime;
	
	#region enum
	private enum SpriteChangeStep {
		kPlay = 0,
		kFadeOut,
		kChangeSprite,
		kFadeIn,
	}
	#endregion
	
	#region protected method

	// Use this for initialization
	public void Init () {
		// All three arrays are parallel to m_uiBg, so index i refers to the same background object
		// in each.
		m_sprite = new SpriteRenderer[m_uiBg.Length];
		m_spriteScroll = new SpriteScroll[m_uiBg.Length];
		m_spriteFill = new SpriteFill[m_uiBg.Length];
		for (int i = 0; i < m_uiBg.Length; i++) {
			m_sprite[i] = m_uiBg[i].GetComponent<SpriteRenderer>();
			m_spriteScroll[i] = m_uiBg[i].GetComponent<SpriteScroll>();
			m_spriteFill[i] = m_uiBg[i].GetComponent<SpriteFill>();
		}
		m_effectIcon = GetComponent<EffectIcon>();
	}

	public void Reset() {
		SetScroll(0f, 0f);
		for (int i = 0; i < m_uiBg.Length; i++) {
			m_spriteFill[i].Reset();
			Vector3 pos = Vector3.zero;
			// Offsets each background by its sprite rect height minus one, times its Y scale, so
			// the pieces stack with a one-unit overlap; with height 256 and scale 1, the third
			// piece (i = 2) sits at y = 510.
			pos.y += (m_sprite[i].sprite.rect.height - 1) * m_sprite[i].transform.localScale.y;
			m_uiBg[i].transform.localPosition = pos * i;
			m_spriteScroll[i].Reset();
		}
	}

	// Update is called once per frame
	private void Update() {
		// Fades are frozen while there is no game scene; elapsed time keeps counting, so the fade
		// jumps ahead when the scene returns.
		if (GameGlobalManager.Instance.GameScene == null) {
			return;
		}
		switch (m_changeStep) {
		case SpriteChangeStep.kPlay:
			break;
		case SpriteChangeStep.kFadeOut:
			float durationOut = Time.time - m_setStateTime;
			// Multiplying white scales alpha as well as RGB, so the icon darkens and turns
			// transparent together; alpha is clamped at 0 once 0.5 s have passed.
			Color colorOut = Color.white * (1.0f - kFadeInOutColorDelta * durationOut); // 0.5秒で黒色透明
			if (colorOut.a <= 0) {
				colorOut.a = 0;
			}
			m_effectIcon.SetColor(colorOut);
			break;
		case SpriteChangeStep.kChangeSprite:
			break;
		case SpriteChangeStep.kFadeIn:
			float durationIn = Time.time - m_setStateTime;
			Color colorIn = Color.white * kFadeInOutColorDelta * durationIn; // 0.5秒で黒色からフツーに
			// Once red reaches 1 (after 0.5 s), the color snaps to exact white so the equality
			// test below can end the fade and return to kPlay.
			if (colorIn.r >= 1) {
				colorIn = Color.white;
			}
			m_effectIcon.SetColor(colorIn);
			if (colorIn == Color.white) {
				m_changeStep = SpriteChangeStep.kPlay;
			}
			break;
		}
	}

	#region public method
	public void SetScroll(float x, float y) {
		for (int i = 0; i < m_spriteScroll.Length; i++) {
			m_spriteScroll[i].m_scrollX = x;
			m_spriteScroll[i].m_scrollY = y;
		}
	}
	
	public void SetFadeIn() {
		m_changeStep = SpriteChangeStep.kFadeIn;
		m_setStateTime = Time.time;
	}

	public void SetFadeOut() {
		m_changeStep = SpriteChangeStep.kFadeOut;
		m_setStateTime = Time.time;
	}
	#endregion



	#endregion
}
