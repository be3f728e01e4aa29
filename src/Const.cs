// Values shared by the game, the data files (Assets/Resources/Xml) and the game server:
// item categories, grades, mission and skill types go over the wire or sit in the data as these numbers.
public class Const
{
	// ItemCategory : server / data "category" (0 gold and 1 cash are also the shop "pricetype")
	public enum ItemCategory
	{
		kInvalid = -1,
		kGold = 0,
		kCash,
		kHeart,
		kCharacter,
		kPetEgg,
		kPet,
		kCape,
		kDeco,
		kBoostItem,
		kGameItem,
		kFruit,
		kFruitPoint,
		kDecoInvenExtend,
		kSetItem,
		kFriendPoint,
		kSkin,
		kReqItem,
		kCashEvent,
		kMonthlyCard,
		kMax,
	}

	// resource string prefix of each ItemCategory ( "{0}{1:000}_Name" )
	public static readonly string[] kItemCategoryString = {
		"Gold", "Cash", "Heart", "Character", "PetEgg", "Pet", "Cape", "Deco", "BoostItem", "GameItem",
		"Fruit", "FruitPoint", "DecoInvenExtend", "SetItem", "FriendPoint", "Skin", "ReqItem", "CashEvent", "MonthlyCard" };

	// ShopItem.PriceType of cash shop products (0 gold, 1 cash)
	public enum MoneyType
	{
		kWon = 2,
		kDollar = 3,
	}

	public enum GradeType
	{
		kGradeS = 0,
		kGradeA,
		kGradeB,
		kGradeC,
	}

	public enum PetEggGradeType
	{
		kGradeSA = 0,
		kGradeAB,
		kGradeBC,
	}

	// boost item id of the shop ( 1 ~ 4 : lobby items, kRandomMin ~ kMax : random box results )
	public enum BoostItemType
	{
		kInvalid = -1,
		kNone = 0,
		kExpUp,
		kHPUp,
		kStartBooster,
		kRevive,
		kRandomMin,
		kMagnet,
		kPointUp,
		kSpeedUp,
		kSlowHPConsumption,
		kIgnoreBomb,
		kShockProof,
		kMax,
		kRandomBox = 99,
	}

	public enum DecoSlotType
	{
		kMax = 3,
	}

	public enum CharacterSkillType
	{
		kExpUp = 0,
		kFruitPlus,
		kGoldUp,
		kSkillPunch,
		kTripleShot,
		kMagnet,
		kCokeMania,
		kItemBox,
		kShield,
		kLaserBeam,
		kAlchemy,
	}

	// sprite of the skill name shown in game, by CharacterSkillType
	public static readonly string[] kCharacterSkillSpriteName = {
		"", "", "", "skill_skillpunch", "skill_tripleshot", "skill_magnet", "skill_cokemania",
		"skill_itembox", "skill_shield", "skill_laserbeam", "skill_alchemy" };

	// skill of pet, cape, deco and combination
	public enum AbilitySkillType
	{
		kExpUp = 0,
		kGoldUp,
		kPointUp,
		kHPUp,
		kSpeedUp,
		kSpeedUp2,
		kAttackDamageUp,
		kSlowHPConsumption,
		kDecreaseDamage,
		kTransparent,
		kRevive,
		kReviveHPUp,
		kProtectBooster,
		kSkillGaugeBoost,
		kGroupKillBonus,
		kMidas,
		kMagnet,
		kGoldMagnet,
		kMagnetGoldUp,
		kIncreaseItemTime,
		kIncreaseBoosterTime,
		kIncreasePunchTime,
		kIncreaseBonusTime,
		kFruitBonus,
		kFruitPlus,
		kBigFruitPlus,
		kStarPointUp,
		kBonusTimePointUp,
		kBoosterPointUp,
		kItemPointJewel,
		kIncreaseBombHP,
		kIgnoreBomb,
		kReduceBombShock,
		kBombGold,
		kUFOPointUp,
		kMissileKiller,
		kMissileGoldUp,
		kCreateRandomItem,
		kCreateGold,
		kCreateFruit1,
		kCreateFruit2,
		kCreateFruit3,
		kCreateFruit4,
		kCreateFruit5,
		kCreateFruit6,
		kCreateFruit7,
		kCreateMagnet,
		kCreatePunch,
		kCreateGem,
		kShotMissile,
		kMax,
	}

