/*
 * Shows a cape sprite for the shop item found by category and id, resized to native size and drawn
 * at half alpha after SetOwned(false).
 */
using UnityEngine;

public class IconCape : IconBase
{
	public UISprite m_uiIcon;

	private int m_itemId;
	private bool m_owned = true;

	public override void Init(Const.ItemCategory category, int itemId)
	{
		ShopItem itemData = ShopItemInfo.Instance.GetItem(category, itemId);
		if(itemData == null)
		{ 
			return;
		}

		m_itemId = itemData.ItemId;
		SetIcon();
	}
	
	private void SetIcon()
	{
		// An id of zero, as before any successful Init, skips drawing, but the owned flag is kept
		// and applied by the next Init.
		if(m_itemId == 0)
		{
			return;
		}

		m_uiIcon.spriteName = string.Format("cape_{0:000}", m_itemId);
		m_uiIcon.MakePixelPerfect();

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
}
