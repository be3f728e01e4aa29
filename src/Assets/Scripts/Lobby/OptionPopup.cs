/*
 * Lets the player change lobby options and run account actions from one popup. Awake decides which
 * coupon and language widgets are visible, Init copies the saved push flag into m_pushOnOff, and
 * UpdateUI redraws every toggle from OptionInfo plus that local copy. OnBtMessage dispatches on
 * the clicked object's name. Sound, control and sensitivity choices go to OptionInfo at once and
 * are redrawn, while the push choice stays local until ClosePopup. Logout and unregister first end
 * the authorization session, then a coroutine posts to the game server and reconnects on a zero
 * response code. ClosePopup starts lobby coroutines for promotion and push changes and saves the
 * options.
 */
using UnityEngine;
using System.Collections;

public class OptionPopup : Popup 
{
// Property
    public GameObject m_uiBgmOff;
    public GameObject m_uiBgmOn;
    public GameObject m_uiEventSoundOff;
    public GameObject m_uiEventSoundOn;
    public GameObject m_uiPushOff;
    public GameObject m_uiPushOn;
    public GameObject m_uiControlButton;
    public GameObject m_uiControlTouch;

	public UILabel m_uiControlLevel;
	public GameObject[] m_uiControlLevelOn;
	public GameObject[] m_uiControlLevelOff;
	
	public GameObject m_uiCoupon;

	
	public GameObject m_uiLanguageEnable;
	public GameObject m_uiLanguageDisable;
	public UILabel m_uiLanguage;

// Member
    private bool m_pushOnOff;
    /// <summary>
    /// Set once the coupon page is opened. Only Awake clears it, so every later close of this popup
    /// instance starts the lobby's promotion check again.
    /// </summary>
    private bool m_needCheckPromotion;

    void Awake()
    {
		// A NetworkManager flag decides whether the coupon button is offered at all.
		if(NetworkManager.Instance.IsIOSReview) {
			m_uiCoupon.SetActive(false);
        }
		else {
 			m_uiCoupon.SetActive(true);
       }

		// A second flag swaps the language button for its disabled version, so the language popup
		// cannot be opened in that case.
		if(NetworkManager.Instance.IsNaver)
        {
			m_uiLanguageEnable.SetActive(false);
			m_uiLanguageDisable.SetActive(true);
        }
        else
        {
            m_uiLanguageEnable.SetActive(true);
            m_uiLanguageDisable.SetActive(false);
        }

        m_needCheckPromotion = false;
    }

