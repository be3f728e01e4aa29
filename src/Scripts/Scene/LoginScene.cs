/*
 * Drives the login scene from start-up to the lobby as a chain of coroutines and callbacks. Start
 * runs a version check against the server. ConnectDradevoLogin then checks for an urgent notice
 * and runs the platform login, profile and friend requests, and SendCheckAccount confirms the
 * account. That confirmation sets m_successInitialCheck, which DoLogin requires, and
 * LoginAndLoading walks the LoginStep tables: resource update, login, shop list, user data,
 * friends. A failing step sets m_loginFailed, which stops the walk and offers only a quit notice;
 * full success sets m_moveToLobby, which Update turns into the intro movie and the scene change.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using LitJson;

/// <summary>
/// Unity calls Awake, Start and Update on this component. The coroutines are chained with
/// StartCoroutine, mostly by method name, and they write into shared singletons such as
/// NetworkManager, PlayerInfo and ShopItemInfo.
/// </summary>
public class LoginScene : Scene
{
	/// <summary>
	/// Awake instantiates the prefab under this parent, so both fields must be assigned in the
	/// inspector.
	/// </summary>
	public GameObject		m_uiParent	= null;
	public GameObject		m_prefabUI	= null;
	/// <summary>
	/// Created in Awake. CheckVersion and every loading step write their progress text through it,
	/// which is why it has to exist before Start runs.
	/// </summary>
	private LoginMain		m_uiMain	= null;

	/// <summary>
	/// Set only when GetVersion gets a success code and finds a version node for the current
	/// market. CheckVersion reads it to choose between the failure notice and going on, and
	/// OnApplicationTerminateUrgent clears it before rerunning the check.
	/// </summary>
	private bool			m_versionCheck		= false;
	/// <summary>
	/// True when the installed build is older than the server allows: its major version is below
	/// the server's, or the major matches and its binary version is below binarymin.
	/// </summary>
	private bool			m_binaryUpdate		= false;
	/// <summary>
	/// Guard for DoLogin and DoLoginNewQuestId. Only SendCheckAccount sets it, so a login call made
	/// before the account check has started returns without doing anything.
	/// </summary>
	private bool			m_successInitialCheck	= false;
	/// <summary>
	/// Set by any loading step that gives up. LoginAndLoading checks it after each step, and once
	/// it is set the failure notice appears, whose button quits. Nothing in this class resets it to
	/// false.
	/// </summary>
	private bool			m_loginFailed		= false;
	/// <summary>
	/// Handoff from the loading coroutine to Update. It is set after the last step succeeds and
	/// cleared by Update as soon as GotoLobby starts, so the transition happens once.
	/// </summary>
	private bool			m_moveToLobby		= false;

	/// <summary>
	/// Step order for the loading sequence. The numeric values double as indexes into the three
	/// parallel tables below, so kResourceUpdate must stay 0 and the entries must stay contiguous.
	/// </summary>
	private enum LoginStep
	{
		/// <summary>
		/// kInvalid is only the starting value of m_loginStep, and kMax is never used as an index.
		/// </summary>
		kInvalid			= -1,
		kResourceUpdate		= 0,
		kLogin,
		kLoadingItemList,
		kLoadingUserData,
		kLoadingUserFriend,
		kLoginEnd,

		kMax,
	};

	/// <summary>
	/// String keys for the progress text, one per step from kResourceUpdate to kLoginEnd, in enum
	/// order. ResourceManager.GetString turns each key into display text.
	/// </summary>
	private string[]	kLoginStepMsg = 
	{ 
		"loading_resourceupdate",
		"loading_login", 
		"loading_item_data", 
		"loading_user_data",
		"loading_rank_data",
		"loading_end_to_lobby",
	};

	/// <summary>
	/// Percent shown with each step's text, indexed the same way. For example, entering
	/// kLoadingUserData shows 55, and reaching kLoginEnd shows 100.
	/// </summary>
	private int[] kLoginStepPercent =
	{
		10,
		20, 
		25, 
		55,
		80,
		100,
	};

	/// <summary>
	/// Names of the coroutines started for each step through StartCoroutine(string), so renaming
	/// one of those methods breaks its step. The kLoginEnd entry is empty because LoginAndLoading
	/// stops before starting anything at that index.
	/// </summary>
	private string[] kLoginStepFunction =
	{
		"UpdateResource",
		"RequestLogin",
		"GetItemListAll",
		"GetUserDataAll",
		"GetFriend",
		string.Empty,
	};

	/// <summary>
	/// Current index into the step tables. It stays kInvalid until LoginAndLoading picks its first
	/// step.
	/// </summary>
	private int m_loginStep = (int)LoginStep.kInvalid;

	/// <summary>
	/// Chosen in Start from the market code. InitShopItemCash uses it to pick the dollar or won
	/// price column and stores it as the price type of cash items.
	/// </summary>
	private Const.MoneyType m_moneyType = Const.MoneyType.kWon;

	/// <summary>
	/// Title and message shared by several notice popups; each notice overwrites them when it is
	/// built.
	/// </summary>
	private string m_title					= string.Empty;
	private string m_msg					= string.Empty;

	/// <summary>
	/// Runs after Awake, so m_uiMain already exists when CheckVersion writes loading text. Market
	/// value 3 selects won prices and every other value selects dollars. The plugin is initialised
	/// before the version check, because GetVersion asks it for the language and for global server
	/// info.
	/// </summary>
	private void Start()
	{
        if(NetworkManager.Instance.Market == 3)
        {
            m_moneyType = Const.MoneyType.kWon;
        }
        else
        {
            m_moneyType = Const.MoneyType.kDollar;
        }

        DradevoPlugin.Instance.Init(NetworkManager.Instance.GetZoneURL, NetworkManager.Instance.LogLevel, (MarketCode)NetworkManager.Instance.Market);
		StartCoroutine("CheckVersion");
	}

	/// <summary>
	/// Builds the login UI under m_uiParent. The review play counter is seeded with
	/// Const.kReviewEnablePlayCount only when the key is missing, so an existing count is left as
	/// it is.
	/// </summary>
	private void Awake()
	{
		GameObject child = NGUITools.AddChild(m_uiParent, m_prefabUI);
		m_uiMain = child.GetComponent<LoginMain>();

		m_versionCheck = false;

		if (PlayerPrefs.HasKey(Const.kPrefReviewPlayCount) == false)
		{
			PlayerPrefs.SetInt(Const.kPrefReviewPlayCount, Const.kReviewEnablePlayCount);
		}
	}

	/// <summary>
	/// Each frame this polls two things: the Android back key and the m_moveToLobby handoff.
	/// </summary>
	private void Update()
	{
		// Back closes the most recent popup if one is open; with no popup open it asks whether to
		// quit.
		if (RuntimePlatform.Android == Application.platform)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (PopupManager.Instance.PopupEmpty == false)
				{
					PopupManager.Instance.ClosePopupAtLast();
				}
				else
				{
					ShowClosePopup();
				}
			}
		}

		if (m_moveToLobby == true)
		{
			// The intro movie plays only while the pref is not 1. The pref is written and saved
			// before the movie starts, so a later launch skips it even if playback was
			// interrupted.
			int showIntro = PlayerPrefs.GetInt(Const.kPrefShowIntro,0);
			bool b = (showIntro == 1) ? true : false;
			if (b == false)
			{
				PlayerPrefs.SetInt(Const.kPrefShowIntro, 1);
				PlayerPrefs.Save();
				Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			}
			// The flag is cleared right after GotoLobby is started, so later frames do not start
			// it again.
			StartCoroutine("GotoLobby");
			m_moveToLobby = false;
		}
	}

	/// <summary>
	/// Waits one second, during which the final 100% loading text stays on screen. It then records
	/// the move-to-lobby guide event before asking SceneManager for the lobby scene.
	/// </summary>
	private IEnumerator GotoLobby()
	{
		yield return new WaitForSeconds(1.0f);

		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kMoveToLobby);
		SceneManager.Instance.SetNextScene(Const.SceneType.kLobbyScene);
	}

	/// <summary>
	/// Runs after UpdateResource has registered the asset bundles, so the string table and atlases
	/// are read again from what was just registered.
	/// </summary>
	private void ReloadResource()
	{
		ResourceManager.Instance.ReloadStringInfo();
		AtlasManager.Instance.Reload();
	}

	/// <summary>
	/// The string table is loaded first because every message that follows, the failure notices
	/// included, is looked up from it. The yields spread the start-up work over separate frames
	/// before GetVersion runs to completion.
	/// </summary>
	private IEnumerator CheckVersion()
	{
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kStringInfo);
		m_uiMain.SetLoadingText(ResourceManager.Instance.GetString("loading_init"), 0);

		yield return null;

		// GCMManager.RegId is what RequestLogin later sends as the push token, so the registration
		// id is requested here, well before login.
		GCMManager.Instance.GetRegistrationId();
		yield return null;

		yield return StartCoroutine("GetVersion");
		// A failed check leaves no way forward: the notice's callback is OnApplicationTerminate,
		// which quits.
		if (m_versionCheck == false)
		{
			m_title = ResourceManager.Instance.GetString("lb_notice_title");
			m_msg = ResourceManager.Instance.GetString("err_versioncheck_failed");
            PopupManager.Instance.AddNotice(Notice.Type.kOk, m_title, m_msg, gameObject, "OnApplicationTerminate", true);
		}
		else if (m_binaryUpdate == true)
		{
			// For an outdated build a notice is added, and OnBinaryUpdate is called here only when
			// PopupManager reports no popup right after that notice. Without a binary update the
			// coroutine simply ends, and the next step starts from ConnectDradevoLogin.
			string title = ResourceManager.Instance.GetString("lb_notice_title");
			string msg = ResourceManager.Instance.GetString("err_versioncheck_mismatch");
			PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
			if (PopupManager.Instance.PopupEmpty == true)
			{
				NetworkManager.Instance.OnBinaryUpdate();
			}
		}
	}

	/// <summary>
	/// Asks the version server for the current builds and resource version. An attempt that does
	/// not get a success code waits Const.kTryWaitTime and retries. A success code ends the loop
	/// even when there is no node for this market; m_versionCheck then stays false and CheckVersion
	/// shows the failure notice.
	/// </summary>
	private IEnumerator GetVersion()
	{
        Post msg = new Post("get_version.php");
        msg.AddField("lan", DradevoPlugin.Instance.GetLang());

		int tryCount = Const.kTryCount;
		// Post-decrement: with a kTryCount of 3 the body runs while tryCount is 3, 2 and 1, so
		// there are three attempts.
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.SendToGetVersion(msg, NetworkManager.Instance.ServerURLGetVersion));

			// Success only means the transport worked; the response code is checked separately,
			// and a code other than success falls through to the wait and the next attempt.
			if (NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue("response/code").ToInt();

				if (code == (int)ErrorDef.Code.kSuccess)
				{
					XmlNode xn = null;
                    // Each store has its own node under binary-version. A market code other than
                    // these three leaves xn null.
                    switch ((MarketCode)NetworkManager.Instance.Market)
                    {
                        case MarketCode.APPLE: xn = xml.SelectSingleNode("response/binary-version/ios"); break;
                        case MarketCode.GOOGLE: xn = xml.SelectSingleNode("response/binary-version/android"); break;
                        case MarketCode.NAVER: xn = xml.SelectSingleNode("response/binary-version/nstore"); break;
                    }

					if (xn != null)
					{
						int major = xn.GetInnerValue("major").ToInt();
						int binarymin = xn.GetInnerValue("binarymin").ToInt();
						int binary = xn.GetInnerValue("binary").ToInt();
						string binaryURL = xn.GetInnerValue("binaryurl");
						// The store URL arrives escaped and is stored unescaped in NetworkManager.
						NetworkManager.Instance.MarketURL = WWW.UnEscapeURL(binaryURL);

                        // UpdateResource later compares this server resource version and folder
                        // with the local asset bundle list.
                        Version.Instance.ResourceVersionByServer = xn.GetInnerValue("resource").ToInt();
                        Version.Instance.ResourceFolderVersion = xn.GetInnerValue("resourcepath");

						// The checks run in order and the first match wins. Example with server
						// major 2, binarymin 10 and binary 14: client 3.x is ahead (review),
						// client 1.x must update, client 2.15 is ahead (review), client 2.9 must
						// update, and clients 2.10 to 2.14 are normal.
						bool review = false;
						m_binaryUpdate = false;

						if (Version.Instance.MajorVersion > major)
						{
							review = true;
							m_binaryUpdate = false;
						}
						else if (Version.Instance.MajorVersion < major)
						{
							review = false;
							m_binaryUpdate = true;
						}
						else if (Version.Instance.BinaryVersion > binary)
						{
							review = true;
							m_binaryUpdate = false;
						}
						else if (Version.Instance.BinaryVersion < binarymin)
						{
							review = false;
							m_binaryUpdate = true;
						}
						else 
						{
							review = false;
							m_binaryUpdate = false;
						}

						// A build newer than the server's is treated as a review build and skips
						// the resource update step. Any other result moves a client that was on
						// the review server back to release and turns resource updates back on; a
						// release client keeps its NoResourceUpdate value.
						if (review == true)
						{
							NetworkManager.Instance.NoResourceUpdate = true;
						}
						else
						{
							if (NetworkManager.Instance.ServerType == NetworkManager.GameServerType.kReview)
							{
								NetworkManager.Instance.ServerType = NetworkManager.GameServerType.kRelease;
								NetworkManager.Instance.NoResourceUpdate = false;
							}
						}

						m_versionCheck = true;
					}

					break;
				}
			}

			yield return new WaitForSeconds(Const.kTryWaitTime);
		}

		// On success the plugin is asked for global server info. On failure the screen shows the
		// not-found text at 0%.
		if (m_versionCheck == true)
		{
			m_uiMain.SetLoadingText(ResourceManager.Instance.GetString("loading_loginjoyple"), 10);
			DradevoPlugin.Instance.RequestGlobalServerInfo(NetworkManager.Instance.GetZoneURL);
		}
		else
		{
			m_uiMain.SetLoadingText(ResourceManager.Instance.GetString("err_errormsg_404"), 0);
		}
	}

	/// <summary>
	/// Runs once ConnectDradevoLogin has set the server URLs. An urgent notice for this platform,
	/// or for every platform (platform 0), blocks login, and its callback reruns CheckVersion. Any
	/// other outcome goes on to Authorization.Login: a failed request, a status other than 1, no
	/// info, or a notice for another platform.
	/// </summary>
	private IEnumerator CheckUrgentNotice()
	{
		Post msg = new Post("urgent-notice/info");
        msg.AddField("gcode", DradevoPlugin.Instance.GameCode);
        msg.AddField("mcc", DradevoPlugin.Instance.GetMCC());
        msg.AddField("lan", DradevoPlugin.Instance.GetLang());
		yield return StartCoroutine(DradevoManager.Instance.Send(msg));

		bool isTermiante = false;

        if (DradevoManager.Instance.Success() == true)
		{
			JsonData jData = DradevoManager.Instance.GetResponseData();
			// Status 1 is the only value read as a valid answer. Any other status goes to
			// ResponseFail, but login still goes ahead below.
			int code = jData["status"].ToString().ToInt();
			if (code == 1)
			{
				if (jData["result"]["info"] != null)
				{
					m_title = ResourceManager.Instance.GetString("ui_notice_title");
					m_msg = jData["result"]["info"]["content"].ToString();

					int platform = jData["result"]["info"]["platform"].ToInt();
					// Platform is compared with the value NetworkManager.GetPlatform reports for
					// this device.
					if (platform == 0 || platform == (int)NetworkManager.Instance.GetPlatform())
					{
						PopupManager.Instance.AddNotice(Notice.Type.kOk, m_title, m_msg, gameObject, "OnApplicationTerminateUrgent", true);
						isTermiante = true;
					}
				}
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}

		if (isTermiante == false)
		{
			Authorization.Instance.Login(OnLoginSuccess, OnLoginFailed);
		}
	}

	/// <summary>
	/// Public entry for starting with a fresh guest id. It is ignored until SendCheckAccount has
	/// run.
	/// </summary>
	public void DoLoginNewQuestId()
    {
        if (m_successInitialCheck == false)
        {
            return;
        }

        StartCoroutine("LoginNewGuestIdAndLoading");
    }

	/// <summary>
	/// Public entry for the loading sequence. SendCheckAccount calls it once the account check
	/// passes, and any earlier call is ignored.
	/// </summary>
	public void DoLogin()
	{
		if (m_successInitialCheck == false)
		{
			return;
		}

		StartCoroutine("LoginAndLoading");
	}

	/// <summary>
	/// Requests a new guest id and, when the server reports result true, makes it the Userkey that
	/// every later request sends. LoginAndLoading runs afterwards in every case, so if all attempts
	/// fail the existing Userkey is used.
	/// </summary>
	private IEnumerator LoginNewGuestIdAndLoading()
	{
	    Post msg = new Post("req_guestid.php");

	    int tryCount = Const.kTryCount;
	    while (tryCount-- > 0)
	    {
	        yield return StartCoroutine(NetworkManager.Instance.Send(msg));
	
	        if (NetworkManager.Instance.Success() == true)
	        {
	            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
	            int code = xml.GetInnerValue("response/code").ToInt();
	
	            if (code == (int)ErrorDef.Code.kSuccess)
	            {
	                bool result = xml.GetInnerValue("response/result").ToBool();
                    string guestId = xml.GetInnerValue("response/guestid");
	
	                if (result == true)
	                {
	                    NetworkManager.Instance.Userkey = guestId;
	                }
	
	                break;
	            }
	            else
	            {
	                NetworkManager.Instance.ResponseFail(code);
	            }
	        }
	        yield return new WaitForSeconds(Const.kTryWaitTime);
	    }
	
	    yield return StartCoroutine("LoginAndLoading");
	}

	/// <summary>
	/// Walks the step tables. Each pass shows the step's text and percent, runs its coroutine to
	/// completion, stops if m_loginFailed is set, and otherwise advances. Example with
	/// NoResourceUpdate true: it starts at kLogin (20%), then shows item data at 25%, user data at
	/// 55% and rank data at 80%. After GetFriend the index reaches kLoginEnd, which shows 100% and
	/// ends the loop without starting a coroutine.
	/// </summary>
	private IEnumerator LoginAndLoading()
	{
		// Review builds, flagged by GetVersion, skip the resource step and begin at kLogin.
		if (NetworkManager.Instance.NoResourceUpdate == false)
		{
			m_loginStep = (int)LoginStep.kResourceUpdate;
		}
		else
		{
			m_loginStep = (int)LoginStep.kLogin;
		}

		for (;;)
		{
			m_uiMain.SetLoadingText(ResourceManager.Instance.GetString(kLoginStepMsg[m_loginStep]), kLoginStepPercent[m_loginStep]);

			yield return StartCoroutine(kLoginStepFunction[m_loginStep]);

			// 로딩 실패시 종료
			if (m_loginFailed == true)
			{
				break;
			}

            m_loginStep++;

			// Waits one frame between a finished step and the end check.
			yield return null;

			if (m_loginStep == (int)LoginStep.kLoginEnd)
			{
				m_uiMain.SetLoadingText(ResourceManager.Instance.GetString(kLoginStepMsg[m_loginStep]), kLoginStepPercent[m_loginStep]);
				break;
			}
            
		}

		// The UI is disabled first, and the notice then quits the app when confirmed.
		if (m_loginFailed == true)
		{
			m_uiMain.SetDisableLogin();

			m_title = ResourceManager.Instance.GetString("lb_notice_title");
			m_msg = ResourceManager.Instance.GetString("err_login_failed");
			PopupManager.Instance.AddNotice(Notice.Type.kOk, m_title, m_msg, gameObject, "OnApplicationTerminate", true);
		}
		else
		{
			// GuideManager is initialised only after every step has succeeded, and Update then
			// picks up m_moveToLobby.
			GuideManager.Instance.Init();

			m_moveToLobby = true;
		}
	}

	/// <summary>
	/// The item-list step runs GetShopAll and nothing else.
	/// </summary>
	private IEnumerator GetItemListAll()
	{
		yield return StartCoroutine("GetShopAll");
	}

	/// <summary>
	/// Fetches every shop category in one combined response. All ten categories are cleared before
	/// sending, so a repeated login does not keep old items. A response is parsed only when the
	/// top-level code and the seven category codes checked below are all success; otherwise it
	/// waits and retries, and running out of attempts fails the login.
	/// </summary>
	private IEnumerator GetShopAll()
	{
		Post msg = new Post("get_shoplist_all.php");
		msg.AddField("strId", NetworkManager.Instance.Userkey);
		msg.AddField("market", NetworkManager.Instance.Market);

		ShopItemInfo.Instance.Clear(Const.ItemCategory.kCharacter);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kPet);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kPetEgg);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kCape);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kDeco);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kBoostItem);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kCash);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kCashEvent);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kMonthlyCard);
		ShopItemInfo.Instance.Clear(Const.ItemCategory.kSetItem);

		bool success = false;
		int tryCount = Const.kTryCount;
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(msg, true));

			if (NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue("response/code").ToInt();

				if (code == (int)ErrorDef.Code.kSuccess)
				{
					if((xml.GetInnerValue("response/get_shoplist_character/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_pet/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_petegg/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_cape/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_deco/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_boostitem/response/code").ToInt() == (int)ErrorDef.Code.kSuccess) &&
					   (xml.GetInnerValue("response/get_shoplist_cash/response/code").ToInt() == (int)ErrorDef.Code.kSuccess)
					   ) // 성공
					{
						InitShopItemCharacter(xml.SelectSingleNode("response/get_shoplist_character/response"));
						InitShopItemPet(xml.SelectSingleNode("response/get_shoplist_pet/response"));
						InitShopItemPetEgg(xml.SelectSingleNode("response/get_shoplist_petegg/response"));
						InitShopItemCape(xml.SelectSingleNode("response/get_shoplist_cape/response"));
						InitShopItemDeco(xml.SelectSingleNode("response/get_shoplist_deco/response"));
						InitShopItemBoostItem(xml.SelectSingleNode("response/get_shoplist_boostitem/response"));
						InitShopItemSetItem(xml.SelectSingleNode("response/get_shoplist_setitem/response"));

						// Cash is parsed last, and it finishes by handing the collected product
						// ids to BillingManager.
						InitShopItemCash(xml.SelectSingleNode("response/get_shoplist_cash/response"));

						success = true;

						break;

					}
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
				}
			}

			yield return new WaitForSeconds(Const.kTryWaitTime);
		}

		if (success == false)
		{
			m_loginFailed = true;
		}
	}

	/// <summary>
	/// Turns each product node into a ShopItem for the character category. Characters carry unlock
	/// mission and unlock price fields that the other categories do not read. After the loop, a
	/// character item-count event is raised for ShopUnlockManager.
	/// </summary>
	private void InitShopItemCharacter(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kCharacter;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.RewardItem = node.GetInnerValue("rewarditem").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceBefore = node.GetInnerValue("price_before").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.UnlockMission = node.GetInnerValue("u_mission").ToInt();
			item.UnlockedPrice = node.GetInnerValue("u_price").ToInt();
			item.UnlockedPriceType = node.GetInnerValue("u_pricetype").ToInt();
			item.LeftTime = node.GetInnerValue("lefttime").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kCharacter, item);
		}
		ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kCharacterItemCount);
	}

	/// <summary>
	/// Same pattern as characters, minus the unlock fields, and it raises the pet item-count event.
	/// </summary>
	private void InitShopItemPet(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kPet;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.RewardItem = node.GetInnerValue("rewarditem").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceBefore = node.GetInnerValue("price_before").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.LeftTime = node.GetInnerValue("lefttime").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kPet, item);
		}
		ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kPetItemCount);
	}

	/// <summary>
	/// Pet eggs read no reward item and no left time, and they raise no unlock event.
	/// </summary>
	private void InitShopItemPetEgg(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kPetEgg;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceBefore = node.GetInnerValue("price_before").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kPetEgg, item);
		}
	}

	/// <summary>
	/// Reads the same fields as pet eggs, stored under kSetItem.
	/// </summary>
	private void InitShopItemSetItem(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kSetItem;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceBefore = node.GetInnerValue("price_before").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kSetItem, item);
		}
	}

	/// <summary>
	/// Capes read a reward item but no left time, and they raise the cape item-count event.
	/// </summary>
	private void InitShopItemCape(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kCape;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.RewardItem = node.GetInnerValue("rewarditem").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceBefore = node.GetInnerValue("price_before").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kCape, item);
		}
		ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kCapeItemCount);
	}

	/// <summary>
	/// Deco items read no price fields here, only id, grade, status and order.
	/// </summary>
	private void InitShopItemDeco(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kDeco;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Grade = node.GetInnerValue("grade").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kDeco, item);
		}
		ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kDecoItemCount);
	}

	/// <summary>
	/// Boost items keep price, price type and status but no grade or order, and they raise no
	/// unlock event.
	/// </summary>
	private void InitShopItemBoostItem(XmlNode xmlNode)
	{
		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			item.Category = Const.ItemCategory.kBoostItem;
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			item.Price = node.GetInnerValue("price").ToInt();
			item.PriceType = node.GetInnerValue("pricetype").ToInt();
			item.Status = node.GetInnerValue("status").ToInt();
			ShopItemInfo.Instance.AddItem(Const.ItemCategory.kBoostItem, item);
		}
	}

	/// <summary>
	/// The type field splits cash products into three categories: 1 is a cash event item, 2 is a
	/// monthly card, and anything else is plain cash. Status is fixed at 0, and the price type
	/// comes from the scene's money type rather than from the server.
	/// </summary>
	private void InitShopItemCash(XmlNode xmlNode)
	{
		List<string> productIds = new List<string>();

		XmlNodeList listProducts = xmlNode.SelectNodes("product_list/product");
		foreach (XmlNode node in listProducts)
		{
			ShopItem item = new ShopItem();
			int type = node.GetInnerValue("type").ToInt();
			if (type == 1)
				item.Category = Const.ItemCategory.kCashEvent;
			else if (type == 2)
				item.Category = Const.ItemCategory.kMonthlyCard;
			else
				item.Category = Const.ItemCategory.kCash;

			item.PriceType = (int)m_moneyType;
			item.ProductId = node.GetInnerValue("pid");
			item.ItemId = node.GetInnerValue("itemid").ToInt();
			// Dollar markets read price_en as a float. Won markets read price and truncate it, so
			// 1100.0 becomes 1100. PriceBefore is set to the same value as Price in both cases.
			if (m_moneyType == Const.MoneyType.kDollar)
			{
				item.Price = node.GetInnerValue("price_en").ToFloat();
				item.PriceBefore = node.GetInnerValue("price_en").ToFloat();
			}
			else
			{
				item.Price = (int)node.GetInnerValue("price").ToFloat();
				item.PriceBefore = (int)node.GetInnerValue("price").ToFloat();
			}
			item.Amount = node.GetInnerValue("amount").ToInt();
			item.Order = node.GetInnerValue("order").ToInt();
			item.Status = 0;
			ShopItemInfo.Instance.AddItem(item.Category, item);

			productIds.Add(item.ProductId);
		}
		
		// Every product id collected above goes to a single billing query, in parse order.
		BillingManager.Instance.RequestQueryItems(productIds);
	}

	/// <summary>
	/// Loads the player's state in one combined response. PlayerInfo and DailyRankInfo are reset,
	/// and ShopUnlockManager is initialised, before the request. All six sub-responses must report
	/// success; a partial success is passed to ResponseFail with the top-level code and retried, up
	/// to Const.kTryCount attempts.
	/// </summary>
	private IEnumerator GetUserDataAll()
    {
        Post msg = new Post("get_userdata_all.php");
        msg.AddField("strId", NetworkManager.Instance.Userkey);
        msg.AddField("market", NetworkManager.Instance.Market);

        bool success = false;
		PlayerInfo.Instance.Reset();
		DailyRankInfo.Instance.Reset();

		ShopUnlockManager.Instance.Init();

		int tryCount = Const.kTryCount;
        while (tryCount-- > 0)
        {
            yield return StartCoroutine(NetworkManager.Instance.Send(msg, true));
            if (NetworkManager.Instance.Success() == true)
            {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();
                int code = xml.GetInnerValue("response/code").ToInt();

                if (code == (int)ErrorDef.Code.kSuccess)
                {
					bool bRes = xml.GetInnerValue("response/get_userdata/response/code").ToInt() == (int)ErrorDef.Code.kSuccess &&
						xml.GetInnerValue("response/get_userinven/response/code").ToInt() == (int)ErrorDef.Code.kSuccess &&
						xml.GetInnerValue("response/get_fruitpoint/response/code").ToInt() == (int)ErrorDef.Code.kSuccess &&
						xml.GetInnerValue("response/get_usershopunlock/response/code").ToInt() == (int)ErrorDef.Code.kSuccess &&
						xml.GetInnerValue("response/get_usermission/response/code").ToInt() == (int)ErrorDef.Code.kSuccess &&
						xml.GetInnerValue("response/get_user_dailyranking/response/code").ToInt() == (int)ErrorDef.Code.kSuccess;

					if (bRes)
					{
						// Order matters here. InitUserData sets the equipped ids and a default
						// level of 1, which InitInventory then overwrites from the owned items.
						// InitDailyRanking copies level and equipment from PlayerInfo for the
						// player's own row.
						InitUserData(xml.SelectSingleNode("response/get_userdata/response/data"));
						InitInventory(xml.SelectSingleNode("response/get_userinven/response"));
						InitFruitPoint(xml.SelectSingleNode("response/get_fruitpoint/response"));
						InitShopUnlock(xml.SelectSingleNode("response/get_usershopunlock/response"));
						InitMission(xml.SelectSingleNode("response/get_usermission/response"));
						InitDailyRanking(xml.SelectSingleNode("response/get_user_dailyranking/response"));

						success = true;

						break;
					}
					else
					{
						NetworkManager.Instance.ResponseFail(code);
					}
                }
                else
                {
                    NetworkManager.Instance.ResponseFail(code);
                }
            }

        }

        if (success == false)
        {
            m_loginFailed = true;
        }
	}

	/// <summary>
	/// Reads the player's attributes from the data node and copies them into PlayerInfo. The
	/// equipped character, pet and cape levels start at 1 here and are corrected by InitInventory.
	/// </summary>
	private void InitUserData(XmlNode xmlNode)
	{
		int level		= xmlNode.GetAttrValue("level").ToInt();
		int exp			= xmlNode.GetAttrValue("exp").ToInt();
		int gold		= xmlNode.GetAttrValue("gold").ToInt();
		int cash		= xmlNode.GetAttrValue("cash").ToInt();
		int hpLevel		= xmlNode.GetAttrValue("hp_level").ToInt();
		int attackLevel = xmlNode.GetAttrValue("attack_level").ToInt();
		int equipChar	= xmlNode.GetAttrValue("character").ToInt();
		int equipPet	= xmlNode.GetAttrValue("pet").ToInt();
		int equipCape	= xmlNode.GetAttrValue("cape").ToInt();
		int heart		= xmlNode.GetAttrValue("heart").ToInt();
		int remainTime	= xmlNode.GetAttrValue("remain_time").ToInt();
		int decoInvenCnt= xmlNode.GetAttrValue("inven_amount").ToInt();

		// 오늘의 과일
		int fruitPoint = xmlNode.GetAttrValue("fruitpoint").ToInt();
		int todayFruitId = xmlNode.GetAttrValue("todayfruit").ToInt();
		int todayFruitNec = xmlNode.GetAttrValue("todayamount").ToInt();

		// 월간 카드
		int mCardExpireTime = xmlNode.GetAttrValue("mcard_expire").ToInt();
		PlayerInfo.Instance.MCardExpireTime = mCardExpireTime;

		PlayerInfo.Instance.Level = level;
		PlayerInfo.Instance.Exp = exp;
		PlayerInfo.Instance.Heart = heart;
		PlayerInfo.Instance.Gold = gold;
		PlayerInfo.Instance.Cash = cash;

		// A remain_time of 0 sets LastHeartTime to 0. Otherwise LastHeartTime is placed so that
		// remainTime is left on the heart timer: with kHeartResetTime 600 and remainTime 200, add
		// is 400 and LastHeartTime is now minus 400. A remaining time longer than one period, say
		// 1500, gives a negative add, so the remainder 1500 % 600 = 300 is used and add becomes
		// 300.
		if (remainTime == 0)
        {
            PlayerInfo.Instance.LastHeartTime = 0;
        }
        else
        {
            int now = Help.GetUnixTimeNow();
			int add = Const.kHeartResetTime - remainTime;
			if (add < 0)
			{
				add = Const.kHeartResetTime - (remainTime % Const.kHeartResetTime);
			}
            PlayerInfo.Instance.LastHeartTime = now - add;
        }
		PlayerInfo.Instance.DecoInvenAmount = decoInvenCnt;
		PlayerInfo.Instance.HPLevel = hpLevel;
		PlayerInfo.Instance.AttackLevel = attackLevel;

		PlayerInfo.Instance.CharacterId = equipChar;
		PlayerInfo.Instance.CharacterLevel = 1;
		PlayerInfo.Instance.PetId = equipPet;
		PlayerInfo.Instance.PetLevel = 1;
		PlayerInfo.Instance.CapeId = equipCape;
		PlayerInfo.Instance.CapeLevel = 1;

		// These fruit values are replaced by InitFruitPoint whenever its fruitpoint node is
		// present.
		PlayerInfo.Instance.ResetFruitPoint(fruitPoint);
		PlayerInfo.Instance.TodayFruitId = todayFruitId;
		PlayerInfo.Instance.TodayFruitNecessary = todayFruitNec;
	}

	/// <summary>
	/// Adds each owned item to PlayerInfo by category with amount 1, except boost items, which
	/// carry their own amount and get level 1. Owned characters are also marked unlocked in
	/// ShopUnlockManager. For characters, pets and capes, the equipped item's level is copied from
	/// its inventory entry.
	/// </summary>
	private void InitInventory(XmlNode xmlNode)
	{
		XmlNodeList listCharacter = xmlNode.SelectNodes("character_list/character");
		foreach(XmlNode node in listCharacter) 
		{
			InvenItem invenItem = new InvenItem();
			invenItem.ItemId = node.GetAttrValue("id").ToInt();
			invenItem.Level = node.GetAttrValue("level").ToInt();
			invenItem.Amount = 1;

			PlayerInfo.Instance.AddInvenItem(Const.ItemCategory.kCharacter, invenItem);
			ShopUnlockManager.Instance.AddUnlocked(Const.ItemCategory.kCharacter, invenItem.ItemId);

			if(invenItem.ItemId == PlayerInfo.Instance.CharacterId)
			{
				PlayerInfo.Instance.CharacterLevel = invenItem.Level;
			}
		}

		XmlNodeList listPet = xmlNode.SelectNodes("pet_list/pet");
		foreach(XmlNode node in listPet) 
		{
			InvenItem invenItem = new InvenItem();
			invenItem.ItemId = node.GetAttrValue("id").ToInt();
			invenItem.Level = node.GetAttrValue("level").ToInt();
			invenItem.Amount = 1;

			PlayerInfo.Instance.AddInvenItem(Const.ItemCategory.kPet, invenItem);

			if(invenItem.ItemId == PlayerInfo.Instance.PetId)
			{
				PlayerInfo.Instance.PetLevel = invenItem.Level;
			}
		}

		XmlNodeList listCape = xmlNode.SelectNodes("cape_list/cape");
		foreach(XmlNode node in listCape) 
		{
			InvenItem invenItem = new InvenItem();
			invenItem.ItemId = node.GetAttrValue("id").ToInt();
			invenItem.Level = node.GetAttrValue("level").ToInt();
			invenItem.Amount = 1;
			
			PlayerInfo.Instance.AddInvenItem(Const.ItemCategory.kCape, invenItem);

			if(invenItem.ItemId == PlayerInfo.Instance.CapeId)
			{
				PlayerInfo.Instance.CapeLevel = invenItem.Level;
			}
		}

		XmlNodeList listDeco = xmlNode.SelectNodes("deco_list/deco");
		foreach(XmlNode node in listDeco) 
		{
			InvenItem invenItem = new InvenItem();
			invenItem.ItemId = node.GetAttrValue("id").ToInt();
			invenItem.Level = node.GetAttrValue("level").ToInt();
			invenItem.Amount = 1;
			
			PlayerInfo.Instance.AddInvenItem(Const.ItemCategory.kDeco, invenItem);

			int isSelect = node.GetAttrValue("selected").ToInt();
			// A deco whose selected attribute is 1 is passed to SelectDeco; if several are marked,
			// each is passed in document order.
			if(isSelect == 1)
			{
				PlayerInfo.Instance.SelectDeco(invenItem.ItemId, invenItem.Level);
			}
		}

		XmlNodeList listBoostItem = xmlNode.SelectNodes("boostitem_list/boostitem");
		foreach (XmlNode node in listBoostItem)
		{
			InvenItem invenItem = new InvenItem();
			invenItem.ItemId = node.GetAttrValue("id").ToInt();
			invenItem.Level = 1;
			invenItem.Amount = node.GetAttrValue("amount").ToInt();

			PlayerInfo.Instance.AddInvenItem(Const.ItemCategory.kBoostItem, invenItem);
		}

		// The random boost item is optional; without this node BoostRandomItemId is not set here.
		XmlNode randomItem = xmlNode.SelectSingleNode("boostitem_random");
		if (randomItem != null)
		{
			PlayerInfo.Instance.BoostRandomItemId = (Const.BoostItemType)randomItem.GetInnerValue("itemid").ToInt();
		}
	}

	/// <summary>
	/// Applies the fruit point summary when that node is present, then the fruit inventory. Unlike
	/// fruitpoint, the fruitinven node is read without a null check, so the response has to contain
	/// it.
	/// </summary>
	private void InitFruitPoint(XmlNode xmlNode)
	{
		XmlNode point = xmlNode.SelectSingleNode("fruitpoint");
		if (point != null)
        {
			int ownPoint	= point.GetAttrValue("point").ToInt();
            int todayCount  = point.GetAttrValue("exchange").ToInt();
			int todayFruit  = point.GetAttrValue("today").ToInt();
			int todayAmount = point.GetAttrValue("todayamount").ToInt();

            PlayerInfo.Instance.ResetFruitPoint(ownPoint);
            PlayerInfo.Instance.TodayFruitExchangeCount = todayCount;
			PlayerInfo.Instance.TodayFruitId = todayFruit;
			PlayerInfo.Instance.TodayFruitNecessary = todayAmount;
		}

		XmlNode node = xmlNode.SelectSingleNode("fruitinven");
        PlayerInfo.Instance.FruitInvenResetTime = node.GetInnerValue("resettime").ToInt();

		XmlNodeList listFruit = xmlNode.SelectNodes("fruitinven/fruit");
        foreach (XmlNode nodeItem in listFruit)
		{
            int itemId = nodeItem.GetAttrValue("id").ToInt();
            int amount = nodeItem.GetAttrValue("amount").ToInt();

            // While the guide category is kGuide02_ExchangeFruitPoint, the amount of fruit kId1 is
            // raised locally to at least Const.kFruitPointGuide2.
            if (GuideManager.Instance.GuideCategory == Const.GuideCategory.kGuide02_ExchangeFruitPoint)
            {
                if (itemId == (int)Const.FruitId.kId1 && amount < Const.kFruitPointGuide2)
                {
                    amount = Const.kFruitPointGuide2;
                }
            }

            // Fruit ids become zero-based slots by subtracting kId1, so kId1 goes to slot 0 and
            // the next id to slot 1.
            PlayerInfo.Instance.SetFruitAmount(itemId - (int)Const.FruitId.kId1, amount);
		}
	}

	/// <summary>
	/// The category arrives as an int and is cast directly to Const.ItemCategory before being
	/// marked unlocked.
	/// </summary>
	private void InitShopUnlock(XmlNode xmlNode)
	{
		XmlNodeList listUnlock = xmlNode.SelectNodes("shopunlocklist/shopunlock");
		foreach(XmlNode node in listUnlock) 
		{
			int category	= node.GetAttrValue("category").ToInt();
			int itemid		= node.GetAttrValue("itemid").ToInt();
			ShopUnlockManager.Instance.AddUnlocked((Const.ItemCategory)category, itemid);
		}
	}

	/// <summary>
	/// ids and lefts are parallel lists, so the mission at index n has remaining time lefts[n].
	/// Progress entries are collected separately, and all three lists go to MissionManager.Init
	/// together.
	/// </summary>
	private void InitMission(XmlNode xmlNode)
	{
		List<int> ids = new List<int>();
		List<int> lefts = new List<int>();
		XmlNodeList listMission = xmlNode.SelectNodes("mission");

		foreach (XmlNode node in listMission)
		{
			int id = node.GetAttrValue("id").ToInt();
			int left = node.GetAttrValue("remain-time").ToInt();

			ids.Add(id);
			lefts.Add(left);
		}

		List<MissionUserData> data = new List<MissionUserData>();
		XmlNodeList listUserData = xmlNode.SelectNodes("mission_userdata");
		foreach (XmlNode node in listUserData)
		{
			int id = node.GetAttrValue("id").ToInt();
			int index = node.GetAttrValue("index").ToInt();
			int param = node.GetAttrValue("param").ToInt();
			bool completed = node.GetAttrValue("complete").ToBool();

			data.Add(new MissionUserData(id, index, param, completed));
		}

		MissionManager.Instance.Init(ids, lefts, data);
	}

	/// <summary>
	/// Adds the player's own row first. It is built from mydata plus local profile and equipment
	/// values, with RankId -1 and no reward. Every data node then becomes another row, and
	/// DailyRankInfo.Init receives the reset time only after all rows are added.
	/// </summary>
	private void InitDailyRanking(XmlNode xmlNode)
	{
		int resetTime = xmlNode.GetInnerValue("resettime").ToInt();

		// MyData
		XmlNode xmlData = xmlNode.SelectSingleNode("mydata");

		DailyRank data = new DailyRank();
		data.Userkey			= xmlData.GetAttrValue("appid");
		data.Nickname			= xmlData.GetAttrValue("userid");
		data.RankGamePoint		= xmlData.GetAttrValue("rankgamepoint").ToInt();
		data.ProfileURL			= NetworkManager.Instance.ProfileURL;
		data.Level				= PlayerInfo.Instance.Level;
		data.CharacterId		= PlayerInfo.Instance.CharacterId;
		data.PetId				= PlayerInfo.Instance.PetId;
		data.CapeId				= PlayerInfo.Instance.CapeId;
		data.RankId				= -1;
		data.RewardExist		= false;
		data.MySelf				= true;
		data.RequestFriendAlready = false;
		data.Status				= FriendStatus.kNoneFriend;

		DailyRankInfo.Instance.AddDailyRank(data);

		// Ranker Data
		XmlNodeList listData = xmlNode.SelectNodes("data");
		foreach (XmlNode node in listData)
		{
			DailyRank udata = new DailyRank();
			udata.Userkey			= node.GetAttrValue("appid");
			udata.Nickname			= node.GetAttrValue("userid");
			udata.RankGamePoint		= node.GetAttrValue("rankgamepoint").ToInt();
			udata.ProfileURL		= WWW.UnEscapeURL(node.GetAttrValue("url"));
			udata.Level				= node.GetAttrValue("level").ToInt();
			udata.CharacterId		= node.GetAttrValue("characterid").ToInt();
			udata.PetId				= node.GetAttrValue("petid").ToInt();
			udata.CapeId			= node.GetAttrValue("capeId").ToInt();
			udata.RankId			= node.GetAttrValue("reward_rank").ToInt();
			udata.RewardExist		= node.GetAttrValue("reward_exist").ToBool();
			udata.MySelf			= false;
			udata.RequestFriendAlready = false;
			udata.Status			= FriendStatus.kNoneFriend;

			DailyRankInfo.Instance.AddDailyRank(udata);

		}

		DailyRankInfo.Instance.Init(resetTime);
	}

	/// <summary>
	/// Loads the ranking friend list and reconciles it with Friends.Instance.BufferGameFriends,
	/// building the req_updatefriend.php fields along the way. Delete fields are numbered with
	/// deleteUserCount, and add fields use the buffer index. Once a list is accepted, the update
	/// request is sent and the ranking list is built.
	/// </summary>
	private IEnumerator GetFriend()
	{
		Post msg = new Post("get_userranking.php");
		msg.AddField("strId", NetworkManager.Instance.Userkey);

		Post updateFriendsMsg = new Post("req_updatefriend.php");
		updateFriendsMsg.AddField("strId", NetworkManager.Instance.Userkey);

		bool success = false;
		int tryCount = Const.kTryCount;
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(msg, true));
			if (NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue ("response/code").ToInt ();

				if (code == (int)ErrorDef.Code.kSuccess)
				{
					bool myRank = false;

					FriendInfo.Instance.Clear();

					FriendInfo.Instance.ResetLeftTime = xml.GetInnerValue("response/resettime").ToInt();

					XmlNodeList nodeList = xml.SelectNodes("response/data");

					FriendInfo.Instance.Clear();
					int deleteUserCount = 0;
					foreach (XmlNode node in nodeList) 
					{
						UserFriend userFriend = CreateFriendsInfo(node);
						// The first entry with the player's own key is kept. Any later entry with
						// that key fails this check and the one below, so it is skipped.
						if (myRank == false && userFriend.Userkey == NetworkManager.Instance.Userkey) 
						{
							myRank = true;
                            FriendInfo.Instance.AddFriend(userFriend);
                        }
						if (userFriend.Userkey != NetworkManager.Instance.Userkey)
						{
							// Keys containing Q are not added. The part before the first Q is
							// parsed as a number and passed to the buffer lookup; for example,
							// 123Q4 gives 123. long.Parse throws if that part is not numeric.
							if (userFriend.Userkey.IndexOf("Q") != -1)
							{
								string[] deletePreffix = userFriend.Userkey.Split('Q');
								Friends.Instance.FindRemoveBufferGameFriend(long.Parse(deletePreffix[0]));
								continue;
							}

							// 요청받은 정보는 무조건 출력
							if (userFriend.Status == FriendStatus.kRequestFriend)
							{
								FriendInfo.Instance.AddFriend(userFriend);
							}
							else if(userFriend.Status == FriendStatus.kFriend)
							{
								// 삭제됐는지 확인
								long userKey = long.Parse(userFriend.Userkey);
								// A friend whose buffer lookup returns false is queued as
								// del_strFriendIds[n] and left out of FriendInfo; a found friend
								// is added.
								bool find = Friends.Instance.FindRemoveBufferGameFriend(userKey);
								
								if(find == false)
								{
									updateFriendsMsg.AddField("del_strFriendIds[" + deleteUserCount + "]", userFriend.Userkey);
									deleteUserCount++;
									userFriend = null;
								}
								else
								{
									FriendInfo.Instance.AddFriend(userFriend);
								}
							}
							else
							{
								// Any other status is added and also passed to the buffer lookup,
								// whose result is not used.
								FriendInfo.Instance.AddFriend(userFriend);
								
								long userKey = long.Parse(userFriend.Userkey);
								Friends.Instance.FindRemoveBufferGameFriend(userKey);
							}
						}
					}

					// Buffer entries that FindDelFriend does not match are queued for adding under
					// their buffer index, so the indexes can skip numbers, such as
					// add_strFriendIds[0] followed by [2]. An empty buffer sends a blank add field
					// instead.
					if (Friends.Instance.BufferGameFriends.Count > 0)
                    {
                        for (int i = 0; i < Friends.Instance.BufferGameFriends.Count; i++)
                        {
                            UserFriend info = FriendInfo.Instance.FindDelFriend(Friends.Instance.BufferGameFriends[i].userKey.ToString());
                            if (info == null)
                            {
                                // 조이플 게임 친구정보에서 퍼온 친구만 추가한다.
                                updateFriendsMsg.AddField("add_strFriendIds[" + i + "]", Friends.Instance.BufferGameFriends[i].userKey);
                            }
                        }
                    }
					else
                    {
                        updateFriendsMsg.AddField("add_strFriendIds", string.Empty);
                    }

					// With no deletions, a blank del field is sent in place of the numbered ones.
					if (deleteUserCount == 0)
					{
						updateFriendsMsg.AddField("del_strFriendIds", string.Empty);
					}

                    // If the server did not list the player, a row is built from local state with
                    // zero points, zero distance and status kFriend.
                    if (myRank == false)
                    {
						// 친구 목록에 내 정보가 없으면 직접 추가
						UserFriend userFriend = new UserFriend();
						userFriend.Userkey				= NetworkManager.Instance.Userkey;
						userFriend.Nickname				= NetworkManager.Instance.Nickname;
						userFriend.RankGamePoint		= 0;
						userFriend.Distance				= 0;
						userFriend.Level				= PlayerInfo.Instance.Level;
						userFriend.HP					= 0;
						userFriend.Damage				= 0;
						userFriend.CharacterId			= PlayerInfo.Instance.CharacterId;
						userFriend.CharacterLevel		= PlayerInfo.Instance.CharacterLevel;
						userFriend.AttackLevel			= PlayerInfo.Instance.AttackLevel;
						userFriend.PetId				= PlayerInfo.Instance.PetId;
						userFriend.ProfileURL			= NetworkManager.Instance.ProfileURL;
						userFriend.TodayFruit			= PlayerInfo.Instance.TodayFruitId;
						userFriend.Status				= FriendStatus.kFriend;
						FriendInfo.Instance.AddFriend(userFriend);
                    }

	                // Old ranking rewards with a positive amount are pushed with a formatted
	                // message; zero or negative amounts are skipped.
	                XmlNodeList rewardNodeList = xml.SelectNodes("response/rankold_reward");
	                foreach (XmlNode node in rewardNodeList) 
	                {
	                    int category    = node.GetAttrValue("category").ToInt();
	                    int itemid      = node.GetAttrValue("itemid").ToInt();
	                    int amount      = node.GetAttrValue("amount").ToInt();
	                    if (amount > 0)
                        {
                            string format = ResourceManager.Instance.GetString("ui_reward_rankold");
                            string rewardMsg = string.Format(format, amount);
                            PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemid, Const.ItemDefaultAmount, amount, rewardMsg, true);
                        }
	                }

					success = true;

					break;
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
				}
		    }
		}

		// The update request and the ranking build run only after a list was accepted.
		// UpdateDradevoGameFriends does not change success.
		if (success == false)
		{
			m_loginFailed = true;
		}
		else
		{
			yield return StartCoroutine(UpdateDradevoGameFriends(updateFriendsMsg));
			FriendInfo.Instance.InitRankingList();
		}
	}

	/// <summary>
	/// Maps one ranking data node onto a UserFriend. SendFruitTime is stored so that adding
	/// Const.kSendFruitTime gives the moment the wait ends. With kSendFruitTime 3600 and 600
	/// seconds remaining, it is now minus 3000, and adding 3600 gives now plus 600.
	/// </summary>
	private UserFriend CreateFriendsInfo(XmlNode node)
	{
		UserFriend userFriend = new UserFriend();
		userFriend.Userkey			= node.GetAttrValue("appid");
		userFriend.Nickname			= node.GetAttrValue("userid");
		userFriend.RankGamePoint	= node.GetAttrValue("rankgamepoint").ToInt();
		userFriend.Distance			= node.GetAttrValue("distance").ToInt();
		userFriend.Level			= node.GetAttrValue("level").ToInt();
		userFriend.HP				= node.GetAttrValue("hp").ToInt();
		userFriend.Damage			= node.GetAttrValue("damage").ToInt();
		userFriend.CharacterId		= node.GetAttrValue("characterid").ToInt();
		userFriend.CharacterLevel	= node.GetAttrValue("characterlevel").ToInt();
		userFriend.AttackLevel		= node.GetAttrValue("attacklevel").ToInt();
		userFriend.PetId			= node.GetAttrValue("petid").ToInt();
		userFriend.CapeId			= node.GetAttrValue("capeid").ToInt();
		string url                  = node.GetAttrValue("url");
		userFriend.ProfileURL		= WWW.UnEscapeURL(url);
		userFriend.TodayFruit		= node.GetAttrValue("todayfruit").ToInt();
		userFriend.FriendShip		= node.GetAttrValue("friendship").ToInt();
		userFriend.Status			= (FriendStatus)node.GetAttrValue("isfriend").ToInt();
		userFriend.Favorite			= node.GetAttrValue("favorite").ToBool();

		int remainSendFruitTime		= node.GetAttrValue("remain_sendfruittime").ToInt();
        int nowTime = Help.GetUnixTimeNow();
		userFriend.SendFruitTime    = nowTime - Const.kSendFruitTime + remainSendFruitTime;

		return userFriend;
	}

    /// <summary>
    /// Sends the add and delete lists once, without retrying, and adds any friend rows that come
    /// back to FriendInfo. A failed send or an error code leaves FriendInfo as GetFriend built it.
    /// </summary>
    private IEnumerator UpdateDradevoGameFriends(Post msg)
    {
        yield return StartCoroutine(NetworkManager.Instance.Send(msg));
        if (NetworkManager.Instance.Success() == true)
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();
            int code = xml.GetInnerValue("response/code").ToInt();

            if (code == (int)ErrorDef.Code.kSuccess)
            {
                XmlNodeList nodeList = xml.SelectNodes("response/data");
                foreach (XmlNode node in nodeList)
                {
                    UserFriend userFriend = CreateFriendsInfo(node);
                    FriendInfo.Instance.AddFriend(userFriend);
                }
            }
        }
    }

	/// <summary>
	/// Logs in to the game server with the user key, versions, locale, market, profile image, push
	/// token and device type. On success it fills PlayerInfo with the login-day values and starts
	/// billing. kNotSuchData, kRequireAppUpdate and kBlockedUser end the retries at once; other
	/// error codes are reported and retried after Const.kTryWaitTime.
	/// </summary>
	private IEnumerator RequestLogin()
	{
        Post msg = new Post("login.php");
		msg.AddField("strId", NetworkManager.Instance.Userkey);
        msg.AddField("mv", Version.Instance.MajorVersion);
        msg.AddField("bv", Version.Instance.BinaryVersion);
        msg.AddField("rv", Version.Instance.ResourceVersion);
        msg.AddField("mcc", DradevoPlugin.Instance.GetMCC());
        msg.AddField("lan", DradevoPlugin.Instance.GetLang());
		msg.AddField("market", NetworkManager.Instance.Market);
		string profileUrl = Profile.Instance.LocalUser.profileImage;
		profileUrl = WWW.EscapeURL(profileUrl);
		// Escaping leaves the text null unchanged, so a profile image of null sends an empty
		// field.
		if(profileUrl != "null")
		{
			msg.AddField("profile_url", profileUrl);
		}
		else
		{
			msg.AddField("profile_url", string.Empty);
		}
		msg.AddField("token", GCMManager.Instance.RegId);
		msg.AddField("device_type", (int)NetworkManager.Instance.GetPlatform());

		bool success = false;

		int tryCount = Const.kTryCount;
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(msg));
			if (NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue ("response/code").ToInt ();
				
				if (code == (int)ErrorDef.Code.kSuccess)
				{
					NetworkManager.Instance.Nickname = xml.GetInnerValue("response/userid");
					bool todayfirst = xml.GetInnerValue("response/today-first").ToBool();
					string profileURL = xml.GetInnerValue("response/profileurl");
					int mailBoxCount = xml.GetInnerValue("response/mailboxcount").ToInt();
					int friendRequestCount = xml.GetInnerValue("response/friendrequestcount").ToInt();
                    int todayPlayCount = xml.GetInnerValue("response/todayplaycount").ToInt();
                    bool mcardBonusReceived = xml.GetInnerValue("response/mcardbonus").ToBool();
                    int marketReview = xml.GetInnerValue("response/market-review").ToInt();
				
					NetworkManager.Instance.ProfileURL = WWW.UnEscapeURL(profileURL);
                    PlayerInfo.Instance.TodayFirstReward = todayfirst;
					// IsFirstLogin is only ever set to true here and never cleared, so a value
					// already true stays true.
					if (todayfirst == true)
					{
						PlayerInfo.Instance.IsFirstLogin = true;
					}
					PlayerInfo.Instance.TodayFruitNotice = todayfirst;
					PlayerInfo.Instance.MailBoxCount = mailBoxCount;
                    PlayerInfo.Instance.TodayPlayCount = todayPlayCount;
                    PlayerInfo.Instance.FriendRequestCount = friendRequestCount;
                    PlayerInfo.Instance.MarketReview = marketReview;

                    PlayerInfo.Instance.MCardBonusReceived = mcardBonusReceived;

                    BillingManager.Instance.StartBillingService();

					success = true;
					break;
				}
                else if (code == (int)ErrorDef.Code.kNotSuchData 
                    || code == (int)ErrorDef.Code.kRequireAppUpdate
                    || code == (int)ErrorDef.Code.kBlockedUser)
                {
                    NetworkManager.Instance.ResponseFail(code);
                    break;
                }
				else
				{
					NetworkManager.Instance.ResponseFail(code);
				}
			}
			yield return new WaitForSeconds(Const.kTryWaitTime);
		}

		if (success == false)
		{
			m_loginFailed = true;
		}
	}

	/// <summary>
	/// Brings the asset bundles up to the server's resource version and registers them with
	/// ResourceManager. The local list is taken from persistentDataPath when a saved copy exists,
	/// otherwise from the copy in Resources. A newer server list is downloaded, each listed bundle
	/// is loaded through Unity's cache by version and CRC, and the list is saved only after every
	/// bundle has loaded.
	/// </summary>
	private IEnumerator UpdateResource()
	{
        ResourceManager.Instance.UnloadAssetBundles();

		string kAssetBundlesFileListPath = Application.persistentDataPath + "/" + Version.Instance.AssetBundleFileName;
		
		// local AssetBundles version
        int resourceVersion = 0;
        string resourceFolder = string.Empty;
        XmlDocument xmlLocal = null;
		if (File.Exists(kAssetBundlesFileListPath) == true)
		{
			xmlLocal = HelpXml.Load(kAssetBundlesFileListPath);
			if (xmlLocal != null)
			{
				XmlNode xn = xmlLocal.SelectSingleNode("assetbundles/version");
				if (xn != null)
				{
					resourceVersion = xn.GetAttrValue("resource").ToInt();
                    resourceFolder = xn.GetAttrValue("resourcefolder");
				}
			}
		}
		else
		{
			xmlLocal = HelpXml.LoadInResource(Path.GetFileNameWithoutExtension(Version.Instance.AssetBundleFileName));
			if (xmlLocal != null)
			{
				XmlNode xn = xmlLocal.SelectSingleNode("assetbundles/version");
				if (xn != null)
				{
					resourceVersion = xn.GetAttrValue("resource").ToInt();
                    resourceFolder = xn.GetAttrValue("resourcefolder");
				}
			}
		}

        // A folder that differs from the server's forces the local version to -1, so even a server
        // version of 0 counts as newer.
        if (Version.Instance.ResourceFolderVersion != resourceFolder)
        {
            resourceVersion = -1;
        }

		XmlDocument xmlUpdate = null;
		if (Version.Instance.ResourceVersionByServer > resourceVersion)
		{		
			// update resource
			string kURLUpdate = string.Format("{0}{1}{2}", NetworkManager.Instance.AssetBundleURL, Version.Instance.ResourceListPathByServer, Version.Instance.AssetBundleFileName);
			WWW wwwUpdate = new WWW(kURLUpdate);

			yield return wwwUpdate;

			// A failed list download fails the whole login, and a fixed message is shown at 10%.
			if (wwwUpdate.error != null)
			{
				m_uiMain.SetLoadingText("[ResourceUpdate] Resource Update Fail", 10);
				m_loginFailed = true;
				yield break;
			}
			else
			{
				xmlUpdate = new XmlDocument();
				xmlUpdate.LoadXml(wwwUpdate.text.Trim());
			}
		}

		// AssetBundleManager 의 Manifest 파일, Bundle 파일을 Cache System 에 다운, 캐쉬 되어 있는지 확인하여 AssetBundle을 만든다
		while (!Caching.ready)
			yield return null;		// Wait for the Cache System to be ready

		XmlDocument xmlAssetBundlesList = null;
		// Version.ResourceVersion becomes the version of whichever list is used, and RequestLogin
		// sends it as rv.
		if (Version.Instance.ResourceVersionByServer > resourceVersion)
		{
			xmlAssetBundlesList = xmlUpdate;
			Version.Instance.ResourceVersion = Version.Instance.ResourceVersionByServer;			
		} 
		else
		{
			xmlAssetBundlesList = xmlLocal;
			Version.Instance.ResourceVersion = resourceVersion;			
		}

		// With no list at all, nothing is registered or reloaded, and the step still passes.
		if (xmlAssetBundlesList != null)
		{
			bool hasError = false;

			XmlNodeList xnList = xmlAssetBundlesList.SelectNodes("assetbundles/file");
			for (int i = 0; i < xnList.Count; ++i)
			{
				XmlNode node	= xnList[i];
				string path		= node.GetAttrValue("path");
				int version		= node.GetAttrValue("version").ToInt();
				uint crc		= node.GetAttrValue("crc").ToUInt();
				string fileNameNoExtension = Path.GetFileNameWithoutExtension(path);
				// Each bundle file is the listed path with its extension swapped for .unity3d. For
				// example, ui/atlas.prefab downloads ui/atlas.unity3d and is registered under the
				// key ui/atlas.
				string filePath = Path.GetDirectoryName(path) + "/" + fileNameNoExtension + ".unity3d";

				string kURLUpdate = string.Format("{0}{1}{2}", NetworkManager.Instance.AssetBundleURL, Version.Instance.ResourceUpdatePath, filePath);

				// using disposes each WWW after its bundle is registered. The first error stops
				// the loop and fails the login.
				using (WWW www = WWW.LoadFromCacheOrDownload(kURLUpdate, version, crc))
				{	
					yield return www;

					if (!string.IsNullOrEmpty(www.error))
					{
						hasError = true;
						break;
					}

					string pathKey = Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path);

					ResourceManager.Instance.AddAssetBundleList (pathKey, kURLUpdate, version, www.assetBundle);
				}
			}

			if (hasError == true)
			{
				m_loginFailed = true;
			}
			else
			{
				// The list is written only when it came from the server. A failed run therefore
				// keeps the old local list, and the next run compares against that.
				if (Version.Instance.ResourceVersionByServer > resourceVersion)
				{
					// write local AssetBundles version
					xmlAssetBundlesList.Save(kAssetBundlesFileListPath);
				}
				
				// Reload
				ReloadResource();
			}
		}
		
		yield return null;
	}

	/// <summary>
	/// Asks a yes/no question about quitting; the answer comes back to OnReturnNoticeEscape.
	/// </summary>
	private void ShowClosePopup()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("ui_escape");
		PopupManager.Instance.AddNoticeEscape(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnNoticeEscape");
	}

	/// <summary>
	/// Yes quits the app. Whatever the answer, SceneManager's pause is disabled afterwards.
	/// </summary>
	private void OnReturnNoticeEscape(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			{
				Application.Quit();
			}
			break;
		case Notice.Return.kNo:
			break;
		default:
			break;
		}

		SceneManager.Instance.SetPauseDisable();
	}

	/// <summary>
	/// Public start of the login chain after the version check. The game, system and CDN URLs
	/// reported by the plugin are stored in NetworkManager before CheckUrgentNotice sends anything.
	/// </summary>
	public void ConnectDradevoLogin()
	{        
		NetworkManager.Instance.GameServerURL = DradevoPlugin.Instance.GameURL;
		NetworkManager.Instance.SysURL = DradevoPlugin.Instance.SysURL;
		NetworkManager.Instance.GameCdnURL = DradevoPlugin.Instance.CdnURL;
		StartCoroutine("CheckUrgentNotice");
	}

   	/// <summary>
   	/// After a successful platform login the profile is requested, then the friends, then the
   	/// account check.
   	/// </summary>
   	private void OnLoginSuccess(SessionState state)
   	{
		Profile.Instance.RequestProfile(OnResponseSuccessProfile, OnResponseFailedProfile);
   	}

   	/// <summary>
   	/// The error code is cast to DradevoErrorCode and its enum name is used as the string key, so
   	/// each code needs a matching string entry. The notice's callback is OnRetryLogin.
   	/// </summary>
   	private void OnLoginFailed(SessionState state, int errorCode, string errorMessage)
   	{
		var errorCodeString = (DradevoErrorCode)errorCode;
        string title = ResourceManager.Instance.GetString("err_error");
        string content = ResourceManager.Instance.GetString(errorCodeString.ToString());
        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, content, gameObject, "OnRetryLogin", false);
	}

	/// <summary>
	/// A retry goes through NetworkManager.OnReconnect.
	/// </summary>
	private void OnRetryLogin()
	{
		NetworkManager.Instance.OnReconnect();
	}

	private void OnResponseSuccessProfile()
	{
		Friends.Instance.RequestFriends(OnResponseSuccessFriends, OnResponseFailedFriends);
	}

	private void OnResponseFailedProfile(int errorCode, string errorMessage)
	{
		// An error code of -500 returns without a popup, so no retry is offered from this handler.
		if (errorCode == -500)
			return;

		var errorCodeString = (DradevoErrorCode)errorCode;
        string title = ResourceManager.Instance.GetString("err_error");
        string content = ResourceManager.Instance.GetString(errorCodeString.ToString());
        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, content, gameObject, "OnRetryLogin", false);
	}

	/// <summary>
	/// The platform profile supplies the nickname and user key that every later request sends.
	/// </summary>
	private void OnResponseSuccessFriends()
	{
		NetworkManager.Instance.Nickname = Profile.Instance.LocalUser.nickName;
		NetworkManager.Instance.Userkey = Profile.Instance.LocalUser.userKey.ToString();
        StartCoroutine("SendCheckAccount");
	}

	private void OnResponseFailedFriends(int errorCode, string errorMessage)
	{
		var errorCodeString = (DradevoErrorCode)errorCode;
        string title = ResourceManager.Instance.GetString("err_error");
        string content = ResourceManager.Instance.GetString(errorCodeString.ToString());
        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, content, gameObject, "OnRetryLogin", false);
	}

    /// <summary>
    /// Marks the initial check as started first, so the DoLogin call below passes its guard. A
    /// success code starts loading. kNotSuchData opens the join nickname popup, the two nickname
    /// codes open the set-nickname popup, and any other code shows an error notice. Any server
    /// answer ends the loop; only transport failures are retried, and running out of attempts sets
    /// m_loginFailed.
    /// </summary>
    private IEnumerator SendCheckAccount()
    {
        m_successInitialCheck = true;

        Post msg = new Post("check_userkey.php");
        msg.AddField("strId", NetworkManager.Instance.Userkey);

        bool success = false;
		int tryCount = Const.kTryCount;
		while (tryCount-- > 0)
        {
			yield return StartCoroutine(NetworkManager.Instance.Send(msg));
			if (NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue ("response/code").ToInt ();
				
				if (code == (int)ErrorDef.Code.kSuccess)
				{
                    DoLogin();
                    success = true;
                }
				else
				{
					success = true;
                    switch ((ErrorDef.Code)code)
                    {
                        case ErrorDef.Code.kNotSuchData:
                            PopupManager.Instance.AddNickname(NicknamePopup.UseType.kJoin);
                            break;
                        case ErrorDef.Code.kNicknameDuplicated:
                            PopupManager.Instance.AddNickname(NicknamePopup.UseType.kSetNickname);
                            break;
                        case ErrorDef.Code.kNicknameCheck:
                            PopupManager.Instance.AddNickname(NicknamePopup.UseType.kSetNickname);
                            break;
                        default:
                            PopupManager.Instance.AddErrorNotice(code);
                            break;
                    }
				}

				break;
		    }
		}

		if (success == false)
		{
			m_loginFailed = true;
		}
    }

	/// <summary>
	/// Callback of the fatal notices; any button quits.
	/// </summary>
	private void OnApplicationTerminate(Notice.Return ret)
	{
        Application.Quit();
	}

	/// <summary>
	/// Callback of the urgent notice. Instead of quitting, it clears m_versionCheck and reruns
	/// CheckVersion from the beginning.
	/// </summary>
	private void OnApplicationTerminateUrgent(Notice.Return ret)
	{
		m_versionCheck = false;
		StartCoroutine("CheckVersion");
	}
}
