/*
 * Shows a pet in a list from a ShopItem: name, short skill name, grade mark and icon. The have and
 * no-have markers are kept in step with the item's Owned flag by Update. Tapping the slot opens
 * the iteminfo popup for that item.
 */
using UnityEngine;

public class PetListSlot : MonoBehaviour
{
	public UILabel m_uiName;
	public UILabel m_uiSkill;
	public GameObject m_uiIconParent;
	public GameObject m_uiHave;
	public GameObject m_uiNoHave;
	public UISprite m_uiGradeIcon;
	private GameObject m_icon;

	private ShopItem m_shopItem;

	private bool m_owned;

	public void
	Init(ShopItem shopItem)
	{
		m_shopItem = shopItem;
		// m_owned caches the ownership last drawn, so Update toggles the markers only when
		// ShopItem.Owned changes.
		m_owned = shopItem.Owned;

		m_uiName.text = shopItem.Name;

		ItemInfo itemInfo = ItemCategoryInfo.Instance.GetItemInfo(shopItem.Category, shopItem.ItemId);
		if (itemInfo != null) {
			m_uiSkill.text = itemInfo.GetSkillShortName();
		}

		// Grades S to C map to classMark_001 through _004; any other grade leaves the sprite as it
		// was.
		switch((Const.GradeType)shopItem.Grade)
		{
		case Const.GradeType.kGradeS:
			m_uiGradeIcon.spriteName = "classMark_001";
			break;
			
		case Const.GradeType.kGradeA:
			m_uiGradeIcon.spriteName = "classMark_002";
			break;

		case Const.GradeType.kGradeB:
			m_uiGradeIcon.spriteName = "classMark_003";
			break;

		case Const.GradeType.kGradeC:
			m_uiGradeIcon.spriteName = "classMark_004";
			break;

		default:
			break;
		}

		if (m_icon != null) {
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}

		m_icon = ItemCategoryInfo.Instance.LoadIcon(shopItem.Category, shopItem.ItemId, m_uiIconParent);

		if (shopItem.Owned) {
			m_uiHave.SetActive(true);
			m_uiNoHave.SetActive(false);
		}
		else {
			m_uiHave.SetActive(false);
			m_uiNoHave.SetActive(true);
		}
	}
	
	private void
	Update()
	{
		// Reads m_shopItem every frame, so Init must have run first.
		if (m_owned != m_shopItem.Owned) {
			m_owned = m_shopItem.Owned;

			if (m_owned) {
				m_uiHave.SetActive(true);
				m_uiNoHave.SetActive(false);
			}
			else {
				m_uiHave.SetActive(false);
				m_uiNoHave.SetActive(true);
			}
		}
	}

	private void
	OnBtPetListSlot(GameObject go)
	{
		if (m_shopItem == null) {
			return;
		}

		GameObject goPopup = PopupManager.Instance.AddPopup("iteminfo");
		if (goPopup != null) {
			ItemInfoPopup popup = goPopup.GetComponent<ItemInfoPopup>();
			popup.Init(m_shopItem);
		}
	}
}
