/*
 * Drives the lobby's pre-game screen: it shows the equipped character, pet, cape, decorations, HP
 * and attack levels and the daily play counter, and starts a game or a level-up through server
 * requests. Init caches the equipped levels and builds every panel through SetPreviewUI; Update
 * then animates the preview character, rebuilds the preview whenever a cached level differs from
 * PlayerInfo, and refreshes the play counter. Button presses arrive by object name in OnBtMessage.
 * Level-ups and game start run as coroutines started by method name, so renaming those methods
 * breaks the calls. OnDisable destroys the character, pet and cape objects this screen spawned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class LobbyReady : MonoBehaviour {

	//================================================================================
	// Constant
	//================================================================================
	private const float kCharacterChangeStatusTimeMin = 3f;
	private const float kCharacterChangeStatusTimeMax = 5f;

	/// <summary>
	/// Queue of animation states the preview character plays in order; UpdateCharacter refills it
	/// whenever m_characterStatusIndex reaches its end.
	/// </summary>
	private List<Character.Status> m_characterStatusList = new List<Character.Status>();

	//================================================================================
	// Variable
	//================================================================================
	public TweenControllerStep	m_uiTween;
	public LobbyItem			m_uiItemCharacter;
	public LobbyItem			m_uiItemPet;
	public GameObject			m_uiItemPetEmpty;
	public LobbyItem			m_uiItemCape;
	public GameObject			m_uiItemCapeEmpty;
	public GameObject			m_uiCombination;
	public UILabel				m_uiCombinationDescription;
	public GameObject			m_uiIconCharacterParent;
	public TweenController		m_uiCharacterTween;
	private Character			m_character;
	private Character.Status	m_characterStatus;
	private int					m_characterStatusIndex;
	/// <summary>
	/// Time.time at which the next animation change is due; the initial 0 makes the first Update
	/// switch at once.
	/// </summary>
	private float				m_characterChangeStatusTimeNext;
	public GameObject			m_uiIconShotParent;
	private GameObject			m_iconShot;
	public GameObject			m_uiIconPetParent;
	private GameObject			m_iconPet;
	public GameObject			m_uiIconCapeParent;
	private GameObject			m_iconCape;
	public GameObject[]			m_uiIconDecoParent;
	/// <summary>
	/// Three slots, one per entry of m_uiIconDecoParent, holding the decoration icons spawned by
	/// SetDecoUI.
	/// </summary>
	private GameObject[]		m_iconDeco = new GameObject[3];
	public LobbyHPLevel			m_uiHPLevel;
	public LobbyAttackLevel		m_uiAttackLevel;
	public GameObject			m_uiIconShopParent;
	private GameObject			m_iconShop;
	public UIFilledSprite		m_uiTodayPlayCount;
	public UILabel				m_uiTodayPlayCountLeft;
	/// <summary>
	/// Starts at -1 so the first UpdateTodayPlayCount always differs from the real count and draws
	/// the counter.
	/// </summary>
	private int					m_todayPlayCount = -1;

	/// <summary>
	/// Levels last drawn in the preview; Update compares them with PlayerInfo to see whether the
	/// preview must be rebuilt.
	/// </summary>
	private int	m_characterLevel;
	private int	m_petLevel;
	private int	m_capeLevel;

	/// <summary>
	/// Set only by RequestStartGame after a code 0 reply; StartGame reads it to decide whether to
	/// leave the lobby.
	/// </summary>
	private bool	m_gameStartSuccess;

	//================================================================================
	// Property
	//================================================================================
	public bool GameStart {
		get {
			return m_gameStartSuccess;
		}
	}

	//================================================================================
	// Create / Destroy
	//================================================================================
	void Awake() {
		if (m_uiTween.tweenAnim.Length != 4)
		{
		}
		if (m_uiIconDecoParent.Length != 3)
		{
		}

		// Item panels start hidden and are shown by SetItemUI once their data is filled in.
		m_uiItemCharacter.m_uiParent.SetActive(false);
		m_uiItemPet.m_uiParent.SetActive(false);
		m_uiItemCape.m_uiParent.SetActive(false);
	}

	void Start() {
		// The AudioSource on this object is the sound GoStartGame plays on start.
		audio.volume = OptionInfo.Instance.EventVolume;
	}

	public void Init() {
		// Caching the levels here keeps Update from rebuilding a preview that SetPreviewUI is
		// about to build anyway.
		m_characterLevel = PlayerInfo.Instance.CharacterLevel;
		m_petLevel = PlayerInfo.Instance.PetLevel;
		m_capeLevel = PlayerInfo.Instance.CapeLevel;

		m_gameStartSuccess = false;

		SetHPLevelUI();
		SetAttackLevelUI();
		SetPreviewUI();
	}

	void OnDisable() {
		if (m_character) {
			NGUITools.DestroyImmediate(m_character.gameObject);
			m_character = null;
		}
		if (m_iconPet != null) {
			NGUITools.DestroyImmediate(m_iconPet);
			m_iconPet = null;
		}
		if (m_iconCape != null) {
			NGUITools.DestroyImmediate(m_iconCape);
			m_iconCape = null;
		}
	}

	//================================================================================
	// Loop
	//================================================================================
	void Update() {

		UpdateCharacter();

		// SetItemUI refreshes these cached levels, so a single level change causes only one
		// rebuild.
		if (m_characterLevel != PlayerInfo.Instance.CharacterLevel ||
			m_petLevel != PlayerInfo.Instance.PetLevel ||
			m_capeLevel != PlayerInfo.Instance.CapeLevel) {
			SetPreviewUI();
		}
	
		//임무 아이템 갯수 표시
		UpdateTodayPlayCount();
	}

	//================================================================================
	// UI
	//================================================================================
	private void SetHPLevelUI() {
		// Level 5 gives the sprite name healthIcon_005, because the 000 format pads the number to
		// three digits.
		m_uiHPLevel.m_uiHPLevelUpLevel.text = PlayerInfo.Instance.HPLevel.ToString();
		m_uiHPLevel.m_uiHPLevelIcon.spriteName = string.Format("healthIcon_{0:000}", PlayerInfo.Instance.HPLevel);
		m_uiHPLevel.m_uiHPLevelIcon.MakePixelPerfect();

		// Level 30 is the cap, matching the guard in LevelUpHP; at the cap the cost info is
		// swapped for the max marker.
		if (PlayerInfo.Instance.HPLevel == 30) {
			m_uiHPLevel.m_uiHPLevelUpInfo.SetActive(false);
			m_uiHPLevel.m_uiHPLevelUpMax.SetActive(true);
		}
		else {
			m_uiHPLevel.m_uiHPLevelUpInfo.SetActive(true);
			m_uiHPLevel.m_uiHPLevelUpMax.SetActive(false);
			//임무 적용한 비용
			int cost = PlayerInfo.Instance.GetLevelUpHPCost();
			// The #,### format adds group separators, for example 12345 becomes 12,345; a cost of
			// 0 renders as an empty string.
			m_uiHPLevel.m_uiHPLevelUpCost.text = string.Format("{0:#,###}", cost);
		}
	}
	private void SetAttackLevelUI() {
		m_uiAttackLevel.m_uiAttackLevelUpLevel.text = PlayerInfo.Instance.AttackLevel.ToString();
		// Any earlier shot icon is destroyed first, so each call leaves exactly one icon under the
		// parent.
		if (m_uiAttackLevel.m_uiAttackLevelIcon != null) {
			NGUITools.DestroyImmediate(m_uiAttackLevel.m_uiAttackLevelIcon);
		}

		CharInfo info = ResourceManager.Instance.GetCharacterInfo(PlayerInfo.Instance.CharacterId);
		if (info != null ) {
			ShotTypeParam shotType = ShotManager.Instance.GetShotTypeParam(info.ItemId);
			if (shotType.shotParam.Length > 0) {
				ShotParam shotParam = shotType.shotParam[0];
				// The icon is built from the first shot prefab tied to the character's item, then
				// moved onto this object's layer so it draws with the lobby UI.
				m_uiAttackLevel.m_uiAttackLevelIcon = NGUITools.AddChild(m_uiAttackLevel.m_uiAttackLevelIconParent, shotParam.prefab);
				m_uiAttackLevel.m_uiAttackLevelIcon.transform.ChangeLayersRecursively(gameObject.layer);
				Shot shot = m_uiAttackLevel.m_uiAttackLevelIcon.GetComponent<Shot>();
				if (shot) {
					shot.SetShotIcon(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.CharacterLevel, PlayerInfo.Instance.AttackLevel);
				}
			}
		}


		// Attack level 20 is the cap, matching the guard in LevelUpAttack.
		if (PlayerInfo.Instance.AttackLevel == 20) {
			m_uiAttackLevel.m_uiAttackLevelUpInfo.SetActive(false);
			m_uiAttackLevel.m_uiAttackLevelUpMax.SetActive(true);
		}
		else {
			m_uiAttackLevel.m_uiAttackLevelUpInfo.SetActive(true);
			m_uiAttackLevel.m_uiAttackLevelUpMax.SetActive(false);
			//임무 적용한 비용
			int cost = PlayerInfo.Instance.GetLevelUpAttackCost();
			m_uiAttackLevel.m_uiAttackLevelUpCost.text = string.Format("{0:#,###}", cost);
		}
	}

	/// <summary>
	/// Rebuilds every preview panel; SetItemUI also refreshes the cached levels that Update
	/// watches.
	/// </summary>
	private void SetPreviewUI() {
		SetCharacterUI();
		SetHPLevelUI();
		SetAttackLevelUI();
		SetPetUI();
		SetCapeUI();
		SetDecoUI();
		SetCombinationUI();
		SetItemUI();
		SetShopUI();
	}

	private void SetCharacterUI() {
		// The old preview character is destroyed before a new one is made; with no character id
		// the preview stays empty and UpdateCharacter does nothing.
		if (m_character) {
			NGUITools.DestroyImmediate(m_character.gameObject);
			m_character = null;
		}
		if (PlayerInfo.Instance.CharacterId <= 0) {
			return;
		}
		m_character = Character.CreateCharacter(m_uiIconCharacterParent, PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.CapeId);
		m_character.SetStatus(Character.Status.kPlay);
		// Cape speed 0.5 is the same value UpdateCharacterSpeed restores after a left or right
		// move.
		m_character.SetSpeedCape(0.5f);
	}
	private void SetPetUI() {
		// With no pet equipped the method returns before touching m_iconPet.
		if (PlayerInfo.Instance.PetId <= 0) {
			return;
		}
		if (m_iconPet) {
			NGUITools.DestroyImmediate(m_iconPet);
		}
		m_iconPet = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId, m_uiIconPetParent);
	}
	private void SetCapeUI() {
		if (PlayerInfo.Instance.CapeId <= 0) {
			return;
		}
		if (m_iconCape) {
			NGUITools.DestroyImmediate(m_iconCape);
		}
		m_iconCape = ItemCategoryInfo.Instance.LoadIconShop(Const.ItemCategory.kCape, PlayerInfo.Instance.CapeId, m_uiIconCapeParent);
	}
	private void SetDecoUI() {
		// Only the keys of the selected pairs are used as decoration ids; ids with no shop item
		// are dropped before sorting.
		List<KeyValuePair<int, int>> selectedDeco = PlayerInfo.Instance.GetSelectedDeco();
		List<ShopItem> shopItemList = new List<ShopItem>();
		for (int i=0; i<selectedDeco.Count; i++) {
			int decoId = selectedDeco[i].Key;
			ShopItem item = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kDeco, decoId);
			if (item != null) {
				shopItemList.Add(item);
			}
		}
		// Sorted with ShopItem.SortByGradeDesc so that the first three items fill the three icon
		// slots.
		shopItemList.Sort(ShopItem.SortByGradeDesc);
		for (int i=0; i<3; i++) {
			// Every slot is cleared first; slots past the number of items stay empty, so two
			// decorations leave the third slot blank.
			if (m_iconDeco[i]) {
				NGUITools.DestroyImmediate(m_iconDeco[i]);
			}
			if (i < shopItemList.Count) {
				ShopItem item = shopItemList[i];
				if (item != null) {
					m_iconDeco[i] = ItemCategoryInfo.Instance.LoadIconShop(Const.ItemCategory.kDeco, item.ItemId, m_uiIconDecoParent[i]);
				}
			}
		}
	}
	private void SetCombinationUI() {
		List<CombinationInfo> combinationList = ItemCategoryInfo.Instance.GetCombinationItem(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId);
		// The combination panel shows only when one combination entry for this character is a pet
		// whose id equals the equipped pet; every non-matching entry hides it again until a match
		// breaks the loop.
		if (combinationList != null && combinationList.Count > 0) {
			for (int i=0; i<combinationList.Count; i++) {
				if (combinationList[i].Category == Const.ItemCategory.kPet && combinationList[i].ItemId == PlayerInfo.Instance.PetId) {
					m_uiCombination.SetActive(true);
					m_uiCombinationDescription.text = 	ItemCategoryInfo.Instance.GetCombinationString(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.PetId);
					break;
				}
				m_uiCombination.SetActive(false);
			}
		}
		else {
			m_uiCombination.SetActive(false);
		}
	}

	private void SetShopUI() {
		if (m_iconShop) {
			NGUITools.DestroyImmediate(m_iconShop);
		}
		m_iconShop = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId, m_uiIconShopParent);
	}

	private void SetItemUI() {
		// Refreshing the cache here lets Update see the preview as current after SetPreviewUI.
		m_characterLevel = PlayerInfo.Instance.CharacterLevel;
		m_petLevel = PlayerInfo.Instance.PetLevel;
		m_capeLevel = PlayerInfo.Instance.CapeLevel;

		m_uiItemCharacter.m_uiParent.SetActive(true);
		ShopItem characterShopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId);
		// 8 is the level passed as levelMax for every item bar.
		SetItemUI(m_uiItemCharacter, characterShopItem, 8);

		if (PlayerInfo.Instance.PetId > 0) {
			m_uiItemPetEmpty.SetActive(false);
			m_uiItemPet.m_uiParent.SetActive(true);
			ShopItem petShopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId);
			SetItemUI(m_uiItemPet, petShopItem, 8);
		}
		else {
			m_uiItemPetEmpty.SetActive(true);
			m_uiItemPet.m_uiParent.SetActive(false);
		}

		if (PlayerInfo.Instance.CapeId > 0) {
			m_uiItemCapeEmpty.SetActive(false);
			m_uiItemCape.m_uiParent.SetActive(true);
			ShopItem capeShopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCape, PlayerInfo.Instance.CapeId);
			SetItemUI(m_uiItemCape, capeShopItem, 8);
		}
		else {
			m_uiItemCapeEmpty.SetActive(true);
			m_uiItemCape.m_uiParent.SetActive(false);
		}
	}

	/// <summary>
	/// Fills one item panel. The fill bar is level divided by levelMax, for example level 4 of 8
	/// gives 0.5. A grade outside S to C leaves the old grade sprite in place.
	/// </summary>
	private void SetItemUI(LobbyItem lobbyItem, ShopItem shopItem, int levelMax) {
		lobbyItem.m_uiItemName.text = shopItem.Name;
		switch ((Const.GradeType)shopItem.Grade) {
		case Const.GradeType.kGradeS:
			lobbyItem.m_uiGrade.spriteName = "classMark_001";
			break;
		case Const.GradeType.kGradeA:
			lobbyItem.m_uiGrade.spriteName = "classMark_002";
			break;
		case Const.GradeType.kGradeB:
			lobbyItem.m_uiGrade.spriteName = "classMark_003";
			break;
		case Const.GradeType.kGradeC:
			lobbyItem.m_uiGrade.spriteName = "classMark_004";
			break;
		}
		lobbyItem.m_uiLevel.text = shopItem.Level.ToString();
		lobbyItem.m_uiLevelFilled.fillAmount = 1f * shopItem.Level / levelMax;
	}

	private void UpdateCharacter() {
		if (m_character == null) {
			return;
		}

		// A timer at zero counts as due, so the first change happens on the first frame.
		if (m_characterChangeStatusTimeNext > 0 && Time.time < m_characterChangeStatusTimeNext) {
			return;
		}

		// When the queue is used up it is rebuilt as kPlay, the first shuffled side, kPlay, the
		// second side, so the character idles between a left and a right move in random order.
		if (m_characterStatusList.Count == m_characterStatusIndex) {
			Character.Status[] characterStatus = new Character.Status[] {Character.Status.kPlayLeft, Character.Status.kPlayRight};
			Help.ShuffleArray(characterStatus);
			m_characterStatusIndex = 0;
			m_characterStatusList.Clear();
			for (int i=0; i<characterStatus.Length; i++) {
				m_characterStatusList.Add(Character.Status.kPlay);
				m_characterStatusList.Add(characterStatus[i]);
				if (characterStatus[i] == Character.Status.kPlayBoosterIn) {
					m_characterStatusList.Add(Character.Status.kPlayBoosterOut);
				}
			}
		}
		m_characterStatus = m_characterStatusList[m_characterStatusIndex];
		m_character.SetStatus(m_characterStatusList[m_characterStatusIndex]);
		m_characterStatusIndex++;

		// A left move plays the open tween and a right move plays the close tween; both slow the
		// character to 0.7 until UpdateCharacterSpeed restores the speed.
		if (m_characterStatus == Character.Status.kPlayLeft) {
			m_uiCharacterTween.PlayTweenOpenAnim();
			m_character.SetSpeed(0.7f);
			StartCoroutine("UpdateCharacterSpeed");
		}
		else if (m_characterStatus == Character.Status.kPlayRight) {
			m_uiCharacterTween.PlayTweenCloseAnim();
			m_character.SetSpeed(0.7f);
			StartCoroutine("UpdateCharacterSpeed");
		}

		// The next change is due 3 to 5 seconds from now.
		float time = UnityEngine.Random.Range(kCharacterChangeStatusTimeMin, kCharacterChangeStatusTimeMax);
		m_characterChangeStatusTimeNext = Time.time + time;
	}

	/// <summary>
	/// After 0.7 seconds, which matches the slowed speed set in UpdateCharacter, it restores normal
	/// character speed and the cape speed used in SetCharacterUI.
	/// </summary>
	private IEnumerator UpdateCharacterSpeed() {
		yield return new WaitForSeconds(0.7f);
		m_character.SetSpeed(1f);
		m_character.SetSpeedCape(0.5f);
	}

	private void UpdateTodayPlayCount() {
		int todayPlayCount = PlayerInfo.Instance.TodayPlayCount;
		// The counter is redrawn only when the count changes.
		if (m_todayPlayCount != PlayerInfo.Instance.TodayPlayCount) {
			m_todayPlayCount = todayPlayCount;
			// The counter runs in cycles of 7: a count of 9 gives place 2, a fill of 2/7 and the
			// text 2/7, and a count of 7 shows 0/7.
			int place = m_todayPlayCount % 7;
			m_uiTodayPlayCount.fillAmount = 1f * place / 7f;
			m_uiTodayPlayCountLeft.text = string.Format("{0}/{1}", place, 7);
		}
	}

	//================================================================================
	// Message
	//================================================================================
	private void OnBtMessage(GameObject go) {
		// Buttons are told apart by their GameObject name, so renaming a button in the scene
		// silently disables its case.
		switch (go.name) {
		case "Bt_Close":
			SceneManager.Instance.GetLobbyScene().SetSubScene(LobbyScene.LobbySubScene.kMain);
			break;
		case "Bt_Heart":
			PopupManager.Instance.AddPopup("heartshop");
			break;

		case "Bt_HPLevelUp":
			LevelUpHP();
			break;
		case "Bt_AttacKLevelUp":
			LevelUpAttack();
			break;
		case "Bt_Start":
			// With no hearts left the not-enough-heart popup opens instead of a start.
			if (PlayerInfo.Instance.Heart <= 0) {
				LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
				if (lobbyScene) {
					lobbyScene.AddPopupNotEnoughHeart();
				}
			}
			else {
				// When the boost item step is locked the game starts at once; otherwise the boost
				// item selection popup opens and the guide is told of it.
				if (GuideManager.Instance.LockedBoostItem) {
					DoStart();
				}
				else {
					PopupManager.Instance.AddPopup("selectboostitem");
					GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLobbyBoostItem);
				}
			}
			break;
		case "Bt_Character":
			ShowDetailPopup(Const.ItemCategory.kCharacter, PlayerInfo.Instance.CharacterId);
			break;
		case "Bt_Pet":
			ShowDetailPopup(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId);
			break;
		case "Bt_Cape":
			ShowDetailPopup(Const.ItemCategory.kCape, PlayerInfo.Instance.CapeId);
			break;

		case "Bt_Shop":
		case "Bt_ShopCharacter":
			SceneManager.Instance.GetLobbyScene().MoveShopCategory(Const.ItemCategory.kCharacter);
			break;
		case "Bt_ShopCape":
			SceneManager.Instance.GetLobbyScene().MoveShopCategory(Const.ItemCategory.kCape);
			break;
		case "Bt_ShopPet":
			SceneManager.Instance.GetLobbyScene().MoveShopCategory(Const.ItemCategory.kPet);
			break;
		case "Bt_ShopDeco":
			SceneManager.Instance.GetLobbyScene().MoveShopCategory(Const.ItemCategory.kDeco);
			break;
		}
	}

	/// <summary>
	/// Plays the start sound and runs StartGame; the hearts have already been checked by DoStart.
	/// </summary>
	private void GoStartGame() {
		//guide
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtGameStart);
		
		audio.Play();
		StartCoroutine("StartGame");
	}

	//================================================================================
	// Function
	//================================================================================
	private void ShowDetailPopup(Const.ItemCategory category, int itemId) {
		// The returned item's IsValid decides whether any popup opens; decorations use their own
		// popup type.
		ShopItem shopItem = ShopItemInfo.Instance.GetItem(category, itemId);
		if (shopItem.IsValid()) {
			if (category == Const.ItemCategory.kDeco) {
				GameObject popup = PopupManager.Instance.AddPopup("iteminfodeco");
				if (popup != null) {
					ItemInfoDecoPopup itemInfoPopup = popup.GetComponent<ItemInfoDecoPopup>();
					itemInfoPopup.Init(shopItem);
				}
			}
			else {
				GameObject popup = PopupManager.Instance.AddPopup("iteminfo");
				if (popup != null) {
					ItemInfoPopup itemInfoPopup = popup.GetComponent<ItemInfoPopup>();
					itemInfoPopup.Init(shopItem);
				}
			}
		}
	}

	private void LevelUpHP() {
		// The cap of 30 is the same value SetHPLevelUI treats as max.
		if (PlayerInfo.Instance.HPLevel >= 30) {
			return;
		}

		int cost = PlayerInfo.Instance.GetLevelUpHPCost();
		// While the guide is in its level-up step the gold check is skipped, so the request is
		// sent even when gold is short.
		if (GuideManager.Instance.GuideCategory != Const.GuideCategory.kGuide06_LevelUpAttackAndHP &&
			PlayerInfo.Instance.Gold < cost) {
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if (lobbyScene) {
				lobbyScene.AddPopupNotEnoughGold();
			}
			return;
		}
		StartCoroutine("ReqLevelUpHP", cost);
	}
	/// <summary>
	/// Sends the HP level-up with the client-side cost and the current guide step. A code 0 reply
	/// applies the new level and player info with the upgrade point type, shows a notice and raises
	/// the guide and shop unlock events. A code 33 reply only syncs level and player info, with no
	/// notice and no events. Other codes go to ResponseFail. The loading popup is closed after the
	/// send in every case.
	/// </summary>
	private IEnumerator ReqLevelUpHP(int cost) {
		Post message = new Post("req_levelup_hp.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("cost", cost.ToString());
		//guide
		message.AddField("guidestep", (int)GuideManager.Instance.GuideCategory);
		PopupManager.Instance.AddLoading();
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success()) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0) {
				int hplevel = xml.GetInnerValue("response/hplevel").ToInt();
				PlayerInfo.Instance.HPLevel = hplevel;
				SetHPLevelUI();
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(node, Const.FruitPointAddType.kUpgradeItem);
				string msg = ResourceManager.Instance.GetString("ui_levelup_hp");
				PopupManager.Instance.AddNoticeSimple(msg, false);
				//guide
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLevelUpHPSuccess);
				
				ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kHPLevel);
			}
			else if (code == 33) {
				int hplevel = xml.GetInnerValue("response/hplevel").ToInt();
				PlayerInfo.Instance.HPLevel = hplevel;
				SetHPLevelUI();
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(node, Const.FruitPointAddType.kInvalid);
			}
			else {
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();
	}
	private void LevelUpAttack() {
		// The cap of 20 is the same value SetAttackLevelUI treats as max.
		if (PlayerInfo.Instance.AttackLevel >= 20) {
			return;
		}

		int cost = PlayerInfo.Instance.GetLevelUpAttackCost();
		// As in LevelUpHP, the guide's level-up step skips the gold check.
		if (GuideManager.Instance.GuideCategory != Const.GuideCategory.kGuide06_LevelUpAttackAndHP &&
			PlayerInfo.Instance.Gold < cost) {
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if (lobbyScene) {
				lobbyScene.AddPopupNotEnoughGold();
			}
			return;
		}
		StartCoroutine("ReqLevelUpAttack", cost);
	}
	/// <summary>
	/// Same flow as ReqLevelUpHP, but for the attack level and its own notice, guide and unlock
	/// events.
	/// </summary>
	private IEnumerator ReqLevelUpAttack(int cost) {
		Post message = new Post("req_levelup_attack.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("cost", cost.ToString());
		//guide
		message.AddField("guidestep", (int)GuideManager.Instance.GuideCategory);
		PopupManager.Instance.AddLoading();

		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success()) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0) {
				int attackLevel = xml.GetInnerValue("response/attacklevel").ToInt();
				PlayerInfo.Instance.AttackLevel = attackLevel;
				SetAttackLevelUI();
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(node, Const.FruitPointAddType.kUpgradeItem);
				string msg = ResourceManager.Instance.GetString("ui_levelup_attack");
				PopupManager.Instance.AddNoticeSimple(msg, false);
				//guide
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLevelUpAttackSuccess);
				ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kAttackLevel);
			}
			else if (code == 33) {
				int attackLevel = xml.GetInnerValue("response/attacklevel").ToInt();
				PlayerInfo.Instance.AttackLevel = attackLevel;
				SetAttackLevelUI();
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(node, Const.FruitPointAddType.kInvalid);
			}
			else {
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	//사전 체크를 끝내고 시작하기 버튼 누르면 실행
	private IEnumerator StartGame() {

		// The loading popup stays up for a fixed 2 seconds before the guide popup closes and the
		// server request starts.
		PopupManager.Instance.AddLoading();
		yield return new WaitForSeconds(2f);
		GuideManager.Instance.CloseGuidePopup();

		PopupManager.Instance.CloseLoading();

		yield return StartCoroutine("RequestStartGame");

		// A heart is used and the scene changes only after the server has accepted the start.
		if (m_gameStartSuccess) {
			PlayerInfo.Instance.UseHeart();
			SceneManager.Instance.SetNextScene(Const.SceneType.kGameScene);
		}
	}

	/// <summary>
	/// Sends the start request, with mission progress attached unless the Experience flag is set,
	/// and applies the server's game data on success.
	/// </summary>
	private IEnumerator RequestStartGame() {
		PopupManager.Instance.AddLoading();

		Post message = new Post("req_gamestart.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);

		//mission
		//stage 미션은 게임 시작시 확인
		//미션에 도전하는 싱글 경험치 모드에서는 미션 체크 하지 않도록 임시 수정
		if (PlayerInfo.Instance.Experience == false) {
			// An empty boost item list is passed to the mission check.
			List<int> boostItemId = new List<int>();
			MissionManager.Instance.CheckInGameStart(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.PetId, boostItemId);
			// Each pending mission is sent as indexed fields such as mission_id[0] and
			// mission_index[0]; the pending list is then cleared so it is not sent twice.
			for (int i=0; i<MissionManager.Instance.RequestInGameStart.Count; i++) {
				MissionUserData data = MissionManager.Instance.RequestInGameStart[i];
				string field_id = "mission_id[" + i + "]";
				message.AddField(field_id, data.Id);
				string field_index = "mission_index[" + i + "]";
				message.AddField(field_index, data.Index);
				string field_param = "mission_param[" + i + "]";
				message.AddField(field_param, data.Param);
			}
			MissionManager.Instance.RequestInGameStart.Clear();
		}

		int tryCount = 3;
		// The request is retried up to 3 times only while Send fails; any server reply, success or
		// error code, ends the loop.
		while(tryCount-- > 0 && true) {
			yield return StartCoroutine(NetworkManager.Instance.Send(message));

			if (NetworkManager.Instance.Success()) {
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = xml.GetInnerValue("response/code").ToInt();
				if (code == 0) {
					int hp = xml.GetAttrValue("response/info", "hp").ToInt();
					int damage = xml.GetAttrValue("response/info", "damage").ToInt();
					int characterId = xml.GetAttrValue("response/info", "character").ToInt();
					int characterLevel = xml.GetAttrValue("response/info", "level").ToInt();
					Const.CharacterSkillType characterSkillType = (Const.CharacterSkillType)xml.GetAttrValue("response/info", "skill").ToInt();
					int petId = xml.GetAttrValue("response/info", "pet").ToInt();
					int petLevel = xml.GetAttrValue("response/info", "petlevel").ToInt();
					int capeId = xml.GetAttrValue("response/info", "cape").ToInt();
					int capeLevel = xml.GetAttrValue("response/info", "capelevel").ToInt();
					// In rush mode only the hp value is applied; otherwise the Experience and
					// RushMode flags are cleared and the full character, pet and cape data is
					// stored.
					if (RushModeInfo.Instance.RushMode) {
						PlayerInfo.Instance.SetRushModeGameData(hp);
					}
					else {
						PlayerInfo.Instance.Experience = false;
						PlayerInfo.Instance.RushMode = false;
						PlayerInfo.Instance.SetGameData(hp, damage, characterId, characterLevel, characterSkillType, petId, petLevel, capeId, capeLevel);
					}

					// The random booster is reset before the booster items from the reply are
					// added.
					PlayerInfo.Instance.BoostRandomItemId = Const.BoostItemType.kInvalid;
					//랜덤 부스터
					{
						XmlNodeList nodeList = xml.SelectNodes("response/boostitem/item");
						foreach (XmlNode node in nodeList) {
							int itemId = node.GetAttrValue("id").ToInt();
							ShopItemInfo.Instance.AddBoostItem(itemId);
						}
					}
					//미션 데이터 받고 넘어간다.
					{
						XmlNodeList nodeList = xml.SelectNodes("response/mission_userdata");
						foreach (XmlNode node in nodeList) {
							int id = node.GetAttrValue("id").ToInt();
							int index = node.GetAttrValue("index").ToInt();
							int param = node.GetAttrValue("param").ToInt();
							bool complete = node.GetAttrValue("complete").ToBool();
							MissionManager.Instance.SetData(id, index, param, complete);
						}
					}
					{
						XmlNode node = xml.SelectSingleNode("response/myinfo");
						LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
						lobby.SetMyInfo(node, Const.FruitPointAddType.kPurchaseItem);
					}
					m_gameStartSuccess = true;
					break;
				}
				else {
					NetworkManager.Instance.ResponseFail(code);
					break;
				}
			}
		}
		PopupManager.Instance.CloseLoading();

		//걸린 부스터 있으면 변경한다.
		ShopItemInfo.Instance.ApplyBoostItem();
	}

	private void DoStart() {
		// Checks hearts again, because this path can also be reached when the boost item popup is
		// skipped.
		if (PlayerInfo.Instance.Heart <= 0) {
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if (lobbyScene) {
				lobbyScene.AddPopupNotEnoughHeart();
			}
			return;
		}
		GoStartGame();
	}

	public void Move(LobbyScene.SubSceneMoveType moveType) {
		// The move type's integer value picks the tween entry to play.
		m_uiTween.PlayTweenAnim((int)moveType);
	}
	public void InitPosition(Vector3 pos) {
		// Puts the tweened UI root at the given local position without animation.
		m_uiTween.gameObject.transform.localPosition = pos;
	}
}
