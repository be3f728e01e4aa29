/*
 * Holds one game's results in a singleton that is created on first access. Callers record fruit
 * and event-item counts and base values during play, SetResult stores the final values and decides
 * the record, and the result screen reads both to animate from base to final. Release drops the
 * instance, so the next read of Instance builds a fresh object with every field at its default.
 */
using UnityEngine;

public class GameResultInfo
{
    private int m_gold;
    private int m_exp;
    private int m_distance;
    private int m_gamePoint;
    private int m_gamePointRecord;

    private int m_gamePointBase;
    private int m_goldBase;
    private int m_expBase;
    
    private float m_goldBonus;
    private float m_expBonus;
    private int m_goldEventPercent;
    private int m_expEventPercent;

    private bool m_newRecord;
    private int m_enemyKillCount;
    private int m_enemyAllClear;
    /// <summary>
    /// Seven fruit counters and ten event-item counters. The index bounds checked below match these
    /// sizes.
    /// </summary>
    private SecInt[] m_eatFruitCount = new SecInt[7]; // 먹은 과일 갯수
    private SecInt[] m_eventItemCount = new SecInt[10];
    
    public GameResultInfo()
    {
    }

    static GameResultInfo m_Instance = null;
    public static GameResultInfo Instance
    {
        get
        {
            // A new object is created only when none exists, which is the case at first use or
            // after Release.
            if (m_Instance == null) {
                m_Instance = new GameResultInfo();
            }
            return m_Instance;
        }
    }

    public static void Release()
    {
        m_Instance = null;
    }

    // 게임포인트
    public int GamePoint
    {
        get { return m_gamePoint; }
        set { m_gamePoint = value; }
    }

    public int GamePointRecord
    {
        get { return m_gamePointRecord; }
        set { m_gamePointRecord = value; }
    }

    // 골드
    public int Gold
    {
        get { return m_gold; }
        set { m_gold = value; }
    }

    // 경험치
    public int Exp
    {
        get { return m_exp; }
        set { m_exp = value; }
    }

    // 거리
    public int Distance
    {
        get { return m_distance; }
        set { m_distance = value; }
    }

    // new record
    public bool NewRecord
    {
        get { return m_newRecord; }
        set { m_newRecord = value; }
    }

    /// <summary>
    /// The result screen shows the base values first and then counts up to Gold, Exp and GamePoint.
    /// </summary>
    public int GoldBase
    {
        get { return m_goldBase; }
        set { m_goldBase = value; }
    }

    public int ExpBase
    {
        get { return m_expBase; }
        set { m_expBase = value; }
    }

    /// <summary>
    /// Read-only; the only code shown that sets it is SaveBaseResult.
    /// </summary>
    public int GamePointBase
    {
        get { return m_gamePointBase; }
    }

    public float GoldBonus
    {
        get { return m_goldBonus; }
        set { m_goldBonus = value; }
    }

    public float ExpBonus
    {
        get { return m_expBonus; }
        set { m_expBonus = value; }
    }

    public int GoldEventPercent
    {
        get { return m_goldEventPercent; }
        set { m_goldEventPercent = value; }
    }

    public int ExpEventPercent
    {
        get { return m_expEventPercent; }
        set { m_expEventPercent = value; }
    }

    public int EnemyKillCount
    {
        get { return m_enemyKillCount; }
        set { m_enemyKillCount = value; }
    }

    public int EnemyAllClear
    {
        get { return m_enemyAllClear; }
        set { m_enemyAllClear = value; }
    }

    /// <summary>
    /// Stores the base point and gold values together with the distance. The experience base is set
    /// separately through ExpBase.
    /// </summary>
    public void SaveBaseResult(int gamePoint, int gold, int distance)
    {
        m_gamePointBase = gamePoint;
        m_goldBase = gold;
        m_distance = distance;
    }

    /// <summary>
    /// Stores the final values and then decides the record. In Experience or Rush mode it returns
    /// before the check, so NewRecord and GamePointRecord keep their earlier values. Otherwise a
    /// score strictly above the player's ranked score, such as 5001 against 5000, is a new record;
    /// an equal score is not, and the ranked score is kept as the record.
    /// </summary>
    public void SetResult(int gamePoint, int gold, int exp, int goldEventPercent, int expEventPercent)
    {
        GamePoint = gamePoint;
        Gold = gold;
        Exp = exp;
        GoldEventPercent = goldEventPercent;
        ExpEventPercent = expEventPercent;

        if (PlayerInfo.Instance.Experience || PlayerInfo.Instance.RushMode) {
            return;
        }

        if (GamePoint > FriendInfo.Instance.GetMyRankGamePoint()) {
            GamePointRecord = GamePoint;
            NewRecord = true;
        }
        else {
            GamePointRecord = FriendInfo.Instance.GetMyRankGamePoint();
            NewRecord = false;
        }
    }

    /// <summary>
    /// Clears only the per-game counters: every fruit and event-item slot gets a new SecInt of
    /// zero, and the kill and all-clear counts are zeroed. Gold, experience, points, distance and
    /// the record fields are left as they are.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < 7; i++) {
            m_eatFruitCount[i] = new SecInt(0);
        }
        for (int i = 0; i < 10; i++) {
            m_eventItemCount[i] = new SecInt(0);
        }
        m_enemyKillCount = 0;
        m_enemyAllClear = 0;
    }

    public void AddEatFruit(int fruitIndex)
    {
        // Indices outside 0 to 6 are ignored and no mission is notified. A valid index is counted
        // first and then passed to the game scene's mission check.
        if (fruitIndex < 0 || fruitIndex >= 7) {
            return;
        }
        m_eatFruitCount[fruitIndex].Data++;
        GameGlobalManager.Instance.GameScene.CheckMission(Const.MissionType.kGameEatFruit, fruitIndex);
    }

    public int GetEatFruitCount(int fruitIndex)
    {
        if (fruitIndex < 0 || fruitIndex >= 7) {
            return 0;
        }
        return m_eatFruitCount[fruitIndex].Data;
    }

    /// <summary>
    /// Sum over all seven types. The result screen uses it for the fruit label and to size the
    /// falling-fruit display.
    /// </summary>
    public int GetEatFruitCountAll()
    {
        int count = 0;
        for (int i = 0; i < 7; i++) {
            count += m_eatFruitCount[i].Data;
        }
        return count;
    }

    /// <summary>
    /// Same pattern as AddEatFruit for the ten event-item slots, reported as an event mission.
    /// </summary>
    public void EatEventItem(int index)
    {
        if (index < 0 || index >= 10) {
            return;
        }
        m_eventItemCount[index].Data++;
        GameGlobalManager.Instance.GameScene.CheckMission(Const.MissionType.kGameEatEvent, index);
    }

    public int GetEventItemCount(int index)
    {
        if (index < 0 || index >= 10) {
            return 0;
        }
        return m_eventItemCount[index].Data;
    }
}
