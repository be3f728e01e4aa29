// Stand-in for the game's servers: the game pages (start, result, level up, rank up, today's events, the daily
// ranking's rewards) and the missions (progress and rewards from MissionInfo).
using System;
using System.Collections.Generic;
using System.Xml;

public partial class GameServer
{
	private void AddGameRoutes()
	{
		m_routes["req_gamestart.php"] = GameStart;
		m_routes["req_gameresult.php"] = GameResult;
		m_routes["req_levelup.php"] = LevelUp;
		m_routes["req_rankup.php"] = RankUp;
		m_routes["get_event.php"] = GetEvent;
		m_routes["req_daily_ranking_reward.php"] = DailyRankingReward;
		m_routes["req_mission.php"] = q => { Res r = new Res(ResponseCode.Success); SaveMissions(q, r); return r; };
		m_routes["req_mission_complete.php"] = MissionComplete;
	}

	// HP and attack as PlayerInfo counts them for a game.
	private void Stats(out int hp, out int damage)
	{
		DataItem character = Data.GetItem(Const.ItemCategory.kCharacter, Account.CharacterId) ?? new DataItem();
		hp = Const.kDefaultHp + (Account.HPLevel - 1) * 20;
		damage = Const.kDefaultAttack + character.Attack + (ItemLevel(Const.ItemCategory.kCharacter, Account.CharacterId) - 1) * character.AttackIncrease
			+ (Account.AttackLevel - 1) * 10;
	}

	private int ItemLevel(Const.ItemCategory category, int itemId)
	{
		OwnedItem item = Account.GetItem(category, itemId);
		return item == null ? 1 : item.Level;
	}

	// Boost items: use[] from the inventory, purchase[] for gold, and the one a random box gave.
	private Res GameStart(Req q)
	{
		Account a = Account;
		a.UpdateHeart();
		if (a.Heart <= 0)
			return new Res(ResponseCode.NoHaveHeart);
		List<int> used = new List<int>();
		foreach (string id in q.List("use")) {
			OwnedItem item = a.GetItem(Const.ItemCategory.kBoostItem, int.Parse(id));
			if (item == null || item.Amount <= 0)
				return new Res(ResponseCode.InvalidParams);
			used.Add(item.Id);
		}
		List<int> bought = new List<int>();
		int price = 0;
		foreach (string id in q.List("purchase")) {
			int[] row = Row(GameData.kBoostProducts, int.Parse(id));
			if (row == null)
				return new Res(ResponseCode.InvalidProduct);
			price += row[1];
			bought.Add(row[0]);
		}
		int code = Spend(price, GameData.kPriceGold);
		if (code != ResponseCode.Success)
			return new Res(code);

		foreach (int id in used)
			a.GetItem(Const.ItemCategory.kBoostItem, id).Amount--;
		used.AddRange(bought);
		if (a.BoostRandom != 0)
			used.Add(a.BoostRandom);
		a.BoostRandom = 0;
		a.UseHeart();

		int hp, damage;
		Stats(out hp, out damage);
		DataItem character = Data.GetItem(Const.ItemCategory.kCharacter, a.CharacterId) ?? new DataItem();
		Res r = new Res(ResponseCode.Success);
		r.Node("info", "hp", hp, "damage", damage, "character", a.CharacterId, "level", ItemLevel(Const.ItemCategory.kCharacter, a.CharacterId),
			"skill", character.Skill, "pet", a.PetId, "petlevel", ItemLevel(Const.ItemCategory.kPet, a.PetId),
			"cape", a.CapeId, "capelevel", ItemLevel(Const.ItemCategory.kCape, a.CapeId));
		XmlElement boosts = r.Text("boostitem", null);
		foreach (int id in used)
			r.Node(boosts, "item", "id", id);
		SaveMissions(q, r);
		MyInfo(r, 0);
		return r;
	}

	// Exp from the points, gold as collected, both raised by the bonuses (percent) the client sends.
	private Res GameResult(Req q)
	{
		Account a = Account;
		int point = q.Int("point");
		int expBase = point / GameData.kExpPerPoint;
		int exp = expBase + (int)(expBase * q.Float("ebonus") / 100);
		int goldBase = q.Int("gold");
		int gold = goldBase + (int)(goldBase * q.Float("gbonus") / 100);
		a.Exp += exp;
		a.Gold += gold;
		for (int i = 0; i < a.Fruit.Length; i++) {
			if (a.Fruit[i] < GameData.kFruitMax)
				a.Fruit[i] = Math.Min(a.Fruit[i] + q.Int("f[" + i + "]"), GameData.kFruitMax);
		}
		if (q.Int("experience") == 0 && q.Int("rushmode") == 0) {
			if (point > a.RankGamePoint) {
				a.RankGamePoint = point;
				a.Distance = q.Int("dist");
			}
			a.DailyGamePoint = Math.Max(a.DailyGamePoint, point);
		}
		a.TodayPlayCount++;

		Res r = new Res(ResponseCode.Success);
		Fields(r, r.Text("result", null), "point", point, "exp", exp, "exp_base", expBase, "gold", gold, "gold_base", goldBase,
			"eventexp", 0, "eventgold", 0, "todayplaycount", a.TodayPlayCount);
		SaveMissions(q, r);
		return r;
	}

