using System;
using UnityEngine;
using Xunit;

// The lobby's jobs beside the shop: the mail box, friends (a request, a gift of fruit), missions. Each starts from the
// button the player presses and goes through the scripts' own popups, slots, NetworkManager + Post and the lobby's
// reward loop, against the server stand-in; then the error paths they rest on.
public class LobbyTests
{
	// The login as SceneManager runs it (LoginScene, the platform's guest key "123456" of the device id below) and the
	// lobby it moves to, once its main loop runs. world sets the server's account first (today's login gift is taken).
	internal static LobbyScene EnterLobby(Action<Account> world = null)
	{
		World.NewGame();
		Account a = World.Server.Account;
		lock (a) {
			a.Join("123456", "Momo");
			// Now is in seconds, so Now / 86400 is today's day number. A LoginDay of today means
			// no daily present is mailed and its popup doesn't hold the lobby; one day less brings
			// it.
			a.LoginDay = Account.Now / 86400;
			if (world != null)
				world(a);
		}
		// This must be set before the login runs. Its guest key has to match the key joined above,
		// or check_userkey finds no account and the nickname popup stops the login.
		PlayerPrefs.SetString("DradevoDeviceID", "001e240" + new string('0', 25));
		// LobbyWait stays false while a login popup such as today's fruit is still up, so this
		// waits past all of them.
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene() && SceneManager.Instance.GetLobbyScene().LobbyWait), World.Log.ToString());
		return SceneManager.Instance.GetLobbyScene();
	}

	// What UIButtonMessage does on a click: OnBtMessage with the button's object, named as in the prefab.
	internal static void Press(Component c, string button)
	{
		c.SendMessage("OnBtMessage", new GameObject(button));
	}

	internal static T Find<T>() where T : Component
	{
		T found = null;
		// The lambda keeps the object it found last; the assert means found is never null on
		// return.
		Assert.True(World.RunUntil(() => (found = (T)UnityEngine.Object.FindObjectOfType(typeof(T))) != null, 300), typeof(T) + " never shown\n" + World.Log);
		return found;
	}

	internal static void Until(Func<bool> done)
	{
		Assert.True(World.RunUntil(done, 300), World.Log.ToString());
	}

	// What the button opens, once shown.
	internal static T Open<T>(Component from, string button) where T : Component
	{
		// Names starting with "Show" are methods sent to the component itself (as ShowDetailPopup
		// on a slot), not button names.
		if (button.StartsWith("Show"))
			from.SendMessage(button);
		else
			Press(from, button);
		return Find<T>();
	}

	static void Close(Popup popup)
	{
		// The condition never holds, so this always runs the full 30 steps; its false result is
		// not checked.
		World.RunUntil(() => false, 30);	// as long as a player looks at it: its lists have come
		popup.ClosePopup();
	}

	// Every screen and popup a player reaches from the lobby's buttons opens, as the host serves its prefab, and the
	// log holds no exception.
	[Fact]
	public void TheLobbysButtonsOpenEveryScreenWithNoException()
	{
		// The gold lets the egg bought with gold below go through, so that PetEggOpenPopup is
		// shown.
		EnterLobby(x => { x.Gold = 50000; x.Cash = 100; x.FruitPoint = 500; });
		LobbyMain main = Find<LobbyMain>();
		Close(Open<MailBoxPopup>(main, "Bt_Mail"));
		FriendRequestPopup friends = Open<FriendRequestPopup>(main, "Bt_Friends");
		Close(Open<FriendSearchPopup>(friends, "Bt_Search"));
		Close(friends);
		OptionPopup option = Open<OptionPopup>(main, "Bt_Option");
		Close(Open<LanguagePopup>(option, "btn_language"));
		Close(option);
		LobbyMyInfo info = Find<LobbyMyInfo>();
		Close(Open<GoldShopPopup>(info, "btn_gold"));
		Close(Open<CashShopPopup>(info, "btn_cash"));
		Close(Open<HeartShopPopup>(main, "Bt_Heart"));
		LobbyShop shop = Open<LobbyShop>(main, "Bt_Shop");
		Close(Open<PetListPopup>(shop, "Bt_PetList"));
		Close(Open<DecoListPopup>(shop, "Bt_DecoList"));
		// Switches the shop to its pet tab, the only way a ShopSlotPetEgg is found below.
		Press(shop, "Bt_ShopPet");
		ItemInfoPopup egg = Open<ItemInfoPopup>(Find<ShopSlotPetEgg>(), "ShowDetailPopup");
		Press(egg, "btn_gold");
		// Buying with gold asks for a yes on the notice first.
		Press(PopupManager.Instance.m_uiNotice, "Bt_Yes");
		Close(Find<PetEggOpenPopup>());
		// Scripts' exceptions go to the log rather than failing the test, so this check is what
		// catches them.
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}

	// The Google Play button signs in and opens its game-service menu, whose buttons open the missions popup, show the
	// achievements and the leaderboard and ask the quest bridge for the event quests; pressed again, it closes the menu.
	// An achievement reached in the last game puts up the new-marks that the missions and achievements buttons take down.
	[Fact]
	public void TheGooglePlayButtonSignsInAndItsMenuReachesMissionsAchievementsLeaderboardAndQuests()
	{
		// Set before login, so both new-marks are already up when the lobby opens.
		EnterLobby(x => x.GetMission(1, 0).Param = 5);
		OpenGooglePlayGame google = Find<OpenGooglePlayGame>();
		Transform menu = google.m_uiBtnGameService.transform;
		Assert.True(google.m_uiMissionNewmark.gameObject.activeSelf && google.m_uiAchievementNewmark.gameObject.activeSelf);
		// Not signed in yet: the first click is what signs in.
		Assert.False(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());

		google.SendMessage("OnClick");
		// The menu opens with a scale tween. Its children are clicked only once the scale has
		// reached one.
		Until(() => menu.gameObject.activeSelf && menu.localScale == Vector3.one);
		Assert.True(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());
		menu.GetComponentInChildren<OpenGameMission>().SendMessage("OnClick");
		Find<AchievementPopup>();
		Assert.False(google.m_uiMissionNewmark.gameObject.activeSelf);
		menu.GetComponentInChildren<OpenAchievement>().SendMessage("OnClick");
		Assert.False(google.m_uiAchievementNewmark.gameObject.activeSelf);
		menu.GetComponentInChildren<OpenLeaderboard>().SendMessage("OnClick");
		menu.GetComponentInChildren<OpenEventQuest>().SendMessage("OnClick");
		Assert.Contains("[Play Games] achievements shown", World.Log.ToString());
		Assert.Contains("[Play Games] leaderboards shown", World.Log.ToString());
		Assert.Contains("[Play Games] quest bridge showQuests", World.Log.ToString());

		google.SendMessage("OnClick");
		// Closing scales the menu back to zero, so the check is on the scale, not on activeSelf.
		Until(() => menu.localScale == Vector3.zero);
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}

	[Fact]
	public void ReceivingAMailAddsItsRewardAndTakesItFromTheMailBox()
	{
		Account a = null;
		// The mail holds 500 gold: 1000 + 500 gives the 1500 waited for below.
		EnterLobby(x => { a = x; x.Gold = 1000; x.AddMail(GameData.kMailGift, GameData.kMsgReward, string.Empty, (int)Const.ItemCategory.kGold, 0, 1, 500); });
		Assert.Equal(1, PlayerInfo.Instance.MailBoxCount);

		Press(Find<LobbyMain>(), "Bt_Mail");
		Press(Find<MailSlot>(), "btn_receive");
		// The client's count comes first; the server's account is checked after it, under the
		// lock.
		Until(() => PlayerInfo.Instance.Gold == 1500);
		Assert.Equal(0, PlayerInfo.Instance.MailBoxCount);
		lock (a) {
			Assert.Empty(a.Mails);
			Assert.Equal(1500, a.Gold);
		}
	}

	// A deco into a full deco inventory: the slot turns to "receive disabled", the mail stays, no deco comes.
	[Fact]
	public void ADecoMailWaitsWhileTheDecoInventoryIsFull()
	{
		Account a = null;
		EnterLobby(x => {
			a = x;
			// An inventory of one, already holding deco 1, leaves no room for deco 2.
			x.DecoInvenAmount = 1;
			x.Items(Const.ItemCategory.kDeco)[1] = new OwnedItem { Id = 1 };
			x.AddMail(GameData.kMailGift, GameData.kMsgReward, string.Empty, (int)Const.ItemCategory.kDeco, 2, 1, 1);
		});

		Press(Find<LobbyMain>(), "Bt_Mail");
		MailSlot slot = Find<MailSlot>();
		Press(slot, "btn_receive");
		Until(() => slot.m_uiReceiveDisable.activeSelf);
		World.RunUntil(() => false, 30);	// nor later, through the lobby's reward loop
		Assert.Null(PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kDeco, 2));
		Assert.Equal(1, PlayerInfo.Instance.MailBoxCount);
		lock (a) {
			Assert.Single(a.Mails);
			Assert.Null(a.GetItem(Const.ItemCategory.kDeco, 2));
		}
	}

	[Fact]
	public void AcceptingAFriendRequestMakesTheUserAFriend()
	{
		Account a = null;
		EnterLobby(x => { a = x; x.Users.Add(new User { Key = "200002", Nickname = "Bora", Status = FriendStatus.kRequestFriend }); });
		Assert.Equal(1, PlayerInfo.Instance.FriendRequestCount);

		Press(Find<LobbyMain>(), "Bt_Friends");
		FriendRequestPopup popup = Find<FriendRequestPopup>();
		Until(() => popup.m_uiGuest.m_slotList.Count > 0);
		Press(popup, "Bt_request_on");	// the popup opens on the guests' tab: the requester is one
		Press(Find<FriendRequestSlot>(), "btn_accept");
		Until(() => PlayerInfo.Instance.FriendRequestCount == 0);
		Press(Find<FriendRequestPopup>(), "Bt_Close");
		// The friend's status is only looked at once the popup is closed.
		Until(() => FriendInfo.Instance.GetFriend("200002").Status == FriendStatus.kFriend);
		lock (a)
			Assert.Equal(FriendStatus.kFriend, a.GetUser("200002").Status);
	}

	// The fruit point screen's send button for fruit 1 opens the popup (LobbyFruitPoint.OnSendFruit); "send all"
	// gives each friend whose today's fruit it is ten of them.
	static FriendSendFruitPopup OpenSendFruit()
	{
		FriendSendFruitPopup popup = PopupManager.Instance.AddPopup("friend_sendfruit").GetComponent<FriendSendFruitPopup>();
		// Fruit ids start at 1 and fruit amounts at index 0, so fruit 1's count is
		// GetFruitAmount(0).
		popup.Init(1, PlayerInfo.Instance.GetFruitAmount(0), false);
		return popup;
	}

	// Two friends on the platform and on the server, whose today's fruit is fruit 1.
	internal static void TwoFriends(Account a)
	{
		// Friends are set both on the platform and in the server's users; the popup's slots need
		// both.
		Friends.Instance.RequestAddFriend(200002, () => { }, null);
		Friends.Instance.RequestAddFriend(200003, () => { }, null);
		// 25 fruit: sending ten to each of two friends takes 20 and leaves 5.
		a.Fruit[0] = 25;
		a.Users.Add(new User { Key = "200002", Nickname = "Bora", Status = FriendStatus.kFriend, TodayFruit = 1 });
		a.Users.Add(new User { Key = "200003", Nickname = "Dori", Status = FriendStatus.kFriend, TodayFruit = 1 });
	}

	[Fact]
	public void SendingFruitToFriendsTakesTenEachAndEarnsFruitPoints()
	{
		Account a = null;
		EnterLobby(x => { a = x; TwoFriends(x); });
		int point = PlayerInfo.Instance.FruitPoint;

		Press(OpenSendFruit(), "Bt_SendAll");
		Until(() => PlayerInfo.Instance.GetFruitAmount(0) == 5);
		// One kSendFruitPoint is earned for each of the two friends sent to.
		Assert.Equal(point + 2 * GameData.kSendFruitPoint, PlayerInfo.Instance.FruitPoint);
		Assert.False(FriendInfo.Instance.GetFriend("200002").SendFruitTimeOn);
		lock (a) {
			Assert.Equal(5, a.Fruit[0]);
			Assert.Equal(point + 2 * GameData.kSendFruitPoint, a.FruitPoint);
			// One send gives a friendship of 3.
			Assert.Equal(3, a.GetUser("200003").FriendShip);
		}
	}

	// Fruit sent to one friend from its slot, then "send all": only the friend not yet sent to gets fruit.
	[Fact]
	public void SendAllAfterOneSlotsSendSendsOnlyToTheOthers()
	{
		Account a = null;
		EnterLobby(x => { a = x; TwoFriends(x); });
		FriendSendFruitPopup popup = OpenSendFruit();
		FriendSendFruitSlot first = popup.GetComponentsInChildren<FriendSendFruitSlot>()[0];
		Press(first, "btn_send");
		Until(() => first.Sent);
		// Ten were sent to the first friend here, so after send all the total is still 25 - 20 =
		// 5.
		World.RunUntil(() => false, 30);	// as long as a player looks at it

		Press(popup, "Bt_SendAll");
		Until(() => PlayerInfo.Instance.GetFruitAmount(0) == 5);
		lock (a) {
			// A friendship of 3, not 6, shows send all skipped the friend already sent to.
			Assert.Equal(3, a.GetUser("200002").FriendShip);
			Assert.Equal(3, a.GetUser("200003").FriendShip);
		}
	}

	// The server no longer holds the fruit the lobby counted (spent on another device): its code 61 is shown and the
	// lobby takes the counts again from the server.
	[Fact]
	public void FruitTheServerNoLongerHoldsIsNotSentAndTheCountsAreReloaded()
	{
		Account a = null;
		EnterLobby(x => { a = x; TwoFriends(x); });
		// Lowered after login, so the client still counts 25 while the server holds 8, fewer than
		// the 20 needed.
		lock (a)
			a.Fruit[0] = 8;
		// Kept, to show that the friend was not marked as sent to.
		int sent = FriendInfo.Instance.GetFriend("200002").SendFruitTime;

		Press(OpenSendFruit(), "Bt_SendAll");
		Until(() => PlayerInfo.Instance.GetFruitAmount(0) == 8);
		Assert.Equal(string.Format(ResourceManager.Instance.GetString("err_errormsg_61"), 61), PopupManager.Instance.m_uiNotice.m_LbMessage.text);
		Assert.Equal(sent, FriendInfo.Instance.GetFriend("200002").SendFruitTime);
		lock (a)
			Assert.Equal(0, a.GetUser("200002").FriendShip);
	}

	// Event mission 3 of MissionInfo.xml (a game of 10000 points) was reached in the last game: on entering the lobby
	// the mission is completed and its reward shown and added, here and on the server.
	[Fact]
	public void AReachedMissionIsCompletedAndGrantsItsReward()
	{
		Account a = null;
		EnterLobby(x => { a = x; x.Gold = 1000; x.GetMission(3, 0).Param = 10000; });
		MissionContent content = ResourceManager.Instance.GetMissionContent(3, 0);
		Assert.Equal((int)Const.ItemCategory.kGold, content.RewardCategory);

		// The amount comes from the mission's content, so the test keeps up with MissionInfo.xml.
		Until(() => PlayerInfo.Instance.Gold == 1000 + content.RewardAmount);
		Assert.True(MissionManager.Instance.GetMissionCategoryDataById(3).UserData[0].Complete);
		Assert.True(PopupManager.Instance.IsActivePopup("rewarditem"));
		lock (a) {
			Assert.True(a.GetMission(3, 0).Complete);
			Assert.Equal(1000 + content.RewardAmount, a.Gold);
		}
	}

	// Lobby > fruit store: too few fruit points open no box, and the notice says so; today's fruit is exchanged for
	// fruit points (LobbyFruitPoint), and a box bought with them (FruitPointOpenBox) gives the reward its slot shows.
	[Fact]
	public void TodaysFruitBuysFruitPointsThatOpenABoxWithItsReward()
	{
		Account a = null;
		// Today's fruit 3 is held at Fruit[2]. The exchange takes 10 of the 15, and 50 fruit
		// points are too few for a box.
		EnterLobby(x => { a = x; x.Gold = 0; x.Cash = 0; x.TodayFruitId = 3; x.TodayFruitNecessary = 10; x.Fruit[2] = 15; x.FruitPoint = 50; });
		Press(Find<LobbyMain>(), "Bt_FruitStore");
		LobbyFruitPoint store = Find<LobbyFruitPoint>();
		Press(store, "Bt_OpenBox");
		// Checked at once: refusing the box needs no server answer.
		Assert.Equal(ResourceManager.Instance.GetString("ui_notenough_fruitpoint"), PopupManager.Instance.m_uiNoticeSimple.m_LbMessage.text);
		Assert.False(PopupManager.Instance.IsActivePopup("fruitpoint_openbox"));

		Press(store, "Bt_Exchange");
		// The exchange adds 100 points (50 to 150) and doubles the fruit needed for the next one,
		// from 10 to 20.
		Until(() => PlayerInfo.Instance.FruitPoint == 150);
		Assert.Equal(5, PlayerInfo.Instance.GetFruitAmount(2));
		Assert.Equal(20, PlayerInfo.Instance.TodayFruitNecessary);
		lock (a) {
			Assert.Equal(5, a.Fruit[2]);
			Assert.Equal(150, a.FruitPoint);
		}

		Press(store, "Bt_OpenBox");
		FruitPointOpenBox box = Find<FruitPointOpenBox>();
		Press(box, "Bt_Select01");
		Until(() => PopupManager.Instance.IsActivePopup("rewarditem"));
		string shown = box.m_uiSelect[0].m_uiResultItemName.text;
		// The reward is found by the name its slot shows.
		Reward reward = Array.Find(GameData.kFruitBox, r => ItemCategoryInfo.Instance.GetItemName((Const.ItemCategory)r.Category, r.ItemId, r.Amount) == shown);
		Assert.NotNull(reward);
		Const.ItemCategory[] kinds = { Const.ItemCategory.kGold, Const.ItemCategory.kCash, Const.ItemCategory.kHeart, Const.ItemCategory.kBoostItem };
		// If the reward's category is not one of these kinds, IndexOf gives -1 and the next line
		// throws.
		int[] held = { 0, 0, 5, 0 };	// of each kind (boost item 1), before
		held[Array.IndexOf(kinds, (Const.ItemCategory)reward.Category)] += reward.Amount;
		InvenItem boost = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kBoostItem, 1);
		Assert.Equal(held, new[] { PlayerInfo.Instance.Gold, PlayerInfo.Instance.Cash, PlayerInfo.Instance.Heart, boost == null ? 0 : boost.Amount });
		// The box costs 100 points: 150 - 100 = 50.
		Assert.Equal(50, PlayerInfo.Instance.FruitPoint);
		lock (a) {
			OwnedItem owned = a.GetItem(Const.ItemCategory.kBoostItem, 1);
			Assert.Equal(held, new[] { a.Gold, a.Cash, a.Heart, owned == null ? 0 : owned.Amount });
			Assert.Equal(50, a.FruitPoint);
		}
	}

	// Two of three hearts spent longer ago than the charging time are back at login, on the client as on the server;
	// the lobby's heart bar (LobbyHeart) charges the last one when its time is up, a few seconds later.
	[Fact]
	public void SpentHeartsChargeBackAtLoginAndWhileTheLobbyIsOpen()
	{
		Account a = null;
		// 3 * T - 8 seconds have passed since the last heart: two full charges (2 to 4) at login,
		// and the fifth 8 seconds later.
		EnterLobby(x => { a = x; x.Heart = 2; x.LastHeartTime = Account.Now - 3 * Const.kHeartChargingTime + 8; });
		LobbyHeart bar = Find<LobbyHeart>();
		Assert.Equal(4, PlayerInfo.Instance.Heart);
		// Index 4 is the fifth heart's icon.
		Assert.False(bar.m_uiHeartIcon[4].activeSelf);
		lock (a)
			Assert.Equal(4, a.Heart);

		Until(() => bar.m_uiHeartIcon[4].activeSelf);
		Assert.Equal("Max", bar.m_uiHeartText.text);
		Assert.Equal(5, PlayerInfo.Instance.Heart);
		lock (a) {
			a.UpdateHeart();	// what the server counts at its next page
			Assert.Equal(5, a.Heart);
		}
	}
}
