/*
 * One entry in the decoration list. It shows the item's icon plus an owned or not-owned marker,
 * and opens the item info popup when clicked. It keeps a reference to the ShopItem and polls its
 * Owned flag every frame, so the marker updates when ownership changes elsewhere, for example
 * after a purchase in that popup.
 */
using UnityEngine;

public class DecoListSlot : MonoBehaviour {

	public GameObject m_uiIconParent = null;
	public GameObject m_uiHave = null;
	public GameObject m_uiNoHave = null;

	private GameObject m_icon = null;
	private ShopItem m_shopItem = null;
	private bool m_owned = false;

	public void Init(ShopItem shopItem)
	{
		m_shopItem = shopItem;
		m_owned = shopItem.Owned;

		if (m_icon != null)
		{
			// Hidden before the immediate destroy so the old icon is off screen before the new one
			// loads into the same parent.
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}
		m_icon = ItemCategoryInfo.Instance.LoadIcon(shopItem.Category, shopItem.ItemId, m_uiIconParent);

		if (shopItem.Owned)
		{
			m_uiHave.SetActive(true);
			m_uiNoHave.SetActive(false);
		}
		else
		{
			m_uiHave.SetActive(false);
			m_uiNoHave.SetActive(true);
		}
	}

	void OnBtDecoListSlot(GameObject go)
	{
		if (m_shopItem == null)
			return;

		GameObject popup = PopupManager.Instance.AddPopup("iteminfodeco");
		if (popup != null)
		{
			ItemInfoDecoPopup itemInfoDecoPopup = popup.GetComponent<ItemInfoDecoPopup>();
			itemInfoDecoPopup.Init(m_shopItem);
		}
	}

	void Update()
	{
		// Compares with the last seen value so the markers are only rewritten when ownership
		// actually flips.
		if (m_owned != m_shopItem.Owned)
		{
			m_owned = m_shopItem.Owned;

			if (m_owned)
			{
				m_uiHave.SetActive(true);
				m_uiNoHave.SetActive(false);
			}
			else
			{
				m_uiHave.SetActive(false);
				m_uiNoHave.SetActive(true);
			}
		}
	}
}
