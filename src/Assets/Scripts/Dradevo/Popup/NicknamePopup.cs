/*
 * Collects a nickname and sends it to the server for one of three flows chosen by useType: a join,
 * a nickname change, or an editor join that first gets a guest id and then runs the join. After a
 * successful join or rename, the key and nickname are saved to PlayerPrefs, the nickname popup is
 * closed, and login starts. On Android, the back key asks whether to quit instead of closing the
 * popup. Each request retries up to three times, but only while the transport itself fails.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class NicknamePopup : Popup
{
    public enum UseType
    {
        kJoin = 0,
        kSetNickname,
        kEditorJoin,
        kMax
    }

    /// <summary>
    /// The default, kMax, matches no case in OnBtMessage, so Ok sends nothing until a caller sets
    /// the type.
    /// </summary>
    private UseType m_useType = UseType.kMax;

    public UseType useType
    {
        get { return m_useType; }
        set { m_useType = value; }
    }

    public UIInput input;

    private void Awake()
    {
        // Switches off the base popup's back-button close. Update handles the back key instead.
        m_isAndroidBackButtonClose = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ShowClosePopup();
            }
        }
    }

    private void OnReturnNoticeEscape(Notice.Return ret)
    {
        switch (ret)
        {
            case Notice.Return.kYes:
                // Quits on Yes. For both answers, the pause is cleared afterwards.
                Application.Quit();
                break;
            case Notice.Return.kNo:
                break;
        }

        SceneManager.Instance.SetPauseDisable();
    }

    private void ShowClosePopup()
    {
        string title = ResourceManager.Instance.GetString("ui_notice_title");
        string message = ResourceManager.Instance.GetString("ui_escape");
        PopupManager.Instance.AddNoticeEscape(Notice.Type.kYesNo, title, message, gameObject, "OnReturnNoticeEscape");
    }

    void OnBtMessage(GameObject obj)
    {
        switch (obj.name)
        {
            case "Bt_Ok":
                {
                    // An empty field shows a notice. Text that fails NickName.IsValidText gets no
                    // response from this code and sends no request.
                    if (input.text.Length == 0)
                    {
                        //nickname error
                        PopupManager.Instance.AddNoticeSimple(ResourceManager.Instance.GetString("notice_write_nickname"), false);
                    }
                    else
                    {
                        if (NickName.IsValidText(input.text))
                        {
                            // The nickname is stored before the request is sent, because SendJoin
                            // and SendSetNickname read it from NetworkManager rather than from the
                            // input field.
                            NetworkManager.Instance.Nickname = input.text;

                            switch (m_useType)
                            {
                                case UseType.kJoin:
                                    StartCoroutine("SendJoin");
                                    break;
                                case UseType.kSetNickname:
                                    StartCoroutine("SendSetNickname");
                                    break;
                                case UseType.kEditorJoin:
                                    StartCoroutine("SendEditorJoin");
                                    break;
                            }
                        }
                    }
                }
                break;
        }
    }

    IEnumerator SendEditorJoin()
    {
        Post msg = new Post("req_guest_appid.php");
        msg.AddField("strNickname", input.text);

        PopupManager.Instance.AddLoading();

        // The do-while loop sends at most three times: tryCount goes 3→2→1→0. Any transport
        // success ends the loop with break, whatever code the server returned, so only transport
        // failures are retried.
        int tryCount = 3;

        do
        {
            yield return StartCoroutine(NetworkManager.Instance.Send(msg));

            if (NetworkManager.Instance.Success())
            {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();

                int code = Extension.ToInt(xml.GetInnerValue("response/code"));

                if (code == 0)
                {
                    // The guest id becomes the user key, so the join that follows is sent under
                    // this new id.
                    string guestId = xml.GetInnerValue("response/guestid").ToString();
                    NetworkManager.Instance.Userkey = guestId;
                    NetworkManager.Instance.Nickname = input.text;
                    // SendJoin opens and closes its own loading indicator inside this one, and
                    // this coroutine waits for it to finish.
                    yield return StartCoroutine("SendJoin");
                }
                else
                {
                    PopupManager.Instance.AddErrorNotice(code);
                }

                break;
            }
        }
        while (--tryCount > 0);

        PopupManager.Instance.CloseLoading();
    }

    IEnumerator SendJoin()
    {
        Post msg = new Post("join.php");
        msg.AddField("strId", NetworkManager.Instance.Userkey);
        msg.AddField("strNickname", NetworkManager.Instance.Nickname);
        msg.AddField("mcc", DradevoPlugin.Instance.GetMCC());
        msg.AddField("lan", DradevoPlugin.Instance.GetLang());

        PopupManager.Instance.AddLoading();

        int tryCount = 3;

        bool success = false;

        do
        {
            yield return StartCoroutine(NetworkManager.Instance.Send(msg));

            if (NetworkManager.Instance.Success())
            {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();

                int code = Extension.ToInt(xml.GetInnerValue("response/code"));

                if (code == 0)
                {
                    success = true;

                    // The key and nickname are saved only on code 0, and PlayerPrefs.Save writes
                    // them out right away.
                    PlayerPrefs.SetString("DradevoUserKey", NetworkManager.Instance.Userkey);
                    PlayerPrefs.SetString("DradevoNickname", NetworkManager.Instance.Nickname);
                    PlayerPrefs.Save();

                    PopupManager.Instance.CloseNickname();
                }
                else if (code == 6)
                {
                    string errMsg = ResourceManager.Instance.GetString("err_errormsg_6");
                    PopupManager.Instance.AddNoticeSimple(errMsg, false);
                }
                else if (code == 10)
                {
                    string errMsg = ResourceManager.Instance.GetString("err_errormsg_10");
                    PopupManager.Instance.AddNoticeSimple(errMsg, false);
                }
                else
                {
                    PopupManager.Instance.AddErrorNotice(code);
                }

                break;
            }
        }
        while (--tryCount > 0);

        // Login starts only after the loop ends and only on code 0, so a server error leaves the
        // player on the nickname step.
        if (success)
        {
            LoginScene login = SceneManager.Instance.GetLoginScene();
            login.DoLogin();
        }

        PopupManager.Instance.CloseLoading();
    }

    /// <summary>
    /// Works like SendJoin but posts to the rename endpoint with only the key and nickname. Its
    /// results are handled the same way: the values are saved, the popup is closed, and login
    /// starts on success.
    /// </summary>
    private IEnumerator SendSetNickname()
    {
        Post msg = new Post("set_nickname.php");
        msg.AddField("strId", NetworkManager.Instance.Userkey);
        msg.AddField("strNickname", NetworkManager.Instance.Nickname);

        PopupManager.Instance.AddLoading();

        int tryCount = 3;

        bool success = false;

        do
        {
            yield return StartCoroutine(NetworkManager.Instance.Send(msg));

            if (NetworkManager.Instance.Success())
            {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();

                int code = Extension.ToInt(xml.GetInnerValue("response/code"));

                if (code == 0)
                {
                    success = true;

                    PlayerPrefs.SetString("DradevoUserKey", NetworkManager.Instance.Userkey);
                    PlayerPrefs.SetString("DradevoNickname", NetworkManager.Instance.Nickname);
                    PlayerPrefs.Save();

                    PopupManager.Instance.CloseNickname();
                }
                else if (code == 6)
                {
                    string errMsg = ResourceManager.Instance.GetString("err_errormsg_6");
                    PopupManager.Instance.AddNoticeSimple(errMsg, false);
                }
                else if (code == 10)
                {
                    string errMsg = ResourceManager.Instance.GetString("err_errormsg_10");
                    PopupManager.Instance.AddNoticeSimple(errMsg, false);
                }
                else
                {
                    PopupManager.Instance.AddErrorNotice(code);
                }

                break;
            }
        }
        while (--tryCount > 0);

        if (success)
        {
            LoginScene login = SceneManager.Instance.GetLoginScene();
            login.DoLogin();
        }

        PopupManager.Instance.CloseLoading();
    }

    /// <summary>
    /// Reopens the nickname popup with the same use type, whatever the notice answer was.
    /// </summary>
    private void ReVisibleNicknamePopup(Notice.Return ret)
    {
        PopupManager.Instance.AddNickname(m_useType);
    }
}
