/*
 * Sets a character-head sprite from the shop item's id, falling back to "characterHead_001" when
 * no item matches.
 */
using UnityEngine;

public class IconCharacterHead : IconBase
{
	public UISprite m_uiIcon;

	public override void Init(Const.ItemCategory category, int itemId)
	{
		ShopItem itemData = ShopItemInfo.Instance.GetItem(category, itemId);
		if(itemData == null)
		{ 
			m_uiIcon.spriteName = string.Format("characterHead_{0:000}", 1);
			return;
		}

		m_uiIcon.spriteName = string.Format("characterHead_{0:000}", itemData.ItemId);
	}
}
