/*
 * Holds one mission's static info and each entry's user progress, with one MissionUserData per
 * content entry in the same order, plus a countdown to the mission's reset. Subclasses override
 * DoEnableReward, SetDisableEnableReward and SetIncreaseParam, which do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionCategoryData {
    protected  MissionInfo m_info;
    protected  List<MissionUserData> m_data = new List<MissionUserData>(); // 미션 정보 (완료유무, 진행정보)
    protected bool m_showNotice = true;

    // 만료까지 남은시간.
    private int m_leftTime;
    // 만료시간이 업데이트 된 시간.
    private int m_leftTimeSetTime;  

    public int Id { get { return m_info.Id; } }
    public Const.MissionCategory Category { get { return m_info.Category; } }
    public MissionInfo Info { get { return m_info; } set { m_info = value; } }
    public List<MissionUserData> UserData { get { return m_data; } set { m_data = value; } }
    public bool ShowNotice { get { return m_showNotice; } set { m_showNotice = value; } }
    /// <summary>
    /// The setter stores the remaining seconds together with the current Unix time, and the getter
    /// lets Help work out from both how much is left now.
    /// </summary>
    public int ResetLeftTime { get { return Help.GetRemainUnixTime(m_leftTime, m_leftTimeSetTime); } set { m_leftTimeSetTime = Help.GetUnixTimeNow(); m_leftTime = value; } }

    /// <summary>
    /// Builds a default entry for each content item, then overlays the saved values by Index; each
    /// saved Index must be below the content count. m_data is not cleared, so Init expects a fresh
    /// object.
    /// </summary>
    public virtual void Init(int missionId, List<MissionUserData> userData, int leftTime) {
        m_info = ResourceManager.Instance.GetMissionInfo(missionId);

        for (int i = 0; i < m_info.Content.Count; ++i) {
            MissionUserData data = new MissionUserData(missionId, i, 0, false);
            m_data.Add(data);
        }
        
        for (int i = 0; i < userData.Count; i++) {
            int index = userData[i].Index;
            m_data[index].Param = userData[i].Param;
            m_data[index].Complete = userData[i].Complete;
        }

        ResetLeftTime = leftTime;
    }

    public virtual void DoEnableReward(MissionContent content, MissionUserData userData, bool firstCheck) {
    }

    public virtual void SetDisableEnableReward(MissionUserData userData) {

    }

    public virtual void SetIncreaseParam(int index, int param) {
        
    }

    /// <summary>
    /// Returns true when no entry is incomplete, including when there are no entries.
    /// </summary>
    public bool IsCompleteAll() {
        for (int i = 0; i < m_data.Count; ++i) {
            MissionUserData one = m_data[i];
            if (one.Complete == false) {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// An entry is rewardable when it is not complete and its Param has reached the content's
    /// Param01, for example a Param of 10 against a goal of 10.
    /// </summary>
    public bool HasEnableReward() {
        for (int i = 0; i < m_data.Count; ++i) {
            MissionUserData data = m_data[i];
            MissionContent content = m_info.Content[i];
            if (data.Complete) {
                continue;
            }
            if (data.Param >= content.Param01) {
                return true;
            }
        }
        return false;
    }
    
    public override string ToString() {
        return string.Format("[MissionCategoryData: Id={0}, Category={1}, Info.Content.Count={2}, UserData.Count={3}]", Id, Category, Info.Content.Count, UserData.Count);
    }
}
