// Stand-in for the game's servers: the friends' pages (weekly ranking, platform friends, requests, search,
// favorites, gifts of fruit), the mail box, and the fruit points (today's fruit exchange, the fruit point box).
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

public partial class GameServer
{
	private void AddSocialRoutes()
	{
		m_routes["get_userranking.php"] = UserRanking;
		m_routes["req_updatefriend.php"] = UpdateFriend;
		m_routes["req_addfriend.php"] = AddFriend;
		m_routes["get_friendrequest.php"] = GetFriendRequest;
		m_routes["req_friendrequest_accept.php"] = q => SetFriend(q["strFriendId"], FriendStatus.kRequestFriend, FriendStatus.kFriend);
		m_routes["req_friendrequest_reject.php"] = q => SetFriend(q["strFriendId"], FriendStatus.kRequestFriend, FriendStatus.kNoneFriend);
		m_routes["req_delfriend.php"] = q => SetFriend(q["strFriendId"], FriendStatus.kFriend, FriendStatus.kDeleteFriend);
		m_routes["req_friend_favorite.php"] = FriendFavorite;
		m_routes["get_friend_search.php"] = FriendSearch;
		m_routes["send_fruit.php"] = q => SendFruit(q.Int("fruitId"), new List<string> { q["strFriendId"] });
		m_routes["send_fruits.php"] = q => SendFruit(q.Int("fruitId"), q.List("strFriendIds"));

		m_routes["get_mailbox.php"] = GetMailBox;
		m_routes["open_mailboxitem.php"] = OpenMailBoxItem;
		m_routes["get_mailboxitem.php"] = GetMailBoxItems;

		m_routes["exchange_fruittopoint.php"] = ExchangeFruitToPoint;
		m_routes["open_fruitpointbox.php"] = OpenFruitPointBox;
		m_routes["increase_fruitpoint.php"] = q => { Account.FruitPoint += q.Int("amount"); Res r = new Res(ResponseCode.Success); FruitPoint(r, r.Root); return r; };
	}

	private List<User> FriendRequests()
	{
		return Account.Users.FindAll(u => u.Status == FriendStatus.kRequestFriend);
	}

	// The account as its friends see it in the ranking.
	private User Me()
	{
		Account a = Account;
		User me = new User { Key = a.UserKey, Nickname = a.Nickname, ProfileURL = a.ProfileURL, Level = a.Level, CharacterId = a.CharacterId,
			CharacterLevel = ItemLevel(Const.ItemCategory.kCharacter, a.CharacterId), AttackLevel = a.AttackLevel, PetId = a.PetId,
			CapeId = a.CapeId, RankGamePoint = a.RankGamePoint, Distance = a.Distance, TodayFruit = a.TodayFruitId, Status = FriendStatus.kFriend };
		Stats(out me.HP, out me.Damage);
		return me;
	}

	private static void UserNode(Res r, User u)
	{
		r.Node("data", "appid", u.Key, "userid", u.Nickname, "rankgamepoint", u.RankGamePoint, "distance", u.Distance, "level", u.Level,
			"hp", u.HP, "damage", u.Damage, "characterid", u.CharacterId, "characterlevel", u.CharacterLevel, "attacklevel", u.AttackLevel,
			"petid", u.PetId, "capeid", u.CapeId, "url", WebUtility.UrlEncode(u.ProfileURL), "todayfruit", u.TodayFruit,
			"friendship", u.FriendShip, "isfriend", (int)u.Status, "favorite", u.Favorite,
			"remain_sendfruittime", Math.Max(0, u.SendFruitTime + Const.kSendFruitTime - Account.Now));
	}

	// The week's ranking: the account and every user it knows as a friend, a request, a guest or a deleted friend.
	private Res UserRanking(Req q)
	{
		Res r = new Res(ResponseCode.Success, "resettime", Account.SecondsToNextWeek());
		UserNode(r, Me());
		foreach (User u in Account.Users) {
			if (u.Status != FriendStatus.kNoneFriend)
				UserNode(r, u);
		}
		foreach (Reward reward in Account.RankOldRewards) {
			Account.Grant(reward.Category, reward.ItemId, 1, reward.Amount, GameData.kMsgReward);
			r.Node("rankold_reward", "category", reward.Category, "itemid", reward.ItemId, "amount", reward.Amount);
		}
		Account.RankOldRewards.Clear();
		return r;
	}

