/*
 * Runs the login screen UI. Awake shows the login root, loads string resources, hides the editor
 * login control and shows the logo matching the chosen language. The language comes from a saved
 * "Language" preference matched against ExLocalization.kLanguage_PlayerPrefs, or else from the
 * device language, with English as the fallback. Other code reports progress through
 * SetLoadingText, which tags each message with a step counter capped at kMaxLoginStep and moves
 * the slider.
 */
using UnityEngine;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

public class LoginMain : MonoBehaviour 
{
    /// <summary>
    /// Denominator shown in the progress text. The counter stops at this value, so any extra calls
    /// keep showing "(6/6)".
    /// </summary>
    private const int kMaxLoginStep = 6;

    // 해외 대응 ////////////////////////////////////////////
    public GameObject m_uiLangKor = null;
    public GameObject m_uiLangEng = null;
    public GameObject m_uiLangJpn = null;
    public GameObject m_uiLangChnSim = null;
    public GameObject m_uiLangChn = null;
    //////////////////////////////////////////////////////////
    public GameObject m_uiLogin = null;
    public UILabel m_uiVersion = null;
    public UILabel m_uiId = null;
    public UILabel m_uiLog = null;
    public GameObject m_uiLoginEditor = null;
    public GameObject m_uiLoading = null;
    public UILabel m_uiLoadingText = null;
    public UISlider m_uiLoadingSlider = null;

    public GameObject m_allMark = null;

    private string m_lastUserId = string.Empty;
    /// <summary>
    /// Set to 1 in Start and advanced after each SetLoadingText call.
    /// </summary>
    private int m_loginStep = 0;

    #region Temp
    private void RRR()
    {
        string ss = string.Empty;
        bool[] arr = new bool[1000];

        for( int i = 0; i < 1000; i++ )
        {
            int value = UnityEngine.Random.Range( 0, 1000 );
            while( arr[value] == true )
                value = UnityEngine.Random.Range( 0, 1000 );

            arr[value] = true;

            ss += value + "\n";
        }
    }
    #endregion

    #region System
    private void Awake()
    {
        m_uiLogin.SetActive( true );
        ResourceManager.Instance.Load( ResourceManager.ResourceType.kStringInfo );
        
		SetEnableLogin( false );

        // 언어 변경 작업 ////////////////
        InitLogo();
        //////////////////////////////////
    }

    // 해외 대응 ////////////////////////////////////////
    private void InitLogo()
    {
        // English stays selected if a saved preference matches none of the known language strings.
        int index = (int)ExLocalization.Language.kEnglish;

        if(PlayerPrefs.HasKey("Language"))
        {
            string language = PlayerPrefs.GetString("Language");

            // Scans every language up to kMax; the index of the matching saved string replaces the
            // default.
            for(int i = 0; i < (int)ExLocalization.Language.kMax; i++)
            {
                if(language == ExLocalization.kLanguage_PlayerPrefs[i])
                {
                    index = i;
                }
            }
        }
        else
        {
            SystemLanguage systemLanguage = Application.systemLanguage;

            // Only Korean, Chinese and Japanese device languages map to their own logos, and
            // Chinese maps to the simplified variant. kChinaBunCha can therefore be reached only
            // through a saved preference.
            if(systemLanguage == SystemLanguage.Korean)
            {
                index = (int)ExLocalization.Language.kKorea;
            }
            else if(systemLanguage == SystemLanguage.Chinese)
            {
                index = (int)ExLocalization.Language.kChinaSimple;
            }
            else if(systemLanguage == SystemLanguage.Japanese)
            {
                index = (int)ExLocalization.Language.kJapan;
            }
            else
            {
                index = (int)ExLocalization.Language.kEnglish;
            }
        }

        // Exactly one of the five logo objects is left active; any unexpected index shows the
        // English logo.
        switch((ExLocalization.Language)index)
        {
            case ExLocalization.Language.kKorea:
                m_uiLangKor.SetActive(true);
                m_uiLangEng.SetActive(false);
                m_uiLangJpn.SetActive(false);
                m_uiLangChnSim.SetActive(false);
                m_uiLangChn.SetActive(false);
            break;

            case ExLocalization.Language.kEnglish:
                m_uiLangKor.SetActive(false);
                m_uiLangEng.SetActive(true);
                m_uiLangJpn.SetActive(false);
                m_uiLangChnSim.SetActive(false);
                m_uiLangChn.SetActive(false);
            break;

            case ExLocalization.Language.kJapan:
                m_uiLangKor.SetActive(false);
                m_uiLangEng.SetActive(false);
                m_uiLangJpn.SetActive(true);
                m_uiLangChnSim.SetActive(false);
                m_uiLangChn.SetActive(false);
            break;

            case ExLocalization.Language.kChinaSimple:
                m_uiLangKor.SetActive(false);
                m_uiLangEng.SetActive(false);
                m_uiLangJpn.SetActive(false);
                m_uiLangChnSim.SetActive(true);
                m_uiLangChn.SetActive(false);
            break;

            case ExLocalization.Language.kChinaBunCha:
                m_uiLangKor.SetActive(false);
                m_uiLangEng.SetActive(false);
                m_uiLangJpn.SetActive(false);
                m_uiLangChnSim.SetActive(false);
                m_uiLangChn.SetActive(true);
            break;
            
            default:
                m_uiLangKor.SetActive(false);
                m_uiLangEng.SetActive(true);
                m_uiLangJpn.SetActive(false);
                m_uiLangChnSim.SetActive(false);
                m_uiLangChn.SetActive(false);
            break;
        }
    }
    //////////////////////////////////////////////////////

