/*
 * Shows a modal message with an Ok button, or with a pair of Yes/No-style buttons, and reports
 * which answer the player picked. NoticeParam carries the type, the texts, and either a target
 * object with a function name or a callback. Notice.Init copies these into the popup. On closing,
 * Notice.ClosePopup sends the result through both channels. NoticeEscape also quits the app when
 * the Android back key is pressed.
 */
using UnityEngine;

public class NoticeParam : PopupParam
{
    public Notice.Type Type;
    public string Title;
    public string Msg;
    public GameObject GameObject;
    /// <summary>
    /// Only one way to report the result is filled in: either GameObject with Function, or
    /// onCallback. The other way is left null or empty.
    /// </summary>
    public string Function = string.Empty;
    public Callback onCallback;

    public NoticeParam(Notice.Type type, string title, string msg, GameObject go, string function)
    {
        Init(type, title, msg);

        GameObject = go;
        Function = function;
        onCallback = null;
    }

    public NoticeParam(Notice.Type type, string title, string msg, Callback func)
    {
        // Init resets onCallback to null, so the callback must be assigned after Init. Assigning
        // it earlier would lose it.
        Init(type, title, msg);

        GameObject = null;
        Function = string.Empty;
        onCallback = func;
    }

    public NoticeParam(Notice.Type type, string title, string msg)
    {
        Init(type, title, msg);

        GameObject = null;
        Function = string.Empty;
        onCallback = null;
    }

    private void Init(Notice.Type type, string title, string msg)
    {
        PopupType = Const.PopupType.kNotice;

        Type = type;

        Title = title;

        Msg = msg;

        onCallback = null;
    }
}

public class Notice : Popup
{
    public enum Type
    {
        kOk = 0,
        kOkCancel,
        kYesNo,
        kOkClose
    }

    public enum Return
    {
        kNone = -1,
        kOk = 0,
        kCancel,
        kYes,
        kNo,
        kClose
    }

    public UILabel m_LbTitle;
    public UILabel m_LbMessage;
    public GameObject m_BtOk;
    public GameObject m_BtYes;
    public GameObject m_BtNo;

    public UILabel m_LbOk;
    public UILabel m_LbYes;
    public UILabel m_LbNo;

    private Type m_type;

    private Return m_return = Return.kNone;

    public void Init(NoticeParam param)
    {
        m_type = param.Type;
        m_return = Return.kNone;

        switch (param.Type)
        {
            // kOkClose uses the same single-button layout as kOk. The two differ only in which
            // result Bt_Close and a plain close produce.
            case Type.kOk:
            case Type.kOkClose:
                {
                    m_BtOk.SetActive(true);
                    m_BtYes.SetActive(false);
                    m_BtNo.SetActive(false);

                    m_LbOk.text = ResourceManager.Instance.GetString("ui_ok");
                }
                break;
            case Type.kOkCancel:
                {
                    m_BtOk.SetActive(false);
                    m_BtYes.SetActive(true);
                    m_BtNo.SetActive(true);

                    m_LbYes.text = ResourceManager.Instance.GetString("ui_ok");
                    m_LbNo.text = ResourceManager.Instance.GetString("ui_cancel");
                }
                break;
            case Type.kYesNo:
                {
                    m_BtOk.SetActive(false);
                    m_BtYes.SetActive(true);
                    m_BtNo.SetActive(true);

                    m_LbYes.text = ResourceManager.Instance.GetString("ui_yes");
                    m_LbNo.text = ResourceManager.Instance.GetString("ui_no");
                }
                break;
        }

        m_LbTitle.text = param.Title;
        m_LbMessage.text = param.Msg;

        // Both channels are registered. ClosePopup uses the target object if there is one and then
        // the callback.
        Set(param.GameObject, param.Function);

        Set(param.onCallback);
    }

    public void OnBtMessage(GameObject go)
    {
        // The result is reset first, so a button name that matches no case leaves kNone.
        // ClosePopup then replaces it with the type's default.
        m_return = Return.kNone;

        switch (m_type)
        {
            case Type.kOk:
                if(go.name == "Bt_Ok")
                {
                    m_return = Return.kOk;
                }
                else if (go.name == "Bt_Close")
                {
                    // In kOk mode, the close button also counts as Ok.
                    m_return = Return.kOk;
                }
                break;
            case Type.kOkCancel:
                if (go.name == "Bt_Yes")
                {
                    m_return = Return.kOk;
                }
                else if (go.name == "Bt_No")
                {
                    m_return = Return.kCancel;
                }
                else if (go.name == "Bt_Close")
                {
                    m_return = Return.kCancel;
                }
                break;
            case Type.kYesNo:
                if (go.name == "Bt_Yes")
                {
                    m_return = Return.kYes;
                }
                else if (go.name == "Bt_No")
                {
                    m_return = Return.kNo;
                }
                else if (go.name == "Bt_Close")
                {
                    m_return = Return.kNo;
                }
                break;
            case Type.kOkClose:
                if (go.name == "Bt_Ok")
                {
                    m_return = Return.kOk;
                }
                else if (go.name == "Bt_Close")
                {
                    m_return = Return.kClose;
                }
                break;
        }

        ClosePopup();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();

        // A close with no button pressed, such as one started from elsewhere, gets a default: Ok
        // for kOk, Cancel for kOkCancel, No for kYesNo and Close for kOkClose.
        if (m_return == Return.kNone)
        {
            switch (m_type)
            {
                case Type.kOk:
                    m_return = Return.kOk;
                    break;
                case Type.kOkCancel:
                    m_return = Return.kCancel;
                    break;
                case Type.kYesNo:
                    m_return = Return.kNo;
                    break;
                case Type.kOkClose:
                    m_return = Return.kClose;
                    break;
            }
        }

        if (m_goMessage)
        {
            m_goMessage.SendMessage(m_functionMessage, m_return);
        }

        if (m_onCallback != null)
        {
            m_onCallback(m_return);

            // The callback is cleared after it is called, so a later close does not report again.
            m_onCallback = null;
        }
    }
}

public class NoticeEscape : Notice
{
    /// <summary>
    /// This quits at once on the Android back key, without waiting for an answer.
    /// </summary>
    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
