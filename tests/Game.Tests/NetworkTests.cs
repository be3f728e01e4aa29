/*
 * Checks that a Post packs its query string into one encrypted form field, and that a request
 * failing while the server is stopped leaves later requests working.
 */
using System.Net;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetworkTests
{
	[Fact]
	public void PostPacksItsFieldsIntoOneEncryptedFieldTheServerCanRead()
	{
		Post msg = new Post("req_login.php");
		msg.AddField("strId", "user1");
		msg.AddField("level", 3);
		msg.AddField("guest", true);
		// The boolean is sent as 1.
		Assert.Equal("strId=user1&level=3&guest=1", msg.GetAllParams());

		msg.PackingField(true, false);
		// The form is private, so reflection reads it.
		WWWForm form = (WWWForm)typeof(Post).GetField("m_form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(msg);
		string sent = Encoding.UTF8.GetString(form.data);
		Assert.StartsWith("a=", sent);
		// Dropping the two characters of "a=", then URL-decoding and decrypting, gives back the
		// plain query string.
		Assert.Equal("strId=user1&level=3&guest=1", Encrypt.AESDec(WebUtility.UrlDecode(sent.Substring(2))));
	}

	// The server out of reach for a moment: the ranking's request (bzip2) ends in the error notice, and once the server
	// is back the next request goes through.
	[Fact]
	public void ARequestThatFailsWhileTheServerIsDownLeavesTheNextOnesWorking()
	{
		Account a = null;
		LobbyScene lobby = LobbyTests.EnterLobby(x => a = x);
		World.Server.Stop();
		lobby.ReloadUserFriend();
		// IsWaiting goes false once the failed request has ended.
		LobbyTests.Until(() => !NetworkManager.Instance.IsWaiting);
		Assert.Equal(ResourceManager.Instance.GetString("err_errormsg_404"), PopupManager.Instance.m_uiNotice.m_LbMessage.text);

		World.Server = GameServer.Start();
		lock (a) {
			a.RankGamePoint = 900;
			World.Server.Account = a;
		}
		lobby.ReloadUserFriend();
		LobbyTests.Until(() => FriendInfo.Instance.GetMyUserFriend().RankGamePoint == 900);
	}
}
