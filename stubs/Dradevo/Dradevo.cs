// Stand-in for the publisher's platform SDK (Dradevo): DradevoPlugin (device id, language, market, game code,
// the zone look-up) and its sign-in SDK (Authorization, Profile, Friends). No platform account exists here:
// login succeeds as a guest account whose user key is derived from the device id; profile and friends are plain
// and kept in memory. The zone look-up asks the address set by DRADEVO_ZONE_URL, never the one the game names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

// The platform's error codes; the scripts use their names as string-table keys.
public enum DradevoErrorCode
{
	ERR_APPLICATION = -1,
	ERR_UNREGISTERED_USER = -700,
	ERR_QUIT_USER = -701,
	ERR_DIFFERENT_PARTICPATION_TYPE = -702,
	ERR_FRIEND_COUNT_OVER = -801,
	ERR_FRIEND_OTHER_COUNT_OVER = -802,
	ERR_FRIEND_REQ_OVER = -803,
	ERR_FRIEND_OTHER_REQ_OVER = -804,
}

public enum SessionState { CLOSED, OPENED }

public class DradevoPlugin : MonoBehaviour
{
	private const string kDefaultZoneURL = "http://localhost/branch/getzone";

	private static DradevoPlugin m_instance = null;

	private string m_deviceId = null;
	private Enum m_market;
	private string m_gameURL = string.Empty;
	private string m_sysURL = string.Empty;
	private string m_cdnURL = string.Empty;

	public static DradevoPlugin Instance
	{
		get {
			if (m_instance == null) {
				GameObject go = new GameObject("DradevoPlugin");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<DradevoPlugin>();
			}
			return m_instance;
		}
	}

	// The code the publisher gave this game.
	public string GameCode
	{
		get { return "animal"; }
	}

	// The zone's answer: the game server, the platform (sys) server and the cdn.
	public string GameURL { get { return m_gameURL; } }
	public string SysURL { get { return m_sysURL; } }
	public string CdnURL { get { return m_cdnURL; } }

	// Makes the device's identity: a device id kept like the device's own.
	public void Create()
	{
		GetDeviceID();
	}

	// The log level and market are the game's own enums (LogLevel, MarketCode).
	public void Init(string zoneUrl, Enum logLevel, Enum market)
	{
		m_market = market;
		Debug.Log("[Dradevo] Init market:" + market + " log:" + logLevel);
	}

	public string GetDeviceID()
	{
		if (m_deviceId == null) {
			if (!PlayerPrefs.HasKey("DradevoDeviceID")) {
				PlayerPrefs.SetString("DradevoDeviceID", Guid.NewGuid().ToString("N"));
				PlayerPrefs.Save();
			}
			m_deviceId = PlayerPrefs.GetString("DradevoDeviceID");
		}
		return m_deviceId;
	}

	public string GetLang()
	{
		switch (Application.systemLanguage) {
		case SystemLanguage.Korean: return "ko";
		case SystemLanguage.Japanese: return "ja";
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified: return "zh";
		}
		return "en";
	}

	// The mobile country code of the SIM: this device has none.
	public string GetMCC()
	{
		return string.Empty;
	}

	// zoneUrl is the address the game names; the zone look-up of this machine is a setting.
	public void RequestGlobalServerInfo(string zoneUrl)
	{
		string url = Environment.GetEnvironmentVariable("DRADEVO_ZONE_URL");
		StartCoroutine(RequestZone(string.IsNullOrEmpty(url) ? kDefaultZoneURL : url));
	}

	// Answer: {"status":1,"result":{"game":...,"sys":...,"cdn":...}}. On success the SDK calls the
	// game's ConnectDradevoLogin.
	private IEnumerator RequestZone(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (www.error != null) {
			Debug.LogError("[Dradevo] zone: " + www.error);
			yield break;
		}
		using (JsonDocument doc = JsonDocument.Parse(www.text)) {
			JsonElement root = doc.RootElement;
			if (root.GetProperty("status").ToString() != "1") {
				Debug.LogError("[Dradevo] zone: " + www.text);
				yield break;
			}
			JsonElement result = root.GetProperty("result");
			m_gameURL = result.GetProperty("game").GetString();
			m_sysURL = result.GetProperty("sys").GetString();
			m_cdnURL = result.GetProperty("cdn").GetString();
		}
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject))) {
			go.SendMessage("ConnectDradevoLogin", SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class Authorization
{
	private static Authorization m_instance = null;

	private SessionState m_state = SessionState.CLOSED;

	public static Authorization Instance
	{
		get {
			if (m_instance == null) m_instance = new Authorization();
			return m_instance;
		}
	}

	// A guest account of this device.
	public void Login(Action<SessionState> onSuccess, Action<SessionState, int, string> onFail)
	{
		string deviceId = DradevoPlugin.Instance.GetDeviceID();
		LocalUser user = new LocalUser();
		user.userKey = Convert.ToInt64(deviceId.Substring(0, 7), 16);
		Profile.Instance.LocalUser = user;
		m_state = SessionState.OPENED;
		onSuccess(m_state);
	}

	public void Logout(Action<SessionState> onSuccess, Action<SessionState, int, string> onFail)
	{
		m_state = SessionState.CLOSED;
		onSuccess(m_state);
	}
}

public class LocalUser
{
	public long userKey;
	public string nickName = string.Empty;
	public string profileImage = string.Empty;
}

public class Service
{
	public string serviceId;
}

public class Profile
{
	private static Profile m_instance = null;

	public LocalUser LocalUser = new LocalUser();
	public List<Service> Services = new List<Service>();

	public static Profile Instance
	{
		get {
			if (m_instance == null) m_instance = new Profile();
			return m_instance;
		}
	}

	public void RequestProfile(Action onSuccess, Action<int, string> onFail)
	{
		onSuccess();
	}
}

public class GameFriend
{
	public int userKey;
}

public class Friends
{
	private static Friends m_instance = null;

	private List<int> m_friends = new List<int>();	// the platform's friend list of this account
	public List<GameFriend> BufferGameFriends = new List<GameFriend>();

	public static Friends Instance
	{
		get {
			if (m_instance == null) m_instance = new Friends();
			return m_instance;
		}
	}

	public void RequestFriends(Action onSuccess, Action<int, string> onFail)
	{
		BufferGameFriends.Clear();
		foreach (int key in m_friends) {
			GameFriend f = new GameFriend();
			f.userKey = key;
			BufferGameFriends.Add(f);
		}
		onSuccess();
	}

	public void RequestAddFriend(int userKey, Action onSuccess, Action<int, string> onFail)
	{
		if (!m_friends.Contains(userKey)) m_friends.Add(userKey);
		onSuccess();
	}

	public bool FindRemoveBufferGameFriend(long userKey)
	{
		return BufferGameFriends.RemoveAll(f => f.userKey == userKey) > 0;
	}
}
