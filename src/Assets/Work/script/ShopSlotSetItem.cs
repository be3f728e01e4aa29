/*
 * Draws a set item in the shop with its name, icon, sale badge and a price in one of four
 * currencies, and asks for confirmation before buying. InitUI does all of the drawing once. The
 * four price buttons share one Yes/No notice, and a Yes answer hands the category and id to the
 * lobby's RequestPurchase.
 */
using UnityEngine;
using System;

public class ShopSlotSetItem : ShopSlot
{
	public UILabel m_uiName;

	public GameObject	m_uiIconParent;
	private GameObject m_icon;

	public GameObject	m_uiEvent;
	public UILabel		m_uiEventSalePercent;

	public GameObject	m_uiCash;
	public UILabel		m_uiCashPrice;
	public GameObject	m_uiGold;
	public UILabel		m_uiGoldPrice;
	public GameObject	m_uiDollar;
	public UILabel		m_uiDollarPrice;
	public GameObject	m_uiWon;
	public UILabel		m_uiWonPrice;

	private void Awake()
	{
	}
	
	public override void InitUI(ShopItem shopItem)
	{
		base.InitUI(shopItem);
		
		m_uiName.text = shopItem.Name;
		InitIconUI(shopItem);

		// 세일 표시
		if(m_shopItem.ShopPrice == m_shopItem.ShopPriceBefore)
		{
			m_uiEvent.SetActive(false);
		}
		else
		{
			// A price different from ShopPriceBefore shows the badge with SalePercent.
			m_uiEvent.SetActive(true);
			m_uiEventSalePercent.text = m_shopItem.SalePercent.ToString();
		}
		
		// 판매가격
		int price = (int)m_shopItem.ShopPrice;		
		// Type 1 shows the cash group, 0 gold, 3 dollar and 2 won; any other type changes no
		// group. Cash and gold show the price cast to int, which drops any fraction.
		switch(m_shopItem.ShopPriceType)
		{
		case 1 :
			m_uiCash.SetActive(true);
			m_uiGold.SetActive(false);
			m_uiDollar.SetActive(false);
			m_uiWon.SetActive(false);
			m_uiCashPrice.text = price.ToString();
			break;
		case 0 :
			m_uiCash.SetActive(false);
			m_uiGold.SetActive(true);
			m_uiDollar.SetActive(false);
			m_uiWon.SetActive(false);
			m_uiGoldPrice.text = price.ToString();
			break;
		case 3 :
			m_uiCash.SetActive(false);
			m_uiGold.SetActive(false);
			m_uiDollar.SetActive(true);
			m_uiWon.SetActive(false);
			string dollar = ResourceManager.Instance.GetString("ui_dollar");
			// The dollar text passes the uncast ShopPrice to the localized format, while the won
			// text uses the int value.
			m_uiDollarPrice.text = string.Format(dollar, shopItem.ShopPrice);
			break;
		case 2 :
			m_uiCash.SetActive(false);
			m_uiGold.SetActive(false);
			m_uiDollar.SetActive(false);
			m_uiWon.SetActive(true);
			string won = ResourceManager.Instance.GetString("ui_won");
			m_uiWonPrice.text = string.Format(won, (int)shopItem.ShopPrice);
			break;
		default :
			break;
		}		
	}
	
	private void InitIconUI(ShopItem shopItem)
	{
		if(m_icon)
		{
			NGUITools.DestroyImmediate(m_icon);
		}
		
		m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
	}

	private void OnBtShopSlot(GameObject go)
	{
	}

	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "btn_cash":
		case "btn_gold":
		case "btn_won":
		case "btn_dollar":
			// 구매하기
			string title = ResourceManager.Instance.GetString("ui_purchase_title");
			string message = ResourceManager.Instance.GetString("ui_purchase_msg");
			// All four price buttons lead to the same confirmation, and OnReturnPurchase handles
			// the answer.
			PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, message, gameObject, "OnReturnPurchase", false);
			break;
		}
	}

	private void OnReturnPurchase(Notice.Return ret)
	{
		switch(ret)
		{
		case Notice.Return.kYes:
			// Only Yes starts a purchase, through the lobby scene.
			LobbyScene scene = SceneManager.Instance.GetLobbyScene();
			scene.RequestPurchase(m_shopItem.Category, m_shopItem.ItemId);
			break;
		case Notice.Return.kNo:
			break;
		}
	}
}
