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
		Assert.Equal("strId=user1&level=3&guest=1", msg.GetAllParams());

		msg.PackingField(true, false);
		WWWForm form = (WWWForm)typeof(Post).GetField("m_form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(msg);
		string sent = Encoding.UTF8.GetString(form.data);
		Assert.StartsWith("a=", sent);
		Assert.Equal("strId=user1&level=3&guest=1", Encrypt.AESDec(WebUtility.UrlDecode(sent.Substring(2))));
	}
}
