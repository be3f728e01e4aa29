/*
 * One friend row in the send-fruit popup. Init fills the name, level, profile, favorite marker and
 * message. Pressing send requires at least 10 of the chosen fruit and an open send window for that
 * friend, then posts the send to the server. On success it spends 10 fruit, adds the returned
 * fruit points, stamps the friend's send time, and reports to the parent popup; Update turns the
 * button into its sent state once m_isSent is set.
 */
using UnityEngine;
using System.Collections;

public class FriendSendFruitSlot : MonoBehaviour
{
    public UILabel m_uiName = null;
    public UILabel m_uiLevel = null;
    public IconFriend m_uiIconFriend = null;
    public GameObject m_uiSend = null;
    public GameObject m_uiSent = null;
    public GameObject m_uiBgOdd = null;
    public GameObject m_uiBgEven = null;
    public GameObject m_uiFavorite = null;

    public UILabel m_uiMessage = null;

    private FriendSendFruitPopup m_popupParent = null;

    private UserFriend m_userFriend = null;
    private int m_fruitId = 0;
    /// <summary>
    /// Also settable through Sent, so the parent popup can mark rows as sent; Update applies it on
    /// the next frame.
    /// </summary>
    private bool m_isSent = false;

    public string FriendUserKey { get { return m_userFriend.Userkey; } }

    public bool Sent { get { return m_isSent; } set { m_isSent = value; } }

    void Awake()
    {
        m_uiSend.SetActive(true);
        m_uiSent.SetActive(false);

        m_isSent = false;
    }

    void Update()
    {
        if (m_isSent == true)
        {
            m_uiSend.SetActive(false);
            m_uiSent.SetActive(true);
        }
    }

    public void Init(UserFriend userFriend, int fruitId, FriendSendFruitPopup popup, int index)
    {
        m_userFriend = userFriend;
        m_fruitId = fruitId;
        m_popupParent = popup;

        m_uiName.text = userFriend.Nickname;
        m_uiLevel.text = string.Format("Lv.{0}", userFriend.Level);

        m_uiIconFriend.LoadProfile(userFriend.Userkey, userFriend.ProfileURL);

        if (index % 2 == 0)
        {
            m_uiBgEven.SetActive(true);
            m_uiBgOdd.SetActive(false);
        }
        else
        {
            m_uiBgEven.SetActive(false);
            m_uiBgOdd.SetActive(true);
        }

        if (userFriend.Favorite == true)
        {
            m_uiFavorite.SetActive(true);
            // The favorite marker is placed 8 units right of the level text's end; e.g.
            // relativeSize.x 2.5 at font size 20 gives width 50, so a label at x 100 puts the
            // marker at 158.
            Vector2 relativeSize = m_uiLevel.relativeSize;
            float fontSize = m_uiLevel.font.size;
            float fSize = relativeSize.x * fontSize;
            Vector3 pos = m_uiFavorite.transform.localPosition;
            pos.x = m_uiLevel.transform.localPosition.x + fSize + 8.0f;
            m_uiFavorite.transform.localPosition = pos;
        }
        else
        {
            m_uiFavorite.SetActive(false);
        }

        m_uiMessage.text = userFriend.SendFruitMessage;
    }

    void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_send":
                // Fruit amounts are indexed from zero while fruit ids start at 1, so fruit id 1
                // reads index 0; sending needs 10 or more of that fruit.
                if (PlayerInfo.Instance.GetFruitAmount(m_fruitId - 1) < 10)
                {
                    string key = ResourceManager.Instance.GetString("ui_notenough_fruit");
                    PopupManager.Instance.AddNoticeSimple(key, true);
                    return;
                }

                // The friend's send window must be open; otherwise a notice is shown and nothing
                // is sent.
                if (m_userFriend.SendFruitTimeOn == false)
                {
                    string key = ResourceManager.Instance.GetString("ui_notenough_fruittime");
                    PopupManager.Instance.AddNoticeSimple(key, true);
                    return;
                }

                // The string overload passes the friend's key as the coroutine's single argument.
                StartCoroutine("RequestSendFruit", m_userFriend.Userkey);
                break;
        }
    }

    IEnumerator RequestSendFruit(string userKey)
    {
        Post message = new Post("send_fruit.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("strFriendId", userKey);
        message.AddField("fruitId", m_fruitId);

        bool reloadFruitPoint = false;
        bool success = false;

        PopupManager.Instance.AddLoading();
        // Waits for the send; on a transport failure the code is not read and only loading is
        // closed.
        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();
            if (code == 0)
            {
                success = true;
                // The server returns the fruit points earned, which are added and shown in the
                // success message.
                int addPoint = xml.GetInnerValue("response/fruitpoint").ToInt();
                PlayerInfo.Instance.AddFruitPoint(addPoint, Const.FruitPointAddType.kSendFruit);

                int amount = PlayerInfo.Instance.GetFruitAmount(m_fruitId - 1);
                // The local amount is reduced by the same 10 the send check required, e.g. 25
                // becomes 15.
                amount -= 10;

                PlayerInfo.Instance.SetFruitAmount(m_fruitId - 1, amount);

                UserFriend userFriend = FriendInfo.Instance.GetFriend(userKey);
                // The send time is stamped on FriendInfo's entry for the friend's key, marking
                // when this friend last received fruit.
                userFriend.SendFruitTime = Help.GetUnixTimeNow();
                m_isSent = true;

                if (m_popupParent)
                {
                    string key = ResourceManager.Instance.GetString("ui_sendfruit_success");
                    string msg = string.Format(key, addPoint);
                    m_popupParent.SetMessage(msg);
                }

                PlayerInfo.Instance.ResetSendFruitCount(3);
            }
            else
            {
                switch (code)
                {
                    // These four codes show their own error notice and also request a fruit point
                    // reload after loading closes; other codes use the generic failure handling.
                    case 61:
                    case 62:
                    case 63:
                    case 64:
                        {
                            PopupManager.Instance.AddErrorNotice(code);
                            reloadFruitPoint = true;
                            break;
                        }

                    default:
                        {
                            NetworkManager.Instance.ResponseFail(code);        
                            break;
                        }
                }
            }
        }

        PopupManager.Instance.CloseLoading();

        if (reloadFruitPoint == true)
        {
            LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
            if (lobby)
            {
                // Reloads fruit points through the lobby scene, and only if the lobby scene
                // exists.
                lobby.StartCoroutine("GetFruitPoint");
            }
        }

        if (success)
        {
            // The send-fruit mission counts one per successful send.
            MissionManager.Instance.CheckInEtc(Const.MissionType.kFriendSendFruit, 1);
        }
    }
}
