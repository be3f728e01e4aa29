// Stand-in for the game's servers: the account pages (version, guest ids, sign-up and nickname, login and logout,
// the user's data, fruit points, counters and settings) and the billing pages, which answer unpaid.
using System.Net;
using System.Xml;

public partial class GameServer
{
	public const int kNicknameMax = 12;

	private void AddAccountRoutes()
	{
		m_routes["get_version.php"] = GetVersion;
		m_routes["check_userkey.php"] = q => new Res(Account.Registered ? ResponseCode.Success : ResponseCode.InvalidID);
		m_routes["req_guestid.php"] = GuestId;
		m_routes["req_guest_appid.php"] = GuestId;
		m_routes["join.php"] = Join;
		m_routes["set_nickname.php"] = SetNickname;
		m_routes["login.php"] = Login;
		m_routes["logout.php"] = q => { Account.Session = null; return new Res(ResponseCode.Success); };
		m_routes["account_quit.php"] = q => { Account.Quit(); return new Res(ResponseCode.Success); };
		m_routes["get_userdata_all.php"] = GetUserDataAll;
		m_routes["get_fruitpoint.php"] = q => { Res r = new Res(ResponseCode.Success); FruitPoint(r, r.Root); return r; };
		m_routes["get_mailboxcount.php"] = q => new Res(ResponseCode.Success, "mailcount", Account.Mails.Count);
		m_routes["get_friendrequestcount.php"] = q => new Res(ResponseCode.Success, "friendrequestcount", FriendRequests().Count);
		m_routes["req_onoff_push.php"] = q => { Account.Push = q.Int("onoff") != 0; return new Res(ResponseCode.Success); };
		m_routes["req_market_review.php"] = MarketReview;
		m_routes["check_promotion.php"] = q => new Res(ResponseCode.Success);	// no promotion is waiting here
		// No billing service exists to confirm a payment key: every charge answers unpaid.
		m_routes["req_chargegem.php"] = q => new Res(ResponseCode.BillingServiceFailed);
		m_routes["req_presentgem.php"] = q => new Res(ResponseCode.BillingServiceFailed);
		m_routes["req_restore_paymentkey.php"] = q => new Res(ResponseCode.BillingServiceFailed);
	}

	private Res GetVersion(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		XmlElement versions = r.Text("binary-version", null);
		foreach (string market in new string[] { "ios", "android", "nstore" }) {
			// resource 0: no asset bundles to download
			Fields(r, r.Text(versions, market, null), "major", GameData.kMajorVersion, "binarymin", GameData.kBinaryVersionMin, "binary", GameData.kBinaryVersion,
				"binaryurl", WebUtility.UrlEncode(GameData.kMarketURL), "resource", 0, "resourcepath", string.Empty);
		}
		return r;
	}

	private Res GuestId(Req q)
	{
		return new Res(ResponseCode.Success, "result", true, "guestid", Account.NextGuestId++);
	}

	private int CheckNickname(string nickname)
	{
		if (nickname.Trim().Length == 0 || nickname.Length > kNicknameMax)
			return ResponseCode.BadNickname;
		if (Account.Users.Exists(u => u.Nickname == nickname))
			return ResponseCode.DuplicationNickname;
		return ResponseCode.Success;
	}

	private Res Join(Req q)
	{
		int code = CheckNickname(q["strNickname"]);
		if (code == ResponseCode.Success) {
			if (Account.Registered && Account.UserKey == q["strId"])
				Account.Nickname = q["strNickname"];
			else
				Account.Join(q["strId"], q["strNickname"]);
		}
		return new Res(code);
	}

	private Res SetNickname(Req q)
	{
		int code = CheckNickname(q["strNickname"]);
		if (code == ResponseCode.Success)
			Account.Nickname = q["strNickname"];
		return new Res(code);
	}

	private Res Login(Req q)
	{
		if (!Account.Registered)
			return new Res(ResponseCode.InvalidID);
		if (q.Int("mv") < GameData.kMajorVersion || (q.Int("mv") == GameData.kMajorVersion && q.Int("bv") < GameData.kBinaryVersionMin))
			return new Res(ResponseCode.BVersionChanged);

		if (q.Has("profile_url"))
			Account.ProfileURL = q["profile_url"];
		Account.PushToken = q["token"];
		Account.DeviceType = q.Int("device_type");
		int today = Account.Now / 86400;
		bool todayFirst = Account.LoginDay != today;
		Account.LoginDay = today;
		if (todayFirst)
			Account.AddMail(GameData.kMailGift, GameData.kMsgDailyPresent, string.Empty, (int)Const.ItemCategory.kHeart, 0, 1, GameData.kDailyPresentHeart);

		Res r = new Res(ResponseCode.Success, "userid", Account.Nickname, "today-first", todayFirst, "profileurl", WebUtility.UrlEncode(Account.ProfileURL),
			"mailboxcount", Account.Mails.Count, "friendrequestcount", FriendRequests().Count, "todayplaycount", Account.TodayPlayCount,
			"mcardbonus", false, "market-review", Account.MarketReview);
		r.Cookie = NewSession();
		return r;
	}