    public override void Init()
    {
        // Each Init resets the pending push flag to the saved value.
        m_pushOnOff = OptionInfo.Instance.Push;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // The icons follow the stored volume numbers, not the BGMVolumeOn and EventVolumeOn flags
        // that the buttons set, so they show whatever volume those setters leave. A volume of zero
        // counts as off.
        m_uiBgmOff.SetActive(OptionInfo.Instance.BGMVolume == 0);
        m_uiBgmOn.SetActive(OptionInfo.Instance.BGMVolume != 0);
        m_uiEventSoundOff.SetActive(OptionInfo.Instance.EventVolume == 0);
        m_uiEventSoundOn.SetActive(OptionInfo.Instance.EventVolume != 0);
        m_uiPushOff.SetActive(!m_pushOnOff);
        m_uiPushOn.SetActive(m_pushOnOff);
        m_uiControlButton.SetActive(!OptionInfo.Instance.InputTouch);
        m_uiControlTouch.SetActive(OptionInfo.Instance.InputTouch);

		// ControlLevel is 1-based and both arrays need at least three entries. With ControlLevel
		// 2, index 1 shows its On object and indices 0 and 2 show Off. A level outside 1 to 3
		// leaves all three Off.
		for(int i=0; i<3; i++)
		{
			if(i == OptionInfo.Instance.ControlLevel-1)
			{
				m_uiControlLevelOn[i].SetActive(true);
				m_uiControlLevelOff[i].SetActive(false);
			}
			else {
				m_uiControlLevelOn[i].SetActive(false);
				m_uiControlLevelOff[i].SetActive(true);
			}
		}
		string stringKey = string.Empty;
		stringKey = ResourceManager.Instance.GetString("ui_optionpopup_sensitivity_level");
		// The localized text is a format string whose {0} receives the level number.
		m_uiControlLevel.text = string.Format(stringKey, OptionInfo.Instance.ControlLevel);


		// The current language maps to a string key, which ResourceManager then resolves like any
		// other UI text.
		stringKey = ExLocalization.Instance.GetLanguageStringKey(ExLocalization.Instance.CurrentLanguage);
		m_uiLanguage.text = ResourceManager.Instance.GetString(stringKey);
    }
    private void OnBtMessage(GameObject go)
    {
        // Buttons are told apart only by their GameObject name, so renaming a button in the scene
        // disconnects it from its case here.
        switch (go.name)
        {
            case "Bt_Close":                        
            case "btn_close":
                ClosePopup();
                break;
            // Each sound pair works as a toggle. Pressing the button shown for the off state turns
            // the setting on, and the redraw swaps which button is visible.
            case "btn_bgmvolume_off":
                OptionInfo.Instance.BGMVolumeOn = true;
                UpdateUI();
                break;
            case "btn_bgmvolume_on":
                OptionInfo.Instance.BGMVolumeOn = false;
                UpdateUI();
                break;
            case "btn_eventvolume_off":
                OptionInfo.Instance.EventVolumeOn = true;
                UpdateUI();
                break;
            case "btn_eventvolume_on":
                OptionInfo.Instance.EventVolumeOn = false;
                UpdateUI();
                break;
            // m_pushOnOff is a pending copy, and only it changes here. ClosePopup writes
            // OptionInfo.Push and starts the lobby's OnOffPush only if the value then differs, so
            // toggling twice before closing sends nothing.
            case "btn_push_off":
                m_pushOnOff = true;
                UpdateUI();
                break;
            case "btn_push_on":
                m_pushOnOff = false;
                UpdateUI();
                break;
            case "btn_control_button":
                OptionInfo.Instance.InputTouch = true;
                UpdateUI();
                break;
            case "btn_control_touch":
                OptionInfo.Instance.InputTouch = false;
                UpdateUI();
                break;
            // The On and Off variants of a level share a case, so pressing the level that is
            // already active just writes the same value again.
            case "btn_controllevel_1_on":
			case "btn_controllevel_1_off":
				OptionInfo.Instance.ControlLevel = 1;
                UpdateUI();
                break;
			case "btn_controllevel_2_on":
			case "btn_controllevel_2_off":
				OptionInfo.Instance.ControlLevel = 2;
                UpdateUI();
                break;
			case "btn_controllevel_3_on":
			case "btn_controllevel_3_off":
				OptionInfo.Instance.ControlLevel = 3;
                UpdateUI();
                break;
			case "btn_language":
				// Options are saved before the language popup opens, so changes made so far
				// persist even if this popup is never closed through ClosePopup.
				OptionInfo.Instance.Save();
				PopupManager.Instance.AddPopup("language");
				break;

			
            case "btn_profile":
                App.Instance.Main();
                break;
            case "btn_customcenter":
                {
                    // The localized string is a format template. In order, its placeholders
                    // receive a fixed tag, the node id, the section name, the user key, the first
                    // service id (empty when the profile has none) and the game code.
                    string url = ResourceManager.Instance.GetString("local_custom_url");
                    string serviceId = string.Empty;
                    if( Profile.Instance.Services.Count > 0 )
                        serviceId = Profile.Instance.Services[0].serviceId;
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat(url, "DRADEVO", NetworkManager.Instance.NodeId, "faq", NetworkManager.Instance.Userkey, serviceId, DradevoPlugin.Instance.GameCode);                                    
                    Application.OpenURL(sb.ToString());
                }
                break;
            case "btn_story":
                // Plays the intro movie full screen, and any input cancels it. Returning here has
                // the same effect as break.
                Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
                return;
            case "btn_logout":
                // Logout happens in two stages. The authorization session ends first, and only its
                // success callback starts the server-side Logout coroutine.
                Authorization.Instance.Logout(OnCompleteLogout, OnFailedLogout);
                break;
            case "btn_coupon":
            {
				// Only the user key goes through Encrypt.AESEnc before it is put into the
				// template. The result is appended to the system base URL.
				string url = ResourceManager.Instance.GetString("coupon_url");
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat(url, DradevoPlugin.Instance.GameCode, Encrypt.AESEnc(NetworkManager.Instance.Userkey), DradevoPlugin.Instance.GetMCC(), DradevoPlugin.Instance.GetLang());
             	string URL = NetworkManager.Instance.SysURL + sb.ToString();
             	Application.OpenURL(URL);
				m_needCheckPromotion = true;
        	}
                break;
            case "btn_unregister":
                string title = ResourceManager.Instance.GetString("ui_notice_warning");
                string msg = ResourceManager.Instance.GetString("ui_optionpopup_confirm_unregister");
                // The yes/no notice reports back by calling OnConfirmUnregister on this GameObject
                // by name, so that method must keep its name.
                PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnConfirmUnregister", false);
                break;
        }
    }

