/*
 * Pause menu that reports which choice closed it. OnEnable resets the result and hides the lobby
 * button while GuideManager locks the pause. A button press sets m_return and closes the popup.
 * ClosePopup then sends the result to the callback, turning kNone into kContinue.
 */
using UnityEngine;

public class InGamePausePopup : Popup {
    public GameObject m_uiGotoLobby;

    public enum Return {
        kNone = -1,
        kContinue = 0,
        kGotoLobby = 1,
        kOption = 2
    }

    private Return m_return = Return.kNone;

    protected override void OnEnable() {
        base.OnEnable();

        m_return = Return.kNone;

        if (GuideManager.Instance && GuideManager.Instance.LockedGamePause) {
            m_uiGotoLobby.SetActive(false);
        } else {
            m_uiGotoLobby.SetActive(true);
        }
    }

	public void OnBtMessage(GameObject go) {
        m_return = Return.kNone;

		switch(go.name) {
			case "Bt_continue":
                m_return = Return.kContinue;
				break;
            case "Bt_gotolobby":
                m_return = Return.kGotoLobby;
                break;
            case "Bt_option":
                m_return = Return.kOption;
                break;
		}

        // Any other button name leaves kNone, which ClosePopup reports as kContinue.
        ClosePopup();
	}

    public override void ClosePopup()
    {
        base.ClosePopup();

        if (m_return == Return.kNone) {
            m_return = Return.kContinue;
        }

        if (m_goMessage)
        {
            m_goMessage.SendMessage(m_functionMessage, m_return);
        }
    }
}
