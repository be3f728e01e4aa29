/*
 * Asks the player to confirm buying the deco inventory extension and, on yes, runs the purchase
 * against the server. Init fills the prompt from the shop item with id 1 in that category. The
 * coroutine looks up the same item, posts its id, price and amount, and shows a loading overlay
 * while waiting. On a zero response code it applies the returned player info and new inventory
 * amount before closing.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class DecoInvenExtendPopup : Popup
{
    public UILabel m_uiMessage;

    public override void Init()
    {
        ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kDecoInvenExtend, 1);
        string msg = ResourceManager.Instance.GetString("ui_purchase_decoinvenextend");
        m_uiMessage.text = string.Format(msg, shopItem.ShopPrice, shopItem.Amount);
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "Bt_Yes":
                StartCoroutine("PurchaseDecoInvenExtend");
                break;
            case "Bt_No":
                ClosePopup();
                break;

            default:
                break;
        }
    }

    IEnumerator PurchaseDecoInvenExtend()
    {
        ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kDecoInvenExtend, 1);

        Post message = new Post("purchase_inven.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("itemId", shopItem.ItemId);
        // The price is sent truncated to int.
        message.AddField("price", (int)shopItem.ShopPrice);
        message.AddField("amount", shopItem.Amount);

        bool success = false;
        PopupManager.Instance.AddLoading();

        // Waits for the request to finish before reading the result; CloseLoading below runs
        // whether the request succeeds or fails.
        yield return StartCoroutine(NetworkManager.Instance.Send(message));
        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();
            // Any non-zero code is passed to ResponseFail and leaves the popup open.
            if (code == 0)
            {
                {
                    XmlNode node = xml.SelectSingleNode("response/myinfo");
                    LobbyScene scene = SceneManager.Instance.GetLobbyScene();
                    scene.SetMyInfo(node, Const.FruitPointAddType.kPurchaseItem);
                }
                
                XmlNode innerNode = xml.SelectSingleNode("response/inven");
                int decoInvenAmount = innerNode.GetInnerValue("amount").ToInt();
                PlayerInfo.Instance.DecoInvenAmount = decoInvenAmount;

                string msg = ResourceManager.Instance.GetString("ui_purchase_success");
                PopupManager.Instance.AddNoticeSimple(msg, true);

                success = true;
            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        PopupManager.Instance.CloseLoading();

        if(success == true)
        {
            // The success notice stays visible for 1.5 seconds before the popup closes.
            yield return new WaitForSeconds(1.5f);

            ClosePopup();
        }
    }
}
