using UnityEngine;
using Xunit;

// The option popup's jobs, from the lobby's option button: sound and push (OptionInfo, LobbyScene.OnOffPush), logout
// and leaving the account (the platform's sign-out, logout.php, account_quit.php, back to the Splash), and another
// language (LanguagePopup, ExLocalization) that restarts the game; against the server stand-in.
public class OptionTests
{
	static OptionPopup OpenOptions()
	{
		return LobbyTests.Open<OptionPopup>(LobbyTests.Find<LobbyMain>(), "Bt_Option");
	}

	// Sound off and push off (each button shows the setting as it is: "on" turns it off): on closing, the sound is
	// saved for the next start and the lobby's music goes silent; push off is sent to the server.
	[Fact]
	public void SoundOffIsSavedAndPushOffIsSentToTheServer()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => a = x);
		OptionPopup popup = OpenOptions();
		LobbyTests.Press(popup, "btn_bgmvolume_on");
		LobbyTests.Press(popup, "btn_eventvolume_on");
		LobbyTests.Press(popup, "btn_push_on");
		LobbyTests.Press(popup, "btn_close");
		// The volume is applied only on closing, some frames later, so the test waits for it
		// instead of asserting at once.
		LobbyTests.Until(() => SceneManager.Instance.GetLobbyScene().audio.volume == 0f);
		// Push off reaches the account only through a request, so the account is polled under its
		// lock until it changes.
		LobbyTests.Until(() => { lock (a) return !a.Push; });
		Assert.False(OptionInfo.Instance.Push);
		OptionInfo.Release();	// as the Splash does: the next start reads what was saved
		Assert.False(OptionInfo.Instance.BGMVolumeOn);
		Assert.False(OptionInfo.Instance.EventVolumeOn);
		Assert.False(OptionInfo.Instance.Push);
	}

	// Logout: logout.php ends the session on the server and the game starts again from the Splash.
	[Fact]
	public void LogoutEndsTheSessionAndGoesBackToTheSplash()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => a = x);
		// Entering the lobby opens a session, so a null one afterwards is logout.php's doing.
		lock (a)
			Assert.NotNull(a.Session);

		LobbyTests.Press(OpenOptions(), "btn_logout");
		LobbyTests.Find<Splash>();
		// The lobby scene is destroyed, not just covered by the Splash.
		Assert.Null(Object.FindObjectOfType(typeof(LobbyScene)));
		lock (a)
			Assert.Null(a.Session);
	}

	// Leaving the account: after "yes" to the warning, account_quit.php removes the account on the server and the game
	// starts again from the Splash.
	[Fact]
	public void QuittingRemovesTheAccountOnTheServerAndGoesBackToTheSplash()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => a = x);

		LobbyTests.Press(OpenOptions(), "btn_unregister");
		// Nothing is sent until the warning gets "yes".
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_Yes");
		LobbyTests.Find<Splash>();
		Assert.Null(Object.FindObjectOfType(typeof(LobbyScene)));
		lock (a) {
			Assert.False(a.Registered);
			Assert.Equal(string.Empty, a.UserKey);
		}
	}

	// Japanese in the language popup: on closing, the game starts again from the Splash and, back in the lobby, its
	// strings come from StringInfo_Jpn.xml.
	[Fact]
	public void ChoosingAnotherLanguageRestartsTheGameInThatLanguage()
	{
		LobbyTests.EnterLobby();
		LanguagePopup popup = LobbyTests.Open<LanguagePopup>(OpenOptions(), "btn_language");
		LobbyTests.Press(popup, "btn_jpn_off");
		LobbyTests.Press(popup, "btn_close");
		LobbyTests.Find<Splash>();

		// A full restart and login runs many frames. The log explains a time-out.
		Assert.True(World.RunUntil(() => SceneManager.Instance != null && SceneManager.Instance.IsLobbyScene() && SceneManager.Instance.GetLobbyScene().LobbyWait), World.Log.ToString());
		Assert.Equal(ExLocalization.Language.kJapan, ExLocalization.Instance.CurrentLanguage);
		Assert.Equal("日本語", OpenOptions().m_uiLanguage.text);	// language_japan in StringInfo_Jpn.xml
	}
}
