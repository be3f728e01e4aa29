/*
 * One slot in the boost-item selection popup: either an unopened random box priced from the shop,
 * or an opened boost item with a fixed price, name and description. A tap checks gold left after
 * the popup's current selection, then asks for Yes/No confirmation. Yes starts the popup's
 * purchase coroutine.
 */
using UnityEngine;

public class RandomBoxSlot : MonoBehaviour
{
	public SelectBoostItemPopup m_popup;
	public GameObject m_uiBefore;
	public UILabel m_uiBeforePrice;
	public GameObject m_uiAfter;
	public UILabel m_uiAfterPrice;
	public UILabel m_uiAfterName;
	public UILabel m_uiAfterDescription;

	private Const.BoostItemType m_itemType;
	private int m_price;
	
	public void
	InitUI(ShopItem shopItem, Const.BoostItemType itemType)
	{
		m_itemType = itemType;

		// Types strictly between kNone and kMax use the fixed price; any other type changes no UI
		// and keeps the previous m_price.
		if (m_itemType == Const.BoostItemType.kRandomBox) {
			m_price = (int)shopItem.ShopPrice;
			
			m_uiBefore.SetActive(true);
			m_uiAfter.SetActive(false);

			m_uiBeforePrice.text = string.Format("{0:#,###}", m_price);
		}
		else if (m_itemType > Const.BoostItemType.kNone &&
		         m_itemType < Const.BoostItemType.kMax) {
			m_price = 1200;
			
			m_uiBefore.SetActive(false);
			m_uiAfter.SetActive(true);

			m_uiAfterPrice.text = string.Format("{0:#,###}", m_price);
			m_uiAfterName.text = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kBoostItem, (int)itemType);
			m_uiAfterDescription.text = ItemCategoryInfo.Instance.GetItemDescription(Const.ItemCategory.kBoostItem, (int)itemType);
		}
	}

	private void
	OnBtRandomBoxSlot(GameObject go)
	{
		// Available gold is the player's gold minus SumPrice; for example, 5000 gold with 3000
		// selected leaves 2000, enough for 1200 but not for 2500.
		int currentGold = PlayerInfo.Instance.Gold - m_popup.SumPrice();
		
		if (currentGold < m_price) {
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if (lobbyScene != null) {
				lobbyScene.AddPopupNotEnoughGold();
			}
			
			return;
		}
		
		string title = ResourceManager.Instance.GetString("ui_purchase_title");
		string msg = ResourceManager.Instance.GetString("ui_purchase_msg");
		
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnPurchase", false);
	}
	
	private void
	OnReturnPurchase(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			m_popup.StartCoroutine("PurchaseBoostItem", 99);
			break;
			
		case Notice.Return.kNo:
		default:
			break;
		}
	}
}
