// The host's part of the engine's assets: what each prefab that the scripts and the data tables load holds. The
// project holds no prefab files; as the engine would load them, the host gives each path its scripts, the inspector
// arrays as long as the scripts index them, the references to other prefabs and the plain values the scripts read
// (shared/PREFABS.md). The engine stand-in asks for them through Engine.onLoadPrefab; a path not here stays blank.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

public static class Prefabs {
	// Scene prefabs, their screens and the game's objects: path -> what the prefab holds.
	static readonly Dictionary<string, Action<GameObject>> kPrefabs = new Dictionary<string, Action<GameObject>> {
		{ "Prefabs/Scene/LoginScene", p => Put<LoginScene>(p, s => s.m_prefabUI = Load("Prefabs/UI/LoginMain")) },
		{ "Prefabs/UI/LoginMain", p => Put<LoginMain>(p) },
		{ "Prefabs/Scene/LobbyScene", p => { p.AddComponent<AudioSource>(); Put<LobbyScene>(p, s => {
			s.m_prefabMyInfo = Load("Prefabs/UI/LobbyMyInfo");
			s.m_prefabMain = Load("Prefabs/UI/LobbyMain");
			s.m_prefabReadyCharacter = Load("Prefabs/UI/LobbyReady");
			s.m_prefabShop = Load("Prefabs/UI/LobbyShop");
			s.m_prefabFruitPoint = Load("Prefabs/UI/LobbyFruitPoint");
		}); } },
		// The lobby's sub-screens are saved inactive until shown.
		{ "Prefabs/UI/LobbyMyInfo", p => {
			Put<LobbyMyInfo>(p);
			Put<LobbyHeart>(Child(p, "Heart"), h => h.m_uiHeartIcon = Many<GameObject>(h, "Heart", 5));	// the hearts that charge
			p.SetActive(false);
		} },
		{ "Prefabs/UI/LobbyMain", p => { Put<LobbyMain>(p); GooglePlay(Child(p, "GooglePlayGame")); p.SetActive(false); } },
		{ "Prefabs/UI/LobbyReady", p => { p.AddComponent<AudioSource>(); Put<LobbyReady>(p, r => r.m_uiIconDecoParent = Many<GameObject>(r, "Deco", 3)); p.SetActive(false); } },
		{ "Prefabs/UI/LobbyShop", p => { Put<LobbyShop>(p); p.SetActive(false); } },
		{ "Prefabs/UI/LobbyFruitPoint", p => { Put<LobbyFruitPoint>(p, f => {
			f.m_uiFruitIcon = Many<UISprite>(f, "FruitIcon", 7);
			f.m_uiFruitAmount = Many<UILabel>(f, "FruitAmount", 7);
			f.m_uiFruitEnable = Many<GameObject>(f, "FruitEnable", 6);
			f.m_uiFruitDisable = Many<GameObject>(f, "FruitDisable", 6);
			f.m_uiNpc = Many<GameObject>(f, "Npc", 4);
		}); p.SetActive(false); } },
		{ "Prefabs/Scene/GameScene", p => { p.AddComponent<AudioSource>(); Put<GameScene>(p, GameScene); } },
		{ "Prefabs/Game/Player", p => { Put<Player>(p); Put<Friend>(p).enabled = false; p.tag = "Player"; } },
		{ "Prefabs/Game/Friend", p => { Put<Player>(p).enabled = false; Put<Friend>(p); p.tag = "Player"; p.SetActive(false); } },
		{ "Prefabs/Game/Shot", p => Put<Shot>(p, s => s.m_spriteMainLevel = new Sprite[Const.kItemMaxLevel]) },
		{ "Prefabs/Game/EnemyWaveWarning", p => Put<TweenController>(p) },
		{ "Prefabs/Game/EnemyWaveSiren", p => Put<TweenController>(p) },
		{ "Prefabs/Game/FriendHelp", p => Put<FriendHelp>(p) },
		{ "Prefabs/Game/FriendEscape", p => Put<FriendEscape>(p) },
		{ "Prefabs/Scene/GameResultScene", p => { p.AddComponent<AudioSource>(); Put<GameResultScene>(p, s => {
			s.m_prefabMain = Load("Prefabs/UI/GameResultMain");
			s.m_prefabFront = Load("Prefabs/UI/GameResultFront");
			s.m_prefabFruit = Array.ConvertAll(new int[(int)Const.ItemFruitType.kMax], i => Load("Prefabs/Game/ResultFruit"));
		}); } },
		{ "Prefabs/Game/ResultFruit", p => p.AddComponent<Rigidbody2D>() },
		{ "Prefabs/UI/GameResultMain", p => Put<GameResultMain>(p) },
		{ "Prefabs/UI/GameResultFront", p => Put<GameResultFront>(p) },
		{ "Prefabs/Popup/option", p => Put<OptionPopup>(p, o => { o.m_uiControlLevelOn = Many<GameObject>(o, "LevelOn", 3); o.m_uiControlLevelOff = Many<GameObject>(o, "LevelOff", 3); }) },
		{ "Prefabs/Popup/cashshop", p => Put<CashShopPopup>(p, s => s.m_shopSlot = Slots<CashShopSlot>(s, 6)) },
		{ "Prefabs/Popup/goldshop", p => Put<GoldShopPopup>(p, s => s.m_shopSlot = Slots<CashShopSlot>(s, 6)) },
		{ "Prefabs/Popup/heartshop", p => Put<HeartShopPopup>(p, s => s.m_shopSlot = Slots<CashShopSlot>(s, 6)) },
		{ "Prefabs/Popup/presentcashshop", p => Put<PresentCashShopPopup>(p, s => s.m_shopSlot = Slots<CashShopSlot>(s, 6)) },
		{ "Prefabs/Popup/onechanceshop", p => Put<OneChanceShopPopup>(p, s => s.m_shopSlot = Slots<ChanceShopSlot>(s, 3)) },
		{ "Prefabs/Popup/fruitpoint_openbox", p => Put<FruitPointOpenBox>(p, s => s.m_uiSelect = Slots<FruitPointOpenSelect>(s, 5)) },
		{ "Prefabs/Slot/achievement", p => Put<AchievementSlot>(p, s => { s.m_uiProgress = Many<UILabel>(s, "Progress", 3); s.m_uiComplete = Many<GameObject>(s, "Complete", 3); }) },
		{ "Prefabs/Popup/guide", p => Put<GuidePopup>(p, g => {
			g.m_uiCover = Many<GameObject>(g, "Cover", 40);
			g.m_uiItemIcon = Many<GameObject>(g, "ItemIcon", 20);
			g.m_uiCharacterIcon = Many<GameObject>(g, "CharacterIcon", 10);
		}) },
		{ "Prefabs/Popup/selectboostitem", p => { p.AddComponent<AudioSource>(); Put<SelectBoostItemPopup>(p, s => {
			s.m_boostItemSlot = Many<BoostItemSlot>(s, "Slot", 4, b => b.m_popup = s);
			s.m_uiDescription = Many<GameObject>(s, "Description", 4);
			s.m_uiRandomBoxSlot = Many<RandomBoxSlot>(s, "RandomBox", 1, b => b.m_popup = s)[0];
		}); } },
	};

