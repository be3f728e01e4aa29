// Stand-in for the game's servers: the state it keeps in memory. One account (the player's own: money, hearts,
// items, fruit, missions, mail, friends) and the world it sees: other users, notices and events, all plain fields
// that the Host or a test may set before the client asks.
using System;
using System.Collections.Generic;

public class OwnedItem
{
	public int Id, Level = 1, Amount = 1;
	public bool Selected;
}

// Another player: a friend, a friend request, a guest friend, or one found by a search.
public class User
{
	public string Key, Nickname = string.Empty, ProfileURL = string.Empty;
	public int Level = 1, CharacterId = 1, CharacterLevel = 1, AttackLevel = 1, PetId = -1, CapeId = 1, HP, Damage;
	public int RankGamePoint, Distance, DailyGamePoint, TodayFruit = 1, FriendShip, SendFruitTime;
	public FriendStatus Status = FriendStatus.kNoneFriend;
	public bool Favorite, RequestSent;
}

public class Mail
{
	public int Id, MailType, Category, ItemId, Level = 1, Amount, Expire;
	public string Msg, Sender = string.Empty;
}

public class MissionData
{
	public int Id, Index, Param;
	public bool Complete;
}

public class PlatformNotice
{
	public string Title = string.Empty, Content = string.Empty, ImagePath = "notice.png", URL = string.Empty;	// the image under the cdn
	public int Platform, FrequencyTime;
	public bool Frequency;
}

public class Account
{
	public bool Registered, Push = true;
	public string UserKey = string.Empty, Nickname = string.Empty, ProfileURL = string.Empty, Session;
	public string PushToken = string.Empty;	// the device's push registration id, and its platform (device_type)
	public int DeviceType;
	public int MarketReview;

	public int Level = 1, Exp, Gold, Cash, Heart, HPLevel = 1, AttackLevel = 1, CharacterId = 1, PetId = -1, CapeId = 1, DecoInvenAmount;
	public int LastHeartTime;		// 0 when the hearts are full, else when the charging heart started
	public int BoostRandom;			// the boost item a random box gave and the next game uses, 0 when none
	public Dictionary<int, OwnedItem>[] Inven = new Dictionary<int, OwnedItem>[(int)Const.ItemCategory.kMax];
	public HashSet<long> ShopUnlocks = new HashSet<long>();	// category << 32 | itemid

	public int[] Fruit = new int[(int)Const.ItemFruitType.kMax];
	public int FruitPoint, TodayFruitId = 1, TodayFruitNecessary, TodayFruitExchange, TodayPlayCount;
	public int Day = -1;			// the day (UTC, since 1970) the daily values belong to
	public int LoginDay = -1;		// the day of the last login
	public int Week = -1;			// the week (from Monday 00:00 UTC) of the ranking and the fruit inventory

	public int RankGamePoint, Distance, DailyGamePoint;
	public List<Reward> RankOldRewards = new List<Reward>();	// given with the next ranking
	public HashSet<int> DailyRewardsTaken = new HashSet<int>();

	public List<MissionData> Missions = new List<MissionData>();
	public List<Mail> Mails = new List<Mail>();
	public int NextMailId = 1;

	// The world around the account.
	public List<User> Users = new List<User>();
	public long NextGuestId = 9000000001;
	public PlatformNotice UrgentNotice;
	public List<PlatformNotice> Notices = new List<PlatformNotice>(), ImageNotices = new List<PlatformNotice>();
	public int PlatformEvents;
	public List<KeyValuePair<string, int>> EventItems = new List<KeyValuePair<string, int>>(), EventEnemies = new List<KeyValuePair<string, int>>();

	public Account()
	{
		for (int i = 0; i < Inven.Length; i++)
			Inven[i] = new Dictionary<int, OwnedItem>();
		Update();
	}

