/*
 * Lazily created plain singleton holding the current scene objects, registered managers and the
 * session string. Reset clears most scene references but keeps Pet, the session string and
 * SimulatePlay.
 */
using UnityEngine;

public class GameGlobalManager {

	public GameScene GameScene = null;
	public Player Player = null;
	public Pet Pet = null;
	public Friend Friend = null;
	public FriendBox FriendBox = null;
	public DropItemManager DropItemManager = null;
	public EnemyManager EnemyManager = null;
	public SkillManager SkillManager = null;
	public SoundManager SoundManager = null;
	public string m_sessionIdent = null;

	public bool SimulatePlay = false;


	/// 인스턴스
	private static GameGlobalManager m_Instance = null;
	
	
	/// <summary>
	/// Created on first access; no scene object is needed.
	/// </summary>
	public static GameGlobalManager Instance	// 프로퍼티
	{
		get	
		{
			if(m_Instance == null)
			{
				m_Instance = new GameGlobalManager ();
			}
			
			return m_Instance;
		}
	}

	// 게임 시작시 초기화 할 코드
	public void Reset() {
		// Drops references to the previous game's objects so that new ones can register.
		GameScene = null;
		this.Player = null;
		this.Friend = null;
		this.FriendBox = null;
		this.DropItemManager = null;
		this.EnemyManager = null;
		this.SkillManager = null;
		this.SoundManager = null;
	}

	public void SetSessionCookie(string s)
	{
		m_sessionIdent = s;
	}
	
	public string GetSessionCookie()
	{
		return m_sessionIdent;
	}
}
