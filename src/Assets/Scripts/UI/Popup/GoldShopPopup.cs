/*
 * Sells gold for cash through up to six fixed slots. Awake either asks the server for the gold
 * product list or reuses the list ShopItemInfo already holds, and then fills the slots sorted by
 * each item's order. m_itemIdList maps a slot index to an item id, and buttons btn_001 to btn_006
 * use it. A purchase first checks the player's cash, then asks for yes/no confirmation, and only
 * on yes posts the purchase and updates the player's info from the response.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml; 
using UnityEngine;

public class GoldShopPopup : Popup
{
	/// <summary>
	/// Matches the six purchase buttons handled in OnBtMessage.
	/// </summary>
	const int kShopAmount = 6;
	const Const.ItemCategory kCategory = Const.ItemCategory.kGold;
	public CashShopSlot[] m_shopSlot;

	/// <summary>
	/// Item ids in slot order. PurchaseItem uses its length to reject buttons whose slot was never
	/// filled.
	/// </summary>
	List<int> m_itemIdList = new List<int>();

	/// <summary>
	/// The item waiting for confirmation, or -1 when nothing is pending.
	/// </summary>
	int m_purchaseItemId = -1;

	void Awake()
	{
		for (int i=0; i<m_shopSlot.Length; ++i)
		{
			// All slots start hidden. SetItemListUI shows only the ones it fills.
			m_shopSlot[i].m_uiParent.SetActive(false);
		}

		if (!ShopItemInfo.Instance.IsInitList(kCategory))		//Gold의 ShopList를 초기화 한 적이 있니 ?
		{
			StartCoroutine("GetShopList");
		}
		else
		{
			SetItemListUI();
		}
	}

	void SetItemListUI()
	{
		Dictionary<int, ShopItem> list = ShopItemInfo.Instance.GetShopItemList(kCategory);
		List<ShopItem> shopList = new List<ShopItem>();
		foreach (KeyValuePair<int, ShopItem> pair in list)
		{
			shopList.Add(pair.Value);
		}
		// Sorts by each item's Order, so slot 0 gets the item that ShopItem.SortByOrder places
		// first.
		shopList.Sort(ShopItem.SortByOrder);		//Sort는 Key를 바꾸는 것이 아니라. 그대로가 유지된다고보

		int index = 0;
		foreach (ShopItem item in shopList)
		{
			CashShopSlot uiSlot = m_shopSlot[index];
			
			uiSlot.m_uiName.text = item.Name;
				// Uses thousands separators, so 12500 becomes "12,500". With this format a value
				// of 0 produces an empty string.
				string amountString = string.Format("{0:#,###}", item.Amount);
			uiSlot.m_uiAmount.text = amountString;
			uiSlot.m_uiAmountBg.text = amountString;
			uiSlot.m_uiPrice.text = string.Format("{0:#,###}", item.ShopPrice);
			uiSlot.m_uiParent.SetActive(true);

			m_itemIdList.Add(item.ItemId);

			++index;

			// Items beyond the sixth are not shown and get no entry in m_itemIdList.
			if (index >= kShopAmount)
			{
				break;
			}
		}
	}
	
	IEnumerator GetShopList()		//Get Gold's ItemList ?
	{
		Post message = new Post("get_shoplist_gold.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("market", NetworkManager.Instance.Market);
		
		// Clearing the cached gold list before the request means a failed request leaves it empty
		// instead of stale.
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kGold);
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				XmlNodeList nodeList = xml.SelectNodes("response/product_list/product");
				foreach (XmlNode node in nodeList)
				{
					ShopItem item = new ShopItem();
					item.Category = Const.ItemCategory.kGold;
					item.ItemId = node.GetInnerValue("itemid").ToInt();
					item.Price = node.GetInnerValue("price").ToInt();
					item.PriceBefore = node.GetInnerValue("price_before").ToInt();
					item.PriceType = 1;		// CashShop이 아니니까
					item.Amount = node.GetInnerValue("amount").ToInt();
					item.Status = node.GetInnerValue("status").ToInt();
					item.Order = node.GetInnerValue("order").ToInt();
					
					ShopItemInfo.Instance.AddItem(Const.ItemCategory.kGold, item);
				}
				
				// The slots are filled only after the server returns code 0. On any failure they
				// stay hidden.
				SetItemListUI();
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		yield return null;
	}


	public void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_close":
			ClosePopup();
			break;
		case "btn_001":
			PurchaseItem(0);
			break;
		case "btn_002":
			PurchaseItem(1);
			break;
		case "btn_003":
			PurchaseItem(2);
			break;
		case "btn_004":
			PurchaseItem(3);
			break;
		case "btn_005":
			PurchaseItem(4);
			break;
		case "btn_006":
			PurchaseItem(5);
			break;
		default:
			break;
		}
	}
	
	void PurchaseItem(int index)
	{
		// Rejects slots that were not filled, for example btn_006 when the server returned only
		// five products.
		if (index < 0 || index >= m_itemIdList.Count)
		{
			return;
		}

		ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kGold, m_itemIdList[index]);
		// Checks the price against local cash before asking for confirmation. If cash is short,
		// the lobby's not-enough-cash popup opens and nothing is stored as pending.
		if (PlayerInfo.Instance.Cash < shopItem.ShopPrice)
		{
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if (lobby)
			{
				lobby.AddPopupNotEnoughCash();
			}
			return;
		}
		m_purchaseItemId = m_itemIdList[index];
		
		string title = ResourceManager.Instance.GetString("ui_purchase_title");
		string msg = ResourceManager.Instance.GetString("ui_purchase_msg");
		// The notice calls OnReturnPurchase on this object with the player's choice.
		// m_purchaseItemId carries the item across that callback.
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnPurchase", false );
	}

	void OnReturnPurchase(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			// A yes with no pending item is ignored. Clearing the id after starting the request
			// means a repeated yes cannot buy twice.
			if (m_purchaseItemId == -1)	{	return;	}
			StartCoroutine("RequestPurchase", m_purchaseItemId);
			m_purchaseItemId = -1;
			break;
		case Notice.Return.kNo:
			m_purchaseItemId = -1;
			break;
		}
	}
	
	IEnumerator RequestPurchase( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kGold, itemId);
		Post message = new Post("purchase_gold.php");
		message.AddField("strId", 	NetworkManager.Instance.Userkey);
		message.AddField("itemId", shopItem.ItemId);
		// The price is sent as an int cast of ShopPrice, together with the item's amount.
		message.AddField("price", (int)shopItem.ShopPrice);
		message.AddField("amount", shopItem.Amount);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				// Player info is refreshed from the response's myinfo node through the lobby,
				// instead of adjusting cash and gold locally.
				lobby.SetMyInfo(node, Const.FruitPointAddType.kPurchaseItem);
				
				string msg = ResourceManager.Instance.GetString("ui_purchase_success");
				PopupManager.Instance.AddNoticeSimple(msg, true);
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Closes this popup and opens the cash store in its place.
	/// </summary>
	void OnNoEnoughCash()
	{
		ClosePopup();
		
		PopupManager.Instance.AddPopup("CashStore");
	}
}