	// Popups and slots (Xml/PopupInfo.xml, Xml/SlotInfo.xml): the script each prefab holds, by its name there.
	static readonly Dictionary<string, Type> kScripts = new Dictionary<string, Type> {
		{ "Popup/achievement", typeof(AchievementPopup) }, { "Popup/dailypresent", typeof(DailyPresentPopup) },
		{ "Popup/decoinvenextend", typeof(DecoInvenExtendPopup) }, { "Popup/decolistpopup", typeof(DecoListPopup) },
		{ "Popup/friend_escapeguest", typeof(FriendEscapeGuestPopup) }, { "Popup/friend_info", typeof(FriendInfoPopup) },
		{ "Popup/friend_presentcash", typeof(FriendPresentCashPopup) }, { "Popup/friend_request", typeof(FriendRequestPopup) },
		{ "Popup/friend_search", typeof(FriendSearchPopup) }, { "Popup/friend_sendfruit", typeof(FriendSendFruitPopup) },
		{ "Popup/ingamepause", typeof(InGamePausePopup) }, { "Popup/iteminfo", typeof(ItemInfoPopup) },
		{ "Popup/iteminfo02", typeof(ItemInfoPopup) }, { "Popup/iteminfodeco", typeof(ItemInfoDecoPopup) },
		{ "Popup/language", typeof(LanguagePopup) }, { "Popup/levelup", typeof(LevelUpPopup) },
		{ "Popup/mailbox", typeof(MailBoxPopup) }, { "Popup/nextreward", typeof(NextRewardPopup) },
		{ "Popup/peteggopen", typeof(PetEggOpenPopup) }, { "Popup/petlistpopup", typeof(PetListPopup) },
		{ "Popup/rankup", typeof(RankUpPopup) }, { "Popup/rewarditem", typeof(RewardItemPopup) },
		{ "Popup/todayfruit", typeof(TodayFruitPopup) }, { "Popup/event_trygamepoint", typeof(EventTryGamePointPopup) },
		{ "Popup/event_collectitem", typeof(EventCollectItemPopup) },
		{ "Slot/dailyrank", typeof(DailyRankSlot) },
		{ "Slot/decolist", typeof(DecoListSlot) }, { "Slot/event_trygamepoint", typeof(EventTryGamePointSlot) },
		{ "Slot/event_collectitem", typeof(EventCollectItemSlot) }, { "Slot/friend_guestfriend", typeof(FriendGuestFriendSlot) },
		{ "Slot/friend_presentcash", typeof(FriendPresentCashSlot) }, { "Slot/friend_request", typeof(FriendRequestSlot) },
		{ "Slot/friend_sendfruit", typeof(FriendSendFruitSlot) }, { "Slot/gameresulticon", typeof(GameResultIconSlot) },
		{ "Slot/iteminfo_combination", typeof(ItemInfoCombinationSlot) }, { "Slot/iteminfo_deco", typeof(ItemInfoDecoSlot) },
		{ "Slot/mail", typeof(MailSlot) }, { "Slot/petlist", typeof(PetListSlot) }, { "Slot/rank", typeof(RankSlot) },
		{ "Slot/shopslot_deco", typeof(ShopSlotDeco) }, { "Slot/shopslot_normal", typeof(ShopSlotNormal) },
		{ "Slot/shopslot_petegg", typeof(ShopSlotPetEgg) }, { "Slot/shopslot_setitem", typeof(ShopSlotSetItem) },
	};

