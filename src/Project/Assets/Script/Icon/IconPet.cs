/*
 * Shows a pet sprite with an owned alpha, a charge fill and an optional colour blink. The base
 * sprite repeats the pet image and is visible beneath it only while the charge is below full.
 */
using UnityEngine;

public class IconPet : IconBase
{
	public UISprite m_uiIcon;
	public TweenColor m_uiTween;

	// 충전된 모습을 표시하기 위한 Sprite
	public UISprite m_uiIconBase;

	private Color m_color;

	private bool m_owned = true;

	private void Awake()
	{
		// Keeps the starting colour so SetBlink(false) can undo any tint the TweenColor left
		// behind.
		m_color = m_uiIcon.color;
		m_uiTween.enabled = false;

		m_uiIconBase.gameObject.SetActive(false);
	}

	public override void Init(Const.ItemCategory category, int itemId)
	{
		ShopItem itemData = ShopItemInfo.Instance.GetItem(category, itemId);
		if(itemData == null)
		{
			return;
		}

		m_uiIcon.spriteName = string.Format("pet_{0:000}", itemData.ItemId);
		m_uiIconBase.spriteName = string.Format("pet_{0:000}", itemData.ItemId);
		
		SetIcon();
	}

	public void SetChargeFilled(float filled)
	{
		m_uiIconBase.gameObject.SetActive(true);
		m_uiIcon.fillAmount = filled;

		// Only exactly 1.0 hides the base; e.g. 0.999 keeps it shown under the partly filled icon.
		if(filled == 1.0f)
		{
			m_uiIconBase.gameObject.SetActive(false);
		}
	}

	private void SetIcon()
	{
		if(m_owned)
		{
			m_uiIcon.alpha = 1.0f;
		}
		else
		{
			m_uiIcon.alpha = 0.5f;
		}
	}

	public void SetOwned(bool owned)
	{
		m_owned = owned;
		SetIcon();
	}

	public void SetBlink(bool enable)
	{
		if(enable)
		{
			m_uiTween.enabled = true;
		}
		else
		{
			m_uiTween.enabled = false;
			m_uiIcon.color = m_color;
		}
	}
	
	public bool IsBlink()
	{
		return m_uiTween.enabled;
	}
}
