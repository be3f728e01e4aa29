/*
 * Sets the boost sprite from the id, e.g. 3 gives "boostItem_003"; ids 5 and up share one sprite.
 */
using UnityEngine;

public class IconBoostItem : IconBase
{
	public UISprite m_uiIcon;

	public override void Init(Const.ItemCategory category, int itemId)
	{
		if(itemId >= 5)
		{
			m_uiIcon.spriteName = "icon_028";
		}
		else
		{
			m_uiIcon.spriteName = string.Format("boostItem_{0:000}", itemId);
		}
	}
}
