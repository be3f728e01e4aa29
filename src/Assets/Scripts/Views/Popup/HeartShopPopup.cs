/*
 * Lists up to six heart packs and buys them with cash through server requests. Awake hides every
 * slot, then fills them from the cached ShopItemInfo heart list, or first fetches that list with
 * the GetShopList coroutine. SetItemListUI sorts the items and fills the slots, recording each
 * item id in m_itemIdList so a button index maps to an item. A button goes to PurchaseItem, which
 * checks cash, stores m_purchaseItemId and opens a yes/no notice. On yes, OnReturnPurchase starts
 * RequestPurchase, which posts the purchase, adds the hearts and refreshes lobby player info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;

public class HeartShopPopup : Popup {

    const int kShopAmount = 6;
    const Const.ItemCategory kCategory = Const.ItemCategory.kHeart;

    public CashShopSlot[] m_shopSlot = null;

    /// <summary>
    /// Item ids in slot order: index 0 belongs to btn_001, index 5 to btn_006.
    /// </summary>
    List<int> m_itemIdList = new List<int>();

    /// <summary>
    /// Item waiting for the yes/no answer; -1 means nothing is pending.
    /// </summary>
    int m_purchaseItemId = -1;

    void Awake()
    {
        // Slots start hidden; only slots filled by SetItemListUI are shown, so with three items
        // slots four to six stay hidden.
        for (int i = 0; i < m_shopSlot.Length; ++i)
        {
            m_shopSlot[i].m_uiParent.SetActive(false);
        }

        if (!ShopItemInfo.Instance.IsInitList(Const.ItemCategory.kHeart))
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
        Dictionary<int, ShopItem> itemList = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kHeart);
        List<ShopItem> shopItemList = new List<ShopItem>();

        foreach (KeyValuePair<int, ShopItem> pair in itemList)
        {
            shopItemList.Add(pair.Value);
        }

        // Dictionary order is not defined, so the items are sorted with ShopItem.SortByOrder
        // before they are laid out.
        shopItemList.Sort(ShopItem.SortByOrder);


        int count = 0;

        foreach (ShopItem shopItem in shopItemList)
        {
            // count indexes the slots directly, and the loop stops after six items.
            CashShopSlot ss = m_shopSlot[count];

            ss.m_uiName.text = shopItem.Name;

            // ui_countcomma is a format string applied to the amount; the same text goes on the
            // amount label and on its background label.
            string cfs = ResourceManager.Instance.GetString("ui_countcomma");
            string count_comma_str = string.Format(cfs, shopItem.Amount);
            ss.m_uiAmount.text = count_comma_str;
            ss.m_uiAmountBg.text = count_comma_str;
            // The price gets thousands separators, so 12000 shows as 12,000.
            ss.m_uiPrice.text = string.Format("{0:#,###}", shopItem.ShopPrice);

            ss.m_uiParent.SetActive(true);

            m_itemIdList.Add(shopItem.ItemId);

            ++count;

            if (count >= 6)
            {
                break;
            }
        }
    }

    IEnumerator GetShopList()
    {
        Post message = new Post("get_shoplist_heart.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("market", NetworkManager.Instance.Market);

        // The cached list is cleared before the request, so after a failed request no items are
        // added and the slots stay hidden.
        ShopItemInfo.Instance.Clear(Const.ItemCategory.kHeart);

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            // Code 0 means success; any other code is passed to ResponseFail.
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == 0)
            {   
                XmlNodeList nodeList = xml.SelectNodes("response/product_list/product");

                foreach (XmlNode node in nodeList)
                {
                    ShopItem shopItem = new ShopItem();

                    shopItem.Category = Const.ItemCategory.kHeart;
                    shopItem.ItemId = node.GetInnerValue("itemid").ToInt();
                    shopItem.Price = node.GetInnerValue("price").ToInt();
                    shopItem.PriceBefore = node.GetInnerValue("price_before").ToInt();
                    // PriceType is set to 1 for every heart item; the other fields come from the
                    // product node.
                    shopItem.PriceType = 1;
                    shopItem.Amount = node.GetInnerValue("amount").ToInt();
                    shopItem.Status = node.GetInnerValue("status").ToInt();
                    shopItem.Order = node.GetInnerValue("order").ToInt();

                    ShopItemInfo.Instance.AddItem(Const.ItemCategory.kHeart, shopItem);
                }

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
        }
    }

    void PurchaseItem(int index)
    {
        // Buttons on slots that were never filled fall outside m_itemIdList and do nothing.
        if (index < 0 || index >= m_itemIdList.Count)
        {
            return;
        }

        ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kHeart, m_itemIdList[index]);

        // Cash is checked locally first; when it is short, the lobby shows its not-enough-cash
        // popup and no notice opens.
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
        string message = ResourceManager.Instance.GetString("ui_purchase_msg");
        // The notice calls OnReturnPurchase on this object with the player's answer.
        PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, message, gameObject, "OnReturnPurchase", false);
    }

    void OnReturnPurchase(Notice.Return ret)
    {
        switch (ret)
        {
            case Notice.Return.kYes:
                if (m_purchaseItemId == -1)
                {
                    return;
                }

                // The id is passed to the coroutine as an argument, so resetting the field right
                // after does not change the request.
                StartCoroutine("RequestPurchase", m_purchaseItemId);

                m_purchaseItemId = -1;
                break;
            case Notice.Return.kNo:
                m_purchaseItemId = -1;
                break;
        }
    }

    IEnumerator RequestPurchase(int itemId)
    {
        ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kHeart, itemId);

        Post message = new Post("purchase_heart.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("itemId", shopItem.ItemId);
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
                // On success the local heart count grows by the pack amount, then the lobby
                // reloads player info from the response's myinfo node.
                PlayerInfo.Instance.Heart += shopItem.Amount;

                XmlNode node = xml.SelectSingleNode("response/myinfo");
                LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
                lobby.SetMyInfo(node, Const.FruitPointAddType.kPurchaseItem);

                string msg = ResourceManager.Instance.GetString("ui_purchase_success");
                PopupManager.Instance.AddNoticeSimple(msg, true);
            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        // The loading indicator closes whether the request succeeded or failed.
        PopupManager.Instance.CloseLoading();
    }

    void OnNoEnoughCash()
    {
        ClosePopup();

        PopupManager.Instance.AddPopup("CashStore");
    }
}
