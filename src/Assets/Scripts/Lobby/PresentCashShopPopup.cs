/*
 * Lets the player buy a cash item as a gift for a friend. SetFriend stores the friend's key and
 * writes the message. Awake picks the currency and either requests the cash shop list or draws the
 * cached one. SetItemListUI fills up to six slots in display order and records each slot's item
 * id. The numbered buttons map to those ids, and PurchasePresentItem passes the product id, price
 * and friend's key to BillingManager.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class PresentCashShopPopup : Popup
{
	#region Property
	
	/// <summary>
	/// At most this many slots are filled, matching the buttons btn_001 to btn_006.
	/// </summary>
	const int kShopAmount = 6;
	const Const.ItemCategory kCategory = Const.ItemCategory.kCash;
	
	public UILabel m_uiMessage;
	public CashShopSlot[] m_shopSlot;

	/// <summary>
	/// Item ids in slot order, so button index i buys m_itemIdList[i].
	/// </summary>
	List<int> m_itemIdList = new List<int>();
	Const.MoneyType m_moneyType = Const.MoneyType.kWon;
	string m_friendUserKey;
	string m_friendUserId;
	
	#endregion	// Property
	
	#region Method
	
	public void SetFriend(string userId, string userKey)
	{
		// The purchase uses the key; the id appears only in the message text.
		m_friendUserKey = userKey;
        m_friendUserId = userId;

		string local = ResourceManager.Instance.GetString("ui_purchase_presentcashshop_msg");
		m_uiMessage.text = string.Format(local, userId);
	}
	
	private void Awake()
	{
        for (int i = 0; i < m_shopSlot.Length; ++i )
		{
			// All slots start hidden, and only slots that receive an item are shown again.
			m_shopSlot[i].m_uiParent.SetActive(false);
		}

		// The currency comes from a NetworkManager flag: won when it is set, dollars otherwise.
		// The same value is sent with the list request and decides which price field is parsed.
		if(NetworkManager.Instance.IsNaver)
		{
			m_moneyType =  Const.MoneyType.kWon;
		}
		else
		{
			m_moneyType = Const.MoneyType.kDollar;
		}

		// ShopList Request
		if (!ShopItemInfo.Instance.IsInitList(kCategory))
		{   
			// The list is fetched only when the cash category has not been initialised yet.
			// Otherwise the cached entries are drawn at once.
			StartCoroutine("GetShopList");
		}
		else
		{
			SetItemListUI();
		}
	}
	
	private void SetItemListUI()
	{
        Dictionary<int, ShopItem> itemListDic = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kCash);
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (KeyValuePair<int, ShopItem> item in itemListDic)
        {
            itemList.Add(item.Value);
        }

        // Slots follow the order SortByOrder gives, with the first item in slot 0.
        itemList.Sort(ShopItem.SortByOrder);

        int i = 0;

        foreach (ShopItem item in itemList)
        {
            CashShopSlot cashshopSlot = m_shopSlot[i];

            cashshopSlot.m_uiName.text = item.Name;
            string countString = ResourceManager.Instance.GetString("ui_countcomma");
            string resultString = string.Format(countString, item.Amount);
            cashshopSlot.m_uiAmount.text = resultString;
            cashshopSlot.m_uiAmountBg.text = resultString; // NOTE : Bg Outline이 잘 안되어서 따로함.

            if (m_moneyType == Const.MoneyType.kDollar)
			{
				string dollarString = ResourceManager.Instance.GetString("ui_dollar");
				string resultStringDollar = string.Format(dollarString, item.ShopPrice);
				cashshopSlot.m_uiPrice.text = resultStringDollar;
			}
			else
			{
				string wonString = ResourceManager.Instance.GetString("ui_won");
				// Won prices are cut to whole numbers, so a ShopPrice of 1100.0 is formatted as
				// 1100 through the ui_won template.
				string resultStringWon = string.Format(wonString, (int)item.ShopPrice);
				cashshopSlot.m_uiPrice.text = resultStringWon;
			}

            cashshopSlot.m_uiParent.SetActive(true);
            
            m_itemIdList.Add(item.ItemId);

            ++i;

            // Filling stops after six items even if more are listed.
            if (i >= kShopAmount)
                break;
        }
        
    }
	
	IEnumerator GetShopList()
	{
        Post message = new Post("get_shoplist_cash.php");

        message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("moneytype", (int)m_moneyType);
		message.AddField("market", NetworkManager.Instance.Market);
   
        // The cached cash list is cleared before the request, so a failed request leaves it empty
        // and the slots hidden.
        ShopItemInfo.Instance.Clear(Const.ItemCategory.kCash);
		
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
					ShopItem shopItem = new ShopItem();

					shopItem.Category = Const.ItemCategory.kCash;
					shopItem.PriceType = (int)m_moneyType;
					shopItem.ProductId = node.GetInnerValue("pid");
					shopItem.ItemId = node.GetInnerValue("itemid").ToInt();
					if (m_moneyType == Const.MoneyType.kDollar )
					{
						// Dollar prices come from price_en as floats. Won prices come from price,
						// truncated to an int. PriceBefore always equals Price here.
						shopItem.Price = node.GetInnerValue("price_en").ToFloat();
						shopItem.PriceBefore = node.GetInnerValue("price_en").ToFloat();
					}
					else
					{
						shopItem.Price = (int)node.GetInnerValue("price").ToFloat();
						shopItem.PriceBefore = (int)node.GetInnerValue("price").ToFloat();
					}
					
					shopItem.Amount = node.GetInnerValue("amount").ToInt();
					shopItem.Order = node.GetInnerValue("order").ToInt();
					shopItem.Status = 0;

					ShopItemInfo.Instance.AddItem(Const.ItemCategory.kCash, shopItem);
                }
				
				SetItemListUI();
			}
			else
			{
				// A non-zero code goes to NetworkManager.ResponseFail. A failed send shows nothing
				// from here.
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
			PurchasePresentItem(0);
			break;
		case "btn_002":
			PurchasePresentItem(1);
			break;
		case "btn_003":
			PurchasePresentItem(2);
			break;
		case "btn_004":
			PurchasePresentItem(3);
			break;
		case "btn_005":
			PurchasePresentItem(4);
			break;
		case "btn_006":
			PurchasePresentItem(5);
			break;
		}
	}
	
	private void PurchasePresentItem(int index)
	{
		// Buttons whose slot received no item do nothing. With four items, btn_005 gives index 4,
		// which is not below the count of 4.
		if (index < 0 || index >= m_itemIdList.Count)
			return;

		int itemId = m_itemIdList[index];

		ShopItem item = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCash, itemId);
        // ShopPrice is truncated to an int before it is passed along with the friend's key.
        BillingManager.Instance.PresentInAppProduct(item.ProductId, (int)item.ShopPrice, m_friendUserKey);
	}
	
	#endregion	// Method
}
