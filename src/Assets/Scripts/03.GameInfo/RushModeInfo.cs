/*
 * Decides at game over whether rush mode turns on for a randomly chosen friend, and exposes that
 * friend's key and name. A lazily created singleton loads today's saved play count from
 * PlayerPrefs. CheckRushMode compares that count with the server's daily count and turns rush mode
 * on at every sixth play. UpdatePlayCount stores the server count, so the same count does not
 * trigger again. Friends already chosen are kept only in memory, until Release drops the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RushModeInfo
{
    //同様のプレイ回数
    private const int kRushModePerPlayCount = 6;
    //ランダムで選ばれる友達の数
    private const int kRushModeRandomMax = 5;

    private const string kRushModeDate = "RushMode_Date";
    private const string kRushModePlayCount = "RushMode_PlayCount";

    bool m_rushModeOn;
    string m_friendUserKey;
    string m_friendName;
			
    int m_date = 0;
    int m_playCount = 0;

    /// <summary>
    /// User keys of friends already chosen; they are never saved, so the list starts empty with
    /// each new instance.
    /// </summary>
    List<string> m_exceptFriend = new List<string>();


    private RushModeInfo()
    {
        LoadPlayerPrefs();
    }

    private static RushModeInfo m_Instance = null;
    public static RushModeInfo Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new RushModeInfo();
            }
            return m_Instance;
        }
    }

    public static void Release()
    {
        m_Instance = null;
    }

    public bool RushMode
    {
        get { return m_rushModeOn; }
    }

    public string FriendUserKey
    {
        get { return m_friendUserKey; }
    }

    public string FriendName
    {
        get { return m_friendName; }
    }
			
    void LoadPlayerPrefs()
    {
        // Dates are encoded as month*100+day, e.g. 7 March becomes 307; the year is not part of
        // the value.
        int date = DateTime.Now.Month * 100 + DateTime.Now.Day;
				
        if (PlayerPrefs.HasKey(kRushModeDate))
        {
            int saveDate = PlayerPrefs.GetInt(kRushModeDate);
            int saveCount = PlayerPrefs.GetInt(kRushModePlayCount);

            // A saved value from another day is replaced at once and saved with a zero count.
            if (saveDate != date)
            {//日付が違う場合はリセット
                m_date = date;
                m_playCount = 0;
                SavePlayerPrefs();
            }
            else
            {//前回保存されていた日付を読み込み
                m_date = saveDate;
                m_playCount = saveCount;
            }
        }
        else
        {//設定が無い場合はまっさらから始める
            m_date = date;
            m_playCount = 0;
        }
					
    }

    void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt(kRushModeDate, m_date);
        PlayerPrefs.SetInt(kRushModePlayCount, m_playCount);
        PlayerPrefs.Save ();
    }

    /// <summary>初期化</summary>
    public void Reset()
    {
        m_rushModeOn = false;
        m_friendUserKey = string.Empty;
        m_friendName = string.Empty;
    }
			
    /// <summary>選んだ時に情報をコンパイル</summary>
    void Init(UserFriend userFriend)
    {
        m_rushModeOn = true;
        m_friendUserKey = userFriend.Userkey;
        m_friendName = userFriend.Nickname;
    }

    /// <summary>プレイ回数で選ぶのでゲームオーバー時に実行します</summary>
    public void CheckRushMode()
    {
        // No check runs while the guide lock is on or the friend list is empty, and the current
        // rush state is left unchanged.
        if (GuideManager.Instance.LockedRushMode == true)
        {
            return;
        }

        if (FriendInfo.Instance.UserFriendList.Count == 0)
        {
            return;
        }
				
        int nowDate = DateTime.Now.Month * 100 + DateTime.Now.Day;
        // The count is reset to zero at the first check on a new day.
        if (m_date != nowDate)
        {//日付が変わって居たら回数をリセット
            m_date = nowDate;
            m_playCount = 0;
            SavePlayerPrefs();
        }
				
        //サーバからもらったプレイカウント
        int serverPlayCount = PlayerInfo.Instance.TodayPlayCount;
				
        // Equal counts mean this play count was already handled, so the rush state is left
        // unchanged; UpdatePlayCount is what makes the two counts equal.
        if (m_playCount == serverPlayCount)
        {//回数が違っていないと設定しない
            return;
        }
				
        // Triggers only when the server count is a positive multiple of 6, such as 6 or 12; a
        // count such as 7 clears rush mode through Reset.
        if (serverPlayCount > 0 && (serverPlayCount % kRushModePerPlayCount) == 0)
        {//回数で設定
            FriendInfo.Instance.SortByReceivedFruit();
            List<UserFriend> friend = FriendInfo.Instance.UserFriendList;
					
            List<UserFriend> random = new List<UserFriend>();
            // Walks friends in SortByReceivedFruit order, skips the player's own key and earlier
            // picks, and stops once 5 candidates are collected.
            for (int i = 0; i < friend.Count; i++)
            {
                string userKey = friend[i].Userkey;

                if (userKey == NetworkManager.Instance.Userkey)
                {
                    continue;
                }

                bool match = false;
                for (int j = 0; j < m_exceptFriend.Count; j++)
                {
                    if (userKey == m_exceptFriend[j])
                    {
                        match = true;
                        break;
                    }
                }
                if (match == true)
                {
                    continue;
                }
							
                random.Add(friend[i]);

                if (random.Count >= kRushModeRandomMax)
                {
                    break;
                }
            }
					
            // With no candidates left, nothing is picked and the previous rush settings stay as
            // they were.
            if (random.Count > 0)
            {
                // Range with int arguments excludes the maximum, so rand is a valid index from 0
                // to Count-1.
                int rand = UnityEngine.Random.Range(0, random.Count);
                UserFriend userFriend = random[rand];
                Init(userFriend);
									
                // The pick is remembered, so later triggers choose someone else while this
                // instance lives.
                m_exceptFriend.Add (userFriend.Userkey);
            }
        }
        else
        {//ラッシュモードじゃ無い
            Reset();
        }
    }
				
    /// <summary>プレイ回数保存</summary>
    public void UpdatePlayCount()
    {
        int playCount = PlayerInfo.Instance.TodayPlayCount;
      
        m_playCount = playCount;
				
        SavePlayerPrefs();
    }
}
