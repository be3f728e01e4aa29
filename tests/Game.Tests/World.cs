using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// The one test helper: a fresh engine with the main scene as the Host loads it (and the prefabs as it serves them),
// the server stand-in on loopback, and frames run until a condition holds. The log the frames print is kept, so that
// a test can see the scripts' exceptions.
public static class World
{
	public static GameServer Server;
	public static StringWriter Log;

	public static void NewGame()
	{
		// The previous test's server is stopped before a new one starts, so only one runs at a
		// time.
		if (Server != null) Server.Stop();
		Server = GameServer.Start();
		Log = new StringWriter();
		// Each game starts an empty log, so a test sees only its own frames' output.
		Console.SetOut(Log);
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		PlayerInfo.Release();
		OptionInfo.Release();
		FriendInfo.Release();
		GameFriendsInfo.Release();
		ShopItemInfo.Release();
		LevelInfo.Release();
		GameResultInfo.Release();
		RushModeInfo.Release();
		// The object pools hold the old engine's objects; the tables that fill them load once a process.
		typeof(ObjectPoolManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(ResourceManager).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Friends).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);	// the platform's friend list
		typeof(GooglePlayGames.PlayGamesPlatform).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);	// the Google Play sign-in
		// The hooks are set before the first load so scene 1 loads through them.
		Engine.onLoadLevel = Scenes.Load;
		Engine.onLoadPrefab = Prefabs.Fill;
		Scenes.Load(1);
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (done()) return true;
			Engine.RunFrame();
		}
		// Checked once more after the last frame, so a condition met by that frame still counts.
		return done();
	}
}
