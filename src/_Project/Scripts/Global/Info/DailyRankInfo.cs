/*
 * Lazy singleton that holds the daily ranking entries. Entries are added with AddDailyRank and
 * ordered by SortByGamePointAtDesc, and GetMyRank reads the position in whatever order the list
 * has at that moment. UpdateFriendStatus copies friend status from FriendInfo. Init stores the
 * reset time together with the moment it was received, for ResetLeftTime.
 */
using System.Collections.Generic;

public class DailyRankInfo
{
	static DailyRankInfo m_Instance = null;

	public static DailyRankInfo Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new DailyRankInfo();
			return m_Instance;
		}
	}

	List<DailyRank> m_dailyRankList = new List<DailyRank>();

	int m_resetTime = 0;
	int m_resetTimeSetTime = 0;

	private DailyRankInfo()
	{
	}

	public List<DailyRank> DailyRankList
	{
		get { return m_dailyRankList; }
	}

	// 일일 랭킹 초기화까지 남은 시간(초)
	public int ResetLeftTime
	{
		get { return Help.GetRemainUnixTime(m_resetTime, m_resetTimeSetTime); }
	}

	public void Reset()
	{
		m_dailyRankList.Clear();
		m_resetTime = 0;
		m_resetTimeSetTime = 0;
	}

	public void Init(int resetTime)
	{
		// The arrival time is stored next to resetTime, and ResetLeftTime passes both to
		// Help.GetRemainUnixTime.
		m_resetTimeSetTime = Help.GetUnixTimeNow();
		m_resetTime = resetTime;
	}

	public void AddDailyRank(DailyRank dailyRank)
	{
		m_dailyRankList.Add(dailyRank);
	}

	// 친구 목록에 있는 사용자의 친구 상태를 반영
	public void UpdateFriendStatus()
	{
		for (int i = 0; i < m_dailyRankList.Count; i++)
		{
			DailyRank dailyRank = m_dailyRankList[i];
			if (dailyRank.MySelf)
				continue;

			UserFriend friend = FriendInfo.Instance.GetFriend(dailyRank.Userkey);
			if (friend != null)
			{
				dailyRank.Status = friend.Status;
				dailyRank.RequestFriendAlready = friend.RequestFriendAlready;
			}
			else
			{
				// Users found in neither FriendInfo list become kNoneFriend, and their
				// RequestFriendAlready keeps its old value. If FriendInfo is empty, every entry
				// except the player's own becomes kNoneFriend.
				dailyRank.Status = FriendStatus.kNoneFriend;
			}
		}
	}

	public void SetMyGamePoint(int gamePoint)
	{
		for (int i = 0; i < m_dailyRankList.Count; i++)
		{
			DailyRank dailyRank = m_dailyRankList[i];
			// This only raises the player's score and does not re-sort, so call
			// SortByGamePointAtDesc afterwards for GetMyRank to reflect it.
			if (dailyRank.MySelf && gamePoint > dailyRank.RankGamePoint)
				dailyRank.RankGamePoint = gamePoint;
		}
	}

	public void SortByGamePointAtDesc()
	{
		m_dailyRankList.Sort(delegate(DailyRank a, DailyRank b)
		{
			// Higher RankGamePoint comes first. List.Sort is unstable, so entries with equal
			// scores may swap places.
			return b.RankGamePoint.CompareTo(a.RankGamePoint);
		});
	}

	// 1부터 시작하는 내 순위, 목록에 없으면 0
	public int GetMyRank()
	{
		for (int i = 0; i < m_dailyRankList.Count; i++)
		{
			if (m_dailyRankList[i].MySelf)
				return i + 1;
		}
		return 0;
	}

	public string GetUserId(int rankId)
	{
		for (int i = 0; i < m_dailyRankList.Count; i++)
		{
			// Returns the Nickname of the first entry with this RankId, or an empty string.
			if (m_dailyRankList[i].RankId == rankId)
				return m_dailyRankList[i].Nickname;
		}
		return string.Empty;
	}
}
