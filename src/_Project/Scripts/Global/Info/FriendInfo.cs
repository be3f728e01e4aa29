/*
 * Lazy singleton that keeps two friend lists keyed by Userkey. AddFriend puts kFriend and
 * kNoneFriend users into the ranking list, where the player's own entry is also looked up, and
 * every other status into the guest list. SortByGamePointAtDesc orders the ranking list, and
 * GetMyRank and UpdateMyRank work on the player's own entry. InitRankingList sets each
 * CreateFriendProb to kCreateFriendProbDefault, and SetRescuedFriend halves it for each rescued
 * key. ResetLeftTime keeps the reset time together with the moment it was set.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendInfo
{
	// 게임 중 구출할 친구로 뽑힐 기본 확률 가중치
	const int kCreateFriendProbDefault = 100;

	static FriendInfo m_Instance = null;

	public static FriendInfo Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new FriendInfo();
			return m_Instance;
		}
	}

	public static void Release()
	{
		m_Instance = null;
	}

	// 친구 (나 포함) 랭킹 목록
	List<UserFriend> m_userFriendList = new List<UserFriend>();
	// 게스트, 요청중, 삭제된 친구
	List<UserFriend> m_guestFriendList = new List<UserFriend>();

	int m_resetTime = 0;
	int m_resetTimeSetTime = 0;

	private FriendInfo()
	{
	}

	public List<UserFriend> UserFriendList
	{
		get { return m_userFriendList; }
	}

	public List<UserFriend> GuestFriendList
	{
		get { return m_guestFriendList; }
	}

	// 주간 랭킹 초기화까지 남은 시간(초)
	public int ResetLeftTime
	{
		get { return Help.GetRemainUnixTime(m_resetTime, m_resetTimeSetTime); }
		set
		{
			m_resetTimeSetTime = Help.GetUnixTimeNow();
			m_resetTime = value;
		}
	}

	// 랭킹이 초기화되었으면 다시 받아야 함
	public bool IsNeedToReloadUserData
	{
		// False until ResetLeftTime has been set to a positive value; after that, true once the
		// remaining time reaches zero.
		get { return m_resetTime > 0 && ResetLeftTime <= 0; }
	}

	public void Clear()
	{
		m_userFriendList.Clear();
		m_guestFriendList.Clear();
	}

	public void AddFriend(UserFriend userFriend)
	{
		if (userFriend == null)
			return;

		List<UserFriend> list = m_guestFriendList;
		if (userFriend.Status == FriendStatus.kFriend || userFriend.Status == FriendStatus.kNoneFriend)
			list = m_userFriendList;

		// Only the target list is searched, so an entry with the same Userkey in the other list is
		// kept.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Userkey == userFriend.Userkey)
			{
				// A matching Userkey replaces the stored object and keeps its position in the
				// list.
				list[i] = userFriend;
				return;
			}
		}
		list.Add(userFriend);
	}

	public void RemoveUserFriend(string userKey)
	{
		// Removes every match from the ranking list only; guest entries are untouched.
		m_userFriendList.RemoveAll(friend => friend.Userkey == userKey);
	}

	/// <summary>
	/// Linear search that returns the first match, or null.
	/// </summary>
	static UserFriend Find(List<UserFriend> list, string userKey)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Userkey == userKey)
				return list[i];
		}
		return null;
	}

	public UserFriend GetUserFriend(string userKey)
	{
		return Find(m_userFriendList, userKey);
	}

	public UserFriend GetGuestFriend(string userKey)
	{
		return Find(m_guestFriendList, userKey);
	}

	public UserFriend GetFriend(string userKey)
	{
		UserFriend friend = Find(m_userFriendList, userKey);
		// The ranking list is searched first, so a key that is in both lists returns the ranking
		// entry.
		if (friend == null)
			friend = Find(m_guestFriendList, userKey);
		return friend;
	}

	public UserFriend GetMyUserFriend()
	{
		// Null until the player's own entry has been added with a kFriend or kNoneFriend status.
		return Find(m_userFriendList, NetworkManager.Instance.Userkey);
	}

	public UserFriend GetFriendByNickName(string nickname)
	{
		for (int i = 0; i < m_userFriendList.Count; i++)
		{
			// Only the ranking list is searched, and the first matching nickname wins.
			if (m_userFriendList[i].Nickname == nickname)
				return m_userFriendList[i];
		}
		return null;
	}

	// 게임에서 삭제한 친구
	public UserFriend FindDelFriend(string userKey)
	{
		UserFriend friend = Find(m_guestFriendList, userKey);
		if (friend != null && friend.Status == FriendStatus.kDeleteFriend)
			return friend;
		return null;
	}

	// 나를 뺀 친구 수
	public int GetFriendCount()
	{
		int count = 0;
		for (int i = 0; i < m_userFriendList.Count; i++)
		{
			if (m_userFriendList[i].Userkey != NetworkManager.Instance.Userkey)
				count++;
		}
		return count;
	}

	// 1부터 시작하는 내 순위, 목록에 없으면 0
	public int GetMyRank()
	{
		// The result depends on the current order, so sort first: third place after
		// SortByGamePointAtDesc returns 3.
		for (int i = 0; i < m_userFriendList.Count; i++)
		{
			if (m_userFriendList[i].Userkey == NetworkManager.Instance.Userkey)
				return i + 1;
		}
		return 0;
	}

	public int GetMyRankGamePoint()
	{
		UserFriend me = GetMyUserFriend();
		if (me == null)
			return 0;
		return me.RankGamePoint;
	}

	// 최고 기록이면 갱신
	public bool UpdateMyRank(int gamePoint, int distance)
	{
		UserFriend me = GetMyUserFriend();
		// A strictly higher score is needed, so an equal score keeps the old distance. The list is
		// not re-sorted here.
		if (me == null || gamePoint <= me.RankGamePoint)
			return false;

		me.RankGamePoint = gamePoint;
		me.Distance = distance;
		return true;
	}

	public void InitRankingList()
	{
		SortByGamePointAtDesc();

		for (int i = 0; i < m_userFriendList.Count; i++)
		{
			m_userFriendList[i].CreateFriendProb = kCreateFriendProbDefault;
		}
		for (int i = 0; i < m_guestFriendList.Count; i++)
		{
			m_guestFriendList[i].CreateFriendProb = kCreateFriendProbDefault;
		}
	}

	// 이번 게임에서 구출한 친구는 다음 게임에 덜 나오게 한다
	public void SetRescuedFriend(List<string> userKeyList)
	{
		for (int i = 0; i < userKeyList.Count; i++)
		{
			UserFriend friend = GetFriend(userKeyList[i]);
			if (friend != null)
				friend.CreateFriendProb = friend.CreateFriendProb / 2;
		}
	}

	public void SortByGamePointAtDesc()
	{
		m_userFriendList.Sort(delegate(UserFriend a, UserFriend b)
		{
			// Higher points come first; on equal points the longer Distance wins, so 500/80 ranks
			// above 500/60.
			if (a.RankGamePoint != b.RankGamePoint)
				return b.RankGamePoint.CompareTo(a.RankGamePoint);
			return b.Distance.CompareTo(a.Distance);
		});
	}

	public void SortRankingListByCreateFriendProb()
	{
		m_userFriendList.Sort(delegate(UserFriend a, UserFriend b)
		{
			// Highest rescue weight first.
			return b.CreateFriendProb.CompareTo(a.CreateFriendProb);
		});
	}

	// 최근에 과일을 보내준 친구 먼저
	public void SortByReceivedFruit()
	{
		m_userFriendList.Sort(delegate(UserFriend a, UserFriend b)
		{
			// Largest ReceivedFruitTime first.
			return b.ReceivedFruitTime.CompareTo(a.ReceivedFruitTime);
		});
	}

	// 이 과일이 오늘의 과일인 친구
	public List<UserFriend> GetUserFriendSendFruit(int fruitId)
	{
		List<UserFriend> result = new List<UserFriend>();
		for (int i = 0; i < m_userFriendList.Count; i++)
		{
			UserFriend friend = m_userFriendList[i];
			// The player's own entry is excluded even if its TodayFruit matches.
			if (friend.Userkey != NetworkManager.Instance.Userkey && friend.TodayFruit == fruitId)
				result.Add(friend);
		}
		return result;
	}
}
