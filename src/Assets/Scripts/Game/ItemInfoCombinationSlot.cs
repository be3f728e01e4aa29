/*
 * Fills an item-info combination row from a ShopItem. The icon goes under a character-specific or
 * general parent, the title string is picked by category, and the item name and given skill
 * description are shown. A tap on the child named Icon opens the iteminfo02 popup for the stored
 * item.
 */
using UnityEngine;

public class ItemInfoCombinationSlot : MonoBehaviour
{
	public GameObject m_uiIconParent;
	public GameObject m_uiIconCharacterParent;
	public UILabel m_uiTitle;
	public UILabel m_uiItemName;
	public UILabel m_uiSkillDescription;

	private GameObject m_icon;
	private ShopItem m_shopItem;

	public void
	Init(ShopItem shopItem, string skillDescription)
	{
		m_shopItem = shopItem;

		// The old icon is deactivated and destroyed before the new one loads, so re-initialising
		// does not stack icons.
		if (m_icon != null) {
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}
		
		if (shopItem.Category == Const.ItemCategory.kCharacter) {
			m_icon = ItemCategoryInfo.Instance.LoadIcon(shopItem.Category, shopItem.ItemId, m_uiIconCharacterParent);
		}
		else {
			m_icon = ItemCategoryInfo.Instance.LoadIcon(shopItem.Category, shopItem.ItemId, m_uiIconParent);
		}

		if (shopItem.Category == Const.ItemCategory.kCharacter) {
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfocombination_character");
		}
		else if (shopItem.Category == Const.ItemCategory.kPet) {
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfocombination_pet");
		}
		else {
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfocombination");
		}
		m_uiItemName.text = ItemCategoryInfo.Instance.GetItemName(shopItem.Category, shopItem.ItemId);
		m_uiSkillDescription.text = skillDescription;
	}

	private void
	OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "Icon":
			if (m_shopItem == null) {
				return;
			}

			// An open iteminfo02 popup is closed first so the new one shows this slot's item.
			if (PopupManager.Instance.IsActivePopup("iteminfo02")) {
				PopupManager.Instance.ClosePopup("iteminfo02");
			}

			GameObject goPopup = PopupManager.Instance.AddPopup("iteminfo02");
			if (goPopup != null) {
				ItemInfoPopup popup = goPopup.GetComponent<ItemInfoPopup>();
				popup.Init(m_shopItem);
			}

			break;

		default:
			break;
		}
	}
}
