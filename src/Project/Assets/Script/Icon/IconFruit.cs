/*
 * Sets a fruit sprite from the raw id, e.g. 4 gives "fruitIcon_004", at native size.
 */
using UnityEngine;

public class IconFruit : IconBase
{
	public UISprite m_uiIcon;

	public override void Init(Const.ItemCategory category, int itemId)
	{
		m_uiIcon.spriteName = string.Format("fruitIcon_{0:000}", itemId);
		m_uiIcon.MakePixelPerfect();
	}
}
