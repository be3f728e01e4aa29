using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// The one test helper: a fresh engine with the main scene as the Host loads it, the server stand-in on loopback,
// components added the way a scene holds them (blank objects in their inspector fields), and frames run until a
// condition holds. The log the frames print is kept, so that a test can see the scripts' exceptions.
public static class World
{
	public static GameServer Server;
	public static StringWriter Log;

	public static void NewGame()
	{
		if (Server != null) Server.Stop();
		Server = GameServer.Start();
		Log = new StringWriter();
		Console.SetOut(Log);
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		PlayerInfo.Release();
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
		Engine.onLoadLevel = Scenes.Load;
		Engine.onLoadPrefab = Prefabs.Fill;
		Scenes.Load(1);
	}

	// Adds T on a new object; setup runs after its inspector fields are filled and before Awake.
	public static T Add<T>(Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		Scenes.FillBlanks(c);
		if (setup != null) setup(c);
		go.SetActive(true);
		return c;
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (done()) return true;
			Engine.RunFrame();
		}
		return done();
	}
}