    private void Start()
    {
        m_uiVersion.text = Version.Instance.ShowVersion;
        m_uiId.text = string.Empty;
        m_uiLog.text = string.Empty;
        // Step counting restarts here, so the first SetLoadingText call shows "(1/6)".
        m_loginStep = 1;

        // The m_allMark object is shown only while this NetworkManager flag is true.
        if (NetworkManager.Instance.IsNaver)
        {
            m_allMark.SetActive(true);
        }
        else
        {
            m_allMark.SetActive(false);
        }
    }

    private void Update()
    {
        // The version label is refreshed every frame, so changes to Version.Instance.ShowVersion
        // after Start still appear.
        m_uiVersion.text = Version.Instance.ShowVersion;
    }
    #endregion
	
    #region Event
    private void OnBtMessage( GameObject go )
    {
        // Button events are ignored, with an error logged, until a login scene is registered with
        // SceneManager.
        LoginScene scene = SceneManager.Instance.GetLoginScene();
        if( scene == null )
        {
            Logger.LogError( "Login Scene is not prepare." );
            return;
        }

        switch( go.name )
        {
            // The only button handled opens the nickname popup in join mode; any other button name
            // does nothing.
            case "Bt_LoginTester":
                PopupManager.Instance.AddNickname( NicknamePopup.UseType.kJoin );
                break;
        }
    }
    #endregion

    #region Public
    public void SetLoadingText( string text, int loadingPercent )
    {
        // For example, on step 3 with text "Loading" the label reads "Loading (3/6)".
        string bonus = " (" + m_loginStep + "/" + kMaxLoginStep + ")";
        m_uiLoadingText.text = text + bonus;
        // The percent is scaled to the slider's 0–1 range; for example, 45 gives 0.45.
        m_uiLoadingSlider.sliderValue = ( float )( loadingPercent / 100.0f );

        // Only on the dev server type is each message also appended to the log label, one per
        // line.
        if((NetworkManager.ServerTypeList)NetworkManager.Instance.ServerType == NetworkManager.ServerTypeList.kDev)
        {
            m_uiLog.text += "\n" + text;
        }

        ++m_loginStep;
        // Capping at kMaxLoginStep keeps the shown step from running past the total.
        if( m_loginStep >= kMaxLoginStep )
            m_loginStep = kMaxLoginStep;
    }

    public void SetDisableLogin()
    {
        m_uiLoginEditor.SetActive( false );
    }

    public void SetEnableLogin( bool enable )
    {
        m_uiLoginEditor.SetActive( enable );
    }
    #endregion
}