	// Each new level (LevelInfo, the client's own table) gives gold and cash and fills the hearts.
	private Res LevelUp(Req q)
	{
		Account a = Account;
		LevelInfo levels = LevelInfo.Instance;
		Res r = new Res(ResponseCode.Success);
		int levelUp = 0;
		while (levels.IsLevelUp(a.Level, a.Exp)) {
			a.Level++;
			levelUp++;
			a.Grant((int)Const.ItemCategory.kGold, 0, 1, GameData.kLevelUpGold, GameData.kMsgReward);
			a.Grant((int)Const.ItemCategory.kCash, 0, 1, GameData.kLevelUpCash, GameData.kMsgReward);
			r.Node("item", "category", (int)Const.ItemCategory.kGold, "id", 0, "amount", GameData.kLevelUpGold, "level", 1, "inven_full", false, "notice", string.Empty, "default", true);
			r.Node("item", "category", (int)Const.ItemCategory.kCash, "id", 0, "amount", GameData.kLevelUpCash, "level", 1, "inven_full", false, "notice", string.Empty, "default", true);
		}
		if (levelUp > 0 && a.Heart < 5) {
			a.Heart = 5;
			a.LastHeartTime = 0;
		}
		r.Node("data", "levelup", levelUp, "level", a.Level, "exp", a.Exp);
		return r;
	}

	private Res RankUp(Req q)
	{
		int point = Math.Max(0, q.Int("rankold") - q.Int("ranknew")) * GameData.kRankUpPoint;
		Account.FruitPoint += point;
		Res r = new Res(ResponseCode.Success);
		r.Node("fruitpoint", "point", point);
		return r;
	}

	private Res GetEvent(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		XmlElement items = r.Text("eventitem", null);
		foreach (KeyValuePair<string, int> item in Account.EventItems)
			r.Node(items, "item", "name", item.Key, "prob", item.Value);
		XmlElement enemies = r.Text("eventenemy", null);
		foreach (KeyValuePair<string, int> enemy in Account.EventEnemies)
			r.Node(enemies, "enemy", "name", enemy.Key, "prob", enemy.Value);
		return r;
	}

	// The day's top players (each one beaten once a day gives the reward of its place).
	private List<User> DailyRankers()
	{
		List<User> rankers = Account.Users.FindAll(u => u.DailyGamePoint > 0);
		rankers.Sort((x, y) => y.DailyGamePoint.CompareTo(x.DailyGamePoint));
		return rankers.GetRange(0, Math.Min(rankers.Count, GameData.kDailyRankers));
	}

	private bool DailyRewardExists(int rank)
	{
		return Data.DailyRankRewards.ContainsKey(rank) && !Account.DailyRewardsTaken.Contains(rank);
	}

	private void DailyRanking(Res r, XmlElement parent)
	{
		Account a = Account;
		r.Text(parent, "resettime", Account.SecondsToNextDay());
		r.Node(parent, "mydata", "appid", a.UserKey, "userid", a.Nickname, "rankgamepoint", a.DailyGamePoint);
		List<User> rankers = DailyRankers();
		for (int i = 0; i < rankers.Count; i++) {
			User u = rankers[i];
			r.Node(parent, "data", "appid", u.Key, "userid", u.Nickname, "rankgamepoint", u.DailyGamePoint, "url", System.Net.WebUtility.UrlEncode(u.ProfileURL),
				"level", u.Level, "characterid", u.CharacterId, "petid", u.PetId, "capeId", u.CapeId, "reward_rank", i + 1, "reward_exist", DailyRewardExists(i + 1));
		}
	}

	private Res DailyRankingReward(Req q)
	{
		Account a = Account;
		List<User> rankers = DailyRankers();
		Res r = new Res(ResponseCode.Success);
		foreach (string s in q.List("reward_ranks")) {
			int rank = int.Parse(s);
			if (rank < 1 || rank > rankers.Count || !DailyRewardExists(rank) || rankers[rank - 1].DailyGamePoint > a.DailyGamePoint)
				continue;
			Reward reward = Data.DailyRankRewards[rank];
			a.DailyRewardsTaken.Add(rank);
			bool full = a.Grant(reward.Category, reward.ItemId, 1, reward.Amount, GameData.kMsgReward);
			r.Node("rewarditem", "category", reward.Category, "itemid", reward.ItemId, "level", 1, "amount", reward.Amount, "inven_full", full, "daily_rank", rank);
		}
		return r;
	}

	private static void MissionNode(Res r, XmlElement parent, MissionData m)
	{
		r.Node(parent, "mission_userdata", "id", m.Id, "index", m.Index, "param", m.Param, "complete", m.Complete);
	}

	// mission_id[i], mission_index[i], mission_param[i]: the progress the client counted.
	private void SaveMissions(Req q, Res r)
	{
		List<string> ids = q.List("mission_id");
		List<string> indexes = q.List("mission_index");
		List<string> param = q.List("mission_param");
		for (int i = 0; i < ids.Count && i < indexes.Count && i < param.Count; i++) {
			MissionData m = Account.GetMission(int.Parse(ids[i]), int.Parse(indexes[i]));
			m.Param = int.Parse(param[i]);
			MissionNode(r, r.Root, m);
		}
	}

	private Res MissionComplete(Req q)
	{
		Reward[] rewards;
		if (!Data.Missions.TryGetValue(q.Int("id"), out rewards))
			return new Res(ResponseCode.InvalidMissionID);
		int index = q.Int("index");
		if (index < 0 || index >= rewards.Length || rewards[index] == null)
			return new Res(ResponseCode.InvalidMissionIndex);
		MissionData m = Account.GetMission(q.Int("id"), index);
		if (m.Complete)
			return new Res(ResponseCode.MissionAlreadyComplete);

		m.Complete = true;
		Reward reward = rewards[index];
		bool full = Account.Grant(reward.Category, reward.ItemId, 1, reward.Amount, GameData.kMsgReward);
		Res r = new Res(ResponseCode.Success);
		MissionNode(r, r.Root, m);
		r.Node("item", "category", reward.Category, "id", reward.ItemId, "amount", reward.Amount, "level", 1, "inven_full", full);
		return r;
	}
}
