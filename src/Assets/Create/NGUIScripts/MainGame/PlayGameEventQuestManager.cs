/*
 * Wraps a Java-side event and quest helper, found through the app's package name, behind a scene
 * singleton. Requests go into Java through m_javaObject, and results come back through public
 * methods. OnCompleteAuthenicate and OnFailAuthenicate run the stored one-shot delegates,
 * onCompleteLoadQuests records accepted quest ids, and OnLeaderboardScore parses a score.
 * ShowQuests, SubmitEvent and LoadScore do nothing when signed out, and LoadQuests then forgets
 * its accepted quests.
 */
using UnityEngine;
using PgEventEnums;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections.Generic;
using System;

 public class PlayGameEventQuestManager : MonoBehaviour 
{
	public delegate void onEventComplete();
	public onEventComplete OnComplete = null;

	private onEventFail OnFail = null;
	public delegate void onEventFail();
	
	public  bool refresh = false;

	private AndroidJavaObject m_javaObject;

	private static PlayGameEventQuestManager m_instance = null;
    private Dictionary<string, int> m_acceptQuests = new Dictionary<string, int>();
	/// <summary>
	/// Uses an instance already in the scene, or creates a GameObject carrying one. Its Awake then
	/// needs the Java class and throws if getInstance returns null.
	/// </summary>
	public static PlayGameEventQuestManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(PlayGameEventQuestManager)) as PlayGameEventQuestManager;
				if (m_instance == null)
				{
					GameObject obj = new GameObject("PlayGameEventQuestManager");
					m_instance = obj.AddComponent<PlayGameEventQuestManager>();
				}
			}
			
			return m_instance as PlayGameEventQuestManager;
		}
	}
	
	void Awake()
	{
		if (m_instance == null)
			m_instance = this;

		string packageName = NetworkManager.Instance.GetPackageName();
		string javaClassName = packageName + ".GoogleplayEventQuest";
		AndroidJavaClass ajClass = new AndroidJavaClass(javaClassName);
		m_javaObject = ajClass.CallStatic<AndroidJavaObject>("getInstance");
			
		if (m_javaObject == null) 
		{
			throw new System.Exception("[Authorization]Do not instance!!!");
		}
	}

	void OnDestroy()
	{
		// Only the registered instance clears the singleton, so destroying a duplicate leaves it
		// in place.
		if (m_instance == this)
		{
			m_instance = null;
			m_acceptQuests.Clear();
			m_acceptQuests = null;
		}
	}

    public bool CheckAcceptQuest(string questId)
    {
        return m_acceptQuests.ContainsKey(questId);
    }
	
	public bool IsAuthenticate()
	{
		return m_javaObject.Call<bool>("isSignedIn");
	}

	/// <summary>
	/// Each call replaces the earlier callbacks. Whichever one runs is cleared afterwards, and the
	/// other one stays set.
	/// </summary>
	public void Authenticate( onEventComplete complete , onEventFail fail )
	{
		OnComplete = complete;
		OnFail = fail ;
		m_javaObject.Call("Authenticate");
	}

	public void OnCompleteAuthenicate()
	{
		if( OnComplete != null )
		{
			OnComplete() ;
			OnComplete = null;
		}
	}

	public void OnFailAuthenicate()
	{
		if( OnFail != null )
		{
			OnFail();
			OnFail = null;
		}
	}
	
	public void ShowQuests()
	{
		if( IsAuthenticate() == false )
			return ;
		
		m_javaObject.Call("showQuests");
	}

	//로비 단계에서 덜 불러질경우 작동 안할수도 있어 구글 Sign In 할때 마다 부르도록 설정
	public void LoadQuests()
	{
		if( IsAuthenticate() == false )
		{
			m_acceptQuests.Clear();
			return ;
		}
		
		// Java is asked again only after refresh has been set, such as by opening the service menu
		// or a quest sign-in; otherwise the known accepted quests are kept.
		if( refresh )
		{
			refresh = false;
			m_javaObject.Call ("loadQuests");
		}
	}

	public void SubmitEvent(string eventId, int incrementCount)
	{
		if( IsAuthenticate() == false )
			return ;
		
		m_javaObject.Call ("submitEvent", eventId, incrementCount);
		
	}
	
	public void onCompleteQuestReward(string reward)
	{
	}

	public void onCompleteLoadQuests(string questId)
	{
		// Duplicate ids are ignored; the set is emptied only when LoadQuests finds the player
		// signed out.
		if( !m_acceptQuests.ContainsKey(questId) )
		{
			m_acceptQuests.Add( questId , (int)QuestState.kAccepted );
		}
	}

	public void LoadScore(string leaderboardId)
	{
		if( IsAuthenticate() == false )
			return ;
		
		m_javaObject.Call("loadPlayerScore", leaderboardId);
	}

	public void OnLeaderboardScore(string score)
	{
		long handicappedScore = 0;

		// Empty text counts as 0; any other text must parse as a long, so "1200" gives 1200.
		if( score.Length == 0 )
		{
			handicappedScore = 0;
		}
		else
		{
			handicappedScore = long.Parse(score);
		}

		PlayGamesPlatform.Instance.SetScore(handicappedScore);
	}
}
