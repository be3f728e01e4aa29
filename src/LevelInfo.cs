/// <summary>
/// Lazy singleton table of cumulative experience per level up to kLevelMax, with a progress percent
/// and a level-up check that read it.
/// </summary>
public class LevelInfo
{
	static LevelInfo m_Instance = null;

	public static LevelInfo Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new LevelInfo();
			return m_Instance;
		}
	}

	public static void Release()
	{
		m_Instance = null;
	}

	public readonly int kLevelMax = 50;

	// 레벨 n 에서 n+1 로 오르는 데 드는 경험치 : 100 * n (누적 경험치 기준)
	private int[] m_exp;

	private LevelInfo()
	{
		// Entries 0 and 1 stay 0, so m_exp[2]=100, m_exp[3]=300 and m_exp[4]=600.
		m_exp = new int[kLevelMax + 1];
		for (int level = 2; level <= kLevelMax; level++)
		{
			m_exp[level] = m_exp[level - 1] + 100 * (level - 1);
		}
	}

	// 이 레벨이 되는 누적 경험치
	public int GetExp(int level)
	{
		if (level <= 1)
			return 0;
		if (level > kLevelMax)
			level = kLevelMax;
		return m_exp[level];
	}

	public int GetExpPercent(int level, int exp)
	{
		if (level >= kLevelMax)
			return 100;

		int expLevel = GetExp(level);
		int expNext = GetExp(level + 1);
		if (exp <= expLevel)
			return 0;
		// Level 2 with 200 exp gives (200-100)*100/(300-100) = 50.
		return (exp - expLevel) * 100 / (expNext - expLevel);
	}

	public bool IsLevelUp(int level, int exp)
	{
		// Never true once level reaches kLevelMax.
		return level < kLevelMax && exp >= GetExp(level + 1);
	}
}