	public static int Now
	{
		get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public Dictionary<int, OwnedItem> Items(Const.ItemCategory category)
	{
		return Inven[(int)category];
	}

	public OwnedItem GetItem(Const.ItemCategory category, int itemId)
	{
		OwnedItem item;
		return Inven[(int)category].TryGetValue(itemId, out item) ? item : null;
	}

	// A new account: what join.php makes (and what the Host or a test may call to start with a registered one).
	public void Join(string userKey, string nickname)
	{
		Registered = true;
		UserKey = userKey;
		Nickname = nickname;
		Level = HPLevel = AttackLevel = CharacterId = CapeId = 1;
		PetId = -1;
		Exp = FruitPoint = RankGamePoint = Distance = LastHeartTime = BoostRandom = 0;
		Gold = GameData.kStartGold;
		Cash = GameData.kStartCash;
		Heart = 5;
		DecoInvenAmount = GameData.kStartDecoInven;
		foreach (Dictionary<int, OwnedItem> list in Inven)
			list.Clear();
		Items(Const.ItemCategory.kCharacter)[1] = new OwnedItem { Id = 1 };
		Items(Const.ItemCategory.kCape)[1] = new OwnedItem { Id = 1 };
		Array.Clear(Fruit, 0, Fruit.Length);
		Missions.Clear();
		Mails.Clear();
		LoginDay = -1;
	}

	// account_quit.php: the account is gone; the world stays.
	public void Quit()
	{
		Registered = false;
		UserKey = string.Empty;
		Nickname = string.Empty;
		Session = null;
	}

	// Called before each page: a new day starts the daily values, a new week the ranking and the fruit
	// inventory, and mail past its time is gone.
	public void Update()
	{
		Mails.RemoveAll(m => m.Expire < Now);

		int week = (Now + 3 * 86400) / (7 * 86400);
		if (Week != week) {
			// the place among friends in the week that ended earns its reward
			int place = Users.FindAll(u => u.Status == FriendStatus.kFriend && u.RankGamePoint > RankGamePoint).Count;
			if (Week >= 0 && RankGamePoint > 0 && place < GameData.kRankOldGold.Length)
				RankOldRewards.Add(new Reward((int)Const.ItemCategory.kGold, 0, GameData.kRankOldGold[place]));
			Week = week;
			Array.Clear(Fruit, 0, Fruit.Length);
			RankGamePoint = 0;
			Distance = 0;
			foreach (User user in Users) {
				user.RankGamePoint = 0;
				user.Distance = 0;
			}
		}

		int today = Now / 86400;
		if (Day == today)
			return;
		Day = today;
		TodayPlayCount = 0;
		TodayFruitExchange = 0;
		TodayFruitId = new Random().Next(Fruit.Length) + (int)Const.FruitId.kId1;
		TodayFruitNecessary = GameData.kTodayFruitNecessary;
		DailyGamePoint = 0;
		DailyRewardsTaken.Clear();
		foreach (User user in Users)
			user.DailyGamePoint = 0;
	}

	public static int SecondsToNextDay()
	{
		return 86400 - Now % 86400;
	}

	// The weekly ranking turns on Monday 00:00 UTC (1970-01-01 was a Thursday).
	public static int SecondsToNextWeek()
	{
		return 7 * 86400 - (Now + 3 * 86400) % (7 * 86400);
	}

	// Hearts charge one by one up to 5, as PlayerInfo counts them.
	public void UpdateHeart()
	{
		while (LastHeartTime != 0) {
			if (Heart >= 5) {
				LastHeartTime = 0;
				break;
			}
			if (Now < LastHeartTime + Const.kHeartChargingTime)
				break;
			Heart++;
			LastHeartTime += Const.kHeartChargingTime;
		}
	}

	public int HeartRemainTime()
	{
		UpdateHeart();
		return LastHeartTime == 0 ? 0 : LastHeartTime + Const.kHeartChargingTime - Now;
	}

	public void UseHeart()
	{
		UpdateHeart();
		Heart--;
		if (Heart < 5 && LastHeartTime == 0)
			LastHeartTime = Now;
	}

	public bool DecoInvenFull
	{
		get { return Items(Const.ItemCategory.kDeco).Count >= DecoInvenAmount; }
	}

	public void AddMail(int mailType, string msg, string sender, int category, int itemId, int level, int amount)
	{
		Mails.Add(new Mail { Id = NextMailId++, MailType = mailType, Msg = msg, Sender = sender, Category = category, ItemId = itemId,
			Level = level, Amount = amount, Expire = Now + GameData.kMailKeepTime });
	}

	// Gives an item as PlayerInfo.AddItem takes it; what does not fit (a deco over the inventory, an egg, friend
	// points) goes to the mail box. Returns true when the inventory was full.
	public bool Grant(int category, int itemId, int level, int amount, string msg)
	{
		Const.ItemCategory c = (Const.ItemCategory)category;
		switch (c) {
		case Const.ItemCategory.kGold: Gold += amount; break;
		case Const.ItemCategory.kCash: Cash += amount; break;
		case Const.ItemCategory.kHeart: Heart = Math.Min(Heart + amount, Const.kHeartMax); UpdateHeart(); break;
		case Const.ItemCategory.kFruitPoint: FruitPoint += amount; break;
		case Const.ItemCategory.kFruit: Fruit[itemId - (int)Const.FruitId.kId1] += amount; break;
		case Const.ItemCategory.kCharacter:
		case Const.ItemCategory.kPet:
		case Const.ItemCategory.kCape:
		case Const.ItemCategory.kDeco:
			if (c == Const.ItemCategory.kDeco && GetItem(c, itemId) == null && DecoInvenFull) {
				AddMail(GameData.kMailGift, msg, string.Empty, category, itemId, level, amount);
				return true;
			}
			OwnedItem item = GetItem(c, itemId);
			if (item == null)
				Items(c)[itemId] = item = new OwnedItem { Id = itemId };
			item.Level = Math.Min(Math.Max(level, 1), c == Const.ItemCategory.kDeco ? 1 : Const.kItemMaxLevel);
			break;
		case Const.ItemCategory.kBoostItem:
			OwnedItem boost = GetItem(c, itemId);
			if (boost == null)
				Items(c)[itemId] = boost = new OwnedItem { Id = itemId, Amount = 0 };
			boost.Amount += amount;
			break;
		default:
			AddMail(GameData.kMailGift, msg, string.Empty, category, itemId, level, amount);
			break;
		}
		return false;
	}

	public MissionData GetMission(int id, int index)
	{
		MissionData m = Missions.Find(x => x.Id == id && x.Index == index);
		if (m == null) {
			m = new MissionData { Id = id, Index = index };
			Missions.Add(m);
		}
		return m;
	}

	public User GetUser(string key)
	{
		return Users.Find(u => u.Key == key);
	}

	// A user the platform or the client names that the server has not met yet.
	public User AddUser(string key)
	{
		User user = GetUser(key);
		if (user == null) {
			user = new User { Key = key, Nickname = key };
			Users.Add(user);
		}
		return user;
	}
}
