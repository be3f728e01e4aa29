// Stand-in for Google Play Games (the game's build of the plug-in, with its own CompleteAchivement,
// GetCheckCompleteAchivement, SetScore...): a sign-in service with no Google here. The player is signed in
// once the scripts' own Authenticate call has run; achievements and leaderboard scores are kept in memory, and
// showing them prints them to the log.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform sInstance = null;

		private bool mAuthenticated = false;
		private string mUserId = "0";
		private long mScore = 0;
		private Dictionary<string, Achievement> mAchievements = new Dictionary<string, Achievement>();
		private Dictionary<string, long> mScores = new Dictionary<string, long>();

		// The plug-in's Java side of Google's event quests, which PlayGameEventQuestManager takes by its class name.
		static PlayGamesPlatform()
		{
			AndroidJavaClass.plugins[".GoogleplayEventQuest"] = () => new EventQuestBridge();
		}

		public static bool DebugLogEnabled
		{
			get { return Logger.DebugLogEnabled; }
			set { Logger.DebugLogEnabled = value; }
		}

		public static PlayGamesPlatform Instance
		{
			get {
				if (sInstance == null) sInstance = new PlayGamesPlatform();
				return sInstance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Logger.d("Activating PlayGamesPlatform.");
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			mAuthenticated = true;
			mUserId = "local_player";
			Logger.d("Authenticated as " + mUserId);
			callback(true);
		}

		public bool IsAuthenticated()
		{
			return mAuthenticated;
		}

		public string GetUserId()
		{
			return mUserId;
		}

		// The service's achievement and leaderboard lists: here they are the ones kept in memory.
		public void CreateAchievement()
		{
			Logger.d("Achievements: " + mAchievements.Count);
		}

		public void CreateLeaderboard()
		{
			Logger.d("Leaderboards: " + mScores.Count);
		}

		public void CompleteAchivement(string achievementId, double progress, Action<bool> callback)
		{
			if (!mAuthenticated) {
				callback(false);
				return;
			}
			Achievement a;
			if (!mAchievements.TryGetValue(achievementId, out a)) {
				a = new Achievement();
				a.Id = achievementId;
				mAchievements[achievementId] = a;
			}
			a.Progress = Math.Max(a.Progress, progress);
			callback(true);
		}

		public bool GetCheckCompleteAchivement(string achievementId)
		{
			Achievement a;
			return mAchievements.TryGetValue(achievementId, out a) && a.IsUnlocked;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!mAuthenticated) {
				callback(false);
				return;
			}
			long best;
			if (!mScores.TryGetValue(board, out best) || score > best) mScores[board] = score;
			callback(true);
		}

		public void LoadScore(string board, string userId, Action<long> callback)
		{
			long score;
			mScores.TryGetValue(board, out score);
			callback(score);
		}

		// The local player's score as the scripts last learned it.
		public void SetScore(long score)
		{
			mScore = score;
		}

		public void ShowAchievementsUI()
		{
			UnityEngine.Debug.Log("[Play Games] achievements shown: " + mAchievements.Count);
			foreach (Achievement a in mAchievements.Values) UnityEngine.Debug.Log("Achievement " + a.Id + ": " + a.Progress + "%");
		}

		public void ShowLeaderboardUI()
		{
			UnityEngine.Debug.Log("[Play Games] leaderboards shown: " + mScores.Count);
			foreach (KeyValuePair<string, long> s in mScores) UnityEngine.Debug.Log("Leaderboard " + s.Key + ": " + s.Value);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public string Id;
		public double Progress;

		public bool IsUnlocked
		{
			get { return Progress >= 100.0; }
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public class Logger
	{
		public static bool DebugLogEnabled = false;

		public static void d(string msg)
		{
			if (DebugLogEnabled) UnityEngine.Debug.Log(" [Play Games Plugin] " + msg);
		}
	}
}

namespace PgEventEnums
{
	public enum QuestState { kUpcoming = 1, kOpen, kAccepted, kCompleted, kExpired, kFailed }
}

namespace GooglePlayGames
{
	// Signed in with the player; no quest is offered, so loading and showing them give nothing but a line in the log.
	class EventQuestBridge : AndroidJavaObject
	{
		protected override object Answer(string methodName, object[] args)
		{
			if (methodName == "isSignedIn") return PlayGamesPlatform.Instance.IsAuthenticated();
			UnityEngine.Debug.Log("[Play Games] quest bridge " + methodName + ": no quest");
			return null;
		}
	}
}