	// The platform's friend list: add_strFriendIds[] became friends there, del_strFriendIds[] are no longer.
	private Res UpdateFriend(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		foreach (string key in q.List("del_strFriendIds")) {
			User u = Account.GetUser(key);
			if (u != null && u.Status == FriendStatus.kFriend)
				u.Status = FriendStatus.kNoneFriend;
		}
		foreach (string key in q.List("add_strFriendIds")) {
			if (key.Length == 0)
				continue;
			User u = Account.AddUser(key);
			if (u.Status == FriendStatus.kDeleteFriend || u.Status == FriendStatus.kFriend)
				continue;
			u.Status = FriendStatus.kFriend;
			UserNode(r, u);
		}
		return r;
	}

	private Res AddFriend(Req q)
	{
		User u = Account.GetUser(q["strFriendId"]);
		if (u == null || u.Key == Account.UserKey)
			return new Res(ResponseCode.InvalidID);
		if (u.Status == FriendStatus.kFriend || u.RequestSent)
			return new Res(ResponseCode.AlreadyExist);
		u.RequestSent = true;		// the other user answers on their own device
		return new Res(ResponseCode.Success);
	}

	private Res GetFriendRequest(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		foreach (User u in FriendRequests())
			r.Node("data", "appid", u.Key, "userid", u.Nickname, "level", u.Level, "characterid", u.CharacterId, "url", WebUtility.UrlEncode(u.ProfileURL));
		return r;
	}

	private Res SetFriend(string key, FriendStatus from, FriendStatus to)
	{
		User u = Account.GetUser(key);
		if (u == null || u.Status != from)
			return new Res(ResponseCode.InvalidID);
		u.Status = to;
		u.Favorite = u.Favorite && to == FriendStatus.kFriend;
		return new Res(ResponseCode.Success);
	}

	private Res FriendFavorite(Req q)
	{
		User u = Account.GetUser(q["strFriendId"]);
		if (u == null || u.Status != FriendStatus.kFriend)
			return new Res(ResponseCode.InvalidID);
		u.Favorite = q.Int("favorite") != 0;
		return new Res(ResponseCode.Success);
	}

	private Res FriendSearch(Req q)
	{
		User u = Account.Users.Find(x => x.Nickname == q["strUserId"]);
		if (u == null)
			return new Res(ResponseCode.UnknownNickname);
		return new Res(ResponseCode.Success, "appid", u.Key, "profileurl", WebUtility.UrlEncode(u.ProfileURL), "userid", u.Nickname, "level", u.Level);
	}

	// Each friend gets ten of one fruit; the giver earns fruit points and friendship.
	private Res SendFruit(int fruitId, List<string> keys)
	{
		int index = fruitId - (int)Const.FruitId.kId1;
		if (index < 0 || index >= Account.Fruit.Length || keys.Count == 0)
			return new Res(ResponseCode.InvalidParams);
		List<User> friends = new List<User>();
		foreach (string key in keys) {
			User u = Account.GetUser(key);
			if (u == null || u.Status != FriendStatus.kFriend)
				return new Res(ResponseCode.InvalidID);
			friends.Add(u);
		}
		if (Account.Fruit[index] < GameData.kSendFruitAmount * friends.Count)
			return new Res(ResponseCode.NotEnoughFruit);

		Account.Fruit[index] -= GameData.kSendFruitAmount * friends.Count;
		foreach (User u in friends) {
			u.SendFruitTime = Account.Now;
			u.FriendShip += 3;
		}
		int point = GameData.kSendFruitPoint * friends.Count;
		Account.FruitPoint += point;
		return new Res(ResponseCode.Success, "fruitpoint", point);
	}

	private Res GetMailBox(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		foreach (Mail m in Account.Mails) {
			r.Node("mail", "id", m.Id, "mailtype", m.MailType, "msg", m.Msg, "sender", m.Sender, "category", m.Category,
				"itemid", m.ItemId, "amount", m.Amount, "lefttime_sec", Math.Max(0, m.Expire - Account.Now));
		}
		return r;
	}

