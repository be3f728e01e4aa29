/*
 * Chooses enemy formations and fills them with enemy names for each spawn wave. Start builds fixed
 * grids of slot types, and m_enemyPatternIndex marks the group boundaries that
 * GetEnemyPatternRandom uses to pick a pattern for the current difficulty level. GetPatternLevel
 * steps through levels 0 to 3 on its first calls, then follows the stage table by distance.
 * GetEnemyRandom assigns bombs, event enemies and stage enemies to slots and shuffles them. Event
 * enemies are registered through AddEventEnemy, which keeps the running weight total that both
 * event rolls depend on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour
{
	/// <summary>
	/// Grid of EnemyPatternType values stored as ints; the first dimension is rows and the second
	/// is slots per row.
	/// </summary>
	public class EnemyPattern
	{
		public int[,] m_data = null;

		/// <summary>
		/// Returns the number of slots per row; m_data must be set first.
		/// </summary>
		public int Count
		{
			get { return m_data.GetLength(1); }
		}
	}

	private class EventEnemyData
	{
		public string m_name;
		public int m_prob;
	}

	/// <summary>
	/// The order sets the stored ints: kEmpty is 0 and kRandom is 1.
	/// </summary>
	public enum EnemyPatternType
	{
		kEmpty,
		kRandom,
		kEnemyWhite,
		kEnemyApple,
		kEnemyDonut,
		kEnemyPotion,
	}

	/// <summary>
	/// Progress counter. It climbs from 0 to 4 on early calls, then holds the stage table's level.
	/// </summary>
	int m_patternLevel = 0;
	/// <summary>
	/// Sum of all event weights. It is used as a percent chance for any event enemy appearing and
	/// as the range of the name roll.
	/// </summary>
	int m_eventEnemyProbSum = 0;

	List<EnemyPattern> m_enemyPattern = new List<EnemyPattern>();
	/// <summary>
	/// Exclusive end index of each pattern group, ending as 1,2,3,4,6,7,8,9,10,15 against the 15
	/// patterns.
	/// </summary>
	List<int> m_enemyPatternIndex = new List<int>();
	/// <summary>
	/// One row of five random slots.
	/// </summary>
	EnemyPattern m_patternBase = new EnemyPattern();
	List<EventEnemyData> m_eventEnemy = new List<EventEnemyData>();


	/// <summary>
	/// Builds the pattern list once. Rush mode swaps the first four patterns for two-row staggered
	/// grids, so PlayerInfo.RushMode must already be set.
	/// </summary>
	void Start ()
	{
		// 모든 몬스터 판넬 설정
		m_patternBase.m_data = new int [,] {
				{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom},
		};

		//인덱스를 위해서 level을 넣는다.
		int patternLevel = 0;
		EnemyPattern pattern1 = new EnemyPattern ();
		if (PlayerInfo.Instance.RushMode)
			pattern1.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
			};
		else
			pattern1.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern1);
		patternLevel ++;
		// Only some patterns push a boundary, so patterns without one join the next pattern's
		// group.
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern2 = new EnemyPattern ();
		if (PlayerInfo.Instance.RushMode)
			pattern2.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
			};
		else
			pattern2.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern2);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern3 = new EnemyPattern ();
		if (PlayerInfo.Instance.RushMode)
			pattern3.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
			};
		else
			pattern3.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom}
			};
		m_enemyPattern.Add (pattern3);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern4 = new EnemyPattern ();
		if (PlayerInfo.Instance.RushMode)
			pattern4.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
				};
		else
			pattern4.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom}
					};
		m_enemyPattern.Add (pattern4);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern5 = new EnemyPattern ();
		pattern5.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
			};
		// No boundary here, so patterns 5 and 6 form one group spanning indices 4 to 5.
		m_enemyPattern.Add (pattern5);
		patternLevel ++;

		EnemyPattern pattern6 = new EnemyPattern ();
		pattern6.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
			};
		m_enemyPattern.Add (pattern6);
		patternLevel ++;
	    m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern7 = new EnemyPattern ();
		pattern7.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern7);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern8 = new EnemyPattern ();
		pattern8.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty},
			};
		m_enemyPattern.Add (pattern8);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern9 = new EnemyPattern ();
		pattern9.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty},
			};
		m_enemyPattern.Add (pattern9);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern10 = new EnemyPattern ();
		pattern10.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEmpty},
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEmpty},
			};
		m_enemyPattern.Add (pattern10);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);

		EnemyPattern pattern11 = new EnemyPattern ();
		pattern11.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kEmpty},
			};
		// Patterns 11 to 14 add no boundary, so with pattern 15 they form one group from index 10
		// to 14.
		m_enemyPattern.Add (pattern11);
		patternLevel ++;

		EnemyPattern pattern12 = new EnemyPattern ();
		pattern12.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEnemyWhite},
			};
		m_enemyPattern.Add (pattern12);
		patternLevel ++;

		EnemyPattern pattern13 = new EnemyPattern ();
		pattern13.m_data = new int[,] {
					{(int)EnemyPatternType.kRandom, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern13);
		patternLevel ++;

		EnemyPattern pattern14 = new EnemyPattern ();
		pattern14.m_data = new int[,] {
					{(int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern14);
		patternLevel ++;

		EnemyPattern pattern15 = new EnemyPattern ();
		pattern15.m_data = new int[,] {
					{(int)EnemyPatternType.kEmpty, (int)EnemyPatternType.kEnemyWhite, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom, (int)EnemyPatternType.kRandom},
			};
		m_enemyPattern.Add (pattern15);
		patternLevel ++;
		m_enemyPatternIndex.Add (patternLevel);
	}

	public string GetEnemyObjectName(Const.EnemyCategory category, int index)
	{
		if (category == Const.EnemyCategory.kNone)
			return null;
		
		EnemyInfo info = ResourceManager.Instance.GetEnemyInfo(category, index);
		
		return info.ObjectName;
	}

	/// <summary>
	/// Picks uniformly within a range of pattern indices chosen by the current level; the upper end
	/// is exclusive.
	/// </summary>
	public EnemyPattern GetEnemyPatternRandom()
	{
		int level = GetPatternLevel();

		int min = 0;
		int max = 0;
		// Level 0 gives pattern 0. Levels 1 to 3 take the band between neighbouring boundaries.
		// Levels above 3 other than 9 start at index 4, so level 7 gives indices 4 to 8. Level 9
		// gives indices 10 to 14.
		if (level == 0)
			min = 0;
		else if (level > 3 && level != 9)
			min = m_enemyPatternIndex[3];
		else
			min = m_enemyPatternIndex[level - 1];
		
		max = m_enemyPatternIndex[level];

		int index = UnityEngine.Random.Range(min, max);
		return GetEnemyPattern(index);
	}

	/// <summary>
	/// Each call can advance progress, so calling it outside pattern selection changes the next
	/// level.
	/// </summary>
	int GetPatternLevel()
	{
		int level = 0;

		// 6000m 이상일 경우에 StageEnemyInfo 에서 읽어온 정보로 현재 패턴을 가져온다
		if(GameGlobalManager.Instance.GameScene.Distance >= 6000f && m_patternLevel == 0)
		{
			// Past 6000 on a fresh counter, progress jumps straight to the stage table's level.
			StageEnemyInfo stageInfo = ResourceManager.Instance.GetStageEnemyInfo((int)GameGlobalManager.Instance.GameScene.Distance);
			if (stageInfo != null)
			{
				m_patternLevel = stageInfo.PatternLevel;
				level = m_patternLevel;
			}
		}

		// Levels 0 to 3 come out on successive calls, whatever the distance.
		if (m_patternLevel < 4)
		{
			level = m_patternLevel;
			m_patternLevel++;
		}
		else
		{
			// From here on the level follows the stage entry for the current distance.
			StageEnemyInfo stageInfo = ResourceManager.Instance.GetStageEnemyInfo((int)GameGlobalManager.Instance.GameScene.Distance);
			if (stageInfo != null)
			{
				m_patternLevel = stageInfo.PatternLevel;
				level = m_patternLevel;
			}
		}

		// When the stage entry is missing, this returns 0 even though progress stays at or above
		// 4.
		return level;
	}

	public EnemyPattern GetEnemyPatternBase()
	{
		return m_patternBase;
	}

	/// <summary>
	/// Returns null for an out-of-range index.
	/// </summary>
	public EnemyPattern GetEnemyPattern(int index)
	{
		if (index < 0 || index >= m_enemyPattern.Count)
			return null;

		return m_enemyPattern[index];
	}

	enum EnemyType
	{
		kRandom,
		kBomb,
		kEvent,
	}

	/// <summary>
	/// Fills every slot with the same enemy01 object name.
	/// </summary>
	public string[] GetEnemyRandomBasic(int distance, int enemyCount)
	{
		EnemyInfo info = ResourceManager.Instance.GetEnemyInfo("enemy01");
		
		string[] objectName = new string[enemyCount];
		for(int i = 0 ; i < enemyCount; ++i){
			objectName[i] = info.ObjectName;
		}
		return objectName;
	}

	/// <summary>
	/// Returns object names for enemyCount slots in random order.
	/// </summary>
	public string[] GetEnemyRandom(int distance, int enemyCount)
	{
		int bombEnemyCount = GetBombEnemyCount(distance);
		int eventEnemyCount = GetEventEnemyCount(distance);

		int[] enemyTypes = new int[enemyCount];
		// Bombs take the first slots and event enemies the next ones. For example, 5 slots with 1
		// bomb and 1 event give bomb, event, random, random, random before shuffling. Counts
		// beyond enemyCount are simply cut off.
		for (int i = 0; i < enemyCount; ++i)
		{
			if (i < bombEnemyCount)
				enemyTypes[i] = (int)EnemyType.kBomb;
			else if (i < bombEnemyCount + eventEnemyCount)
				enemyTypes[i] = (int)EnemyType.kEvent;
			else
				enemyTypes[i] = (int)EnemyType.kRandom;
		}

		string[] objectName = new string[enemyCount];
		for (int i = 0; i < enemyCount; ++i)
		{
			switch ((EnemyType)enemyTypes[i])
			{
				case EnemyType.kRandom:
					// The slot index picks which stage name is used, so names cycle through the
					// stage list.
					objectName[i] = GetEnemyObjectName(distance, i);
					break;
				case EnemyType.kBomb:
					EnemyInfo infoBomb = ResourceManager.Instance.GetEnemyInfo(Const.EnemyCategory.kBomb, 0);
					objectName[i] = infoBomb.ObjectName;
					break;
				case EnemyType.kEvent:
					string eventEnemyName = GetEventEnemyName(distance);
					EnemyInfo infoEvent = ResourceManager.Instance.GetEnemyInfo(eventEnemyName);
					objectName[i] = infoEvent.ObjectName;
					break;
				default:
					objectName[i] = GetEnemyObjectName(distance, i);
					break;
			}
		}

		// Shuffles so that bomb and event slots do not always lead.
		Help.ShuffleArray(objectName);
		return objectName;
	}

	/// <summary>
	/// Chooses a bomb count by weighted index from the stage entry, giving 0 when there is no entry
	/// or the index is -1.
	/// </summary>
	int GetBombEnemyCount(int distance)
	{
		StageBombCountInfo info = ResourceManager.Instance.GetStageBombCountInfo(distance);
		if (info == null)
			return 0;

		int index = Help.GetRandomProbIndex(info.Prob);
		if (index == -1)
			return 0;

		return info.Count[index];
	}

	/// <summary>
	/// At most one event enemy per wave. The chance is the weight sum in percent, so a sum of 100
	/// or more always gives one and a sum of 0 never does.
	/// </summary>
	int GetEventEnemyCount(int distance)
	{
		int rand = UnityEngine.Random.Range(0, 100);
		if (rand < m_eventEnemyProbSum)
			return 1;
		else
			return 0;
	}

	/// <summary>
	/// Weighted pick. With A at 30 and B at 10, rolls 0 to 29 give A and 30 to 39 give B.
	/// </summary>
	string GetEventEnemyName(int distance)
	{
		int rand = UnityEngine.Random.Range(0, m_eventEnemyProbSum);
		int totalProb = 0;
		for (int i = 0; i < m_eventEnemy.Count; ++i)
		{
			if (m_eventEnemy[i].m_prob == 0)
				continue;

			totalProb += m_eventEnemy[i].m_prob;
			if (rand < totalProb)
				return m_eventEnemy[i].m_name;
		}

		// Falls back to the first entry if no weight matched, and gives an empty string if none
		// are registered.
		if (m_eventEnemy.Count > 0)
			return m_eventEnemy[0].m_name;

		return string.Empty;
	}

	/// <summary>
	/// Returns an empty string when there is no stage entry or the chosen name is blank.
	/// </summary>
	string GetEnemyObjectName(int distance, int index)
	{
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo(distance);
		if (info == null)
			return string.Empty;

		// The slot index wraps around the name list: with 3 names, slot 4 uses name 1.
		int name_index = index % info.Name.Length;

		if (info.Name[name_index] == string.Empty)
			return string.Empty;

		EnemyInfo enemyInfo = ResourceManager.Instance.GetEnemyInfo(info.Name[name_index]);
		
		return enemyInfo.ObjectName;
	}

	/// <summary>
	/// Each call adds a separate entry, so registering a name twice doubles its weight.
	/// </summary>
	public void AddEventEnemy(string enemyName, int prob)
	{
		EventEnemyData data = new EventEnemyData();
		data.m_name = enemyName;
		data.m_prob = prob;
		m_eventEnemy.Add(data);

		m_eventEnemyProbSum += prob;
	}
}
