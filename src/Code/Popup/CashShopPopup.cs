/*
 * Builds the cash shop popup, with up to five cash products and a monthly card entry, and starts
 * in-app purchases for them. Awake hides every product slot, picks won or dollar pricing from
 * NetworkManager.IsNaver, fills the UI through SetItemListUI and hides the present button during
 * iOS review. Buttons map to slot positions, which PurchaseItem turns into item ids through
 * m_itemIdList before calling BillingManager; a successful purchase refills the UI. Monthly card
 * purchases go through a yes/no notice first, and the card's state is read from
 * PlayerInfo.MCardExpireTime.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so each slot's labels can be assigned in the inspector.
/// </summary>
[System.Serializable]
public class CashShopSlot
{
    public GameObject m_uiParent;
    public UILabel m_uiName;
    public UILabel m_uiPrice;
    public UILabel m_uiAmount;
    public UILabel m_uiAmountBg;
}

public class CashShopPopup : Popup
{
    private const int kShopAmount = 5;
    /// <summary>
    /// Item ids in the order the slots were filled, so a slot position becomes the id to buy.
    /// </summary>
    private List<int> m_itemIdList = new List<int>();
    private const Const.ItemCategory kCategory = Const.ItemCategory.kCash;
    private Const.MoneyType m_moneyType = Const.MoneyType.kWon;

    public CashShopSlot[] m_shopSlot;
    public CashShopSlot m_monthlyCardSlot;
    public GameObject m_monthlyCardPurchase;
    public GameObject m_monthlyCardAlreadyPurchased;
    public GameObject m_daysLeft;
    public UILabel m_uiDaysLeft;
    public GameObject m_uiPresent;


	void Awake ()
    {
        // All slots start hidden; SetItemListUI shows only the ones it fills, so unused slots stay
        // hidden.
        for (int i = 0; i < m_shopSlot.Length; ++i)
        {
            m_shopSlot[i].m_uiParent.SetActive(false);
        }

        if (NetworkManager.Instance.IsNaver)
        {
            m_moneyType = Const.MoneyType.kWon;
        }
        else
        {
            m_moneyType = Const.MoneyType.kDollar;
        }

        SetItemListUI();

        if(NetworkManager.Instance.IsIOSReview)
        {
            m_uiPresent.SetActive(false);
        }
        else
        {
            m_uiPresent.SetActive(true);
        }
	}

    void SetItemListUI()
    {
        // 캐쉬 상품
        Dictionary<int, ShopItem> shopItemList = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kCash);
        if(shopItemList == null)
        {
            return;
        }

        List<ShopItem> sortedList = new List<ShopItem>();
        foreach (KeyValuePair<int, ShopItem> iter in shopItemList)
        {
            sortedList.Add(iter.Value);
        }
        // Sorted with ShopItem.SortByOrder so slot order follows the shop order value rather than
        // dictionary order.
        sortedList.Sort(ShopItem.SortByOrder);

        int index = 0;
        foreach (ShopItem iter in sortedList)
        {
            // m_shopSlot must have at least as many entries as the items shown, up to kShopAmount.
            CashShopSlot slot = m_shopSlot[index];
            slot.m_uiName.text = iter.Name;
            string msg_cost = ResourceManager.Instance.GetString("ui_countcomma");
            string msg_cost2 = string.Format(msg_cost, iter.Amount);
            slot.m_uiAmount.text = msg_cost2;
            slot.m_uiAmountBg.text = msg_cost2;
            // Dollar prices are formatted from the raw ShopPrice, while won prices are truncated
            // to int.
            if (m_moneyType == Const.MoneyType.kDollar)
            {
                string msg_dollar = ResourceManager.Instance.GetString("ui_dollar");
                string msg_dollar2 = string.Format(msg_dollar, iter.ShopPrice);
                slot.m_uiPrice.text = msg_dollar2;
            }
            else
            {
                string msg_won = ResourceManager.Instance.GetString("ui_won");
                string msg_won2 = string.Format(msg_won, (int)iter.ShopPrice);
                slot.m_uiPrice.text = msg_won2;
            }
            slot.m_uiParent.SetActive(true);

            m_itemIdList.Add(iter.ItemId);  // for purchase item

            ++index;
            // Stops after five slots; with eight cash items, only the first five in sort order are
            // shown and can be bought.
            if (index >= kShopAmount)
            {
                break;
            }
        }

        // 월정액
        ShopItem shopItemMonthly = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kMonthlyCard, 1);
        if (shopItemMonthly == null)
        {
            m_monthlyCardSlot.m_uiParent.SetActive(false);
        }
        else
        {
            m_monthlyCardSlot.m_uiName.text = shopItemMonthly.Name;

            // A positive expiry time means the card is active: both purchase widgets are hidden
            // and the days-left counter is shown.
            if (PlayerInfo.Instance.MCardExpireTime > 0)    // 이미 월정액을 구매
            {
                m_monthlyCardPurchase.SetActive(false);
                m_monthlyCardAlreadyPurchased.SetActive(false);
                m_daysLeft.SetActive(true);
                string msg_active = ResourceManager.Instance.GetString("lb_cashshoppopup_active");
                m_monthlyCardSlot.m_uiAmount.text = msg_active;
                m_monthlyCardSlot.m_uiAmountBg.text = msg_active;

                System.DateTime dtExpire = Help.GetDateTimeFromUnixTime(PlayerInfo.Instance.MCardExpireTime);
                // TimeSpan.Days truncates, so 2 days 20 hours remaining shows 2.
                System.TimeSpan timeSpan = dtExpire - System.DateTime.Now;
                string msgDaysLeft = ResourceManager.Instance.GetString("ui_days_left");
                m_uiDaysLeft.text = string.Format(msgDaysLeft, timeSpan.Days);
            }
            else
            {
                // 월정액 상품 정보
                string msg_cost = ResourceManager.Instance.GetString("ui_countcomma");
                string msg_cost2 = string.Format(msg_cost, 170);
                m_monthlyCardSlot.m_uiAmount.text = msg_cost2;
                m_monthlyCardSlot.m_uiAmountBg.text = msg_cost2;


                // A non-positive expiry shows the purchase button by default; the cases below
                // refine this.
                m_monthlyCardPurchase.SetActive(true);
                m_monthlyCardAlreadyPurchased.SetActive(false);
                m_daysLeft.SetActive(false);

                // An expiry of zero is shown as already purchased: the amount labels are blanked
                // and the purchased marker replaces the button.
                if (PlayerInfo.Instance.MCardExpireTime == 0)
                {
                    m_monthlyCardSlot.m_uiAmount.text = string.Empty;
                    m_monthlyCardSlot.m_uiAmountBg.text = string.Empty;
                    m_monthlyCardPurchase.SetActive(false);
                    m_monthlyCardAlreadyPurchased.SetActive(true);
                }
                else if (m_moneyType == Const.MoneyType.kDollar)
                {
                    // A negative expiry shows the price in the chosen currency; unlike the list
                    // above, the won price here is not cast to int.
                    msg_cost = ResourceManager.Instance.GetString("ui_dollar");
                    msg_cost2 = string.Format(msg_cost, shopItemMonthly.ShopPrice);
                    m_monthlyCardSlot.m_uiPrice.text = msg_cost2;
                }
                else
                {
                    msg_cost = ResourceManager.Instance.GetString("ui_won");
                    msg_cost2 = string.Format(msg_cost, shopItemMonthly.ShopPrice);
                    m_monthlyCardSlot.m_uiPrice.text = msg_cost2;
                }
            }
        }
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_close":
                ClosePopup();
                break;
            case "btn_present":
                PopupManager.Instance.AddPopup("friend_presentcash");
                ClosePopup();
                break;
            // btn_001 to btn_006 pass slot positions 0 to 5; PurchaseItem ignores any position
            // that has no listed item id.
            case "btn_001":
                PurchaseItem(Const.ItemCategory.kCash, 0);
                break;
            case "btn_002":
                PurchaseItem(Const.ItemCategory.kCash, 1);
                break;
            case "btn_003":
                PurchaseItem(Const.ItemCategory.kCash, 2);
                break;
            case "btn_004":
                PurchaseItem(Const.ItemCategory.kCash, 3);
                break;
            case "btn_005":
                PurchaseItem(Const.ItemCategory.kCash, 4);
                break;
            case "btn_006":
                PurchaseItem(Const.ItemCategory.kCash, 5);
                break;
            case "btn_monthly":
                // Compares the expiry with the current Unix time: an expired or unset card goes to
                // the confirmation step, otherwise a help notice shows the days left.
                if(PlayerInfo.Instance.MCardExpireTime - Help.GetUnixTimeNow() <= 0)
                {
                    ConfirmPurchaseMonthlyCard();
                }
                else
                {
                    System.DateTime dtExpire = Help.GetDateTimeFromUnixTime(PlayerInfo.Instance.MCardExpireTime);
                    System.TimeSpan timeSpan = dtExpire - System.DateTime.Now;
                    string title = ResourceManager.Instance.GetString("ui_notice_help");
                    string msgDaysLeft = ResourceManager.Instance.GetString("ui_help_monthlycard");
                    string msg = string.Format(msgDaysLeft, timeSpan.Days);
                    PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, false);
                }
                break;
            default:
                break;
        }
    }

    void PurchaseItem(Const.ItemCategory itemCategory, int index)
    {
        // Out-of-range positions return without starting a purchase.
        if (index < 0 || index >= m_itemIdList.Count)
            return;

        ShopItem item = new ShopItem();
        int nItemId = 1;
        if (itemCategory == Const.ItemCategory.kCash)
        {
            nItemId = m_itemIdList[index];
            item = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCash, nItemId);
        }
        else if(itemCategory == Const.ItemCategory.kMonthlyCard)
        {
            // For the monthly card the index is used directly as the item id.
            nItemId = index;
            item = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kMonthlyCard, nItemId);
        }

        // The result comes back by message to OnReturnPurchase on this GameObject.
        BillingManager.Instance.BuyInAppProduct(item.ProductId, (int)item.ShopPrice, gameObject, "OnReturnPurchase");
    }

    void ConfirmPurchaseMonthlyCard()
    {
        // An expiry of exactly zero counts as already purchased and only shows a notice.
        if(PlayerInfo.Instance.MCardExpireTime == 0)
        {
            string msg = ResourceManager.Instance.GetString("ui_cashshoppopup_mcard_purchased");
            PopupManager.Instance.AddNoticeSimple(msg, false);
            return;
        }

        string title = ResourceManager.Instance.GetString("ui_notice_title");
        string msgConfirm = ResourceManager.Instance.GetString("ui_confirm_monthlycard");
        // The answer arrives in OnConfirmPurchaseMonthly on this GameObject.
        PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msgConfirm, gameObject, "OnConfirmPurchaseMonthly", false);
    }

    void OnReturnPurchase(BillingManager.Return ret)
    {
        switch (ret)
        {
            case BillingManager.Return.kSuccess:
                // On success the UI is refilled, so prices and the monthly card state are read
                // again from ShopItemInfo and PlayerInfo; other results are ignored.
                SetItemListUI();    // update
                break;
        }
    }
    void OnConfirmPurchaseMonthly(Notice.Return ret)
    {
        switch (ret)
        {
            case Notice.Return.kYes:
                // Yes buys the monthly card with item id 1.
                PurchaseItem(Const.ItemCategory.kMonthlyCard, 1);
                break;
            case Notice.Return.kNo:
                break;
        }
    }
}