	// in game item category; data "category" is the name in GameItemCategoryName
	public enum GameItemCategory
	{
		kNone = 0,
		kFruit,
		kFruitBig,
		kBonusAll,
		kGold,
		kBooster,
		kMagnet,
		kPunch,
		kPointMagic,
		kCoke,
		kLiquid,
		kEvent,
		kEventMax,
	}

	public static readonly string[] GameItemCategoryName = {
		"none", "fruit", "fruitbig", "bonusall", "gold", "booster", "magnet", "punch", "pointmagic", "coke", "liquid", "event" };

	// fruit index in game ( fruit id - 1 )
	public enum ItemFruitType
	{
		kApple = 0,
		kFruit3 = 2,
		kMax = 7,
	}

	// fruits kept for the fruit point exchange
	public enum FruitType
	{
		kMax = 7,
	}

	public enum FruitId
	{
		kId1 = 1,
	}

	// reason sent with a fruit point increase
	public enum FruitPoint
	{
		kSendGift = 1,
	}

	public enum FruitPointAddType
	{
		kInvalid = -1,
		kPurchaseItem = 0,
		kUpgradeItem,
		kSendFruit,
		kRankUp,
		kExchageFruit,
		kMax,
	}

	// resource string of the fruit point tooltip, by FruitPointAddType
	public static readonly string[] kFruitPointAddString = {
		"ui_fruitpoint_add_purchaseitem", "ui_fruitpoint_add_upgradeitem", "ui_fruitpoint_add_sendfruit",
		"ui_fruitpoint_add_rankup", "ui_fruitpoint_add_exchangefruit" };

	// data "category" names are the member names without 'k' (any case)
	public enum EnemyCategory
	{
		kNone = -1,
		kBase = 0,
		kNormal,
		kApple,
		kDonut,
		kPotion,
		kBomb,
		kMissile,
		kMeteor,
		kUfo,
		kEvent,
	}

	public enum BoxCategory
	{
		kTreasureBox = 0,
		kFriendBox,
		kMissileBox,
		kPotionBox,
	}

	public enum EffectCategory
	{
		kPlayerEatItem = 0,
	}

	public enum MissionCategory
	{
		kInvalid = -1,
		kAchievement = 0,
		kGoogleEventQuest,
		kOneChanceShop,
		kEvent_WebURL,
		kEvent_TryGamePoint,
		kEvent_CollectItem,
	}

	// data "type" of a mission content : 1xx player info, 2xx game, 3xx etc
	public enum MissionType
	{
		kInvalid = 0,
		kLevel = 101,
		kHPLevel,
		kAttackLevel,
		kGold,
		kFriendCount,
		kItemCategoryCount,
		kItemGradeCount,
		kGamePlayCount = 201,
		kGameBoostItem,
		kGamePoint,
		kGameDistance,
		kGameEatFruit,
		kGameEatEvent,
		kGameEscapeFriend,
		kGameEnemyKill,
		kGameEnemyAllClear,
		kFriendRequest = 301,
		kFriendSendFruit,
		kOpenFruitBox,
	}

	// data "type" of a character unlock mission
	public enum UnlockMissionType
	{
		kNone = 0,
		kUserLevel,
		kAttackLevel,
		kHPLevel,
		kCapeItemCount,
		kCharacterItemCount,
		kDecoItemCount,
		kPetItemCount,
		kMax,
	}

	// server mail type ( kImageNotice is made by the client )
	public enum MailType
	{
		kFriendFruit = 1,
		kImageNotice = 2,
	}

	// NetworkManager.Market values
	public enum MarketType
	{
		kNStore = 3,
	}

	public enum DradevoMarket
	{
		kOneStore = 3,
	}