	// Takes one mail's item; a pet egg hatches. False when the deco inventory has no room for it.
	private bool TakeMail(Res r, Mail m, bool eggNode)
	{
		bool full = m.Category == (int)Const.ItemCategory.kDeco && Account.GetItem(Const.ItemCategory.kDeco, m.ItemId) == null && Account.DecoInvenFull;
		if (full)
			return false;
		Account.Mails.Remove(m);
		if (m.Category == (int)Const.ItemCategory.kPetEgg) {
			OwnedItem pet = OpenPetEgg();
			if (eggNode && pet != null)
				r.Node("pet", "id", pet.Id, "level", pet.Level);
		}
		else {
			Account.Grant(m.Category, m.ItemId, m.Level, m.Amount, m.Msg);
		}
		return true;
	}

	private Res OpenMailBoxItem(Req q)
	{
		Mail m = Account.Mails.Find(x => x.Id == q.Int("mailId"));
		if (m == null)
			return new Res(ResponseCode.InvalidID);
		Res r = new Res(ResponseCode.Success);
		bool taken = TakeMail(r, m, true);
		r.Node("item", "category", m.Category, "itemid", m.ItemId, "amount", m.Amount, "inven_full", !taken);
		return r;
	}

	// All the mails of one category (the mail box's "receive all fruit").
	private Res GetMailBoxItems(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		foreach (Mail m in Account.Mails.FindAll(x => x.Category == q.Int("category"))) {
			if (TakeMail(r, m, false))
				r.Node("item", "itemcode", m.Id, "itemname", m.Msg, "category", m.Category, "itemid", m.ItemId, "amount", m.Amount);
		}
		return r;
	}

	// Today's fruit for fruit points; the exchange guide trades its own five of fruit 1.
	private Res ExchangeFruitToPoint(Req q)
	{
		Account a = Account;
		bool guide = q.Int("guidestep") == (int)Const.GuideCategory.kGuide02_ExchangeFruitPoint;
		int fruitId = q.Int("fruitId");
		int necessary = guide ? Const.kFruitPointGuide2 : a.TodayFruitNecessary;
		if (!guide && fruitId != a.TodayFruitId)
			return new Res(ResponseCode.NotTodayFruit);
		if (!guide && a.TodayFruitExchange >= GameData.kTodayFruitExchangeMax)
			return new Res(ResponseCode.LimitOverExchangeCount);
		int index = fruitId - (int)Const.FruitId.kId1;
		if (index < 0 || index >= a.Fruit.Length)
			return new Res(ResponseCode.InvalidParams);
		if (guide)
			a.Fruit[index] = Math.Max(a.Fruit[index], necessary);
		if (a.Fruit[index] < necessary)
			return new Res(ResponseCode.NotEnoughFruit);

		a.Fruit[index] -= necessary;
		a.FruitPoint += GameData.kExchangeFruitPoint;
		if (!guide) {
			a.TodayFruitExchange++;
			a.TodayFruitNecessary += GameData.kTodayFruitNecessary;
		}
		return new Res(ResponseCode.Success, "remain", a.Fruit[index], "exchange", a.TodayFruitExchange, "necessaryamount_next", a.TodayFruitNecessary);
	}

	// Five boxes, shuffled; the chosen one is given, the others are shown.
	private Res OpenFruitPointBox(Req q)
	{
		int boxId = q.Int("boxId");
		if (boxId < 0 || boxId >= GameData.kFruitBox.Length)
			return new Res(ResponseCode.InvalidParams);
		if (Account.FruitPoint < GameData.kFruitBoxPrice)
			return new Res(ResponseCode.NotEnoughFruitPoint);

		Account.FruitPoint -= GameData.kFruitBoxPrice;
		List<Reward> boxes = new List<Reward>(GameData.kFruitBox);
		for (int i = boxes.Count - 1; i > 0; i--) {
			int j = m_random.Next(i + 1);
			Reward t = boxes[i];
			boxes[i] = boxes[j];
			boxes[j] = t;
		}
		Reward chosen = boxes[boxId];
		bool full = Account.Grant(chosen.Category, chosen.ItemId, 1, chosen.Amount, GameData.kMsgReward);
		Res r = new Res(ResponseCode.Success);
		r.Node("item", "category", chosen.Category, "id", chosen.ItemId, "amount", chosen.Amount, "level", 1, "inven_full", full);
		XmlElement remain = r.Text("remain", null);
		for (int i = 0; i < boxes.Count; i++) {
			if (i != boxId)
				r.Node(remain, "item", "category", boxes[i].Category, "id", boxes[i].ItemId, "amount", boxes[i].Amount, "level", 1);
		}
		r.Text("point", Account.FruitPoint);
		return r;
	}
}
