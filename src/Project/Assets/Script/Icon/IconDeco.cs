/*
 * Shows a decoration sprite named with four digits, e.g. id 12 gives "deco_0012", plus a grade
 * badge chosen from the item's grade.
 */
using UnityEngine;

public class IconDeco : IconBase
{	
	public UISprite m_uiIcon;
	public UISprite m_uiGrade;

	public override void Init(Const.ItemCategory category, int itemId)
	{
		ShopItem itemData = ShopItemInfo.Instance.GetItem(category, itemId);
		if(itemData == null)
		{ 
			return;
		}

		m_uiIcon.spriteName = string.Format("deco_{0:0000}", itemData.ItemId);
	
		// A grade other than S, A, B or C leaves the badge sprite as it was.
		switch((Const.GradeType)itemData.Grade)
		{
			case Const.GradeType.kGradeS:
				{
					m_uiGrade.spriteName = "decoClass_S";
				}
				break;
			case Const.GradeType.kGradeA:
				{
					m_uiGrade.spriteName = "decoClass_A";
				}
				break;
			case Const.GradeType.kGradeB:
				{	
					m_uiGrade.spriteName = "decoClass_B";
				}
				break;
			case Const.GradeType.kGradeC:
				{
					m_uiGrade.spriteName = "decoClass_C";
				}
				break;
		}
	}
}
