/*
 * Handles the achievement mission category. When an entry becomes rewardable, it raises the
 * lobby's new marks and reports the achievement to Google Play Games once per entry. Unless this
 * is the first check, it also shows a completion notice. m_disableEnableReward records the entries
 * already handled, so repeats are skipped.
 */
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class MissionCategoryAchievement : MissionCategoryData {
    /// <summary>
    /// Entries are matched by Id and Index; SetDisableEnableReward adds entries in advance so they
    /// are never reported.
    /// </summary>
    private List<MissionUserData> m_disableEnableReward = new List<MissionUserData>();

    public override void DoEnableReward(MissionContent content, MissionUserData userData, bool firstCheck) {
        LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
        if (lobbyScene) {
            lobbyScene.IsHeadNewMark = true;
            lobbyScene.IsMissionNewMark = true;
            lobbyScene.IsAchivementNewMark = true;
        }

        base.DoEnableReward(content, userData, firstCheck);

        for (int i = 0; i < m_disableEnableReward.Count; ++i) {
            if (m_disableEnableReward[i].Id == userData.Id && m_disableEnableReward[i].Index == userData.Index) {
                return;
            }
        }
        m_disableEnableReward.Add(userData);
        
        // Each achievement has three steps: Index 7 gives queryID 3 and queryIndex 1, so the
        // notice names Achievement003_Name, step 2.
        int queryID = userData.Index / 3 + 1;
        int queryIndex = userData.Index % 3;
        
	    PlayGamesPlatform.Instance.CompleteAchivement(content.GamecenterId, 100, OnAchievement);

        // The first check still reports to Play Games but shows no popup.
        if (firstCheck) {
            return;
        }

        string achievement = string.Empty;
        string name = string.Format("Achievement{0:000}_Name", queryID);
        achievement = ResourceManager.Instance.GetString(name);

        string step = string.Empty;
        string format = ResourceManager.Instance.GetString("Achievement_Step");
        step = string.Format(format, queryIndex + 1, achievement);

        string name1 = ResourceManager.Instance.GetString("ui_achievement_complete");
        string msg = string.Format(name1, step);

        PopupManager.Instance.AddNoticeSimple(msg, true);

    }
    public override void SetDisableEnableReward(MissionUserData userData) {
        m_disableEnableReward.Add(userData);
    }

    /// <summary>
    /// Callback for the Play Games report.
    /// </summary>
    private void OnAchievement(bool success) {
        if (success) {
            LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
            if (lobbyScene) {
                lobbyScene.IsAchivementNewMark = true;
            }
        }
        else {
            ULogger.Log("[OnAchievement] fail");
        }
    }
}
