/*
 * Queues a rewardable event mission entry in MissionManager.RequestReward, unless
 * SetDisableEnableReward registered that entry.
 */
using System;
using System.Collections.Generic;

public class MissionCategoryEvent : MissionCategoryData {
    private List<MissionUserData> m_disableEnableReward = new List<MissionUserData>();

    public override void DoEnableReward(MissionContent content, MissionUserData userData, bool firstCheck) {
        base.DoEnableReward(content, userData, firstCheck);

        for (int i = 0; i < m_disableEnableReward.Count; ++i) {
            if (m_disableEnableReward[i].Id == userData.Id && m_disableEnableReward[i].Index == userData.Index) {
                return;
            }
        }

        // The entry is not recorded here, so each later call queues it again.
        MissionManager.Instance.RequestReward.Add(userData);
    }

    public override void SetDisableEnableReward(MissionUserData userData) {
        m_disableEnableReward.Add(userData);
    }
}
