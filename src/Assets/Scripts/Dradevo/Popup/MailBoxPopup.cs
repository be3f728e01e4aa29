/*
 * Shows the player's mailbox: it fetches the mail list from the server, adds locally held image
 * notices, and builds one slot per entry in a scrollable grid. Two grid panels exist, and the one
 * used depends on whether any fruit mail is present. The Drag and DragPanelPosition properties
 * pick the panel from m_hasFruit, so that flag must be set before either is read. Loading is
 * driven by Update: the m_init flag is cleared by Init and OnDisable, so the first frame after
 * opening starts the request. RequestMailBox, CheckImageNoticeList and InitUI then run as one
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class MailBoxPopup : Popup
{
    public DragUI m_dragNoFruit;
    /// <summary>
    /// Local position of the no-fruit panel, captured in Awake. ResetUI scrolls the panel back to
    /// it.
    /// </summary>
    private Vector3 m_panelPositionNoFruit;
    public DragUI m_dragHasFruit;
    private Vector3 m_panelPositionHasFruit;

    private GameObject m_prefabSlot;

    /// <summary>
    /// Slot objects created by InitUI, in the same order as m_userMail. ResetUI destroys them.
    /// </summary>
    private List<GameObject> m_mailSlot = new List<GameObject>();
    /// <summary>
    /// Server mail followed by image notices. This is the data InitUI turns into slots.
    /// </summary>
    private List<UserMail> m_userMail = new List<UserMail>();

    /// <summary>
    /// Chooses which of the two drag panels is active. InitUI sets it from the fruit mail count.
    /// </summary>
    private bool m_hasFruit;

    public UILabel m_uiMailBoxCount;
    public GameObject m_uiMailEmpty;
    public GameObject m_uiReceiveFruitAll;

    public UILabel m_uiFruitCount;

    /// <summary>
    /// The drag panel for the current mode. It falls back to the no-fruit panel while m_hasFruit is
    /// false, which is its default before the first load.
    /// </summary>
    private DragUI Drag
    {
        get
        {
            if (m_hasFruit)
            {
                return m_dragHasFruit;
            }

            return m_dragNoFruit;
        }
    }

    private Vector3 DragPanelPosition
    {
        get
        {
            if (m_hasFruit)
            {
                return m_panelPositionHasFruit;
            }

            return m_panelPositionNoFruit;
        }
    }

    private void Awake()
    {
        //basePosition
        m_panelPositionNoFruit = m_dragNoFruit.m_uiPanel.transform.localPosition;
        m_panelPositionHasFruit = m_dragHasFruit.m_uiPanel.transform.localPosition;

        m_dragNoFruit.m_parent.SetActive(true);
        m_dragHasFruit.m_parent.SetActive(false);

        // The slot prefab is loaded once and reused for every mail slot that InitUI creates.
        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("mail");
    }

    private void OnDisable()
    {
        ResetUI();

        m_init = false;
    }

    private void ResetUI()
    {
        for (int i = 0; i < m_mailSlot.Count; ++i)
        {
            NGUITools.DestroyImmediate(m_mailSlot[i]);
        }

        m_mailSlot.Clear();

        if (Drag != null)
        {
            // MoveRelative takes an offset, not a target, so the move is the saved position minus
            // the current one. For example, saved (0,0,0) and current (0,250,0) gives a move of
            // (0,-250,0).
            Drag.m_uiPanel.MoveRelative(DragPanelPosition - Drag.m_uiPanel.transform.localPosition);
            Drag.m_uiGrid.Reposition();
        }
    }

    public override void Init()
    {
        base.Init();

        // Clearing the flag makes the next Update refetch the mailbox, so each Init leads to a
        // fresh request.
        m_init = false;
    }

    private bool m_init = false;
    private void Update()
    {
        // Runs once per opening. The flag is set before the coroutine starts, so later frames do
        // not start a second request.
        if (!m_init)
        {
            m_init = true;

            StartCoroutine("RequestMailBox");
        }
    }

    IEnumerator RequestMailBox()
    {
        Post message = new Post("get_mailbox.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        int fruitCount = 0;

        // Starts at a value that is not 0, so a failed transport leaves no success code set. In
        // that case neither branch below runs, but loading still closes and the UI is still built.
        int code = -1000;

        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();

            code = Extension.ToInt(xml.GetInnerValue("response/code"));

            if (code == 0)
            {
                // The list is cleared only on a code 0 reply, just before that reply's entries are
                // added.
                m_userMail.Clear();

                XmlNodeList nodeList = xml.SelectNodes("response/mail");

                foreach (XmlNode node in nodeList)
                {
                    int id = Extension.ToInt(node.GetAttrValue("id"));
                    int mailType = Extension.ToInt(node.GetAttrValue("mailtype"));
                    string msg = node.GetAttrValue("msg");
                    string sender = node.GetAttrValue("sender");
                    int category = Extension.ToInt(node.GetAttrValue("category"));
                    int itemId = Extension.ToInt(node.GetAttrValue("itemid"));
                    int amount = Extension.ToInt(node.GetAttrValue("amount"));
                    int lefttime = Extension.ToInt(node.GetAttrValue("lefttime_sec"));

                    UserMail userMail = new UserMail();
                    userMail.Id = id;
                    userMail.MailType = (Const.MailType)mailType;
                    userMail.Sender = sender;
                    string tempMsg = ResourceManager.Instance.GetString(msg);
                    // The localized template receives the sender as argument {0}. For example, a
                    // template "{0} sent a gift" becomes that text with the sender filled in.
                    userMail.Message = string.Format(tempMsg, sender);
                    userMail.Category = (Const.ItemCategory)category;
                    userMail.ItemId = itemId;
                    userMail.Amount = amount;
                    userMail.LeftTime = lefttime;

                    m_userMail.Add(userMail);

                    // Only fruit mails are counted. InitUI uses the count to choose the fruit
                    // panel and to fill the fruit label.
                    if (userMail.Category == Const.ItemCategory.kFruit)
                    {
                        ++fruitCount;
                    }
                }

                // This is set before the image notices are appended, so the stored count covers
                // server mail only.
                PlayerInfo.Instance.MailBoxCount = m_userMail.Count;
            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        PopupManager.Instance.CloseLoading();

        CheckImageNoticeList(fruitCount);
    }

    /// <summary>
    /// Appends both image notice lists after the server mail, so notices show at the end of the
    /// list. Each notice gets Id -1 and type kImageNotice, which sets it apart from server mail. It
    /// then builds the UI with the fruit count it was given.
    /// </summary>
    private void CheckImageNoticeList(int fruitCount)
    {
        if (NoticeInfo.Instance.ImageNoticeList.Count > 0)
        {
            foreach (ImageNoticeInfo imageNoticeInfo in NoticeInfo.Instance.ImageNoticeList)
            {
                UserMail userMail = new UserMail();
                userMail.Id = -1;
                userMail.MailType = Const.MailType.kImageNotice;

                userMail.Message = imageNoticeInfo.Title;
                userMail.ImgUrl = imageNoticeInfo.ImgUrl;
                userMail.LinkUrl = imageNoticeInfo.LinkUrl;

                m_userMail.Add(userMail);
            }
        }

        if (NoticeInfo.Instance.ImageNoticeNewUserList.Count > 0)
        {
            foreach (ImageNoticeInfo imageNoticeInfo in NoticeInfo.Instance.ImageNoticeNewUserList)
            {
                UserMail userMail = new UserMail();
                userMail.Id = -1;
                userMail.MailType = Const.MailType.kImageNotice;

                userMail.Message = imageNoticeInfo.Title;
                userMail.ImgUrl = imageNoticeInfo.ImgUrl;
                userMail.LinkUrl = imageNoticeInfo.LinkUrl;

                m_userMail.Add(userMail);
            }
        }

        InitUI(fruitCount);
    }

    private void InitUI(int fruitCount)
    {
        // Both panels are hidden first, and only the one chosen by m_hasFruit is shown again after
        // the flag is set.
        m_dragNoFruit.m_parent.SetActive(false);
        m_dragHasFruit.m_parent.SetActive(false);

        if (fruitCount > 0)
        {
            m_hasFruit = true;
            string msgTemp = ResourceManager.Instance.GetString("ui_mailbox_fruitcount");
            m_uiFruitCount.text = string.Format(msgTemp, fruitCount);
        }
        else
        {
            m_hasFruit = false;
        }

        Drag.m_parent.SetActive(true);

        // This must run after m_hasFruit is set and the panel is activated, so that old slots are
        // destroyed and the chosen panel is scrolled back to its start before new slots are added.
        ResetUI();

        int index = 0;

        foreach (UserMail userMail in m_userMail)
        {
            var slotObject = NGUITools.AddChild(Drag.m_uiGrid.gameObject, m_prefabSlot);
            MailSlot mailSlot = slotObject.GetComponent<MailSlot>();

            if (mailSlot)
            {
                // The index counts only slots whose prefab has a MailSlot component, so the
                // numbers stay contiguous. Every created object is still tracked for later
                // destruction.
                mailSlot.Init(userMail, index);

                ++index;
            }

            m_mailSlot.Add(slotObject);
        }

        // Reposition lays the new grid children out in order. Without it the new slots would not
        // be arranged in the grid.
        Drag.m_uiGrid.Reposition();

        if (m_mailSlot.Count > 0)
        {
            m_uiMailEmpty.SetActive(false);

            // The label shows at least 30 as the capacity. For example, 12 entries show "12/30"
            // and 35 entries show "35/35". Image notices are included in this count.
            int max = (int)Mathf.Max(m_mailSlot.Count, 30);
            m_uiMailBoxCount.text = m_mailSlot.Count + "/" + max;
        }
        else
        {
            m_uiMailEmpty.SetActive(true);

            int max = (int)Mathf.Max(m_mailSlot.Count, 30);
            m_uiMailBoxCount.text = m_mailSlot.Count + "/" + max;
        }
    }

    /// <summary>
    /// Buttons are told apart by GameObject name. Names not listed here are ignored.
    /// </summary>
    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_receivefruitall":
                StartCoroutine("OpenMailBoxItemFruitAll");
                break;
            case "btn_close":
                ClosePopup();
                break;
        }
    }

    /// <summary>
    /// Claims fruit mail in one request, with category set to fruit and item id and amount set to
    /// 0. From the reply it handles only request items: each one's item id is looked up as a
    /// friend, and the requests are counted per friend. Each friend then gets one fruit point
    /// increase. For example, three requests give min(SEND_GIFT_MAX_AMOUNT, 3 ×
    /// SEND_GIFT_UNIT_AMOUNT), and a notice reports the count and the amount.
    /// </summary>
    IEnumerator OpenMailBoxItemFruitAll()
    {
        Post message = new Post("get_mailboxitem.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("category", (int)Const.ItemCategory.kFruit);
        message.AddField("itemid", 0);
        message.AddField("amount", 0);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = Extension.ToInt(xml.GetInnerValue("response/code"));
            if (code == 0)
            {
                // Grouping the requests first means one reward call per friend, however many
                // requests that friend sent.
                Dictionary<UserFriend, int> friendGiftRequestCount = new Dictionary<UserFriend, int>();

                XmlNodeList nodeList = xml.SelectNodes("response/item");

                foreach (XmlNode node in nodeList)
                {
                    int itemCode = Extension.ToInt(node.GetAttrValue("itemcode"));
                    string itemName = node.GetAttrValue("itemname");
                    int category = Extension.ToInt(node.GetAttrValue("category"));
                    int itemId = Extension.ToInt(node.GetAttrValue("itemid"));
                    int amount = Extension.ToInt(node.GetAttrValue("amount"));

                    Const.ItemCategory itemCategory = (Const.ItemCategory)category;

                    switch (itemCategory)
                    {
                        case Const.ItemCategory.kReqItem:
                            {
                                UserFriend friend = FriendInfo.Instance.GetFriend(itemId.ToString());

                                if (friendGiftRequestCount.ContainsKey(friend))
                                {
                                    ++friendGiftRequestCount[friend];
                                }
                                else
                                {
                                    friendGiftRequestCount[friend] = 1;
                                }
                            }
                            break;
                    }
                }

                if (friendGiftRequestCount.Count > 0)
                {
                    foreach (var pair in friendGiftRequestCount)
                    {
                        var rewardAmount = Mathf.Min(Const.SEND_GIFT_MAX_AMOUNT, pair.Value * Const.SEND_GIFT_UNIT_AMOUNT);

                        NetworkManager.Instance.RequestIncreaseFruitPoint((int)Const.FruitPoint.kSendGift, pair.Key.InviteCode, rewardAmount);

                        PopupManager.Instance.AddNoticeSimple(pair.Key.Name + "님\nGift 받으려는 요청 " + pair.Value + "건\n" + Const.FruitPoint.kSendGift + " : " + rewardAmount + "\n" + pair.Key.InviteCode, false);
                    }
                }

            }
            else
            {
                NetworkManager.Instance.ResponseFail(code);
            }
        }

        PopupManager.Instance.CloseLoading();
    }
}