	// The game's objects that the data tables name (Xml/<table>: the row's prefab attribute), by the row's category.
	static readonly Dictionary<string, Type> kItems = new Dictionary<string, Type> {
		{ "fruit", typeof(ItemFruit) }, { "fruitbig", typeof(ItemFruit) }, { "bonusall", typeof(ItemFruit) }, { "gold", typeof(ItemGold) },
		{ "booster", typeof(ItemBooster) }, { "magnet", typeof(ItemMagnet) }, { "punch", typeof(ItemPunch) },
		{ "pointmagic", typeof(ItemPointMagic) }, { "coke", typeof(ItemPoint) }, { "liquid", typeof(ItemPoint) },
		{ "event", typeof(ItemPoint) }, { "none", typeof(ItemPoint) },
	};
	static readonly Dictionary<string, Type> kBoxes = new Dictionary<string, Type> { { "treasurebox", typeof(TreasureBox) },
		{ "friendbox", typeof(FriendBox) }, { "missilebox", typeof(MissileBox) }, { "potionbox", typeof(PotionBox) }, { "cloud", typeof(Cloud) } };
	// An enemy's HP and points by its category, in the order of Const.EnemyCategory.
	static readonly int[] kEnemyHP = { 10, 20, 30, 40, 10, 10, 10, 50, 100, 10 };

	static Dictionary<string, Action<GameObject>> s_tables;

