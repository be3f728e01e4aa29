/*
 * Runs the game's lobby. On wake it loads resource tables, builds the my-info bar and four sliding
 * panels (main, fruit point, ready and shop), starts the background music and launches
 * UpdateLobbyCoroutine. That coroutine shows a one-time chain of popups and notices, each awaited
 * through a wait flag that a popup callback clears or by polling PopupManager. It then loops,
 * draining reward, mission and mission-reward queues until LobbyEnd is set. Panel changes go
 * through SetSubScene, which defers the switch two frames and tweens the outgoing and incoming
 * panels. The other coroutines post requests through NetworkManager (XML) or a JSON notice
 * service, write results into the PlayerInfo, FriendInfo and MissionManager singletons, and wrap
 * most calls in a loading popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class LobbyScene : Scene
{
	/// <summary>
	/// Two clips. SelectBgm indexes them by the integer value of the current
	/// ExLocalization.Language, so each of the two languages it picks must map to a valid index
	/// here.
	/// </summary>
	[SerializeField]
	private AudioClip[] m_bgm = new AudioClip[2];
	// UI Parent
	public GameObject m_uiParent = null;
	/// <summary>
	/// m_uiParent receives every panel that InitUI creates; this parent receives only the
	/// background prefab.
	/// </summary>
	public GameObject m_uiBgParent = null;

	// UI Prefab
	public GameObject m_prefabMyInfo = null;
	/// <summary>
	/// Each prefab is instantiated once in InitUI and must carry the matching Lobby* component.
	/// Otherwise GetComponent returns null and the later InitPosition, Init or Move calls on that
	/// field throw.
	/// </summary>
	public GameObject m_prefabReadyCharacter = null;
	public GameObject m_prefabShop = null;
	public GameObject m_prefabMain = null;
	public GameObject m_prefabFruitPoint = null;
	public GameObject m_prefabBg = null;

	// LobbySubScene
	public enum LobbySubScene
	{
		/// <summary>
		/// kInvalid is the value m_subSceneNext holds when no switch is pending.
		/// </summary>
		kInvalid = -1,
		kMain = 0,
		kFruitPoint = 1,
		kReady = 2,
		kShop = 3,
		kMax = 4,
	}
	/// <summary>
	/// Target of a pending switch. SetSubScene writes it, and MoveSubScene consumes it two frames
	/// later and resets it to kInvalid. IsSubScene also checks it, so callers treat a pending
	/// target as already current.
	/// </summary>
	public LobbySubScene m_subSceneNext = LobbySubScene.kInvalid;

	// Sub Scene Move Type
	public enum SubSceneMoveType
	{
		kInvalid = -1,
		/// <summary>
		/// In SetTweenMoveSubScene the incoming panel always gets a kCenterFrom* value and the
		/// outgoing one gets kLeftFromCenter or kRightFromCenter. Panels rest at x 0 when centred
		/// and start at x 720, as set in InitUI.
		/// </summary>
		kCenterFromRight = 0,
		kLeftFromCenter = 1,
		kCenterFromLeft = 2,
		kRightFromCenter = 3,
		kMax = 4,
	}

	/// <summary>
	/// These are taken from the instantiated prefabs in InitUI and stay null until Awake reaches
	/// it; the Visible*Newmark methods guard against a null m_uiMain for that reason.
	/// </summary>
	private LobbyMyInfo m_uiMyInfo = null;
	private LobbyReady m_uiReady = null;
	private LobbyShop m_uiShop = null;
	private LobbyMain m_uiMain = null;
	private LobbyFruitPoint m_uiFruitPoint = null;

	private float m_requestTime = 0.0f;
	/// <summary>
	/// Wait flags for UpdateLobbyCoroutine. It sets one to true after opening a popup, then yields
	/// every frame until the matching OnReturn* callback sets it back to false.
	/// </summary>
	private bool m_waitTodayRewardPopup = false;
	private bool m_waitTodayFruitPopup = false;
	private bool m_waitTodayFruitExchange = false;

	private bool m_waitDradevoNoticePopup = false;

	private bool m_isAchivementNewMark = false;
	private bool m_isHeadNewMark = false;
	private bool m_isEventQuestNewMark = false;
	private bool m_isMissionNewMark = false;

	private static Dictionary<string, int> ks;
	
	/// <summary>
	/// True only while UpdateLobbyCoroutine is in its final polling loop, after all start-up popups
	/// are done. It is set back to false once LobbyEnd ends that loop.
	/// </summary>
	public bool LobbyWait
	{
		get { return m_lobbyWait; }
		set { m_lobbyWait = value; }
	}
	private bool m_lobbyWait = false;

	/// <summary>
	/// Set from outside to stop UpdateLobbyCoroutine. The loop tests it only after a full pass of
	/// reward and mission checks plus a 0.2 second wait, so stopping can lag by that much.
	/// </summary>
	public bool LobbyEnd
	{
		get { return m_lobbyEnd; }
		set { m_lobbyEnd = value; }
	}
	private bool m_lobbyEnd = false;

	/// <summary>
	/// The visible panel and the one shown before it, both starting at kMain. m_subSceneLast
	/// chooses the slide animation and is where GoBack returns.
	/// </summary>
	private LobbySubScene m_subScene = LobbySubScene.kMain;
	private LobbySubScene m_subSceneLast = LobbySubScene.kMain;

	public bool IsAchivementNewMark
	{
		get { return this.m_isAchivementNewMark; }
		set { this.m_isAchivementNewMark = value; }		
	}

	public bool IsHeadNewMark
	{
		get { return this.m_isHeadNewMark; }
		set { this.m_isHeadNewMark = value; }
	}

	public bool IsEventQuestNewMark
	{
		get { return this.m_isEventQuestNewMark; }
		set { this.m_isEventQuestNewMark = value; }
	}

	public bool IsMissionNewMark
	{
		get { return this.m_isMissionNewMark; }
		set { this.m_isMissionNewMark = value; }
	}

	/// <summary>
	/// The string and info tables are loaded before any step below that looks up strings, shop
	/// items or characters, such as CheckInvenValid and the popups.
	/// </summary>
	void Awake()
	{
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kStringInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kPopupInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kSlotInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kIconInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kCharacterInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kPetInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kCapeInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kDecoInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kMissionInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kDailyRankRewardInfo);

		// Only on arrival from the login scene does it start missions and validate the equipped
		// character, pet and cape. CheckInvenValid runs before InitUI, while the panel fields are
		// still null; its SelectItem calls start coroutines on this object only.
		if (SceneManager.Instance.IsLobbySceneFromLoginScene())
		{
			MissionManager.Instance.DoStart();
			CheckInvenValid();
		}
		InitUI();
		
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLobbyStart);

		// 친구 목록의 사용자 상태 갱신
		DailyRankInfo.Instance.UpdateFriendStatus();

		// m_subScene and m_subSceneLast both already hold kMain, so this switch only activates and
		// initialises the main panel after two frames. SetTweenMoveSubScene finds no previous
		// panel to slide.
		SetSubScene(LobbySubScene.kMain);

		// The clip is chosen before Play, and the volume comes from options; Update keeps the
		// volume in sync afterwards.
		SelectBgm();
		
		this.audio.volume = OptionInfo.Instance.BGMVolume;
		this.audio.Play();

		StartCoroutine("UpdateLobbyCoroutine");
		
		BillingManager.Instance.CheckRestoreProducts();
	}

	/// <summary>
	/// Instantiates each panel once under m_uiParent. Main starts at x 0, while the ready, shop and
	/// fruit point panels start at x 720, so SetTweenMoveSubScene can slide them in. The my-info
	/// bar sits at z -7 and never moves, and the background goes under its own parent.
	/// </summary>
	void InitUI()
	{
		GameObject prefabMyInfo = NGUITools.AddChild(m_uiParent, m_prefabMyInfo);
		m_uiMyInfo = prefabMyInfo.GetComponent<LobbyMyInfo>();
		m_uiMyInfo.gameObject.SetActive(true);
		m_uiMyInfo.transform.localPosition = new Vector3(0.0f, 0.0f, -7.0f);

		GameObject prefabMain = NGUITools.AddChild(m_uiParent, m_prefabMain);
		m_uiMain = prefabMain.GetComponent<LobbyMain>();
		m_uiMain.InitPosition(new Vector3(0.0f, 0.0f, 0.0f));
		
		GameObject prefabReady = NGUITools.AddChild(m_uiParent, m_prefabReadyCharacter);
		m_uiReady = prefabReady.GetComponent<LobbyReady>();
		m_uiReady.InitPosition(new Vector3(720.0f, 0.0f, 0.0f));

		GameObject prefabShop = NGUITools.AddChild(m_uiParent, m_prefabShop);
		m_uiShop = prefabShop.GetComponent<LobbyShop>();
		m_uiShop.InitPosition(new Vector3(720.0f, 0.0f, 0.0f));

		GameObject prefabFruitPoint = NGUITools.AddChild(m_uiParent, m_prefabFruitPoint);
		m_uiFruitPoint = prefabFruitPoint.GetComponent<LobbyFruitPoint>();
		m_uiFruitPoint.InitPosition(new Vector3(720.0f, 0.0f, 0.0f));

		NGUITools.AddChild(m_uiBgParent, m_prefabBg);
	}

	void Start()
	{
	}
	
	/// <summary>
	/// Android back key. With a popup open it closes only the topmost one. With none open it asks
	/// to quit from the main panel, or returns straight to main from any other panel, rather than
	/// to m_subSceneLast as GoBack does.
	/// </summary>
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			if (PopupManager.Instance.PopupEmpty)
			{
				if (m_subScene == LobbySubScene.kMain)
				{
					ShowClosePopup();
				}
				else
				{
					SetSubScene(LobbySubScene.kMain);
				}
			}
			else
			{
				PopupManager.Instance.ClosePopupAtLast();
			}
		}

		// BGM 실시간 반영
		if (this.audio.volume != OptionInfo.Instance.BGMVolume)
		{
			this.audio.volume = OptionInfo.Instance.BGMVolume;
		}
	}

	void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		}
	}

	/// <summary>
	/// Callback of the quit prompt from ShowClosePopup. Yes quits the application, and either
	/// answer then calls SceneManager.SetPauseDisable.
	/// </summary>
	void OnReturnNoticeEscape(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			Application.Quit();
			break;

		case Notice.Return.kNo:
			break;
		}
		SceneManager.Instance.SetPauseDisable();
	}

	void ShowClosePopup()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("ui_escape");
		PopupManager.Instance.AddNoticeEscape(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnNoticeEscape");
	}

	/// <summary>
	/// True for the current panel and also for one that is requested but not yet switched to.
	/// During MoveSubScene's two-frame delay both count: right after SetSubScene(kShop) from main,
	/// both kMain and kShop return true.
	/// </summary>
	public bool IsSubScene(LobbySubScene subScene)
	{
		if (m_subSceneNext == subScene || m_subScene == subScene)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The target is kept in m_subSceneNext rather than passed to the coroutine, and MoveSubScene
	/// reads it when it resumes.
	/// </summary>
	public void SetSubScene(LobbySubScene subScene)
	{
		m_subSceneNext = subScene;
		StartCoroutine("MoveSubScene");
	}

	/// <summary>
	/// The guide event for the target fires at once; fruit point has no guide event. After two
	/// frames the current panel becomes the last one and the target becomes current. Only the
	/// incoming panel is activated and initialised here; the outgoing one is not deactivated and
	/// only receives a Move. The my-info bar and the shop unlock checks are refreshed on every
	/// switch.
	/// </summary>
	private IEnumerator MoveSubScene()
	{
		switch (m_subSceneNext)
		{
		case LobbySubScene.kMain:
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLobbyMain);
			break;

		case LobbySubScene.kReady:
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLobbyReady);
			break;

		case LobbySubScene.kShop:
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLobbyShop);
			break;
		}

		// Two frames pass before the switch; IsSubScene covers this window by also checking
		// m_subSceneNext.
		yield return null;
		yield return null;
		m_subSceneLast = m_subScene;
		m_subScene = m_subSceneNext;
		m_subSceneNext = LobbySubScene.kInvalid;

		switch (m_subScene)
		{
		case LobbySubScene.kMain:
			m_uiMain.gameObject.SetActive(true);
			m_uiMain.Init();
			break;

		case LobbySubScene.kFruitPoint:
			m_uiFruitPoint.gameObject.SetActive(true);
			m_uiFruitPoint.Init();
			break;

		case LobbySubScene.kReady:
			m_uiReady.gameObject.SetActive(true);
			m_uiReady.Init();
			break;

		case LobbySubScene.kShop:
			m_uiShop.gameObject.SetActive(true);
			m_uiShop.Init();
			break;
		}

		SetTweenMoveSubScene();
		SetMyInfoUI();

		CheckShopUnlock();
	}

	/// <summary>
	/// Chooses slide pairs from the previous and current panel. Moving away from main pushes main
	/// left and brings the new panel in from the right. Returning to main sends the old panel right
	/// and brings main in from the left. For example, main to shop moves main kLeftFromCenter and
	/// shop kCenterFromRight, and shop to main reverses both. The pairs marked do nothing produce
	/// no movement, and neither does a switch to the same panel.
	/// </summary>
	void SetTweenMoveSubScene()
	{
		switch (m_subScene)
		{
		case LobbySubScene.kMain:
			if (m_subSceneLast == LobbySubScene.kReady)
			{
				m_uiReady.Move(SubSceneMoveType.kRightFromCenter);
				m_uiMain.Move(SubSceneMoveType.kCenterFromLeft);
			}
			else if (m_subSceneLast == LobbySubScene.kShop)
			{
				m_uiShop.Move(SubSceneMoveType.kRightFromCenter);
				m_uiMain.Move(SubSceneMoveType.kCenterFromLeft);
			}
			else if (m_subSceneLast == LobbySubScene.kFruitPoint)
			{
				m_uiFruitPoint.Move(SubSceneMoveType.kRightFromCenter);
				m_uiMain.Move(SubSceneMoveType.kCenterFromLeft);
			}
			break;

		case LobbySubScene.kReady:
			if (m_subSceneLast == LobbySubScene.kMain)
			{
				m_uiMain.Move(SubSceneMoveType.kLeftFromCenter);
				m_uiReady.Move(SubSceneMoveType.kCenterFromRight);
			}
			else if (m_subSceneLast == LobbySubScene.kShop)
			{
				// Shop back to ready mirrors ready to shop: the shop slides out to the right and
				// ready returns from the left.
				m_uiShop.Move(SubSceneMoveType.kRightFromCenter);
				m_uiReady.Move(SubSceneMoveType.kCenterFromLeft);
			}
			else if (m_subSceneLast == LobbySubScene.kFruitPoint)
			{
				// do nothing
			}
			break;

		case LobbySubScene.kShop:
			if (m_subSceneLast == LobbySubScene.kMain)
			{
				m_uiMain.Move(SubSceneMoveType.kLeftFromCenter);
				m_uiShop.Move(SubSceneMoveType.kCenterFromRight);
			}
			else if (m_subSceneLast == LobbySubScene.kReady)
			{
				m_uiReady.Move(SubSceneMoveType.kLeftFromCenter);
				m_uiShop.Move(SubSceneMoveType.kCenterFromRight);
			}
			else if (m_subSceneLast == LobbySubScene.kFruitPoint)
			{
				// do nothing
			}
			break;

		case LobbySubScene.kFruitPoint:
			if (m_subSceneLast == LobbySubScene.kMain)
			{
				m_uiMain.Move(SubSceneMoveType.kLeftFromCenter);
				m_uiFruitPoint.Move(SubSceneMoveType.kCenterFromRight);
			}
			else if (m_subSceneLast == LobbySubScene.kReady)
			{
				// do nothing
			}
			else if (m_subSceneLast == LobbySubScene.kShop)
			{
				// do nothing
			}
			break;
		}
	}

	/// <summary>
	/// Raises one unlock event for every UnlockMissionType value from 0 up to kMax minus 1,
	/// skipping kNone. It runs on every panel switch, not only when entering the shop.
	/// </summary>
	void CheckShopUnlock()
	{
		// unlock 타입 모두 이벤트 체크하기
		// 각 이벤트에서는 이미 획득했는지 체크함
		for (int i = 0; i < (int)Const.UnlockMissionType.kMax; i++)
		{
			if (i == (int)Const.UnlockMissionType.kNone)
			{
				continue;
			}
			ShopUnlockManager.Instance.AddEvent((Const.UnlockMissionType)i);
		}
	}

	/// <summary>
	/// Checks the balance locally, then hands the purchase to a LobbyShop coroutine chosen by
	/// category. Price type 1 is checked against Cash and 0 against Gold; any other type skips the
	/// check. ShopPrice is cast to int, which drops any fraction. Categories without a case do
	/// nothing. For example, a 500 gold item with 300 gold opens the not-enough-gold prompt and
	/// starts no purchase.
	/// </summary>
	public void RequestPurchase(Const.ItemCategory category, int itemId)
	{
		ShopItem item = ShopItemInfo.Instance.GetItem(category, itemId);
		int itemPrice = (int)item.ShopPrice;
		int itemPriceType = item.ShopPriceType;

		switch (itemPriceType)
		{
			// cash
		case 1:
			// The check is strictly less-than, so a 300 price with exactly 300 cash goes ahead.
			if (PlayerInfo.Instance.Cash < itemPrice)
			{
				AddPopupNotEnoughCash();
				return;
			}
			break;
			
			// gold
		case 0:
			if (PlayerInfo.Instance.Gold < itemPrice)
			{
				AddPopupNotEnoughGold();
				return;
			}
			break;
		}
		
		switch (category)
		{
		case Const.ItemCategory.kCharacter:
			// These coroutines run on m_uiShop's MonoBehaviour, so Unity stops them if the shop
			// panel's GameObject is deactivated.
			m_uiShop.StartCoroutine("PurchaseCharacter", itemId);
			break;
			
		case Const.ItemCategory.kPetEgg:
			m_uiShop.StartCoroutine("PurchasePetEgg", itemId);
			break;

		case Const.ItemCategory.kPet:
			m_uiShop.StartCoroutine("PurchasePet", itemId);
			break;
		
		case Const.ItemCategory.kCape:
			m_uiShop.StartCoroutine("PurchaseCape", itemId);
			break;
			
		case Const.ItemCategory.kDeco:
			m_uiShop.StartCoroutine("PurchaseDeco", itemId);
			break;

		case Const.ItemCategory.kSetItem:
			m_uiShop.StartCoroutine("PurchaseSetItem", itemId);
			break;
		}
	}

	public void ShowItem(Const.ItemCategory category, int itemId, bool experience)
	{
		m_uiShop.MoveItemView(category, itemId, experience);
	}

	/// <summary>
	/// Equips an owned item through one of the Select* coroutines, which run on this scene object.
	/// Categories other than character, pet, cape and deco are ignored.
	/// </summary>
	public void SelectItem(Const.ItemCategory category, int itemId)
	{
		switch (category)
		{
		case Const.ItemCategory.kCharacter:
			StartCoroutine("SelectCharacter", itemId);
			break;
			
		case Const.ItemCategory.kPet:
			StartCoroutine("SelectPet", itemId);
			break;

		case Const.ItemCategory.kCape:
			StartCoroutine("SelectCape", itemId);
			break;

		case Const.ItemCategory.kDeco:
			StartCoroutine("SelectDeco", itemId);
			break;
		}
	}
	
	/// <summary>
	/// Asks the server to equip the character. Only on response code 0, and only if the item is in
	/// the local inventory, does it set CharacterId and CharacterLevel from that inventory entry.
	/// The confirmation notice appears only outside the shop panel. The loading popup is closed on
	/// every path; after a network failure nothing changes locally.
	/// </summary>
	private IEnumerator SelectCharacter(int itemId)
	{
		Post message = new Post("select_character.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("characterId", itemId);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCharacter, itemId);
				if (invenItem != null)
				{
					PlayerInfo.Instance.CharacterId = itemId;
					PlayerInfo.Instance.CharacterLevel = invenItem.Level;
					if (m_subScene != LobbySubScene.kShop)
					{
						string msgKey = ResourceManager.Instance.GetString("ui_lobby_selectitem");
						string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kCharacter, itemId);
						string msg = string.Format(msgKey, itemName);
						PopupManager.Instance.AddNoticeSimple(msg, false);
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

	/// <summary>
	/// Same flow as SelectCharacter for the cape: CapeId and CapeLevel change only after code 0 and
	/// a matching inventory entry.
	/// </summary>
	private IEnumerator SelectCape(int itemId)
	{
		Post message = new Post("select_cape.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("capeId", itemId);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCape, itemId);
				if (invenItem != null)
				{
					PlayerInfo.Instance.CapeId = itemId;
					PlayerInfo.Instance.CapeLevel = invenItem.Level;
					if (m_subScene != LobbySubScene.kShop)
					{
						string msgKey = ResourceManager.Instance.GetString("ui_lobby_selectitem");
						string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kCape, itemId);
						string msg = string.Format(msgKey, itemName);
						PopupManager.Instance.AddNoticeSimple(msg, false);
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

	/// <summary>
	/// Same flow for pets. It is public, so other classes can start it with StartCoroutine.
	/// </summary>
	public IEnumerator SelectPet(int itemId)
	{
		Post message = new Post("select_pet.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("petId", itemId);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kPet, itemId);
				if (invenItem != null)
				{
					PlayerInfo.Instance.PetId = itemId;
					PlayerInfo.Instance.PetLevel = invenItem.Level;
					if (m_subScene != LobbySubScene.kShop)
					{
						string msgKey = ResourceManager.Instance.GetString("ui_lobby_selectitem");
						string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kPet, itemId);
						string msg = string.Format(msgKey, itemName);
						PopupManager.Instance.AddNoticeSimple(msg, false);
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
	
	/// <summary>
	/// Same request pattern, but the local change goes through PlayerInfo.SelectDeco with the
	/// inventory level, and no confirmation notice is shown on any panel.
	/// </summary>
	private IEnumerator SelectDeco(int itemId)
	{
		Post message = new Post("select_deco.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("decoId", itemId);

		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kDeco, itemId);
				if (invenItem != null)
				{
					PlayerInfo.Instance.SelectDeco(itemId, invenItem.Level);
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Only deco can be deleted; the work runs in LobbyShop's DeleteDeco coroutine, and any other
	/// category is ignored.
	/// </summary>
	public void DeleteItem(Const.ItemCategory category, int itemId)
	{
		switch (category)
		{
		case Const.ItemCategory.kDeco:
			m_uiShop.StartCoroutine("DeleteDeco", itemId);
			break;
		}
	}

	/// <summary>
	/// Applies whichever of the gold, cash and addfruitpoint child elements the node has; missing
	/// ones leave PlayerInfo unchanged. Gold and cash overwrite the totals, while addfruitpoint is
	/// an increment tagged with type. The bar is redrawn and missions are re-checked on every call,
	/// even when none of the three elements is present.
	/// </summary>
	public void SetMyInfo(XmlNode node, Const.FruitPointAddType type)
	{
		// XmlNode's string indexer returns the first child element with that name, or null. This
		// test tells an absent element apart from one holding 0.
		if (node["gold"] != null)
		{
			int gold = ((XmlNode)node).GetInnerValue("gold").ToInt();
			PlayerInfo.Instance.Gold = gold;
		}
		
		if (node["cash"] != null)
		{
			int cash = ((XmlNode)node).GetInnerValue("cash").ToInt();
			PlayerInfo.Instance.Cash = cash;
		}

		if (node["addfruitpoint"] != null)
		{
			int fruitPoint = ((XmlNode)node).GetInnerValue("addfruitpoint").ToInt();
			PlayerInfo.Instance.AddFruitPoint(fruitPoint, type);
		}

		SetMyInfoUI();
		MissionManager.Instance.CheckInPlayerInfo();
	}

	public void SetMyInfoUI()
	{
		m_uiMyInfo.SetMyInfoUI();
	}

	// 티켓 구매시 구매가격(마이너스돼있는 값)을 넘겨서 골드 UI로 표시
	public void SetPrepaidGold(int itemPrice)
	{
		// Only the displayed gold changes; PlayerInfo.Gold is left as it is. With Gold 1000 and
		// itemPrice -300 the bar shows 1300.
		m_uiMyInfo.SetGoldUI(PlayerInfo.Instance.Gold - itemPrice);
	}

	/// <summary>
	/// Returns to m_subSceneLast. Called twice in a row it toggles between two panels, because each
	/// switch stores the panel it left.
	/// </summary>
	public void GoBack()
	{
		SetSubScene(m_subSceneLast);
	}

	public void GotoGameReady()
	{
		SetSubScene(LobbySubScene.kReady);
	}
	
	/// <summary>
	/// All three shortage prompts are Yes/No notices whose answer comes back by name to the
	/// matching OnNotEnough* method on this GameObject. Yes opens the corresponding shop popup, and
	/// No does nothing.
	/// </summary>
	public void AddPopupNotEnoughCash()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("ui_notenough_cash");
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnNotEnoughCash", false);
	}
	
	public void AddPopupNotEnoughGold()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("ui_notenough_gold");
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnNotEnoughGold", false);
	}
	
	public void AddPopupNotEnoughHeart()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("ui_notenough_heart");
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnNotEnoughHeart", false);
	}

	void OnNotEnoughCash(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			PopupManager.Instance.AddPopup("cashshop");
			break;
			
		case Notice.Return.kNo:
			break;
		}
	}
	
	void OnNotEnoughGold(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			PopupManager.Instance.AddPopup("goldshop");
			break;
			
		case Notice.Return.kNo:
			break;
		}
	}
	
	void OnNotEnoughHeart(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			PopupManager.Instance.AddPopup("heartshop");
			break;
			
		case Notice.Return.kNo:
			break;
		}
	}

	void OnReturnTodayFirstReward()
	{
		m_waitTodayRewardPopup = false;
	}

	public void OnReturnTodayFruit()
	{
		m_waitTodayFruitPopup = false;
	}

	/// <summary>
	/// Both answers release UpdateLobbyCoroutine. Yes also switches to the fruit point panel, and
	/// the prompt is offered only while IsSubScene(kMain) holds.
	/// </summary>
	void OnReturnTodayFruitExchange(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			m_waitTodayFruitExchange = false;
			SetSubScene(LobbySubScene.kFruitPoint);
			break;

		case Notice.Return.kNo:
			m_waitTodayFruitExchange = false;
			break;
		}
	}

	void OnReturnDradevoNoticePopup()
	{
		m_waitDradevoNoticePopup = false;
	}

	/// <summary>
	/// Refreshes only the ranking list; ReloadUserData also refreshes the mail and friend-request
	/// counts.
	/// </summary>
	public void ReloadUserFriend()
	{
		StartCoroutine("ReloadUserRank");
	}

	/// <summary>
	/// Runs the start-up sequence once in a fixed order, then polls. Each popup step blocks the
	/// next one. Some steps wait on a flag that their callback clears, and others poll
	/// PopupManager. The server notices and the today-fruit popup run only on arrival from login.
	/// The today-fruit exchange, send-fruit, one-chance shop and review prompts run only on arrival
	/// from any other scene. GuideManager.LockedPopup skips both groups.
	/// </summary>
	private IEnumerator UpdateLobbyCoroutine()
	{
		yield return new WaitForSeconds(0.5f);

		if (FriendInfo.Instance.IsNeedToReloadUserData)
		{
			yield return StartCoroutine("ReloadUserData");
		}

		// The flag is cleared before the popup opens, so a later visit to the lobby does not offer
		// the daily present again. If the popup has no Popup component, the coroutine does not
		// wait.
		if (PlayerInfo.Instance.TodayFirstReward)
		{
			PlayerInfo.Instance.TodayFirstReward = false;

			GameObject go = PopupManager.Instance.AddPopup("dailypresent");
			Popup popup = go.GetComponent<Popup>();
			
			if (popup != null)
			{
				popup.Set(gameObject, "OnReturnTodayFirstReward");
				
				m_waitTodayRewardPopup = true;
				while (m_waitTodayRewardPopup)
				{
					yield return null;
				}
			}
		}

		// Unlike the daily present, this step waits until every popup is closed, not just this
		// notice.
		if (PlayerInfo.Instance.MCardBonusReceived)
		{
			PlayerInfo.Instance.MCardBonusReceived = false;

			string title = ResourceManager.Instance.GetString("lb_notice_title");
			string msg = ResourceManager.Instance.GetString("ui_received_mcardbonus");
			PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);

			while (!PopupManager.Instance.PopupEmpty)
			{
				yield return null;
			}
		}

		// Queued rewards are shown one after another. CheckRewardItem returns as soon as the queue
		// is empty, so the extra loop holds until the last reward popup is also closed.
		yield return StartCoroutine("CheckRewardItem");
		while (true)
		{
			if (PopupManager.Instance.IsActivePopup("rewarditem") == false)
			{
				break;
			}
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);

		// When the guide flags this, the today-fruit popup further down is suppressed by clearing
		// its flag.
		if (GuideManager.Instance.EraseTodayFruitPopup)
		{
			PlayerInfo.Instance.TodayFruitNotice = false;
		}

		// New-user image notices are fetched only at level exactly 5 and outside iOS review mode.
		// They stop once GetImageNoticeForNewUser sets ShowCPANotice after a successful fetch.
		if (!NetworkManager.Instance.IsIOSReview && !PlayerInfo.Instance.ShowCPANotice && PlayerInfo.Instance.Level == 5)
		{
			yield return StartCoroutine("GetImageNoticeForNewUser");
		}

		// Pending level-up rewards are shown before any server notice and are not gated by
		// LockedPopup.
		yield return StartCoroutine("CheckNextLevelUpRewardItem");
		if (!GuideManager.Instance.LockedPopup)
		{
			if (SceneManager.Instance.IsLobbySceneFromLoginScene())
			{
				if (!NetworkManager.Instance.IsIOSReview)
				{
					yield return StartCoroutine("GetNotice");
					yield return StartCoroutine("GetImageNotice");
				}

				if (PlayerInfo.Instance.TodayFruitNotice)
				{
					PlayerInfo.Instance.TodayFruitNotice = false;
					
					// The coroutine waits only if the popup has a TodayFruitPopup component. The
					// public OnReturnTodayFruit is what clears the flag.
					GameObject go = PopupManager.Instance.AddPopup("todayfruit");
					TodayFruitPopup popup = go.GetComponent<TodayFruitPopup>();
					
					if (popup)
					{
						m_waitTodayFruitPopup = true;
						while (m_waitTodayFruitPopup)
						{
							yield return null;
						}
					}
				}
			}

			// This block is the counterpart of the login block above, so at most one of them runs
			// in a visit.
			if (!SceneManager.Instance.IsLobbySceneFromLoginScene())
			{
				MissionManager.Instance.CheckInPlayerInfo();
				if (IsSubScene(LobbySubScene.kMain))
				{
					int todayFruitId = 0;
					int necessary = 0;
					PlayerInfo.Instance.CheckTodayFruitProgress(out todayFruitId, out necessary);
					// necessary is how much is still missing for today's fruit; zero or less means
					// enough is held, so an exchange is offered. For example, necessary -2
					// prompts, while necessary 3 falls through to the send-fruit check.
					if (necessary <= 0)
					{
						string title = ResourceManager.Instance.GetString("ui_notice_title");
						string msgKey = ResourceManager.Instance.GetString("ui_todayfruit_exchange");
						string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, todayFruitId);
						string msg = string.Format(msgKey, itemName);
						PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnTodayFruitExchange", true);

						m_waitTodayFruitExchange = true;
						while (m_waitTodayFruitExchange)
						{
							yield return null;
						}
					}
					else if (PlayerInfo.Instance.IsShowSendFruitPopup())
					{
						List<int> fruitIdList = PlayerInfo.Instance.CheckOtherFruitAmount();
						// Walks backwards so that RemoveAt(i) shifts only entries already checked.
						// What remains are fruits that at least one friend can be sent.
						for (int i = fruitIdList.Count - 1; i >= 0; --i)
						{
							List<UserFriend> userFriendList = FriendInfo.Instance.GetUserFriendSendFruit(fruitIdList[i]);
							if (userFriendList.Count == 0)
							{
								fruitIdList.RemoveAt(i);
							}
						}
						
						if (fruitIdList.Count > 0)
						{
							// Unity's integer Random.Range excludes the maximum, so with 3
							// candidates rand is 0, 1 or 2.
							int rand = Random.Range(0, fruitIdList.Count);
							int fruitId = fruitIdList[rand];
							
							GameObject go = PopupManager.Instance.AddPopup("friend_sendfruit");
							if (go != null)
							{
								FriendSendFruitPopup popup = go.GetComponent<FriendSendFruitPopup>();
								if (popup != null)
								{
									// Fruit ids are 1-based while PlayerInfo's amount slots are
									// 0-based, so fruit 3 reads slot 2. GetFruitPoint uses the
									// same mapping when it stores amounts. This popup is not
									// waited for.
									popup.Init(fruitId, PlayerInfo.Instance.GetFruitAmount(fruitId - 1), true);
								}
							}
						}
					}
				}

				MissionCategoryData missionCategory = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kOneChanceShop);
				// Shown while that mission category exists, is not fully complete and has
				// ShowNotice set; the coroutine waits until the popup closes.
				if (missionCategory != null && missionCategory.IsCompleteAll() == false && missionCategory.ShowNotice == true)
				{
					PopupManager.Instance.AddPopup("onechanceshop");

					while (PopupManager.Instance.IsActivePopup("onechanceshop") == true)
					{
						yield return null;
					}
				}

				// Needs MarketReview 0 and a play count at or above the stored threshold. The
				// prompt is not awaited; declining it doubles the threshold in OnReviewOpenURL.
				if (PlayerInfo.Instance.MarketReview == 0 && PlayerPrefs.GetInt(Const.strPlayCount) >= PlayerPrefs.GetInt("ReviewPlayCount"))
				{
					string title = ResourceManager.Instance.GetString("lb_lobbymain_event");
					string msg = ResourceManager.Instance.GetString("lb_review_event_description");
					PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReviewOpenURL", false);
				}
			}
		}

		// From here the lobby idles. Each pass drains rewards, sends queued mission data and
		// claims mission rewards, then waits 0.2 seconds.
		LobbyWait = true;
		while (true)
		{
			yield return StartCoroutine("CheckRewardItem");
			yield return StartCoroutine("CheckMission");
			yield return StartCoroutine("CheckMissionReward");

			yield return new WaitForSeconds(0.2f);
			
			if (LobbyEnd)
			{
				break;
			}
		}
		LobbyWait = false;
	}

	/// <summary>
	/// Yes opens the market page, sets MarketReview to 1 locally so the prompt stops, and reports
	/// the review after a delay. No doubles ReviewPlayCount: 10 becomes 20, so the prompt returns
	/// only once the play count reaches 20.
	/// </summary>
	void OnReviewOpenURL(Notice.Return ret)
	{
		switch (ret)
		{
			case Notice.Return.kYes:
				Application.OpenURL(NetworkManager.Instance.MarketURL);
				PlayerInfo.Instance.MarketReview = 1;
				StartCoroutine("RequestMarketReview");
				break;

			case Notice.Return.kNo:
				int ReviewPlayCount = PlayerPrefs.GetInt("ReviewPlayCount");
				PlayerPrefs.SetInt("ReviewPlayCount", ReviewPlayCount * 2);
				break;
		}
	}
	
	/// <summary>
	/// Waits two seconds, then tries the report up to three times, since tryCount values 3, 2 and 1
	/// pass the test. It pauses two seconds after each network failure. Any server reply ends the
	/// loop: code 0 queues the optional reward through PushRewardItem, and other codes go to
	/// ResponseFail. If all three attempts fail, the server is never told, though MarketReview is
	/// already 1 locally.
	/// </summary>
	IEnumerator RequestMarketReview()
	{
		yield return new WaitForSeconds(2.0f);
		
		Post post = new Post("req_market_review.php");
		post.AddField("strId", NetworkManager.Instance.Userkey);
		
		int tryCount = 3;
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(post));
			
			if (NetworkManager.Instance.Success())
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
				
				if (code == 0)
				{
					XmlNode node = xml.SelectSingleNode("response/rewarditem");
					if (node != null)
					{
						int rewardCategory = ((XmlNode)node).GetAttrValue("category").ToInt();
						int rewardItemId = ((XmlNode)node).GetAttrValue("itemid").ToInt();
						int rewardLevel = ((XmlNode)node).GetAttrValue("level").ToInt();
						int rewardAmount = ((XmlNode)node).GetAttrValue("amount").ToInt();
						
						string msg = ResourceManager.Instance.GetString("lb_review_event_reward");
						PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, msg, true);
					}
					
					yield break;
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
					yield break;
				}
			}
			else
			{
				yield return new WaitForSeconds(2.0f);
			}
		}
	}
	
	/// <summary>
	/// Drains PlayerInfo's reward queue one popup at a time. It waits while a pet egg is opening or
	/// an earlier reward popup is showing, then pops the next item. Every popped item is added to
	/// the inventory whether or not it shows a popup. A null pop loops again at once without
	/// yielding a frame.
	/// </summary>
	IEnumerator CheckRewardItem()
	{
		while (PlayerInfo.Instance.HasRewardItem())
		{
			if (PopupManager.Instance.IsActivePopup("peteggopen"))
			{
				yield return null;
				continue;
			}

			if (PopupManager.Instance.IsActivePopup("rewarditem") == false)
			{
				RewardItem rewardItem = PlayerInfo.Instance.PopRewardItem();
				if (rewardItem == null)
				{
					continue;
				}

				if (rewardItem.ShowPopup)
				{
					GameObject go = PopupManager.Instance.AddPopup("rewarditem");
					if (go != null)
					{
						RewardItemPopup popup = go.GetComponent<RewardItemPopup>();
						if (popup != null)
						{
							popup.Load(
								rewardItem.Category,
								rewardItem.ItemId,
								rewardItem.Amount,
								rewardItem.Message);
						}
					}
				}
				
				// The item is granted right after its popup opens, not when the popup closes.
				PlayerInfo.Instance.AddItem(
					rewardItem.Category, 
					rewardItem.ItemId, 
					rewardItem.Level, 
					rewardItem.Amount);
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Same queue pattern for level-up rewards, but it only opens the nextreward popup and adds
	/// nothing to the inventory. A null pop also retries without waiting a frame.
	/// </summary>
	IEnumerator CheckNextLevelUpRewardItem()
	{
		while (PlayerInfo.Instance.HasNextLevelUpRewardItem())
		{
			if (PopupManager.Instance.IsActivePopup("peteggopen"))
			{
				yield return null;
				continue;
			}
			
			if (PopupManager.Instance.IsActivePopup("nextreward") == false)
			{
				NextLevelUpRewardItem rewardItem = PlayerInfo.Instance.PopNextLevelUpRewardItem();
				if (rewardItem == null)
				{
					continue;
				}
				
				GameObject go = PopupManager.Instance.AddPopup("nextreward");
				if (go != null)
				{
					NextRewardPopup popup = go.GetComponent<NextRewardPopup>();
					if (popup != null)
					{
						popup.Init(rewardItem);
					}
				}
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// RequestInEtc is sent even while popups are open. Both lists are passed by reference, and
	/// RequestMissionParam removes the entries it sent.
	/// </summary>
	IEnumerator CheckMission()
	{
		// popup deep 이 0일 때만 recv
		if (PopupManager.Instance.PopupEmpty)
		{
			// playerinfo 에서 넣은 missiondata recv
			if (MissionManager.Instance.RequestInPlayerInfo.Count > 0)
			{
				yield return StartCoroutine("RequestMissionParam", MissionManager.Instance.RequestInPlayerInfo);
			}

			// recv 결과를 가지고 CheckEnableReward 수행
			MissionManager.Instance.CheckEnableReward(false);
		}

		// etc 에서 넣은 missiondata recv
		if (MissionManager.Instance.RequestInEtc.Count > 0)
		{
			yield return StartCoroutine("RequestMissionParam", MissionManager.Instance.RequestInEtc);
		}
	}

	/// <summary>
	/// Claims queued rewards strictly in order, at most one per frame, and only while no popup is
	/// open. An entry is removed only after its request coroutine finishes, so a popup opened
	/// meanwhile, such as the inventory-full notice, holds back the next claim.
	/// </summary>
	private IEnumerator CheckMissionReward()
	{
		while (MissionManager.Instance.RequestReward.Count > 0)
		{
			if (PopupManager.Instance.PopupEmpty)
			{
				yield return StartCoroutine("ReceiveMissionComplete", MissionManager.Instance.RequestReward[0]);
				MissionManager.Instance.RequestReward.RemoveAt(0);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Sends every queued entry as indexed array fields: two entries give mission_id[0] and
	/// mission_id[1], plus the matching index and param fields. Only the snapshot in sent is
	/// removed after a reply, so entries appended to data during the request stay queued. A reply
	/// with any code removes the sent entries, but only code 0 applies the returned
	/// mission_userdata. After three network failures nothing is removed, and the same entries are
	/// sent again on a later pass.
	/// </summary>
	private IEnumerator RequestMissionParam(List<MissionUserData> data)
	{
		Post message = new Post("req_mission.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		List<MissionUserData> sent = new List<MissionUserData>(data);
		for (int i = 0; i < sent.Count; ++i)
		{
			MissionUserData userData = sent[i];

			string field = string.Empty;
			field = "mission_id[" + i + "]";
			message.AddField(field, userData.Id);
			field = "mission_index[" + i + "]";
			message.AddField(field, userData.Index);
			field = "mission_param[" + i + "]";
			message.AddField(field, userData.Param);
		}
		PopupManager.Instance.AddLoading();

		int tryCount = 3;
		while (tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(message));

			if (NetworkManager.Instance.Success())
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();

				foreach (MissionUserData sentData in sent)
				{
					data.Remove(sentData);
				}

				if (code == 0)
				{
					XmlNodeList nodeList = xml.SelectNodes("response/mission_userdata");

					foreach (XmlNode node in nodeList)
					{
						int id = ((XmlNode)node).GetAttrValue("id").ToInt();
						int index = ((XmlNode)node).GetAttrValue("index").ToInt();
						int param = ((XmlNode)node).GetAttrValue("param").ToInt();
						bool complete = ((XmlNode)node).GetAttrValue("complete").ToBool();

						MissionManager.Instance.SetData(id, index, param, complete);
					}
					break;
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
					break;
				}
			}
			else
			{
				yield return new WaitForSeconds(2.0f);
			}
		}

		PopupManager.Instance.CloseLoading();
	}

	// 미션 보상받기 패킷
	private IEnumerator ReceiveMissionComplete(MissionUserData userData)
	{
		// Claims one mission reward. On code 0 the server's mission state replaces the local one;
		// if that state is still incomplete, the reward mark on the entry at the returned index is
		// cleared. Each returned item is queued for CheckRewardItem with the category's reward
		// message. Pet eggs get an extra mailbox line and a local mailbox count increment. An item
		// flagged inven_full only shows a notice and is not queued.
		Post message = new Post("req_mission_complete.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("id", userData.Id);
		message.AddField("index", userData.Index);

		PopupManager.Instance.AddLoading();

		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();

			if (code == 0)
			{
				XmlNode node = xml.SelectSingleNode("response/mission_userdata");
				int id = ((XmlNode)node).GetAttrValue("id").ToInt();
				int index = ((XmlNode)node).GetAttrValue("index").ToInt();
				int param = ((XmlNode)node).GetAttrValue("param").ToInt();
				bool complete = ((XmlNode)node).GetAttrValue("complete").ToBool();
				MissionManager.Instance.SetData(id, index, param, complete);

				// 보상을 아직 받지 않았는지 체크 세팅
				if (complete == false)
				{
					MissionCategoryData missionCategory = MissionManager.Instance.GetMissionCategoryDataById(userData.Id);
					if (missionCategory != null)
					{
						// UserData is indexed with the index from the response, not with
						// userData.Index.
						missionCategory.SetDisableEnableReward(missionCategory.UserData[index]);
					}
				}

				XmlNodeList nodeList = xml.SelectNodes("response/item");
				foreach (XmlNode itemNode in nodeList)
				{
					int category = ((XmlNode)itemNode).GetAttrValue("category").ToInt();
					int itemId = ((XmlNode)itemNode).GetAttrValue("id").ToInt();
					int amount = ((XmlNode)itemNode).GetAttrValue("amount").ToInt();
					int level = ((XmlNode)itemNode).GetAttrValue("level").ToInt();
					bool invenFull = ((XmlNode)itemNode).GetAttrValue("inven_full").ToBool();
					
					if (invenFull)
					{
						string msg = ResourceManager.Instance.GetString("ui_inven_full");
						PopupManager.Instance.AddNoticeSimple(msg, false);
					}
					else
					{
						MissionCategoryData missionCategory = MissionManager.Instance.GetMissionCategoryDataById(userData.Id);

						if (missionCategory != null)
						{
							// 알 보상은 우편함으로 지급
							if (category == (int)Const.ItemCategory.kPetEgg)
							{
								string rewardMessage = missionCategory.Info.RewardMessage;
								string msg = ResourceManager.Instance.GetString(rewardMessage);
								msg += "\n";
								msg += ResourceManager.Instance.GetString("ui_reward_to_mailbox");
								PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemId, level, amount, msg, true);
								PlayerInfo.Instance.MailBoxCount++;
							}
							// 알이 아닌 보상은 보상 팝업 띄움
							else
							{
								string rewardMessage = missionCategory.Info.RewardMessage;
								string msg = ResourceManager.Instance.GetString(rewardMessage);
								PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemId, level, amount, msg, true);
							}
						}
					}
				}
			}
			else if (code == 124)	// 업적 보상 이미 받은 경우
			{
				// Re-applies the values this entry was queued with. No failure popup is shown, and
				// the reward mark is not cleared.
				MissionManager.Instance.SetData(userData.Id, userData.Index, userData.Param, userData.Complete);
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);

				// Any other code clears the reward mark for this entry after the failure popup.
				MissionCategoryData missionCategory = MissionManager.Instance.GetMissionCategoryDataById(userData.Id);
				if (missionCategory != null)
				{
					missionCategory.SetDisableEnableReward(userData);
				}
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Fetches text notices from the JSON notice service and shows each one meant for this device,
	/// waiting for each to close; status 1 means success. Platform 0 matches every device, 1
	/// matches Android and 2 matches iPhone. Platform 4 matches when NetworkManager.Market equals
	/// the market constant tested first, and any other runtime platform accepts every notice. For
	/// example, platform 2 on Android is skipped. The count field only gates the loop; iteration
	/// uses the array's own length.
	/// </summary>
	IEnumerator GetNotice()
	{
		Post message = new Post("notice/list");
		message.AddField("gcode", DradevoPlugin.Instance.GameCode);
		message.AddField("mcc", DradevoPlugin.Instance.GetMCC());
		message.AddField("lan", DradevoPlugin.Instance.GetLang());
		
		yield return StartCoroutine(DradevoManager.Instance.Send(message));
		
		if (DradevoManager.Instance.Success())
		{
			LitJson.JsonData jData = DradevoManager.Instance.GetResponseData();
			int code = jData["status"].ToString().ToInt();
			
			if (code == 1)
			{
				int noticeCount = jData["result"]["count"].ToInt();
				if (noticeCount > 0)
				{
					for (int i = 0; i < jData["result"]["notice"].Count; ++i)
					{
						string title = jData["result"]["notice"][i]["title"].ToString();
						string msg = jData["result"]["notice"][i]["content"].ToString();
						int platform = jData["result"]["notice"][i]["platform"].ToInt();
						bool frequency = jData["result"]["notice"][i]["frequency"].ToBool();	// false : 매번 표시, true : 간격
						int frequencyTime = jData["result"]["notice"][i]["frequency_time"].ToInt();

						bool myPlatform = false;
						if (NetworkManager.Instance.Market == (int)Const.DradevoMarket.kOneStore)
						{
							if (platform == 0 || platform == 4)
							{
								myPlatform = true;
							}
						}

						if (Application.platform == RuntimePlatform.Android)
						{
							if (platform == 0 || platform == 1)
							{
								myPlatform = true;
							}
						}
						else if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							if (platform == 0 || platform == 2)
							{
								myPlatform = true;
							}
						}
						else
						{
							myPlatform = true;
						}

						if (myPlatform)
						{
							// A notice with frequency set is shown only on first login and only
							// with a non-zero frequency_time; without frequency it is shown every
							// time. When a notice is skipped the wait flag stays false, so the
							// wait loop below ends at once.
							if (frequency == true && (PlayerInfo.Instance.IsFirstLogin == false || frequencyTime == 0))
							{
							}
							else
							{
								PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, gameObject, "OnReturnDradevoNoticePopup", true);
								m_waitDradevoNoticePopup = true;
							}

							while (m_waitDradevoNoticePopup)
							{
								yield return null;
							}
						}
					}
				}
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds NoticeInfo.ImageNoticeList on each successful fetch. For each notice whose platform
	/// is 0 or NetworkManager's platform value, it waits until main is the current panel before
	/// showing it. Matching notices are stored even when the frequency rule skips the popup, and
	/// non-matching ones are dropped. The list is cleared before the status check, so a status
	/// other than 1 leaves it empty.
	/// </summary>
	IEnumerator GetImageNotice()
	{
		Post message = new Post("image-notice/list");
		message.AddField("gcode", DradevoPlugin.Instance.GameCode);
		message.AddField("mcc", DradevoPlugin.Instance.GetMCC());
		message.AddField("lan", DradevoPlugin.Instance.GetLang());
		
		yield return StartCoroutine(DradevoManager.Instance.Send(message));
		
		if (DradevoManager.Instance.Success())
		{
			NoticeInfo.Instance.ImageNoticeList.Clear();

			LitJson.JsonData jData = DradevoManager.Instance.GetResponseData();
			int code = jData["status"].ToString().ToInt();
			
			if (code == 1)
			{
				int noticeCount = jData["result"]["count"].ToInt();
				if (noticeCount > 0)
				{
					for (int i = 0; i < jData["result"]["imageNotice"].Count; ++i)
					{
						// ImageNoticeInfo is a struct filled field by field, so each Add stores
						// its own copy.
						ImageNoticeInfo info;
						info.Title = jData["result"]["imageNotice"][i]["title"].ToString();
						info.ImgUrl = jData["result"]["imageNotice"][i]["image_path"].ToString();
						info.LinkUrl = jData["result"]["imageNotice"][i]["url"].ToString();
						info.Platform = jData["result"]["imageNotice"][i]["platform"].ToInt();
						bool frequency = jData["result"]["imageNotice"][i]["frequency"].ToBool();
						int frequencyTime = jData["result"]["imageNotice"][i]["frequency_time"].ToInt();
						
						if (info.Platform == 0 || info.Platform == (int)NetworkManager.Instance.GetPlatform())
						{
							while (m_subScene != LobbySubScene.kMain)
							{
								yield return null;
							}
							
							if (frequency == true && (PlayerInfo.Instance.IsFirstLogin == false || frequencyTime == 0))
							{
							}
							else
							{
								PopupManager.Instance.AddImageNotice(info.ImgUrl, info.LinkUrl, gameObject, "OnReturnDradevoNoticePopup");
								m_waitDradevoNoticePopup = true;
							}
							
							while (m_waitDradevoNoticePopup)
							{
								yield return null;
							}
							
							NoticeInfo.Instance.ImageNoticeList.Add(info);
						}
					}
				}
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}
	}

	/// <summary>
	/// Variant for new players. It requests with gcode 0, shows every matching notice without the
	/// frequency rule and keeps them in ImageNoticeNewUserList. On status 1 it sets ShowCPANotice
	/// even when no notices came back, which stops UpdateLobbyCoroutine from calling it again.
	/// </summary>
	public IEnumerator GetImageNoticeForNewUser()
	{
		Post message = new Post("image-notice/list");
		message.AddField("gcode", 0);
		message.AddField("mcc", DradevoPlugin.Instance.GetMCC());
		message.AddField("lan", DradevoPlugin.Instance.GetLang());

		yield return StartCoroutine(DradevoManager.Instance.Send(message));

		if (DradevoManager.Instance.Success())
		{
			NoticeInfo.Instance.ImageNoticeNewUserList.Clear();
			
			LitJson.JsonData jData = DradevoManager.Instance.GetResponseData();
			int code = jData["status"].ToString().ToInt();
			
			if (code == 1)
			{
				int noticeCount = jData["result"]["count"].ToInt();
				if (noticeCount > 0)
				{
					for (int i = 0; i < jData["result"]["imageNotice"].Count; ++i)
					{
						ImageNoticeInfo info;
						info.Title = jData["result"]["imageNotice"][i]["title"].ToString();
						info.ImgUrl = jData["result"]["imageNotice"][i]["image_path"].ToString();
						info.LinkUrl = jData["result"]["imageNotice"][i]["url"].ToString();
						info.Platform = jData["result"]["imageNotice"][i]["platform"].ToInt();
						
						if (info.Platform == 0 || info.Platform == (int)NetworkManager.Instance.GetPlatform())
						{
							while (m_subScene != LobbySubScene.kMain)
							{
								yield return null;
							}

							PopupManager.Instance.AddImageNotice(info.ImgUrl, info.LinkUrl, gameObject, "OnReturnDradevoNoticePopup");
							m_waitDradevoNoticePopup = true;
							
							while (m_waitDradevoNoticePopup)
							{
								yield return null;
							}
							
							NoticeInfo.Instance.ImageNoticeNewUserList.Add(info);
						}
					}
				}

				PlayerInfo.Instance.ShowCPANotice = true;
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}
	}
	
	IEnumerator CheckEvent()
	{
		Post message = new Post("event/exists");
		message.AddField("gcode", DradevoPlugin.Instance.GameCode);
		message.AddField("mcc", DradevoPlugin.Instance.GetMCC());
		message.AddField("lan", DradevoPlugin.Instance.GetLang());
		
		yield return StartCoroutine(DradevoManager.Instance.Send(message));
		
		if (DradevoManager.Instance.Success())
		{
			LitJson.JsonData jData = DradevoManager.Instance.GetResponseData();
			int code = jData["status"].ToString().ToInt();
			
			if (code == 1)
			{
				int noticeCount = jData["result"]["count"].ToInt();
				if (noticeCount > 0)
				{
					StartCoroutine("GetEventList");
				}
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}
	}
	
	IEnumerator GetEventList()
	{
		Post message = new Post("event/go");
		message.AddField("gcode", DradevoPlugin.Instance.GameCode);
		message.AddField("uid", Encrypt.AESEnc(NetworkManager.Instance.Userkey));

		message.AddField("mcc", DradevoPlugin.Instance.GetMCC());
		message.AddField("lan", DradevoPlugin.Instance.GetLang());
		
		yield return StartCoroutine(DradevoManager.Instance.Send(message));
		
		if (DradevoManager.Instance.Success())
		{
			LitJson.JsonData jData = DradevoManager.Instance.GetResponseData();
			int code = jData["status"].ToString().ToInt();
			
			if (code == 1)
			{
				int noticeCount = jData["result"]["count"].ToInt();
				if (noticeCount > 0)
				{

				}
			}
			else
			{
				DradevoManager.Instance.ResponseFail(jData);
			}
		}
	}

	/// <summary>
	/// Rebuilds the ranking list in FriendInfo and redraws the main panel; moveToMyRank is passed
	/// through to LobbyMain.ResetUI.
	/// </summary>
	public void InitRankUI(bool moveToMyRank)
	{
		FriendInfo.Instance.InitRankingList();
		
		m_uiMain.ResetUI(moveToMyRank);
	}

	/// <summary>
	/// Runs the three refreshes one after another, each with its own loading popup.
	/// </summary>
	private IEnumerator ReloadUserData()
	{
		yield return StartCoroutine("GetUserRank");
		yield return StartCoroutine("GetMailBoxCount");
		yield return StartCoroutine("GetFriendRequestCount");
	}

	private IEnumerator ReloadUserRank()
	{
		yield return StartCoroutine("GetUserRank");
	}
	
	/// <summary>
	/// Replaces FriendInfo's list with the server ranking. Entries whose appid contains Q are
	/// dropped unless the key is the player's own. If the player is not in the list, a local entry
	/// with zero points, distance, HP and damage is added. Rank rewards with a positive amount are
	/// queued at level 1. Friend statuses and the main panel are refreshed only on code 0, after
	/// the loading popup closes.
	/// </summary>
	private IEnumerator GetUserRank()
	{
		Post message = new Post("get_userranking.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		bool success = false;
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message, true));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				bool myRank = false;
			
				// The list is cleared only after a code-0 reply, so a failed request keeps the
				// previous ranking.
				FriendInfo.Instance.Clear();
				FriendInfo.Instance.ResetLeftTime = ((XmlNode)xml).GetInnerValue("response/resettime").ToInt();

				XmlNodeList nodeList = xml.SelectNodes("response/data");
				foreach (XmlNode node in nodeList)
				{
					string userKey = ((XmlNode)node).GetAttrValue("appid");
					
					if (userKey != NetworkManager.Instance.Userkey && userKey.IndexOf("Q") != -1)
					{
						continue;
					}

					UserFriend userFriend = new UserFriend();
					userFriend.Userkey = userKey;
					userFriend.Nickname = ((XmlNode)node).GetAttrValue("userid");
					userFriend.RankGamePoint = ((XmlNode)node).GetAttrValue("rankgamepoint").ToInt();
					userFriend.Distance = ((XmlNode)node).GetAttrValue("distance").ToInt();
					userFriend.Level = ((XmlNode)node).GetAttrValue("level").ToInt();
					userFriend.HP = ((XmlNode)node).GetAttrValue("hp").ToInt();
					userFriend.Damage = ((XmlNode)node).GetAttrValue("damage").ToInt();
					userFriend.CharacterId = ((XmlNode)node).GetAttrValue("characterid").ToInt();
					userFriend.CharacterLevel = ((XmlNode)node).GetAttrValue("characterlevel").ToInt();
					userFriend.AttackLevel = ((XmlNode)node).GetAttrValue("attacklevel").ToInt();
					userFriend.PetId = ((XmlNode)node).GetAttrValue("petid").ToInt();
					userFriend.CapeId = ((XmlNode)node).GetAttrValue("capeid").ToInt();
					// 프로필 URL 디코딩하여 반영
					string profileURL = ((XmlNode)node).GetAttrValue("url");
					userFriend.ProfileURL = WWW.UnEscapeURL(profileURL);
					userFriend.TodayFruit = ((XmlNode)node).GetAttrValue("todayfruit").ToInt();
					userFriend.FriendShip = ((XmlNode)node).GetAttrValue("friendship").ToInt();
					userFriend.Status = (FriendStatus)(((XmlNode)node).GetAttrValue("isfriend").ToInt());
					userFriend.Favorite = ((XmlNode)node).GetAttrValue("favorite").ToBool();

					int remainTime = ((XmlNode)node).GetAttrValue("remain_sendfruittime").ToInt();
					int currentTime = Help.GetUnixTimeNow();
					// SendFruitTime is moved back two hours (7200 s) and then forward by
					// remainTime. With now 100000 and remainTime 1800 it becomes 94600, so
					// SendFruitTime plus 7200 equals now plus 1800.
					userFriend.SendFruitTime = currentTime - 2 * 60 * 60 + remainTime;	// 계속 남은시간으로 출력하기 위해
					
					FriendInfo.Instance.AddFriend(userFriend);

					// myRank 체크
					if (myRank == false)
					{
						if (userFriend.Userkey == NetworkManager.Instance.Userkey)
						{
							myRank = true;
						}
					}
				}
				// The player's own entry is filled from PlayerInfo and NetworkManager; CapeId,
				// FriendShip, Favorite and SendFruitTime keep their defaults.
				if (myRank == false)
				{
					// 내 등수 추가
					UserFriend userFriend = new UserFriend();
					userFriend.Userkey = NetworkManager.Instance.Userkey;
					userFriend.Nickname = NetworkManager.Instance.Nickname;
					userFriend.RankGamePoint = 0;
					userFriend.Distance = 0;
					userFriend.Level = PlayerInfo.Instance.Level;
					userFriend.HP = 0;
					userFriend.Damage = 0;
					userFriend.CharacterId = PlayerInfo.Instance.CharacterId;
					userFriend.CharacterLevel = PlayerInfo.Instance.CharacterLevel;
					userFriend.AttackLevel = PlayerInfo.Instance.AttackLevel;
					userFriend.PetId = PlayerInfo.Instance.PetId;
					userFriend.ProfileURL = NetworkManager.Instance.ProfileURL;
					userFriend.TodayFruit = PlayerInfo.Instance.TodayFruitId;
					userFriend.Status = FriendStatus.kFriend;
					
					FriendInfo.Instance.AddFriend(userFriend);
				}

				nodeList = xml.SelectNodes("response/rankold_reward");
				foreach (XmlNode node in nodeList)
				{
					int category = ((XmlNode)node).GetAttrValue("category").ToInt();
					int itemid = ((XmlNode)node).GetAttrValue("itemid").ToInt();
					int amount = ((XmlNode)node).GetAttrValue("amount").ToInt();

					if (amount > 0)
					{
						string msgKey = ResourceManager.Instance.GetString("ui_reward_rankold");
						string msg = string.Format(msgKey, amount);
						PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemid, 1, amount, msg, true);
					}
				}

				success = true;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}

		PopupManager.Instance.CloseLoading();

		if (success)
		{
			DailyRankInfo.Instance.UpdateFriendStatus();

			InitRankUI(true);
		}
	}
	
	/// <summary>
	/// On code 0 overwrites MailBoxCount with the server total, replacing any local increments such
	/// as those made in ReceiveMissionComplete.
	/// </summary>
	IEnumerator GetMailBoxCount()
	{
		Post message = new Post("get_mailboxcount.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		int code = -1000;
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				int count = ((XmlNode)xml).GetInnerValue("response/mailcount").ToInt();
				PlayerInfo.Instance.MailBoxCount = count;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}
	
	/// <summary>
	/// Same pattern for the pending friend-request count.
	/// </summary>
	IEnumerator GetFriendRequestCount()
	{
		Post message = new Post("get_friendrequestcount.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		int code = -1000;
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				int count = ((XmlNode)xml).GetInnerValue("response/friendrequestcount").ToInt();
				PlayerInfo.Instance.FriendRequestCount = count;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// The category is stored before the switch, and MoveSubScene calls m_uiShop.Init two frames
	/// later.
	/// </summary>
	public void MoveShopCategory(Const.ItemCategory category)
	{
		m_uiShop.SetInitCategory(category);
		SetSubScene(LobbySubScene.kShop);
	}
	
	// 푸시 온오프 설정
	public IEnumerator OnOffPush(bool onoff)
	{
		Post message = new Post("req_onoff_push.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("onoff", onoff);
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
			}
		}
	}

	/// <summary>
	/// On code 0 reloads the fruit point total, the exchange count, today's fruit and its required
	/// amount, and copies today's fruit into the player's own ranking entry if there is one. It
	/// then rewrites the fruit inventory amounts. Ids are 1-based in the reply and stored at id
	/// minus 1, so fruit 1 goes to slot 0. Fruits absent from the reply keep their previous
	/// amounts.
	/// </summary>
	public IEnumerator GetFruitPoint()
	{
		Post message = new Post("get_fruitpoint.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);

		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				XmlNode nodeFruitPoint = xml.SelectSingleNode("response/fruitpoint");
				if (nodeFruitPoint != null)
				{
					int fruitPoint = ((XmlNode)nodeFruitPoint).GetAttrValue("point").ToInt();
					int exchangeCount = ((XmlNode)nodeFruitPoint).GetAttrValue("exchange").ToInt();
					int todayFruit = ((XmlNode)nodeFruitPoint).GetAttrValue("today").ToInt();
					int todayFruitAmount = ((XmlNode)nodeFruitPoint).GetAttrValue("todayamount").ToInt();

					PlayerInfo.Instance.ResetFruitPoint(fruitPoint);
					PlayerInfo.Instance.TodayFruitExchangeCount = exchangeCount;
					PlayerInfo.Instance.TodayFruitId = todayFruit;
					PlayerInfo.Instance.TodayFruitNecessary = todayFruitAmount;
					
					UserFriend myInfo = FriendInfo.Instance.GetMyUserFriend();
					if (myInfo != null)
					{
						myInfo.TodayFruit = PlayerInfo.Instance.TodayFruitId;
					}
				}

				// The resettime attribute of response/fruitinven is read even when the fruitpoint
				// element was missing.
				PlayerInfo.Instance.FruitInvenResetTime = ((XmlNode)xml).GetAttrValue("response/fruitinven", "resettime").ToInt();
				XmlNodeList nodeList = xml.SelectNodes("response/fruitinven/fruit");
				foreach (XmlNode node in nodeList)
				{
					int id = ((XmlNode)node).GetAttrValue("id").ToInt();
					int amount = ((XmlNode)node).GetAttrValue("amount").ToInt();

					PlayerInfo.Instance.SetFruitAmount(id - 1, amount);
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Korean uses the Korean clip, and every other language falls back to the English clip. m_bgm
	/// is indexed by the language enum's integer value.
	/// </summary>
	public void SelectBgm()
	{
		if (ExLocalization.Instance.CurrentLanguage == ExLocalization.Language.kKorea)
		{
			this.audio.clip = m_bgm[(int)ExLocalization.Language.kKorea];
		}
		else
		{
			this.audio.clip = m_bgm[(int)ExLocalization.Language.kEnglish];
		}
	}

	/// <summary>
	/// Pause keeps the playback position, and ResumeBgm's Play continues from it.
	/// </summary>
	public void PauseBgm()
	{
		this.audio.Pause();
	}

	public void ResumeBgm()
	{
		this.audio.Play();
	}

	// 구버전 클라이언트 유저 정보 유효성 검사
	private void CheckInvenValid()
	{
		// character valid
		CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo(PlayerInfo.Instance.CharacterId);
		// An equipped character or cape with no resource entry or no shop item is reset to id 1
		// and re-equipped on the server. A pet id above 0 that fails the same test is reset to -1.
		// A pet id of 0 or less is not checked.
		ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId);
		if (charInfo == null || shopItem == null)
		{
			PlayerInfo.Instance.CharacterId = 1;
			this.SelectItem(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId);
		}

		//pet valid
		if (PlayerInfo.Instance.PetId > 0)
		{
			PetInfo petInfo = ResourceManager.Instance.GetPetInfo(PlayerInfo.Instance.PetId);
			shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId);
			if (petInfo == null || shopItem == null)
			{
				PlayerInfo.Instance.PetId = -1;
				this.SelectItem(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId);
			}
		}

		// cape valid
		CapeInfo capeInfo = ResourceManager.Instance.GetCapeInfo(PlayerInfo.Instance.CapeId);
		shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCape, PlayerInfo.Instance.CapeId);
		if (capeInfo == null || shopItem == null)
		{
			PlayerInfo.Instance.CapeId = 1;
			this.SelectItem(Const.ItemCategory.kCape, PlayerInfo.Instance.CapeId);
		}
	}

	/// <summary>
	/// Each badge setter forwards to the main panel and does nothing before InitUI has created it.
	/// </summary>
	public void VisibleHeadNewmark(bool flag)
	{
		if (m_uiMain != null)
		{
			m_uiMain.VisibleHeadNewmark(flag);
		}
	}

	public void VisibleQuestNewmark(bool flag)
	{
		if (m_uiMain != null)
		{
			m_uiMain.VisibleQuestNewmark(flag);
		}
	}

	public void VisibleAchievementNewmark(bool flag)
	{
		if (m_uiMain != null)
		{
			m_uiMain.VisibleAchievementNewmark(flag);
		}
	}

	public void VisibleMissionNewmark(bool flag)
	{
		if (m_uiMain != null)
		{
			m_uiMain.VisibleMissionNewmark(flag);
		}
	}

	// 광고제거 구매, PlayerInfo 갱신이 끝난 다음 후 승급체크 필요
	public IEnumerator WaitAndCheckPromotion()
	{
		// Starts CheckPromotion after two seconds without waiting for it to finish.
		yield return new WaitForSeconds(2.0f);
		
		StartCoroutine("CheckPromotion");
	}
	
	// 관리자 메세지로 승급 체크
	public IEnumerator CheckPromotion()
	{
		// On code 0 it only refreshes the mailbox count, again without waiting. Other codes go to
		// ResponseFail, and a network failure does nothing.
		Post message = new Post("check_promotion.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();
			
			if (code == 0)
			{
				StartCoroutine("GetMailBoxCount");
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		yield return null;
	}
	
}