	public enum GuideCategory
	{
		kInvalid = 0,
		kGuide01_EatFruit01_05,
		kGuide02_ExchangeFruitPoint,
		kGuide03_OpenFruitPointBox,
		kGuide04_LevelUpCharacter,
		kGuide05_EscapeFriend,
		kGuide06_LevelUpAttackAndHP,
		kEnd,
	}

	public enum PopupType
	{
		kInvalid = -1,
		kNotice = 0,
		kNoticeSimple,
		kImageNotice,
		kGuide,
	}

	public enum SceneType
	{
		kInvalid = -1,
		kLoginScene = 0,
		kLobbyScene,
		kGameScene,
		kGameResultScene,
	}

	public enum ModeType
	{
		kNormal = 0,
		kFever,
		kBonus,
		kBonusShort,
		kGuide,
		kRushMode,
	}

	public enum InputType
	{
		INPUT_SCREEN = 0,
		INPUT_BUTTON,
		kButton = INPUT_BUTTON,
	}

	public enum ShotType
	{
		kInvalid = -1,
		kNormal = 0,
		kPass,
		kPunch,
		kSkillPunch,
	}

	public enum MoveStatus
	{
		kStop = 0,
		kMoveLeft,
		kMoveRight,
	}

	public enum MovingType
	{
		kStop = 0,
		kStraight,
		kZigzag,
		kDrop,
		kHeli,
		kCustom,
	}

	// x of each enemy in a line, by ( enemy count - 1, index )
	public static readonly float[,] kEnemyPosX = {
		{ 0f, 0f, 0f, 0f, 0f },
		{ -55f, 55f, 0f, 0f, 0f },
		{ -110f, 0f, 110f, 0f, 0f },
		{ -165f, -55f, 55f, 165f, 0f },
		{ -220f, -110f, 0f, 110f, 220f } };

	public const int kTryCount = 3;
	public const float kTryWaitTime = 1.0f;

	public const int kHeartMax = 99;
	public const int kHeartChargingTime = 8 * 60;		// sec
	public const int kHeartResetTime = kHeartChargingTime;
	public const int kSendFruitTime = 2 * 60 * 60;		// sec

	public const int kItemMaxLevel = 8;
	public const int ItemDefaultAmount = 1;				// level of a reward item
	public const int kDefaultHp = 100;
	public const int kDefaultAttack = 10;

	public const int kFruitPointGuide2 = 5;				// fruit 1 needed by the exchange guide

	public const int SEND_GIFT_UNIT_AMOUNT = 10;
	public const int SEND_GIFT_MAX_AMOUNT = 50;

	public const string kPrefShowIntro = "ShowIntro";
	public const string kPrefReviewPlayCount = "ReviewPlayCount";
	public const int kReviewEnablePlayCount = 10;
	public const string strPlayCount = "PlayCount";

	public static int GetMaxLevel(ItemCategory category)
	{
		return ItemCategoryInfo.Instance.GetMaxLevel(category);
	}

	public static EnemyCategory GetEnemyCategory(string name)
	{
		return (EnemyCategory)GetValue(typeof(EnemyCategory), name, (int)EnemyCategory.kNone);
	}

	public static BoxCategory GetBoxCategory(string name)
	{
		return (BoxCategory)GetValue(typeof(BoxCategory), name, -1);
	}

	public static EffectCategory GetEffectCategory(string name)
	{
		return (EffectCategory)GetValue(typeof(EffectCategory), name, -1);
	}

	public static MissionCategory GetMissionCategoryData(string name)
	{
		return (MissionCategory)GetValue(typeof(MissionCategory), name, (int)MissionCategory.kInvalid);
	}

	// value of the member named 'k' + name, any case
	static int GetValue(System.Type type, string name, int notFound)
	{
		if (string.IsNullOrEmpty(name))
			return notFound;

		foreach (string member in System.Enum.GetNames(type))
		{
			if (string.Compare(member, "k" + name, true) == 0)
				return (int)System.Enum.Parse(type, member);
		}
		return notFound;
	}
}