    private void OnCompleteLogout(SessionState state)
    {
        // The coroutine is started by name, so the Logout method must keep its name.
        StartCoroutine("Logout");
    }

    private void OnFailedLogout(SessionState state, int errorCode, string errorMessage)
    {
        string title = ResourceManager.Instance.GetString("err_error");
        // The numeric error code is cast to the error enum, and the enum name is used as the
        // string key. The errorMessage argument is not displayed.
        string msg = ResourceManager.Instance.GetString(((DradevoErrorCode)errorCode).ToString());
        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, false);
    }

    private IEnumerator Logout()
    {
        // Posts the user key to the logout endpoint behind a loading indicator. A response code of
        // 0 means success. Any other code, or a failed send, only closes the loader.
        Post message = new Post("logout.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if (NetworkManager.Instance.Success())
        {
            System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == 0)
            {                
                onLogoutComplete();
            }
            else
            {
                onLogoutFail();
            }
        }
        else
        {
            onLogoutFail();
        }

        yield break;
    }

    private void onLogoutComplete()
    {
        // 로그아웃 후에는 저장된 PlayerPrefs를 삭제해줘야한다.
        PlayerPrefs.DeleteKey("DradevoUserKey");
        PlayerPrefs.DeleteKey("DradevoNickname");

        PopupManager.Instance.CloseLoading();

        // Reconnect runs only after the stored key and nickname have been deleted.
        NetworkManager.Instance.OnReconnect();
    }

    private void onLogoutFail()
    {
        PopupManager.Instance.CloseLoading();
    }

    /// <summary>
    /// Any answer other than Yes leaves the account untouched.
    /// </summary>
    private void OnConfirmUnregister(Notice.Return ret)
    {
        if (ret != Notice.Return.kYes)
            return;

        // Unregistering also ends the authorization session first. Its success callback then
        // starts the Unregister coroutine by name.
        Authorization.Instance.Logout(OnCompleteUnregister, OnFailedRegister);
    }

    private void OnCompleteUnregister(SessionState state)
    {
        StartCoroutine("Unregister");
    }

    private void OnFailedRegister(SessionState state, int errorCode, string errorMessage)
    {
        string title = ResourceManager.Instance.GetString("err_error");
        string msg = ResourceManager.Instance.GetString(((DradevoErrorCode)errorCode).ToString());
        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, false);
    }

    private IEnumerator Unregister()
    {
        // Uses the same request pattern as Logout but posts to the account removal endpoint, again
        // treating response code 0 as success.
        Post message = new Post("account_quit.php");
        message.AddField("strId", NetworkManager.Instance.Userkey);

        PopupManager.Instance.AddLoading();

        yield return StartCoroutine(NetworkManager.Instance.Send(message));

        if(NetworkManager.Instance.Success())
        {
            System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == 0)
            {
                onUnregisterComplete();
            }
            else
            {
                onUnregisterFail();
            }
        }
        else
        {
            onUnregisterFail();
        }

        yield break;
    }

    /// <summary>
    /// On success the loader closes and control passes to NetworkManager's reconnect.
    /// </summary>
    private void onUnregisterComplete()
    {
        PopupManager.Instance.CloseLoading();
        NetworkManager.Instance.OnReconnect();
    }

    private void onUnregisterFail()
    {
        PopupManager.Instance.CloseLoading();
    }

    public override void ClosePopup()
    {
        // The promotion check runs on the lobby scene object, so it keeps going after this popup
        // is deactivated by the base close.
        if (m_needCheckPromotion)
        {
            LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
            if (lobbyScene)
            {
                lobbyScene.StartCoroutine("CheckPromotion");
            }
        }


        base.ClosePopup();

        // Push is compared after the base close. Only a real change is written to OptionInfo and
        // forwarded to the lobby's OnOffPush coroutine with the new value.
        if (m_pushOnOff != OptionInfo.Instance.Push)
        {
            OptionInfo.Instance.Push = m_pushOnOff;

            LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
            if (lobbyScene)
            {
                lobbyScene.StartCoroutine("OnOffPush", m_pushOnOff);
            }
        }

        // Saving at close persists every option that was changed directly on OptionInfo while the
        // popup was open.
        OptionInfo.Instance.Save();
    }
}
