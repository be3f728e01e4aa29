/*
 * A shop popup that offers up to three items from the kCashEvent category, in sort order, and
 * priced in won or dollars. Whether an item was already bought comes from the completion state of
 * the kOneChanceShop mission category. Bought items show a fixed label and their button does
 * nothing. Closing is immediate once every mission in that category is complete. Otherwise the
 * player must confirm closing in a yes/no notice, and a Yes also turns off that category's notice.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class ChanceShopSlot
{
    public GameObject m_uiParent;
    public UILabel m_uiName;
    public UILabel m_uiPrice;
    public UILabel m_uiAmount; 
    public UILabel m_uiAmountBg;
}

public class OneChanceShopPopup : Popup
{
    private const int kShopAmount = 3;

    private const Const.ItemCategory kCategory = Const.ItemCategory.kCashEvent;

    public ChanceShopSlot[] m_shopSlot;

    /// <summary>
    /// Maps each button index (0–2) to the item id shown in that slot. PurchaseItem reads it.
    /// </summary>
    private List<int> m_itemIdList = new List<int>();
    private Const.MoneyType m_moneyType = Const.MoneyType.kWon;

    private void Awake()
    {
        // Every slot starts hidden. SetItemListUI shows only the slots it fills, so a category
        // with fewer than three items leaves the rest hidden.
        for (int i = 0; i < m_shopSlot.Length; ++i )
        {
            m_shopSlot[i].m_uiParent.SetActive(false);
        }

        if (NetworkManager.Instance.IsNaver)
        {
            // The currency depends only on the IsNaver flag: won when it is set, and dollars
            // otherwise.
            m_moneyType = Const.MoneyType.kWon;
        }
        else
        {
            m_moneyType = Const.MoneyType.kDollar;
        }

        SetItemListUI();
    }

    private void SetItemListUI()
    {
        var dic = ShopItemInfo.Instance.GetShopItemList(kCategory);
        List<ShopItem> itemList = new List<ShopItem>();
        
        foreach(var pair in dic)
        {
            itemList.Add(pair.Value);
        }
        // The items are sorted because the dictionary gives no order. Slot order must follow
        // ShopItem.SortByOrder, so that button N buys the Nth item.
        itemList.Sort(ShopItem.SortByOrder);

        int index = 0;

        foreach(var i in itemList)
        {
            var slot = m_shopSlot[index];
            slot.m_uiName.text = i.Name;

            string msgTemp = ResourceManager.Instance.GetString("ui_count");
            string amount = string.Format(msgTemp, i.Amount);
            slot.m_uiAmount.text = amount;
            slot.m_uiAmountBg.text = amount;

            if (m_moneyType == Const.MoneyType.kDollar)
            {
                msgTemp = ResourceManager.Instance.GetString("ui_dollar");
                string price = string.Format(msgTemp, i.ShopPrice);
                slot.m_uiPrice.text = price;
            }
            else
            {
                msgTemp = ResourceManager.Instance.GetString("ui_won");
                // Won prices are cast to int, which drops any fraction (1200.0 → 1200). Dollar
                // prices are formatted unchanged.
                string price = string.Format(msgTemp, (int)i.ShopPrice);
                slot.m_uiPrice.text = price;
            }

            slot.m_uiParent.SetActive(true);

            if (CheckAlreadyPurchase(i.ItemId))
            {
                // This runs after the price is set, so a bought item shows this label in place of
                // its price.
                slot.m_uiPrice.text = "구입 완료";
            }

            m_itemIdList.Add(i.ItemId);

            ++index;

            if (index >= kShopAmount)
            {
                break;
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
            case "btn_001":
                PurchaseItem(0);
                break;
            case "btn_002":
                PurchaseItem(1);
                break;
            case "btn_003":
                PurchaseItem(2);
                break;
        }
    }

    public override void ClosePopup()
    {
        MissionCategoryData missionCategoryData = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kOneChanceShop);
        if (missionCategoryData != null)
        {
            // With every mission complete, the popup closes at once without the confirmation
            // notice.
            if (missionCategoryData.IsCompleteAll())
            {
                gameObject.SetActive(false);
                PopupManager.Instance.ClosePopup(this);
                return;
            }
        }

        string title = ResourceManager.Instance.GetString("ui_notice_title");
        string msg = ResourceManager.Instance.GetString("ui_onechanceshop_confirmclose");
        // The popup stays open until OnReturnConfirmClose receives Yes.
        PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnConfirmClose", false);
    }

    private void PurchaseItem(int index)
    {
        // Rejects button indexes that have no filled slot, such as button 3 when only two items
        // loaded.
        if (index < 0 || index >= m_itemIdList.Count)
        {
            return;
        }

        var itemId = m_itemIdList[index];

        if (CheckAlreadyPurchase(itemId))
        {
            return;
        }

        var item = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCashEvent, itemId);
        // The price is passed as an int, truncated the same way as the won label. The result comes
        // back through OnReturnPurchase.
        BillingManager.Instance.BuyInAppProduct(item.ProductId, (int)item.ShopPrice, gameObject, "OnReturnPurchase");
    }

    private void OnReturnPurchase(BillingManager.Return ret)
    {
        switch (ret)
        {
            case BillingManager.Return.kSuccess:
                {
                    // Refills the labels so that the purchased item now shows as bought.
                    SetItemListUI();
                }
                break;
        }
    }

    private void OnReturnConfirmClose(Notice.Return ret)
    {
        switch (ret)
        {
            case Notice.Return.kYes:
                MissionCategoryData missionCategoryData = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kOneChanceShop);
                if (missionCategoryData != null)
                {
                    // Turning off ShowNotice comes before closing. It is the only effect of a Yes
                    // besides the close.
                    missionCategoryData.ShowNotice = false;
                }
                gameObject.SetActive(false);
                PopupManager.Instance.ClosePopup(this);
                break;
            case Notice.Return.kNo:
                break;
        }
    }

    private bool CheckAlreadyPurchase(int itemId)
    {
        MissionCategoryData missionCategoryData = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kOneChanceShop);

        // The mission contents and UserData are read in parallel by index. The content whose
        // Param02 equals the item id supplies the Complete flag at the same position.
        for (int i = 0; i < missionCategoryData.Info.Content.Count; ++i)
        {
            var content = missionCategoryData.Info.Content[i];
            if (content.Param02 == itemId)
            {
                return missionCategoryData.UserData[i].Complete;
            }
        }

        // An item id matched by no content counts as purchased, so it can never be bought from
        // this popup.
        return true;
    }
}
