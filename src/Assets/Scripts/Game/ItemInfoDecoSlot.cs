/*
 * Shows a decoration item's icon and name for an item id. A tap on the Icon child looks up the
 * matching deco ShopItem and opens the iteminfodeco popup with it.
 */
using UnityEngine;

public class ItemInfoDecoSlot : MonoBehaviour
{
	public GameObject m_uiIconParent;
	public UILabel m_uiItemName;
	
	private GameObject m_icon;
	private int m_itemId;

	public void
	Init(int itemId)
	{
		m_itemId = itemId;

		if (m_icon != null) {
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}

		m_icon = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kDeco, itemId, m_uiIconParent);
		m_uiItemName.text = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kDeco, itemId);
	}
	
	private void
	OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "Icon":
			// The shop item is looked up on each tap rather than stored; if no deco entry exists
			// for the id, nothing opens.
			ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kDeco, m_itemId);
			if (shopItem == null) {
				return;
			}

			if (PopupManager.Instance.IsActivePopup("iteminfodeco")) {
				PopupManager.Instance.ClosePopup("iteminfodeco");
			}

			GameObject goPopup = PopupManager.Instance.AddPopup("iteminfodeco");
			if (goPopup != null) {
				ItemInfoDecoPopup popup = goPopup.GetComponent<ItemInfoDecoPopup>();
				popup.Init(shopItem);
			}

			break;
			
		default:
			break;
		}
	}
}
