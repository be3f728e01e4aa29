using UnityEngine;
using Xunit;

// The login (LoginScene's steps on the engine stand-in against the server stand-in), from the scene SceneManager loads
// to the move to the lobby, and the branches it rests on: a new account, an old client, an urgent notice, a lost session.
public class LoginTests
{
	const string kUserKey = "123456";	// the guest key the platform stand-in derives from the device id below

	[Fact]
	public void LoginFillsPlayerShopAndFriendsWithWhatTheServerAnswered()
	{
		World.NewGame();
		// Joined before the login starts, so check_userkey finds the account.
		Register();
		Account a = World.Server.Account;
		lock (a) {
			a.Gold = 12345;
			a.Level = 7;
			a.Users.Add(new User { Key = "200002", Nickname = "Bora", Level = 4, Status = FriendStatus.kRequestFriend });
		}
		StartLogin();

		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene()), World.Log.ToString());
		Assert.Equal("Momo", NetworkManager.Instance.Nickname);
		Assert.Equal(12345, PlayerInfo.Instance.Gold);
		Assert.Equal(7, PlayerInfo.Instance.Level);
		Assert.Equal(World.Server.Data.Items(Const.ItemCategory.kCharacter).Count, ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kCharacter).Count);
		Assert.Equal("gem_55", ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCash, 2).ProductId);
		Assert.Equal(4.99f, ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCash, 2).Price);
		Assert.Equal("Bora", FriendInfo.Instance.GetFriend("200002").Nickname);
		Assert.Equal("Momo", FriendInfo.Instance.GetMyUserFriend().Nickname);
	}

	// check_userkey answers "not registered": the nickname popup joins the account and the login goes on.
	[Fact]
	public void NewAccountJoinsWithTheNicknameGivenAndLogsIn()
	{
		World.NewGame();
		StartLogin();
		NicknamePopup nickname = PopupManager.Instance.m_uiNickname;
		Assert.True(World.RunUntil(() => nickname.gameObject.activeSelf), World.Log.ToString());
		Assert.Equal(NicknamePopup.UseType.kJoin, nickname.useType);

		nickname.input.text = "Nabi";
		nickname.SendMessage("OnBtMessage", new GameObject("Bt_Ok"));
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene()), World.Log.ToString());
		lock (World.Server.Account) {
			Assert.Equal(kUserKey, World.Server.Account.UserKey);
			Assert.Equal("Nabi", World.Server.Account.Nickname);
		}
		Assert.Equal("Nabi", NetworkManager.Instance.Nickname);
		Assert.Equal(GameData.kStartGold, PlayerInfo.Instance.Gold);
	}

	// A binary older than get_version's minimum: the update notice, login.php refuses it (-13) and OK leads to the market.
	[Fact]
	public void OldClientIsSentToTheMarketInsteadOfTheLobby()
	{
		World.NewGame();
		Register();
		try {
			// The version is changed on the shared instance, so it is released in finally even
			// when an assert fails.
			Version.Instance.BinaryVersion = GameData.kBinaryVersionMin - 1;
			StartLogin();
			Notice notice = PopupManager.Instance.m_uiNotice;
			Assert.True(World.RunUntil(() => notice.gameObject.activeSelf), World.Log.ToString());
			Assert.Equal(ResourceManager.Instance.GetString("err_versioncheck_mismatch"), notice.m_LbMessage.text);

			// Each OK may bring the refusal's notice back. The loop presses OK up to five times
			// until the market is opened, and the lobby is never reached.
			for (int i = 0; i < 5 && !World.Log.ToString().Contains("OpenURL"); i++) {
				Assert.True(World.RunUntil(() => notice.gameObject.activeSelf || SceneManager.Instance.IsLobbyScene()));
				Assert.False(SceneManager.Instance.IsLobbyScene());
				notice.OnBtMessage(new GameObject("Bt_Ok"));
			}
			Assert.Contains("[Application] OpenURL " + GameData.kMarketURL, World.Log.ToString());
			lock (World.Server.Account)
				Assert.Null(World.Server.Account.Session);
		}
		finally {
			Version.Release();
		}
	}

	// The platform's urgent notice for this platform stops the login before sign-in; once lifted, OK tries again.
	[Fact]
	public void UrgentNoticeHoldsTheLoginUntilItIsLifted()
	{
		World.NewGame();
		Register();
		lock (World.Server.Account)
			World.Server.Account.UrgentNotice = new PlatformNotice { Content = "Maintenance until 10:00", Platform = (int)PlatformCode.kGoogle };
		StartLogin();
		Notice notice = PopupManager.Instance.m_uiNotice;
		Assert.True(World.RunUntil(() => notice.gameObject.activeSelf), World.Log.ToString());
		Assert.Equal("Maintenance until 10:00", notice.m_LbMessage.text);
		// The userkey is still empty: the notice came before sign-in.
		Assert.Equal(string.Empty, NetworkManager.Instance.Userkey);	// not signed in

		// Lifted before OK is pressed, because OK retries the login at once.
		lock (World.Server.Account)
			World.Server.Account.UrgentNotice = null;
		notice.OnBtMessage(new GameObject("Bt_Ok"));
		Assert.True(World.RunUntil(() => SceneManager.Instance.IsLobbyScene()), World.Log.ToString());
	}

	// A session the server didn't issue (another device logged in since): -3, and OK reconnects from scene 0.
	[Fact]
	public void LostSessionReconnectsFromTheFirstScene()
	{
		World.NewGame();
		Register();
		Account a = World.Server.Account;
		StartLogin();
		// The test waits for the server to issue a session, then replaces it. The client's next
		// request then carries a session the server doesn't hold.
		Assert.True(World.RunUntil(() => { lock (a) return a.Session != null; }), World.Log.ToString());
		lock (a)
			a.Session = "PS=another-device";

		Notice notice = PopupManager.Instance.m_uiNotice;
		Assert.True(World.RunUntil(() => notice.gameObject.activeSelf), World.Log.ToString());
		Assert.Equal(string.Format(ResourceManager.Instance.GetString("err_errormsg_-3"), -3), notice.m_LbMessage.text);
		notice.OnBtMessage(new GameObject("Bt_Ok"));
		Assert.True(World.RunUntil(() => Object.FindObjectOfType(typeof(Splash)) != null, 5));
		Assert.Null(Object.FindObjectOfType(typeof(LoginScene)));
	}

	static void Register()
	{
		lock (World.Server.Account)
			World.Server.Account.Join(kUserKey, "Momo");
	}

	// The login scene as SceneManager loads it, as the host serves its prefab. The device id makes the platform's
	// guest key kUserKey.
	static void StartLogin()
	{
		PlayerPrefs.SetString("DradevoDeviceID", "001e240" + new string('0', 25));
		// One frame, for SceneManager to load the login scene.
		Engine.RunFrame();
		Assert.NotNull(SceneManager.Instance.GetLoginScene());
	}

	// The day's first login: the daily present comes by mail, its popup, the platform's notices in turn (one shown only
	// on the day's first login), then today's fruit; once each is closed the lobby is ready.
	[Fact]
	public void TheDaysFirstLoginShowsTheDailyPresentTheNoticesAndTodaysFruitBeforeTheLobby()
	{
		World.NewGame();
		Register();
		Account a = World.Server.Account;
		lock (a) {
			// Yesterday's day number, so this login is the day's first.
			a.LoginDay = Account.Now / 86400 - 1;
			a.Notices.Add(new PlatformNotice { Title = "Event", Content = "Double gold" });
			// A notice with Frequency set is the one shown only on the day's first login.
			a.Notices.Add(new PlatformNotice { Title = "Daily", Content = "Once a day", Frequency = true, FrequencyTime = 24 });
		}
		StartLogin();
		DailyPresentPopup present = LobbyTests.Find<DailyPresentPopup>();
		Assert.Equal(1, PlayerInfo.Instance.MailBoxCount);
		lock (a) {
			Assert.Equal(GameData.kMsgDailyPresent, Assert.Single(a.Mails).Msg);
			Assert.Equal((int)Const.ItemCategory.kHeart, a.Mails[0].Category);
		}
		World.RunUntil(() => false, 30);
		Assert.False(PopupManager.Instance.m_uiNotice.gameObject.activeSelf);	// the present comes first, alone
		LobbyTests.Press(present, "Bt_Ok");

		Notice notice = PopupManager.Instance.m_uiNotice;
		foreach (string content in new[] { "Double gold", "Once a day" }) {
			LobbyTests.Until(() => notice.gameObject.activeSelf);
			Assert.Equal(content, notice.m_LbMessage.text);
			// Today's fruit waits until every notice is closed.
			Assert.Null(Object.FindObjectOfType(typeof(TodayFruitPopup)));
			LobbyTests.Press(notice, "Bt_Ok");
		}
		TodayFruitPopup fruit = LobbyTests.Find<TodayFruitPopup>();
		Assert.False(notice.gameObject.activeSelf);
		// The lobby doesn't wait for input while today's fruit is up; closing it sets LobbyWait.
		Assert.False(SceneManager.Instance.GetLobbyScene().LobbyWait);
		LobbyTests.Press(fruit, "Bt_Close");
		LobbyTests.Until(() => SceneManager.Instance.GetLobbyScene().LobbyWait);
		Assert.DoesNotContain("[Exception]", World.Log.ToString());
	}
}
