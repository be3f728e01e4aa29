using UnityEngine;
using Xunit;

// The start: scene 0 as the Host loads it, whose Splash moves on to scene 1, where the main scene's managers run and
// the login screen the host serves goes on, for a device the server doesn't know, to the nickname popup.
public class HostTests
{
	[Fact]
	public void SplashLoadsTheMainSceneWithItsManagers()
	{
		World.NewGame();
		Application.LoadLevel(0);	// from the main scene World gives back to scene 0, as the engine starts
		Engine.RunFrame();
		Assert.NotNull(Object.FindObjectOfType(typeof(Splash)));
		// Scene 0 holds only the Splash: the managers don't exist until scene 1 is loaded.
		Assert.True(SceneManager.Instance == null);

		Assert.True(World.RunUntil(() => SceneManager.Instance != null, 300), World.Log.ToString());
		Assert.Null(Object.FindObjectOfType(typeof(Splash)));
		Assert.Equal(NetworkManager.GameServerType.kLocalTestServer, NetworkManager.Instance.ServerType);
		Assert.True(PopupManager.Instance != null && DradevoManager.Instance != null);
		// One more frame, so that the main scene's first update has put SceneManager in the login
		// scene.
		Engine.RunFrame();
		Assert.True(SceneManager.Instance.IsScene(Const.SceneType.kLoginScene));
		Assert.True(World.RunUntil(() => PopupManager.Instance.m_uiNickname.gameObject.activeSelf, 300), World.Log.ToString());
	}
}
