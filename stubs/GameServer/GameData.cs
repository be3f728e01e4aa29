// Stand-in for the game's servers: the data it shares with the client (the item, mission and daily rank reward
// tables copied to the output under Resources/Xml, read with System.Xml; the levels are the client's LevelInfo) and,
// in one place, its own catalogue: the prices, amounts and rewards that the client's tables do not hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class DataItem
{
	public int Id, Skill, Attack, AttackIncrease, UnlockMission, UnlockParam;
	public Dictionary<int, int> Cost = new Dictionary<int, int>();	// level -> the gold to raise it
}

public class Reward
{
	public int Category, ItemId, Amount;

	public Reward(int category, int itemId, int amount)
	{
		Category = category;
		ItemId = itemId;
		Amount = amount;
	}
}

public class GameData
{
	// ---- the catalogue (price type 0: gold, 1: cash) ----
	public const int kPriceGold = 0;
	public const int kPriceCash = 1;

	public const int kStartGold = 3000;
	public const int kStartCash = 10;
	public const int kStartDecoInven = 10;

	public const int kCharacterPrice = 30;				// cash, or as long as its unlock mission is open:
	public const int kCharacterUnlockedPrice = 30000;	// gold once the mission is done
	public const int kPetPrice = 20;					// cash
	public const int kCapePrice = 5000;					// gold
	public const int kDecoPrice = 0;					// gold: decos cost a slot of the deco inventory
	public const int kRandomBoxItemId = 99;
	public static readonly int[][] kPetEggs = { new int[] { 1, 0, 3000, kPriceGold }, new int[] { 2, 1, 10, kPriceCash } };	// itemid, grade, price, type
	public static readonly int[][] kGoldProducts = { new int[] { 1, 10, 10000 }, new int[] { 2, 30, 33000 }, new int[] { 3, 50, 60000 } };	// itemid, cash, gold
	public static readonly int[][] kHeartProducts = { new int[] { 1, 1, 1 }, new int[] { 2, 4, 5 }, new int[] { 3, 7, 10 } };	// itemid, cash, hearts
	public static readonly int[][] kInvenProducts = { new int[] { 1, 5, 5 } };	// itemid, cash, slots
	public static readonly int[][] kBoostProducts = { new int[] { 1, 500 }, new int[] { 2, 500 }, new int[] { 3, 1000 }, new int[] { 4, 1500 }, new int[] { kRandomBoxItemId, 800 } };	// itemid, gold
	public static readonly object[][] kCashProducts = {	// product id, itemid, won, dollar, gems
		new object[] { "gem_10", 1, 1100, 0.99f, 10 }, new object[] { "gem_55", 2, 5500, 4.99f, 55 }, new object[] { "gem_120", 3, 11000, 9.99f, 120 } };
	public static readonly object[][] kOneChanceProducts = {	// product id, itemid, won, dollar; the gems: MissionInfo's one-chance shop
		new object[] { "onechance_30", 1, 1100, 0.99f }, new object[] { "onechance_70", 2, 2200, 1.99f }, new object[] { "onechance_150", 3, 3300, 2.99f } };
	public static readonly int[][] kSetItems = { new int[] { 1, 20, kPriceCash }, new int[] { 2, 10, kPriceCash } };	// itemid, price, type
	public static readonly Reward[][] kSetItemGoods = {	// what each set of kSetItems holds
		new Reward[] { new Reward((int)Const.ItemCategory.kGold, 0, 20000), new Reward((int)Const.ItemCategory.kCash, 0, 5),
			new Reward((int)Const.ItemCategory.kHeart, 0, 3) },
		new Reward[] { new Reward((int)Const.ItemCategory.kBoostItem, 1, 3), new Reward((int)Const.ItemCategory.kBoostItem, 2, 3),
			new Reward((int)Const.ItemCategory.kGold, 0, 5000) } };

	public const int kPurchaseFruitPoint = 10;		// fruit points a purchase gives
	public const int kUpgradeFruitPoint = 10;		// fruit points an upgrade gives
	public const int kHPLevelMax = 30;
	public const int kAttackLevelMax = 20;
	public const int kExpPerPoint = 100;			// a game's exp: its points / this
	public const int kLevelUpGold = 1000;			// the reward of each new level
	public const int kLevelUpCash = 1;
	public const int kRankUpPoint = 10;				// fruit points for each rank passed
	public static readonly int[] kRankOldGold = { 3000, 2000, 1000 };	// gold for the places 1, 2, 3 of the week that ended
	public const int kDailyRankers = 10;			// the day's top players shown, a reward for beating each
	public const int kSendFruitAmount = 10;			// fruits one gift takes
	public const int kSendFruitPoint = 10;			// fruit points one gift gives
	public const int kFruitMax = 100;
	public const int kTodayFruitNecessary = 10;		// today's fruit exchange: first amount, and the step it grows by
	public const int kExchangeFruitPoint = 100;
	public const int kTodayFruitExchangeMax = 5;
	public const int kFruitBoxPrice = 100;			// fruit points
	public static readonly Reward[] kFruitBox = {	// the five boxes, shuffled for each opening
		new Reward((int)Const.ItemCategory.kGold, 0, 1000), new Reward((int)Const.ItemCategory.kGold, 0, 3000),
		new Reward((int)Const.ItemCategory.kHeart, 0, 1), new Reward((int)Const.ItemCategory.kCash, 0, 2),
		new Reward((int)Const.ItemCategory.kBoostItem, 1, 1) };
	public const int kMailKeepTime = 7 * 86400;
	public const int kMailGift = 0;					// the mail type of a gift or reward (not a friend's fruit)
	public const string kMsgDailyPresent = "mail_dailypresent";	// mail texts: string-table keys
	public const string kMsgReward = "mail_reward";
	public const int kMarketReviewCash = 3;
	public const int kDailyPresentHeart = 1;		// the gift of the day's first login, by mail
	public const int kMajorVersion = 1;				// the client binary this server serves
	public const int kBinaryVersion = 22;
	public const int kBinaryVersionMin = 22;
	public const string kMarketURL = "market://details?id=com.welmeza.animal";

