/*
 * Shows details of a decoration item and lets the player select, clear or delete it. Init fills
 * the name, descriptions, icon and grade mark, then SetButtonInfoUI picks the owned or not-owned
 * button set. Each frame, Update compares ShopItem.Owned and PlayerInfo's selection with the
 * cached m_owned and m_selected, and redraws the buttons when either differs. The SelectDeco and
 * UnselectDeco coroutines send the change to the server and, on success, only update PlayerInfo.
 * The new button state then shows through that polling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class ItemInfoDecoPopup : Popup
{
    // 아이템 등급 아이콘
    public UISprite m_uiGradeIcon;

    // 이름
    public UILabel m_uiName;

    // 설명
    public UILabel m_uiDescription;

    // 스킬 설명
    public UILabel m_uiSkillDescription;
    
    // 보유 버튼
    public GameObject m_uiHave;
    public GameObject m_uiHaveDelete;
    public GameObject m_uiHaveSelect;
    public GameObject m_uiHaveClear;

    // 보유하지 않음 버튼
    public GameObject m_uiNoHave;
    // 보유하지 않음 설명
    public UILabel m_uiNoHaveDescription;


    public GameObject m_uiIconParent;
    /// <summary>
    /// Icon created under m_uiIconParent; it is kept so a repeated InitUI can destroy the old one
    /// first.
    /// </summary>
    GameObject m_icon = null;

    ShopItem m_shopItem = null;

    /// <summary>
    /// Last drawn owned and selected state; Update compares against these to decide when to redraw.
    /// </summary>
    bool m_owned = false;
    bool m_selected = false;


    /// <summary>
    /// Reading this before Init sets m_shopItem throws a NullReferenceException.
    /// </summary>
    public int ItemId { get { return m_shopItem.ItemId; } }

    public void Init(ShopItem shopItem)
    {
        InitUI(shopItem);
    }

    void Update()
    {
        // Before Init there is no item to compare.
        if (m_shopItem == null)
        {
            return;
        }

        bool selected = PlayerInfo.Instance.IsSelectedDeco(m_shopItem.ItemId);

        if (m_owned != m_shopItem.Owned || m_selected != selected)
        {
            SetButtonInfoUI();
        }
    }

    void InitUI(ShopItem shopItem)
    {
        m_shopItem = shopItem;

        // 번역된 이름 적용
        m_uiName.text = shopItem.Name;

        // 설명
        m_uiDescription.text = ItemCategoryInfo.Instance.GetItemDescription(shopItem.Category, shopItem.ItemId);

        // 스킬
        m_uiSkillDescription.text = ItemCategoryInfo.Instance.GetSkillDescription(shopItem.Category, shopItem.ItemId);

        // 아이콘
        if (m_icon)
        {
            // The old icon is destroyed at once so icons do not pile up under the parent when the
            // popup is set up again.
            NGUITools.DestroyImmediate(m_icon);
        }

        m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);

        // 등급
        m_uiGradeIcon.gameObject.SetActive(true);

        // Grades S to C map to their class marks; any other grade keeps the previous sprite name,
        // but the icon stays active.
        switch ((Const.GradeType)shopItem.Grade)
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
        }

        // 보유 여부
        SetButtonInfoUI();
        
    }

    void SetButtonInfoUI()
    {
        // m_owned and m_selected are both refreshed here, so Update stops redrawing until the
        // state changes again.
        m_owned = m_shopItem.Owned;

        if (m_shopItem.Owned)
        {
            m_uiHave.SetActive(true);
            m_uiNoHave.SetActive(false);

            // Select and clear are exclusive: a selected deco shows only the clear button.
            if (PlayerInfo.Instance.IsSelectedDeco(m_shopItem.ItemId))
            {
                m_selected = true;
                m_uiHaveSelect.SetActive(false);
                m_uiHaveClear.SetActive(true);
            }
            else
            {
                m_selected = false;
                m_uiHaveSelect.SetActive(true);
                m_uiHaveClear.SetActive(false);
            }
        }
        else
        {
            m_selected = false;
            m_uiHave.SetActive(false);
            m_uiNoHave.SetActive(true);

            // If ShopItemInfo returns a reward for this item id, that reward's name fills the
            // ui_iteminfodeco_get format; with none, the text is cleared.
            ShopItem reward = ShopItemInfo.Instance.GetItemFromUpgradeReward(m_shopItem.ItemId);
            if (reward != null)
            {
                string rewardName = reward.Name;

                string notice = ResourceManager.Instance.GetString("ui_iteminfodeco_get");
                m_uiNoHaveDescription.text = string.Format(notice, rewardName);
            }
            else
            {
                m_uiNoHaveDescription.text = string.Empty;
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
            case "btn_delete":
                string title = ResourceManager.Instance.GetString("ui_notice_title");
                string message = ResourceManager.Instance.GetString("ui_delete_item");
                string msg = string.Format(message,m_shopItem.Name);
                // Deleting waits for confirmation; OnReturnDeleteItem receives the answer.
                PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnDeleteItem", false);
                break;
            case "btn_clear":

                // The request is sent only while the deco is selected; otherwise the button does
                // nothing.
                if (PlayerInfo.Instance.IsSelectedDeco(m_shopItem.ItemId))
                {
                    StartCoroutine("UnselectDeco", m_shopItem.ItemId);
                }
                
                break;
            case "btn_select":

                // When IsEnableSelectDeco is false, a notice using the ui_decoselect_full string
                // opens instead of a request.
                if (PlayerInfo.Instance.IsEnableSelectDeco(m_shopItem.ItemId))
                {
                    StartCoroutine("SelectDeco", m_shopItem.ItemId);    
                }
                else
                {
                    string titles = ResourceManager.Instance.GetString("ui_notice_title");
                    string messages = ResourceManager.Instance.GetString("ui_decoselect_full");
                    PopupManager.Instance.AddNotice(Notice.Type.kOk, titles, messages, false);    
                }


                
                break;
        }
    }

    void OnReturnDeleteItem(Notice.Return ret)
    {
        switch (ret)
        {
            case Notice.Return.kYes:
                // The popup closes first, and the lobby then deletes the item using m_shopItem,
                // which this class does not clear on close.
                ClosePopup();
                LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
                lobbyScene.DeleteItem(m_shopItem.Category,m_shopItem.ItemId);
                break;
            case Notice.Return.kNo:
                break;
        }
    }

    

    IEnumerator SelectDeco(int itemId)
    {
        // 내부 아이템 정보를 서버에 저장
        Post message = new Post("select_deco.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("decoId",itemId);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == 0)
            {
                InvenItem item = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kDeco, itemId);

                if (item != null)
                {
                    // The selection is stored locally with the inventory item's level; if the item
                    // is not in the inventory, PlayerInfo stays unchanged.
                    PlayerInfo.Instance.SelectDeco(itemId, item.Level);
                }
            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        PopupManager.Instance.CloseLoading();
    }

    IEnumerator UnselectDeco(int itemId)
    {
        // 내부 아이템 정보를 서버에 저장
        Post message = new Post("unselect_deco.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("decoId", itemId);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == 0)
            {
                // Uses m_shopItem.ItemId; btn_clear starts this coroutine with that same id.
                PlayerInfo.Instance.UnselectDeco(m_shopItem.ItemId);
            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        // The loading indicator closes after success or failure.
        PopupManager.Instance.CloseLoading();
    }
}