	// Engine.onLoadPrefab: fills the prefab at path; false for a path the host does not know.
	public static bool Fill(string path, GameObject prefab) {
		Action<GameObject> fill;
		Type script;
		// The table prefabs are built from the XML tables on the first call that misses kPrefabs
		// and kept in s_tables after that. A path named by more than one row keeps the fill of the
		// last row read, because Rows stores each fill by its path.
		if (kPrefabs.TryGetValue(path, out fill) || Tables().TryGetValue(path, out fill)) fill(prefab);
		else if (path.StartsWith("Prefabs/") && kScripts.TryGetValue(path.Substring(8), out script)) Put(prefab, script, null);
		else if (path.StartsWith("Prefabs/Icon/")) Put(prefab, Icon(prefab.name), null);
		else return false;
		return true;
	}

	// An icon holds the icon script of its kind (IconPet for IconPet and ShopViewPet001), else IconBase.
	static Type Icon(string name) {
		Type type = typeof(IconBase).Assembly.GetType("Icon" + name.Replace("Icon", "").Replace("ShopView", "").TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'));
		return type != null && type.IsSubclassOf(typeof(IconBase)) ? type : typeof(IconBase);
	}

	// The main scene's inspector data.
	public static void FillScene(Component c) {
		if (c is ColorManager) ((ColorManager)c).m_fruitColor = new Color[] { new Color(1f, 0f, 0f), new Color(1f, 0.5f, 0f), new Color(1f, 1f, 0f), new Color(0f, 1f, 0f), new Color(0f, 1f, 1f), new Color(0f, 0f, 1f), new Color(1f, 0f, 1f) };
		if (c is ShotManager) {
			ShotManager s = (ShotManager)c;
			s.m_paramCharacter = Array.ConvertAll(new int[HelpXml.LoadInResource("Xml/CharacterInfo").SelectNodes("//character").Count], i => Shots());
			s.m_paramPunch = Shots();
		}
	}

	static ShotTypeParam Shots() {
		return new ShotTypeParam { shotParam = new ShotParam[] { new ShotParam { prefab = Load("Prefabs/Game/Shot"), speed = new Vector3(0f, 1500f, 0f) } } };
	}

	// The Google Play button, with its new-mark, and its game-service menu, closed: the menu's four buttons, each with
	// its new-mark (found in the button's Awake), and the open and close tweens that scale the menu in and out.
	static void GooglePlay(GameObject button) {
		button.AddComponent<UIButtonMessage>().functionName = "OnBtMessage";
		Put<OpenGooglePlayGame>(button, g => {
			g.m_uiHeadNewmark = Put<VisibleSprite>(Child(button, "Newmark"));
			GameObject menu = Child(button, "GameService");
			g.m_uiBtnGameService = Put<TweenController>(menu);
			g.m_uiBtnGameService.tweenOpenAnim.tweenScaleList = new TweenScale[] { Scale(menu, Vector3.zero, Vector3.one) };
			g.m_uiBtnGameService.tweenCloseAnim.tweenScaleList = new TweenScale[] { Scale(menu, Vector3.one, Vector3.zero) };
			g.m_uiAchievementNewmark = MenuButton<OpenAchievement>(menu);
			MenuButton<OpenLeaderboard>(menu);
			g.m_uiQuestNewmark = MenuButton<OpenEventQuest>(menu);
			g.m_uiMissionNewmark = MenuButton<OpenGameMission>(menu);
			menu.SetActive(false);
		});
	}

	static TweenScale Scale(GameObject go, Vector3 from, Vector3 to) {
		TweenScale tween = go.AddComponent<TweenScale>();
		tween.enabled = false;
		tween.duration = 0.2f;
		tween.from = from;
		tween.to = to;
		return tween;
	}

	static VisibleSprite MenuButton<T>(GameObject menu) where T : Component {
		GameObject button = Child(menu, typeof(T).Name);
		VisibleSprite newmark = Put<VisibleSprite>(Child(button, "Newmark"));
		button.AddComponent<T>();
		return newmark;
	}

	static void GameScene(GameScene g) {
		Scenes.FillBlanks(g);
		g.m_playerPrefab = Load("Prefabs/Game/Player");
		g.m_friendPrefab = Load("Prefabs/Game/Friend");
		// The mode strategies by Const.ModeType, with their mode times.
		Type[] modes = { typeof(ModeStrategyNormal), typeof(ModeStrategyFever), typeof(ModeStrategyBonus), typeof(ModeStrategyBonus), typeof(ModeStrategyGuide), typeof(ModeStrategyRushMode) };
		float[] times = { 0f, 5f, 3f, 1f, 0f, 0f };
		for (int i = 0; i < modes.Length; i++) {
			GameObject mode = Child(g.gameObject, ((Const.ModeType)i).ToString());
			if (modes[i] == typeof(ModeStrategyBonus)) mode.AddComponent<AudioSource>();
			g.m_modeStrategy[i] = (ModeStrategy)Put(mode, modes[i], null);
			g.m_modeStrategy[i].m_modeTime = times[i];
		}
		g.m_manager.m_dropItem = Put<DropItemManager>(Child(g.gameObject, "DropItem"));
		g.m_manager.m_enemy = Put<EnemyManager>(Child(g.gameObject, "Enemy"));
		g.m_manager.m_skill = Put<SkillManager>(Child(g.gameObject, "Skill"));
		// One effect template a GameEffectType, saved inactive.
		g.m_gameEffect = new GameEffectUI[(int)global::GameScene.GameEffectType.kMax];
		GameObject effects = Child(g.gameObject, "Effects");
		EffectText[] templates = Many<EffectText>(g, "Effect", g.m_gameEffect.Length);
		for (int i = 0; i < g.m_gameEffect.Length; i++) {
			templates[i].gameObject.SetActive(false);
			g.m_gameEffect[i] = new GameEffectUI { m_prefab = templates[i].gameObject, m_uiParent = effects, m_max = 2 };
		}
		g.m_bonus.m_uiFruit = Many<UISprite>(g, "BonusFruit", (int)Const.ItemFruitType.kMax);
		foreach (UISprite s in g.m_bonus.m_uiFruit) Put<TweenController>(s.gameObject);
		g.m_gameText.m_uiGold = Many<UILabel>(g, "Gold", 1);
		g.m_gameText.m_uiGamePoint = Many<UILabel>(g, "Point", 1);
		g.m_gameText.m_uiDistance = Many<UILabel>(g, "Distance", 1);
		g.m_prefabEnemyWaveWarning = Load("Prefabs/Game/EnemyWaveWarning");
		g.m_prefabEnemyWaveSiren = Load("Prefabs/Game/EnemyWaveSiren");
		g.m_prefabFriendHelp = Load("Prefabs/Game/FriendHelp");
		g.m_prefabFriendEscape = Load("Prefabs/Game/FriendEscape");
		// The count-down after a pause: its scale tween's end calls OnPauseEnd.
		TweenController count = Many<TweenController>(g, "PauseEnd", 1)[0];
		TweenScale tween = count.gameObject.AddComponent<TweenScale>();
		tween.enabled = false;
		tween.duration = 3f;
		tween.eventReceiver = g.gameObject;
		tween.callWhenFinished = "OnPauseEnd";
		count.tweenOpenAnim.tweenScaleList = new TweenScale[] { tween };
		count.gameObject.SetActive(false);
		g.m_pauseEndTween = new TweenController[] { count };
	}

	// The prefabs the game's tables name, by the table's rows.
	static Dictionary<string, Action<GameObject>> Tables() {
		if (s_tables != null) return s_tables;
		s_tables = new Dictionary<string, Action<GameObject>>();
		Rows("GameItemInfo", n => {
			string name = n.Attributes["name"].Value, category = n.Attributes["category"].Value;
			Type type = name == "friend" ? typeof(ItemFriend) : kItems[category];
			return p => {
				Item item = (Item)Put(p, type, null);
				if (item is ItemFruit) ((ItemFruit)item).m_type = (Const.ItemFruitType)(name.StartsWith("fruit") ? name[5] - '1' : 0);
				if (item is ItemGold) ((ItemGold)item).m_gold = ((ItemGold)item).m_value = name == "goldbig" ? 50 : 10 * (name[4] - '0');
				if (item is ItemPoint) ((ItemPoint)item).m_value = name.StartsWith("point") && char.IsDigit(name[5]) ? (int)Math.Pow(5, name[5] - '0') * 2 : 100;
				if (item is ItemPoint && category == "event") ((ItemPoint)item).m_index = name[5] - '1';
			};
		});
		Rows("EnemyInfo", n => p => {
			// The enemy's own subclass where one is named like it (EnemyBomb), else Enemy.
			Type type = typeof(Enemy).Assembly.GetType(n.Attributes["name"].Value, false, true);
			Enemy e = (Enemy)Put(p, type != null && type.IsSubclassOf(typeof(Enemy)) ? type : typeof(Enemy), x => ((Enemy)x).m_uiFruit = Many<GameObject>(x, "Fruit", (int)Const.ItemFruitType.kMax));
			Const.EnemyCategory category = Const.GetEnemyCategory(n.Attributes["category"].Value);
			Set(e, "m_category", category);
			Set(e, "m_defaultHpMax", (float)kEnemyHP[(int)category]);
			Set(e, "m_gamePoint", kEnemyHP[(int)category]);
			Set(e, "m_defaultMovingType", Const.MovingType.kStraight);
			Set(e, "m_initialSpeed", new Vector2(0f, -200f));
			p.tag = "Enemy";
		});
		Rows("EffectInfo", n => p => Put<EffectObject>(p));
		Rows("BoxInfo", n => p => {
			Component box = Put(p, kBoxes[n.Attributes["category"].Value], null);
			if (box is TreasureBox) Set(box, "m_sprite", new Sprite[1]);
		});
		Rows("MissionInfo", n => p => Put<EventGameUI>(p), "gameuiprefab");
		Rows("MissionInfo", n => p => Put<EventLobbyButton>(p), "lobbybuttonprefab");
		Rows("SkillMissileInfo", n => p => Put<SkillMissileBase>(p));
		Rows("PetInfo", n => p => Put<Pet>(p), "prefab", "game");
		Rows("CharacterInfo", n => p => Put<Character>(p), "prefab", "game");
		return s_tables;
	}

	static void Rows(string table, Func<XmlNode, Action<GameObject>> fill, string attribute = "prefab", string row = "*") {
		foreach (XmlNode n in HelpXml.LoadInResource("Xml/" + table).SelectNodes("//" + row + "[@" + attribute + "]"))
			s_tables[n.Attributes[attribute].Value] = fill(n);
	}

	static GameObject Load(string path) {
		return (GameObject)Resources.Load(path, typeof(GameObject));
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// T on go (the one there, or a new one): refs sets what the prefab holds, then the rest of its inspector is blank.
	static T Put<T>(GameObject go, Action<T> refs = null) where T : Component {
		return (T)Put(go, typeof(T), refs == null ? null : (Action<Component>)(c => refs((T)c)));
	}

	static Component Put(GameObject go, Type type, Action<Component> refs) {
		// Unlike Unity's AddComponent, which adds one more instance on every call, this first
		// looks for a component of that type's name already on the object and reuses it. Only when
		// none is found is a new one added, and refs and the blank filling then act on whichever
		// component was found or added.
		Component c = go.GetComponent(type.Name) ?? Scenes.Add(go, type);
		if (refs != null) refs(c);
		Scenes.FillBlanks(c);
		return c;
	}

	// n children of owner, each a blank game object or holding T (refs set before its blanks are filled).
	static T[] Many<T>(Component owner, string name, int n, Action<T> refs = null) where T : class {
		T[] a = new T[n];
		for (int i = 0; i < n; i++) {
			GameObject go = Child(owner.gameObject, name + i);
			a[i] = typeof(T) == typeof(GameObject) ? go as T : (T)(object)Put(go, typeof(T), refs == null ? null : (Action<Component>)(c => refs(c as T)));
		}
		return a;
	}

	// n of a shop popup's slot rows, their widgets blank.
	static T[] Slots<T>(Component owner, int n) where T : new() {
		T[] a = new T[n];
		for (int i = 0; i < n; i++) Scenes.FillBlanks(a[i] = new T(), owner, 1);
		return a;
	}

	static void Set(object o, string field, object value) {
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(o, value); return; }
		}
	}
}
