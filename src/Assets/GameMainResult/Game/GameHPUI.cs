/*
 * Draws an HP bar built from blocks of 20 HP, rounded up. HP up to the base fills the main bar.
 * Any HP above the base fills a separate add-on bar that sits right after the main fill. Init
 * caches the icon's scale and the background colour, which SetBlink restores when the blink is
 * turned off. InitHP sizes the background from max HP and stores the base, so it must run before
 * SetHP is used on its own.
 */
using System;
using UnityEngine;

[Serializable]
public class GameHPUI
{
	public UISprite m_uiHPIcon;
	public UIFilledSprite m_uiHP;
	public UIFilledSprite m_uiHPAdd;
	public UISprite m_uiHPBg;

	public const int kHPAtOneBlock = 20;
	public const int kHPPixelAtOneBlock = 9;
	public const int kHPMaxScaleX = 630;//70 block
	public const int kHPMaxBlock = 70;
	public const int kHPMax = 1400;//70 block
	public const int kHPAddMaxScaleX = 90;//10 block
	public const int kHPAddMaxBlock = 10;
	public const int kHPAddMax = 200;

	public const float kHPBgAddScaleX = 58.8f;

	private float m_hpBase;

	private Vector3 m_hpBgEndPosition = Vector3.zero;

	private Vector3 m_hpIconScale = Vector3.one;

	private Color m_hpBgColor = Color.white;

	private Color kBlinkColor = new Color(255, 126, 126, 255) / 255.0f;

	public void Init()
	{
		m_uiHPIcon.spriteName = string.Format("healthIcon_{0:000}", PlayerInfo.Instance.HPLevel);
		m_uiHPIcon.MakePixelPerfect();

		m_hpIconScale = m_uiHPIcon.transform.localScale;

		m_hpBgColor = m_uiHPBg.color;
	}

	public void SetBlink(bool enable)
	{
		if (enable)
		{
			Vector3 temp = m_hpIconScale;
			temp.x *= 1.3f;
			temp.y *= 1.3f;
			m_uiHPIcon.transform.localScale = temp;

			m_uiHPIcon.color = kBlinkColor;
			m_uiHP.color = kBlinkColor;
			m_uiHPAdd.color = kBlinkColor;

			Color color = kBlinkColor;
			color.a = m_hpBgColor.a;
			m_uiHPBg.color = color;
		}
		else
		{
			m_uiHPIcon.transform.localScale = m_hpIconScale;

			m_uiHPIcon.color = Color.white;
			m_uiHP.color = Color.white;
			m_uiHPAdd.color = Color.white;
			m_uiHPBg.color = m_hpBgColor;
		}
	}

	public void InitHP(float hpMax, float hpBase)
	{
		m_hpBase = hpBase;

		Vector3 scale = m_uiHPBg.transform.localScale;
		// Background width grows in step with max HP: 1400 HP gives 630 + 58.8, and 700 HP gives
		// 315 + 58.8 = 373.8.
		scale.x = (hpMax * kHPMaxScaleX / kHPMax) + kHPBgAddScaleX;
		m_uiHPBg.transform.localScale = scale;

		SetHP(hpMax);
	}

	public void SetHP(float hp)
	{
		if (hp > m_hpBase)
		{
			// Integer ceiling division into blocks, e.g. a base of 45 gives (45+19)/20 = 3 blocks,
			// capped at 70.
			int block = ((int)(m_hpBase + kHPAtOneBlock - 1) / kHPAtOneBlock);
			if (block > kHPMaxBlock)
			{
				block = kHPMaxBlock;
			}

			int gapX = block * kHPPixelAtOneBlock;

			m_uiHP.fillAmount = (1.0f * block) / kHPMaxBlock;

			m_uiHPAdd.gameObject.SetActive(true);

			Vector3 pos = m_uiHP.transform.localPosition;
			// The add-on bar starts where the base fill ends, at 9 pixels per block, so 3 blocks
			// shift it 27.
			pos.x += gapX;
			m_uiHPAdd.transform.localPosition = pos;

			float addHp = hp - m_hpBase;

			int addBlock = ((int)(addHp + kHPAtOneBlock - 1) / kHPAtOneBlock);
			// More than 10 extra blocks (over 200 extra HP) just show the add-on bar full.
			if (addBlock > kHPAddMaxBlock)
			{
				m_uiHPAdd.fillAmount = 1.0f;
			}
			else
			{
				m_uiHPAdd.fillAmount = (1.0f * addBlock) / kHPAddMaxBlock;
			}
		}
		else
		{
			int block = ((int)(hp + kHPAtOneBlock - 1) / kHPAtOneBlock);
			m_uiHP.fillAmount = (1.0f * block) / kHPMaxBlock;

			m_uiHPAdd.gameObject.SetActive(false);
		}
	}
}
