/*
 * Shows the startup splash sequence and then loads scene index 1. Awake picks the language logo in
 * the same way as the login screen, hides the three splash panels and calls Create on the plugin
 * singleton. Start is a coroutine: it shows the market panel for 2.6 seconds when market is
 * MarketCode.GOOGLE, then shows the second panel for 2.6 seconds and the login panel. It then
 * releases the static info holders and loads scene 1 asynchronously.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour 
{
    public GameObject m_uiWelmeza = null;
    public GameObject m_uiGoogle = null;
    public GameObject m_uiLogin = null;

    // 해외 대응 ////////////////////////////////////////////
    public GameObject m_uiLangKor = null;
    public GameObject m_uiLangEng = null;
    public GameObject m_uiLangJpn = null;
    public GameObject m_uiLangChnSim = null;
    public GameObject m_uiLangChn = null;
    //////////////////////////////////////////////////////////

    public MarketCode market = MarketCode.GOOGLE; 
	
    #region System
    private void Awake()
    {
		// 해외 대응 /////////////////////////////////
		InitLogo();
		/////////////////////////////////////////////
    }

    // 해외 대응 ////////////////////////////////////////
	private void InitLogo()
	{
		// English remains if the saved preference matches no entry in
		// ExLocalization.kLanguage_PlayerPrefs.
		int langIndex = (int)ExLocalization.Language.kEnglish;
		if(PlayerPrefs.HasKey("Language"))
		{
			string language = PlayerPrefs.GetString("Language");

			for(int i = 0; i < (int)ExLocalization.Language.kMax; i++)
			{
				if(language == ExLocalization.kLanguage_PlayerPrefs[i])
					langIndex = i;
			}
		}
		else
		{
			SystemLanguage systemLanguage = Application.systemLanguage;

			// Of the device languages, only Korean, Chinese and Japanese get their own logos, and
			// Chinese uses the simplified variant.
			if(systemLanguage == SystemLanguage.Korean)
			{
				langIndex = (int)ExLocalization.Language.kKorea;
			}
			else if(systemLanguage == SystemLanguage.Chinese)
			{
				langIndex = (int)ExLocalization.Language.kChinaSimple;
			}
			else if(systemLanguage == SystemLanguage.Japanese)
			{
				langIndex = (int)ExLocalization.Language.kJapan;
			}
			else
			{
				langIndex = (int)ExLocalization.Language.kEnglish;
			}
		}
			
		// Exactly one language logo stays active; the default branch shows English.
		switch((ExLocalization.Language)langIndex)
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

        // All three panels start hidden so that Start can reveal them one at a time in order.
        m_uiGoogle.SetActive(false);
        m_uiWelmeza.SetActive(false);
        m_uiLogin.SetActive(false);
        DradevoPlugin.Instance.Create();
    }

    private IEnumerator Start()
    {
		// The first panel and its wait happen only for this market code; other markets go straight
		// to the second panel.
		if(market == MarketCode.GOOGLE)
		{
			m_uiGoogle.SetActive( true );
			// 1.3 + 1.3 makes each panel stay up for 2.6 seconds.
			yield return new WaitForSeconds( 1.3f+ 1.3f );
		}

        m_uiWelmeza.SetActive( true );
        yield return new WaitForSeconds( 1.3f +1.3f);
        m_uiLogin.SetActive( true );


        // The static info holders are released after the login panel appears and before the next
        // scene loads.
        FriendInfo.Release();
        GameFriendsInfo.Release();
        GameResultInfo.Release();
        NoticeInfo.Release();
        ItemCategoryInfo.Release();
        LevelInfo.Release();            // 레벨 등록시에 유저 점수 제대로 계산 안될수 있으니 clear 
        MissionCategoryInfo.Release();
        OptionInfo.Release();
        PlayerInfo.Release();
        RushModeInfo.Release();
        ShopItemInfo.Release();
        Version.Release();

        // Yielding the AsyncOperation ends this coroutine only once scene index 1 has finished
        // loading.
        AsyncOperation async = Application.LoadLevelAsync( 1 );
        yield return async;
    }
    #endregion
}