	private Res GetUserDataAll(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		UserData(r, r.Sub("get_userdata"));
		Inven(r, r.Sub("get_userinven"));
		FruitPoint(r, r.Sub("get_fruitpoint"));
		XmlElement unlocks = r.Text(r.Sub("get_usershopunlock"), "shopunlocklist", null);
		foreach (long unlock in Account.ShopUnlocks)
			r.Node(unlocks, "shopunlock", "category", (int)(unlock >> 32), "itemid", (int)(uint)unlock);
		XmlElement missions = r.Sub("get_usermission");
		foreach (int id in Data.Missions.Keys)
			r.Node(missions, "mission", "id", id, "remain-time", Account.SecondsToNextDay());
		foreach (MissionData m in Account.Missions)
			MissionNode(r, missions, m);
		DailyRanking(r, r.Sub("get_user_dailyranking"));
		return r;
	}

	private void UserData(Res r, XmlElement parent)
	{
		Account a = Account;
		int remain = a.HeartRemainTime();
		r.Node(parent, "data", "level", a.Level, "exp", a.Exp, "gold", a.Gold, "cash", a.Cash, "hp_level", a.HPLevel,
			"attack_level", a.AttackLevel, "character", a.CharacterId, "pet", a.PetId, "cape", a.CapeId, "heart", a.Heart,
			"remain_time", remain, "inven_amount", a.DecoInvenAmount, "fruitpoint", a.FruitPoint, "todayfruit", a.TodayFruitId,
			"todayamount", a.TodayFruitNecessary, "mcard_expire", 0);
	}

	private void Inven(Res r, XmlElement parent)
	{
		string[] names = { "character", "pet", "cape", "deco" };
		Const.ItemCategory[] categories = { Const.ItemCategory.kCharacter, Const.ItemCategory.kPet, Const.ItemCategory.kCape, Const.ItemCategory.kDeco };
		for (int i = 0; i < names.Length; i++) {
			XmlElement list = r.Text(parent, names[i] + "_list", null);
			foreach (OwnedItem item in Account.Items(categories[i]).Values)
				r.Node(list, names[i], "id", item.Id, "level", item.Level, "selected", item.Selected);
		}
		XmlElement boosts = r.Text(parent, "boostitem_list", null);
		foreach (OwnedItem item in Account.Items(Const.ItemCategory.kBoostItem).Values)
			r.Node(boosts, "boostitem", "id", item.Id, "amount", item.Amount);
		if (Account.BoostRandom != 0)
			r.Text(r.Text(parent, "boostitem_random", null), "itemid", Account.BoostRandom);
	}

	private void FruitPoint(Res r, XmlElement parent)
	{
		Account a = Account;
		r.Node(parent, "fruitpoint", "point", a.FruitPoint, "exchange", a.TodayFruitExchange, "today", a.TodayFruitId, "todayamount", a.TodayFruitNecessary);
		// the fruit inventory empties when the week turns (LoginScene reads the time as a child, LobbyScene as an attribute)
		XmlElement inven = r.Node(parent, "fruitinven", "resettime", Account.SecondsToNextWeek());
		r.Text(inven, "resettime", Account.SecondsToNextWeek());
		for (int i = 0; i < a.Fruit.Length; i++)
			r.Node(inven, "fruit", "id", i + (int)Const.FruitId.kId1, "amount", a.Fruit[i]);
	}

	// <myinfo> that LobbyScene.SetMyInfo reads after a purchase, an upgrade or a game start.
	private void MyInfo(Res r, int addFruitPoint)
	{
		XmlElement info = r.Text("myinfo", null);
		Fields(r, info, "gold", Account.Gold, "cash", Account.Cash);
		if (addFruitPoint > 0)
			r.Text(info, "addfruitpoint", addFruitPoint);
	}

	private Res MarketReview(Req q)
	{
		if (Account.MarketReview != 0)
			return new Res(ResponseCode.AlreadyMarketReviewed);
		Account.MarketReview = 1;
		Account.Grant((int)Const.ItemCategory.kCash, 0, 1, GameData.kMarketReviewCash, string.Empty);
		Res r = new Res(ResponseCode.Success);
		r.Node("rewarditem", "category", (int)Const.ItemCategory.kCash, "itemid", 0, "level", 1, "amount", GameData.kMarketReviewCash);
		return r;
	}
}
