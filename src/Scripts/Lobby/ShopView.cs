/*
 * Shows a shop item's icon, name and description, and removes the previous item's icon before
 * loading a new one.
 */
using UnityEngine;

public class ShopView : MonoBehaviour
{
	public GameObject m_uiIconParent;
	public UILabel m_uiName;
	public UILabel m_uiDescription;

	private GameObject m_icon;

	public void InitUI(ShopSlot slot)
	{
		SetItem(slot.ShopItem);
	}

	protected void SetItem(ShopItem item)
	{
		if (m_icon)
		{
			// The old icon is removed first, so only one icon sits under m_uiIconParent.
			NGUITools.DestroyImmediate(m_icon);
		}
		m_icon = ItemCategoryInfo.Instance.LoadIconShopView(item.Category, item.ItemId, m_uiIconParent);

		m_uiName.text = ItemCategoryInfo.Instance.GetShopItemName(item.Category, item.ItemId);
		m_uiDescription.text = ItemCategoryInfo.Instance.GetItemDescription(item.Category, item.ItemId);
	}
}
