/*
 * Friend record built on UserInfo that adds distance, fruit-gift and friendship data, plus combat
 * stats held in SecInt wrappers. Fruit received from this friend is tracked locally in PlayerPrefs
 * under keys that include the friend's Userkey. That data is loaded lazily on the first read of
 * ReceivedFruitTime or SendFruitMessage, and AddReceivedFruitCount updates and saves it.
 * SendFruitTimeOn and SendFruitMessage turn stored Unix times into a cooldown flag and a localized
 * elapsed-time message.
 */
using UnityEngine;

public class UserFriend : UserInfo
{
    int m_distance;
    int m_todayFruit;
    int m_friendShip;

    bool m_favorite;
    int m_sendFruitTime;

    int m_createFriendProb;

    bool m_initReceivedFruit;
    int m_receivedFruitCount;
    int m_receivedFruitTime;

    /// <summary>
    /// HP, damage and the two levels are read and written only through each SecInt's Data property.
    /// </summary>
    SecInt m_hp = new SecInt();
    SecInt m_damage = new SecInt();
    SecInt m_attackLevel = new SecInt();
    SecInt m_characterLevel = new SecInt();

    public int Distance
    {
        get { return m_distance; }
        set { m_distance = value; }
    }

    public int HP
    {
        get { return m_hp.Data; }
        set { m_hp.Data = value; }
    }

    public int Damage
    {
        get { return m_damage.Data; }
        set { m_damage.Data = value; }
    }

    public int CharacterLevel
    {
        get { return m_characterLevel.Data; }
        set { m_characterLevel.Data = value; }
    }

    public int AttackLevel
    {
        get { return m_attackLevel.Data; }
        set { m_attackLevel.Data = value; }
    }

    public int TodayFruit
    {
        get { return m_todayFruit; }
        set { m_todayFruit = value; }
    }

    public int FriendShip
    {
        get { return m_friendShip; }
        set { m_friendShip = value; }
    }

    public bool Favorite
    {
        get { return m_favorite; }
        set { m_favorite = value; }
    }

    public int SendFruitTime
    {
        get { return m_sendFruitTime; }
        set { m_sendFruitTime = value; }
    }

    public int CreateFriendProb
    {
        get { return m_createFriendProb; }
        set { m_createFriendProb = value; }
    }

    public override string ToString()
    {
        return string.Format("UserID : {0} Level : {1} RankGamePoint : {2} Distance : {3}", Nickname, Level, RankGamePoint, Distance);
    }

    public bool SendFruitTimeOn
    {
        get
        {
            int now = Help.GetUnixTimeNow();
            // True once more than 7200 seconds (two hours) have passed since SendFruitTime;
            // exactly 7200 still returns false.
            if (now - SendFruitTime > 7200)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Loads the saved count and time on first access only; PlayerPrefs changes made outside this
    /// object later are not picked up.
    /// </summary>
    public int ReceivedFruitTime { get { if (m_initReceivedFruit == false) { LoadReceivedFruit(); m_initReceivedFruit = true; } return m_receivedFruitTime; } }

    /// <summary>
    /// A missing key leaves its field at its current value, which is 0 for a new object.
    /// </summary>
    void LoadReceivedFruit()
    {
        string strKey = "ReceivedFruitCount_" + Userkey;
        if (PlayerPrefs.HasKey(strKey))
        {
            m_receivedFruitCount = PlayerPrefs.GetInt(strKey);
        }

        strKey = "ReceivedFruitTime_" + Userkey;
        if (PlayerPrefs.HasKey(strKey))
        {
            m_receivedFruitTime = PlayerPrefs.GetInt(strKey);
        }
    }

    void SaveReceivedFruit()
    {
        string strKey = "ReceivedFruitCount_" + Userkey;
        PlayerPrefs.SetInt(strKey, m_receivedFruitCount);

        strKey = "ReceivedFruitTime_" + Userkey;
        PlayerPrefs.SetInt(strKey, m_receivedFruitTime);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The count adds up, the time is overwritten with the latest gift's time, and both are saved
    /// at once.
    /// </summary>
    public void AddReceivedFruitCount(int count, int time)
    {
        m_receivedFruitCount += count;
        m_receivedFruitTime = time;

        SaveReceivedFruit();
    }

    public string SendFruitMessage
    {
        get
        {
            if (m_initReceivedFruit == false)
            {
                LoadReceivedFruit();
                m_initReceivedFruit = true;
            }

            // 선물 안받음
            if (m_receivedFruitCount == 0)
            {
                return string.Empty;
            }

            int now = Help.GetUnixTimeNow();
            // One week in seconds, 604800; gifts that old or older produce no message.
            int limitTime = 7 * 24 * 60 * 60;
            int sub = now - ReceivedFruitTime;

            if (sub >= limitTime)
            {
                return string.Empty;
            }

            int day = 0; int hour = 0; int min = 0;
            // The elapsed time is reported in its largest non-zero unit. With 0 days and 3 hours,
            // the hour string is formatted with 3; under an hour, minutes are used.
            Help.GetLeftTime(sub, out day, out hour, out min);
            if (day > 0)
            {
                string str = ResourceManager.Instance.GetString("ui_sendfruitpopup_day");
                return string.Format(str, day);
            }
            else if (hour > 0)
            {
                string str = ResourceManager.Instance.GetString("ui_sendfruitpopup_hour");
                return string.Format(str, hour);
            }
            else
            {
                string str = ResourceManager.Instance.GetString("ui_sendfruitpopup_min");
                return string.Format(str, min);
            }
        }
    }
}