	// ---- the client's tables ----
	private Dictionary<int, DataItem>[] m_items = new Dictionary<int, DataItem>[(int)Const.ItemCategory.kMax];
	public Dictionary<int, Reward[]> Missions = new Dictionary<int, Reward[]>();		// mission id -> reward of each content index
	public Dictionary<int, Reward> DailyRankRewards = new Dictionary<int, Reward>();	// rank id -> reward
	public Dictionary<int, int> OneChanceGems = new Dictionary<int, int>();			// one-chance product itemid -> its gems

	public static string Folder
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Xml"); }
	}

	public Dictionary<int, DataItem> Items(Const.ItemCategory category)
	{
		return m_items[(int)category];
	}

	public DataItem GetItem(Const.ItemCategory category, int itemId)
	{
		DataItem item;
		return m_items[(int)category].TryGetValue(itemId, out item) ? item : null;
	}

	// The deco the last level of a character, pet or cape gives: DecoInfo's deco of the same number.
	public int RewardDeco(Const.ItemCategory category, int itemId)
	{
		return category != Const.ItemCategory.kDeco && GetItem(Const.ItemCategory.kDeco, itemId) != null ? itemId : 0;
	}

	public void Load()
	{
		for (int i = 0; i < m_items.Length; i++)
			m_items[i] = new Dictionary<int, DataItem>();
		LoadItems(Const.ItemCategory.kCharacter, "CharacterInfo", "characterinfo/character");
		LoadItems(Const.ItemCategory.kPet, "PetInfo", "petinfo/pet");
		LoadItems(Const.ItemCategory.kCape, "CapeInfo", "capeinfo/cape");
		LoadItems(Const.ItemCategory.kDeco, "DecoInfo", "decoinfo/deco");

		foreach (XmlNode node in Nodes("MissionInfo", "missioninfo/mission")) {
			XmlNodeList contents = node.SelectNodes("content");
			Reward[] rewards = new Reward[contents.Count];
			foreach (XmlNode content in contents) {
				int index = Attr(content, "index");
				if (index >= 0 && index < rewards.Length)
					rewards[index] = new Reward(Attr(content, "category"), Attr(content, "itemid"), Attr(content, "amount"));
				if (node.Attributes["category"].Value == "onechanceshop")	// param02: the product that completes it
					OneChanceGems[Attr(content, "param02")] = Attr(content, "amount");
			}
			Missions[Attr(node, "id")] = rewards;
		}

		foreach (XmlNode node in Nodes("DailyRankRewardInfo", "dailyrankrewardinfo/reward"))
			DailyRankRewards[Attr(node, "rankid")] = new Reward(Attr(node, "category"), Attr(node, "itemid"), Attr(node, "amount"));
	}

	private void LoadItems(Const.ItemCategory category, string file, string path)
	{
		foreach (XmlNode node in Nodes(file, path)) {
			DataItem item = new DataItem();
			item.Id = Attr(node.SelectSingleNode("info"), "sn");
			item.Skill = Attr(node.SelectSingleNode("skill"), "type");
			item.Attack = Attr(node.SelectSingleNode("gameinfo"), "attack");
			item.AttackIncrease = Attr(node.SelectSingleNode("gameinfo"), "attackincrease");
			item.UnlockMission = Attr(node.SelectSingleNode("unlockmission"), "type");
			item.UnlockParam = Attr(node.SelectSingleNode("unlockmission"), "param");
			foreach (XmlNode level in node.SelectNodes("levelinfo"))
				item.Cost[Attr(level, "level")] = Attr(level, "cost");
			m_items[(int)category][item.Id] = item;
		}
	}

	private static XmlNodeList Nodes(string file, string path)
	{
		XmlDocument doc = new XmlDocument();
		string fileName = Path.Combine(Folder, file + ".xml");
		if (File.Exists(fileName))
			doc.Load(fileName);
		return doc.SelectNodes(path);
	}

	private static int Attr(XmlNode node, string name)
	{
		if (node == null || node.Attributes[name] == null)
			return 0;
		return (int)double.Parse(node.Attributes[name].Value, System.Globalization.CultureInfo.InvariantCulture);
	}
}
