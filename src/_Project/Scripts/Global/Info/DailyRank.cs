public class DailyRank : UserInfo
{
	int m_rankId = -1;
	bool m_rewardExist;
	bool m_mySelf;

	// 순위별 보상 아이디 (DailyRankRewardInfo)
	public int RankId
	{
		get { return m_rankId; }
		set { m_rankId = value; }
	}

	// 이 사용자를 넘으면 받을 보상이 남아 있음
	public bool RewardExist
	{
		get { return m_rewardExist; }
		set { m_rewardExist = value; }
	}

	public bool MySelf
	{
		get { return m_mySelf; }
		set { m_mySelf = value; }
	}
}
