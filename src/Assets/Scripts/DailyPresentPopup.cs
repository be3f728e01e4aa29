/*
 * Shows a daily reward message loaded in Awake; Bt_Ok closes it, and the close then sends the
 * callback message stored on the base Popup to its target, if one is set.
 */
using UnityEngine;

public class DailyPresentPopup : Popup
{
    public UILabel m_uiMessage;

    void Awake()
    {
        m_uiMessage.text = ResourceManager.Instance.GetString("ui_todayfirst_reward");
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "Bt_Ok":
                ClosePopup();
                break;
            default:
                break;
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        
        if (m_goMessage)
            m_goMessage.SendMessage(m_functionMessage);
    }
}
