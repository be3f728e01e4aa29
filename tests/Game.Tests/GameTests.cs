using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// The game's jobs through the scenes SceneManager loads (their prefabs get what they hold): the start from the ready
// screen (req_gamestart), the game on the engine stand-in (no 2D physics: a test calls what the collisions call), and
// the result scene (req_levelup, req_rankup), with the branches they rest on.
public class GameTests
{
	// The ready screen's start opens the boost item popup; its start sends req_gamestart with the owned item to use
	// and the one ticked to buy. The answer sets the game's data and boosts, a heart goes, and the game scene follows.
	[Fact]
	public void StartingAGameUsesAHeartAndAppliesTheBoostItemsUsedAndBought()
	{
		// Boost item 1 is owned twice. It is the one used, so one is left afterwards, while kHPUp
		// is bought with gold.
		Lobby(a => a.Items(Const.ItemCategory.kBoostItem)[1] = new OwnedItem { Id = 1, Amount = 2 });
		SelectBoostItemPopup popup = OpenBoostItems();
		BoostItemSlot buy = Array.Find(popup.GetComponentsInChildren<BoostItemSlot>(), s => s.ItemId == (int)Const.BoostItemType.kHPUp);
		// The slot's own object is passed as the button that was pressed.
		buy.SendMessage("OnBtBoostItemSlot", buy.gameObject);
		// Buttons are told apart by the name of the object passed in, so a bare GameObject with
		// that name stands for the button.
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Start"));
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsScene(Const.SceneType.kGameScene), 200), World.Log.ToString());

		Account a = World.Server.Account;
		// The server's account is only read or written under its lock, as everywhere in these
		// tests.
		lock (a) {
			// Five hearts at the start, and the one game spent one: 5 - 1 = 4.
			Assert.Equal(4, a.Heart);
			Assert.Equal(1, a.GetItem(Const.ItemCategory.kBoostItem, 1).Amount);
			// Only the bought item costs gold. The owned item is spent from the inventory instead.
			Assert.Equal(GameData.kStartGold - GameData.kBoostProducts[1][1], a.Gold);
		}
		Assert.Equal(4, PlayerInfo.Instance.Heart);
		Assert.Equal(1, PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kBoostItem, 1).Amount);
		Assert.Equal(GameData.kStartGold - GameData.kBoostProducts[1][1], PlayerInfo.Instance.Gold);
		Assert.True(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kExpUp));
		Assert.True(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kHPUp));
		Assert.False(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kStartBooster));
		// The bought kHPUp does not show in HP at this point; HP is still kDefaultHp.
		Assert.Equal(Const.kDefaultHp, PlayerInfo.Instance.HP);
	}

	// No heart: the client's own check stops at the ready screen, and when only the server knows (its heart count ran
	// out), its refusal (21) ends in the same notice; neither starts the game or spends a heart.
	[Fact]
	public void WithoutAHeartTheGameDoesNotStart()
	{
		Lobby();
		SelectBoostItemPopup popup = OpenBoostItems();
		// Only the server runs out of hearts. The client still counts 5, so it sends the request
		// and gets refused.
		lock (World.Server.Account) {
			World.Server.Account.Heart = 0;
			World.Server.Account.LastHeartTime = Account.Now;
		}
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Start"));
		Notice notice = PopupManager.Instance.m_uiNotice;
		Assert.True(World.RunUntil(() => notice.gameObject.activeSelf, 200), World.Log.ToString());
		Assert.Equal(ResourceManager.Instance.GetString("ui_notenough_heart"), notice.m_LbMessage.text);
		// The server's refusal leaves the client's hearts untouched.
		Assert.Equal(5, PlayerInfo.Instance.Heart);
		notice.OnBtMessage(new GameObject("Bt_No"));
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Close"));

		// Now the client itself has none, so its own check stops the start before any request.
		PlayerInfo.Instance.Heart = 0;
		Find<LobbyReady>().SendMessage("OnBtMessage", new GameObject("Bt_Start"));
		// No frames are run in between. The notice comes from the synchronous client check, not
		// from an answer.
		Assert.True(notice.gameObject.activeSelf);
		Assert.Equal(ResourceManager.Instance.GetString("ui_notenough_heart"), notice.m_LbMessage.text);
		// The client check stops before the boost item popup opens again.
		Assert.False(popup.gameObject.activeSelf);
		// Thirty frames show that no scene change follows the refusal.
		World.RunUntil(() => false, 30);
		Assert.True(SceneManager.Instance.IsLobbyScene());
		lock (World.Server.Account)
			Assert.Equal(0, World.Server.Account.Heart);
	}

	// The game: distance runs with time; what the player's collisions hand on (an item eaten, an enemy hit) counts gold,
	// points and fruit; the hit that empties the HP ends the game, and req_gameresult saves it before the result scene.
	[Fact]
	public void TheGameCountsDistanceGoldPointsAndFruitAndSavesTheResult()
	{
		Lobby();
		GameScene game = StartGame();
		Player player = GameGlobalManager.Instance.Player;
		// Fifteen frames of play must give some distance, within the loose range checked below.
		World.RunUntil(() => false, 15);
		Assert.InRange(game.Distance, 5f, 50f);

		ItemGold gold = (ItemGold)Pooled("gold3");
		player.CollideItem(gold);
		ItemFruit fruit = (ItemFruit)Pooled("fruit3");
		player.CollideItem(fruit);
		ItemPoint star = (ItemPoint)Pooled("point3");
		player.CollideItem(star);
		// A hit with no enemy object still counts. With the default HP, one hit is enough to die.
		player.CollideEnemy(null);
		Assert.True(player.IsDie);
		// The distance is taken at death. The saved one must equal it, so distance stops running
		// once the player is dead.
		int distance = (int)game.Distance;
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsScene(Const.SceneType.kGameResultScene), 300), World.Log.ToString());

		Assert.Equal(gold.m_value + fruit.m_value + star.m_value, GameResultInfo.Instance.GamePoint);
		Assert.Equal(gold.m_gold, GameResultInfo.Instance.Gold);
		// Two exp for the points of this game, the same amount the 280 points of the next test
		// give.
		Assert.Equal(2, GameResultInfo.Instance.Exp);
		Assert.Equal(distance, GameResultInfo.Instance.Distance);
		// A fresh account has no best score, so any score is a record.
		Assert.True(GameResultInfo.Instance.NewRecord);
		Assert.Equal(1, PlayerInfo.Instance.GetFruitAmount((int)Const.ItemFruitType.kFruit3));
		Assert.Equal(1, PlayerInfo.Instance.TodayPlayCount);
		Account a = World.Server.Account;
		lock (a) {
			// Only the gold item adds gold; fruit and points do not.
			Assert.Equal(GameData.kStartGold + gold.m_gold, a.Gold);
			Assert.Equal(2, a.Exp);
			Assert.Equal(gold.m_value + fruit.m_value + star.m_value, a.RankGamePoint);
			Assert.Equal(distance, a.Distance);
			Assert.Equal(1, a.Fruit[(int)Const.ItemFruitType.kFruit3]);
		}
	}

	// A game played from the ready screen to its end: the game scene asks for the result scene once, which stays, and
	// its lobby button adds the game's exp (a level up) and gold here and on the server; nothing throws.
	[Fact]
	public void AGameEndsOnTheResultScreenWhoseLobbyButtonAppliesItsExpAndGold()
	{
		// One exp short of level 2. The game's 2 exp then give GetExp(2) - 1 + 2 = GetExp(2) + 1.
		Lobby(a => a.Exp = LevelInfo.Instance.GetExp(2) - 1);
		StartGame();
		Player player = GameGlobalManager.Instance.Player;
		player.CollideItem(Pooled("gold3"));	// 30 gold
		player.CollideItem(Pooled("point3"));	// with the gold's, 280 points: 2 exp
		player.CollideEnemy(null);
		Assert.True(World.RunUntil(() => Find<GameResultMain>() != null, 300), World.Log.ToString());
		// A few more frames show that the result scene stays and is not asked for again.
		World.RunUntil(() => false, 5);
		PressLobby();
		Assert.True(World.RunUntil(() => Find<LevelUpPopup>() != null, 300), World.Log.ToString());
		Assert.Equal(2, PlayerInfo.Instance.Level);
		Assert.Equal(LevelInfo.Instance.GetExp(2) + 1, PlayerInfo.Instance.Exp);
		// The client shows the start gold plus the 30 won. The server adds kLevelUpGold as well.
		Assert.Equal(GameData.kStartGold + 30, PlayerInfo.Instance.Gold);
		lock (World.Server.Account) {
			Assert.Equal(2, World.Server.Account.Level);
			Assert.Equal(LevelInfo.Instance.GetExp(2) + 1, World.Server.Account.Exp);
			Assert.Equal(GameData.kStartGold + 30 + GameData.kLevelUpGold, World.Server.Account.Gold);
		}
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}

	// With friends, the day's sixth game saved (req_gameresult counts it) makes the next game a rush mode: the ready
	// screen's start enters it, chasing one of the friends alone, and no distance runs while it is announced.
	[Fact]
	public void WithFriendsTheGameAfterTheDaysSixthIsARushModeWithOneOfThem()
	{
		Lobby(a => {
			LobbyTests.TwoFriends(a);
			a.TodayFruitId = 2;	// not the friends' fruit 1, which the lobby would offer to exchange on the way back
			a.TodayPlayCount = 5;
			for (int i = 0; i < 3; i++)
				a.GetMission(2, i).Complete = true;	// the one-chance shop (mission 2) is bought out: no offer on the way back
		});
		GameScene game = StartGame();
		// The day's first game is a normal game; only the next one, after the sixth save, is a
		// rush.
		Assert.True(game.IsNormalMode());
		GameGlobalManager.Instance.Player.CollideEnemy(null);
		Assert.True(World.RunUntil(() => Find<GameResultMain>() != null, 300), World.Log.ToString());
		// The save made this the day's sixth game: 5 + 1.
		Assert.Equal(6, PlayerInfo.Instance.TodayPlayCount);
		PressLobby();
		// The second start must wait until the lobby is idle again.
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene() && SceneManager.Instance.GetLobbyScene().LobbyWait, 300), World.Log.ToString());

		game = StartGame();
		Assert.True(PlayerInfo.Instance.RushMode);
		Assert.False(game.IsNormalMode());
		Assert.Contains(RushModeInfo.Instance.FriendUserKey, new[] { "200002", "200003" });
		// The friend list of the rush game is cut down to the one friend being chased.
		Assert.All(GameFriendsInfo.Instance.FriendList, f => Assert.Equal(RushModeInfo.Instance.FriendUserKey, f.FriendUserKey));
		World.RunUntil(() => false, 15);
		// Fifteen frames of the rush announcement add no distance.
		Assert.Equal(0f, game.Distance);
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}

	// The seventh kind of fruit switches to the bonus mode: no distance while it lasts (its inspector time), then the
	// normal mode again.
	[Fact]
	public void AllSevenFruitsStartTheBonusModeForItsTime()
	{
		Lobby();
		GameScene game = StartGame();
		Player player = GameGlobalManager.Instance.Player;
		// The bonus mode must not begin before the last kind of fruit is eaten.
		for (int i = 0; i < (int)Const.ItemFruitType.kMax; i++) {
			Assert.False(game.IsBonusMode());
			player.CollideItem(Pooled("fruit" + (i + 1)));
		}
		Assert.True(game.IsBonusMode());
		float distance = game.Distance;
		// The bonus mode lasts longer than 60 frames, and the distance stays frozen all that time.
		World.RunUntil(() => false, 60);
		Assert.True(game.IsBonusMode());
		Assert.Equal(distance, game.Distance);
		// The bonus ends within 60 more frames, and then the distance runs again.
		Assert.True(World.RunUntil(() => game.IsDefaultMode(), 60), World.Log.ToString());
		World.RunUntil(() => false, 10);
		Assert.True(game.Distance > distance);
	}

	// The pause button stops the game under the pause popup; "continue" plays the count-down, whose end resumes it.
	[Fact]
	public void ContinueAfterAPauseResumesTheGameAtTheCountDownsEnd()
	{
		Lobby();
		GameScene game = StartGame();
		game.SendMessage("OnBtPause");
		float distance = game.Distance;
		World.RunUntil(() => false, 10);
		Assert.Equal(distance, game.Distance);
		Find<InGamePausePopup>().OnBtMessage(new GameObject("Bt_continue"));
		Assert.True(World.RunUntil(() => game.Distance > distance, 150), World.Log.ToString());
		// The game must not be left with scaled time after it resumes.
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}

	// The day's events (get_event, asked while the game loads): an event enemy's probability puts it in the enemy
	// waves, an event item's replaces the item's drop probability.
	[Fact]
	public void TheDaysEventsEnterTheEnemyWavesAndTheDrops()
	{
		Lobby(a => {
			// With a probability of 100, the event enemy is certain to be in a wave of five.
			a.EventEnemies.Add(new KeyValuePair<string, int>("enemyEvent1", 100));
			a.EventItems.Add(new KeyValuePair<string, int>("event1", 40));
		});
		StartGame();
		Assert.Equal(40, ResourceManager.Instance.GetGameItemInfo("event1").DropProb);
		// Wave 0 with five enemies. Event enemies show up in it by object name, not by row name.
		string[] wave = GameGlobalManager.Instance.EnemyManager.GetEnemyRandom(0, 5);
		Assert.Equal(5, wave.Length);
		Assert.Contains(ResourceManager.Instance.GetEnemyInfo("enemyEvent1").ObjectName, wave);
	}

	// The result screen's lobby button adds the game's exp and gold to the player; the exp that reaches the next level
	// (LevelInfo) asks req_levelup, whose answer sets the level, fills the hearts and shows the level-up popup, and its
	// OK goes on to the lobby.
	[Fact]
	public void TheResultAddsExpAndGoldAndLevelsUp()
	{
		// 95 exp plus the game's 5 is 100, which reaches level 2. Two hearts are set and
		// LastHeartTime is set to now, so the refill to 5 can only come from the level up.
		Lobby(a => { a.Exp = 95; a.Heart = 2; a.LastHeartTime = Account.Now; });
		GameOver(500, 30, 5);
		// The client's exp does not change on the result screen; only the lobby button adds it.
		Assert.Equal(95, PlayerInfo.Instance.Exp);
		PressLobby();
		LevelUpPopup popup = null;
		Assert.True(World.RunUntil(() => (popup = Find<LevelUpPopup>()) != null, 300), World.Log.ToString());

		Assert.Equal(2, PlayerInfo.Instance.Level);
		Assert.Equal(100, PlayerInfo.Instance.Exp);
		// As in the test above, the client's gold leaves out kLevelUpGold and the server's
		// includes it.
		Assert.Equal(GameData.kStartGold + 30, PlayerInfo.Instance.Gold);
		Assert.Equal(5, PlayerInfo.Instance.Heart);
		Assert.Equal("2", popup.m_uiLevel.text);
		Assert.Equal(GameData.kLevelUpGold.ToString(), popup.m_uiRewardGold.text);
		lock (World.Server.Account) {
			Assert.Equal(2, World.Server.Account.Level);
			Assert.Equal(GameData.kStartGold + 30 + GameData.kLevelUpGold, World.Server.Account.Gold);
		}
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Ok"));
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene(), 300), World.Log.ToString());
		Assert.Equal(2, PlayerInfo.Instance.Level);
	}

	// LevelInfo's boundaries: the exp one short of the next level asks nothing and goes to the lobby; the exact amount
	// is a level up; the last level never levels up.
	[Fact]
	public void OnlyTheExpOfTheNextLevelLevelsUp()
	{
		LevelInfo levels = LevelInfo.Instance;
		Assert.False(levels.IsLevelUp(1, levels.GetExp(2) - 1));
		Assert.True(levels.IsLevelUp(1, levels.GetExp(2)));
		// A jump of more than one level counts as a level up too.
		Assert.True(levels.IsLevelUp(2, levels.GetExp(4)));
		Assert.False(levels.IsLevelUp(levels.kLevelMax, int.MaxValue));

		// GetExp(2) - 6 plus the game's 5 exp is GetExp(2) - 1, exactly one short.
		Lobby(a => a.Exp = levels.GetExp(2) - 6);
		GameOver(500, 30, 5);
		PressLobby();
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene(), 300), World.Log.ToString());
		Assert.Equal(1, PlayerInfo.Instance.Level);
		Assert.Equal(levels.GetExp(2) - 1, PlayerInfo.Instance.Exp);
		Assert.Null(Find<LevelUpPopup>());
		lock (World.Server.Account)
			Assert.Equal(1, World.Server.Account.Level);
	}

	// The best score: a lower one keeps the old record, a higher one replaces it; passing a friend with it is a rank up
	// (req_rankup: fruit points, the rank-up popup) before the lobby.
	[Fact]
	public void AHigherScoreReplacesTheRecordAndPassingAFriendIsARankUp()
	{
		Lobby(a => a.RankGamePoint = 500);
		// A friend ahead of the player, as the ranking lists the platform's friends (the platform stand-in has none).
		FriendInfo.Instance.AddFriend(new UserFriend { Userkey = "200002", Nickname = "Bora", Status = FriendStatus.kFriend, RankGamePoint = 1000 });
		FriendInfo.Instance.InitRankingList();
		// 500 points behind the friend's 1000 gives rank 2.
		Assert.Equal(2, FriendInfo.Instance.GetMyRank());
		// 400 is below the record of 500, so the record stays.
		GameResultInfo.Instance.SetResult(400, 0, 0, 0, 0);
		Assert.False(GameResultInfo.Instance.NewRecord);
		Assert.Equal(500, GameResultInfo.Instance.GamePointRecord);

		int fruitPoint = PlayerInfo.Instance.FruitPoint;
		// 1200 passes the friend's 1000, which is the rank up.
		GameOver(1200, 0, 0);
		Assert.True(GameResultInfo.Instance.NewRecord);
		Assert.Equal(1200, GameResultInfo.Instance.GamePointRecord);
		PressLobby();
		RankUpPopup popup = null;
		Assert.True(World.RunUntil(() => (popup = Find<RankUpPopup>()) != null, 300), World.Log.ToString());
		Assert.False(PopupManager.Instance.m_uiLoading.gameObject.activeSelf);	// req_rankup's loading closed over the popup
		Assert.Equal(1, FriendInfo.Instance.GetMyRank());
		Assert.Equal(fruitPoint + GameData.kRankUpPoint, PlayerInfo.Instance.FruitPoint);
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Ok"));
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene(), 300), World.Log.ToString());
	}

	const string kUserKey = "123456";	// the guest key the platform stand-in derives from the device id below

	// The lobby as the program reaches it: the login scene and the lobby scene that SceneManager loads, signed in with
	// the device id that makes kUserKey; world sets the server's account.
	static void Lobby(Action<Account> world = null)
	{
		World.NewGame();
		Account a = World.Server.Account;
		lock (a) {
			a.Join(kUserKey, "Momo");
			// Today's day number, from Now divided by the 86400 seconds of a day.
			a.LoginDay = Account.Now / 86400;
			if (world != null) world(a);
		}
		// This must be set before any frame runs, since the login reads it on the way to the
		// lobby.
		PlayerPrefs.SetString("DradevoDeviceID", "001e240" + new string('0', 25));
		// The lobby must be idle (LobbyWait), not just loaded, before a test presses anything.
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene() && SceneManager.Instance.GetLobbyScene().LobbyWait), World.Log.ToString());
	}

	// The item the game's pool gives for a GameItemInfo row, as the drops take it.
	static Item Pooled(string name)
	{
		// Pool names are the GameItemInfo row name with a "GameItemInfo_" prefix.
		return ObjectPoolManager.Instance.GetPoolObject("GameItemInfo_" + name).GetComponent<Item>();
	}

	static T Find<T>() where T : Component
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	// The lobby's ready button, the ready screen's start, and the boost item popup it opens.
	static SelectBoostItemPopup OpenBoostItems()
	{
		// Ready is pressed only when the ready screen is not already showing.
		if (Find<LobbyReady>() == null)
			LobbyTests.Press(LobbyTests.Find<LobbyMain>(), "Bt_Ready");
		LobbyTests.Find<LobbyReady>().SendMessage("OnBtMessage", new GameObject("Bt_Start"));
		SelectBoostItemPopup shown = Find<SelectBoostItemPopup>();
		Assert.NotNull(shown);
		return shown;
	}

	// A game's end as req_gameresult answers it (the server's account too), then the result scene SceneManager loads.
	static void GameOver(int point, int gold, int exp)
	{
		// The server's account takes the result first, as a saved req_gameresult would have left
		// it.
		lock (World.Server.Account) {
			World.Server.Account.Exp += exp;
			World.Server.Account.Gold += gold;
		}
		// Reset clears whatever an earlier game or SetResult left behind before the new result is
		// set.
		GameResultInfo.Instance.Reset();
		GameResultInfo.Instance.SetResult(point, gold, exp, 0, 0);
		// Goes straight to the result scene without playing a game.
		SceneManager.Instance.SetNextScene(Const.SceneType.kGameResultScene);
		Assert.True(World.RunUntil(() => Find<GameResultMain>() != null, 300), World.Log.ToString());
	}

	static void PressLobby()
	{
		Find<GameResultMain>().SendMessage("OnBtMessage", new GameObject("Bt_Lobby"));
	}

	// The ready screen's start to the game scene that SceneManager loads, playing.
	static GameScene StartGame()
	{
		SelectBoostItemPopup popup = OpenBoostItems();
		popup.SendMessage("OnBtMessage", new GameObject("Bt_Start"));
		// A loaded game scene is not enough: the wait holds until it is playing.
		Assert.True(World.RunUntil(() => SceneManager.Instance.GetGameScene() != null && SceneManager.Instance.GetGameScene().IsPlaying, 300), World.Log.ToString());
		return SceneManager.Instance.GetGameScene();
	}

	// The revive boost item: the hit that empties the HP does not end the game; the player rises with HP again and plays
	// on, and the item is spent (its one use is gone).
	[Fact]
	public void WithTheReviveItemThePlayerWhoDiesOnceGoesOnPlaying()
	{
		int revive = (int)Const.BoostItemType.kRevive;
		Lobby(a => a.Items(Const.ItemCategory.kBoostItem)[revive] = new OwnedItem { Id = revive, Amount = 1 });
		GameScene game = StartGame();
		Assert.True(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kRevive));
		Player player = GameGlobalManager.Instance.Player;
		player.CollideEnemy(null);
		Assert.True(player.IsDie);

		// The revive item lets the player rise within 300 frames instead of ending the game.
		Assert.True(World.RunUntil(() => !player.IsDie, 300), World.Log.ToString());
		float distance = game.Distance;
		World.RunUntil(() => false, 30);
		Assert.True(game.IsPlaying);
		Assert.True(game.Distance > distance);
		Assert.True(SceneManager.Instance.IsScene(Const.SceneType.kGameScene));
		Assert.False(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kRevive));
		// The single revive item is used up, on both the client and the server.
		Assert.Equal(0, PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kBoostItem, revive).Amount);
		lock (World.Server.Account)
			Assert.Equal(0, World.Server.Account.GetItem(Const.ItemCategory.kBoostItem, revive).Amount);
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}
}
