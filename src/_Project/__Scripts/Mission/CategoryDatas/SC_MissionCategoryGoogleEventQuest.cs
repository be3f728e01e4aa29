/*
 * Handles the Google event quest category, which acts only when NetworkManager.Instance.Market is
 * 1. It keeps a backup copy of the user data so that SetIncreaseParam can send Play Games event
 * increments as deltas. DoEnableReward raises the lobby's new marks and shows one completion
 * notice per entry.
 */
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class MissionCategoryGoogleEventQuest : MissionCategoryData {
	/// <summary>
	/// Holds the last value sent for each entry; it is built in the same order as UserData, so
	/// index j matches in both lists.
	/// </summary>
	protected List<MissionUserData> m_backupUserData = new List<MissionUserData>();
	private List<MissionUserData> m_disableEnableReward = new List<MissionUserData>();

	public override void Init(int missionId, List<MissionUserData> userData, int leftTime) {
		base.Init(missionId, userData, leftTime);
		
		for (int i = 0; i < m_info.Content.Count; ++i) {
			MissionUserData data = new MissionUserData(missionId, i, 0, false);
			m_backupUserData.Add(data);
		}
		
		// Copies the saved values that base Init merged.
		for (int i = 0; i < UserData.Count; i++) {
			m_backupUserData[i].Set(UserData[i].Id, UserData[i].Index, UserData[i].Param, UserData[i].Complete);
		}
	}

	public override void DoEnableReward(MissionContent content, MissionUserData userData, bool firstCheck) {
		if (NetworkManager.Instance.Market != 1) {
			return;
		}

		LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
		if (lobbyScene) {
			lobbyScene.IsHeadNewMark = true;
			lobbyScene.IsEventQuestNewMark = true;
		}

		base.DoEnableReward(content, userData, firstCheck);

		for (int i = 0; i < m_disableEnableReward.Count; ++i) {
			if (m_disableEnableReward[i].Id == userData.Id && m_disableEnableReward[i].Index == userData.Index) {
				return;
			}
		}
		// Recorded before the firstCheck return, so the first check also silences any later notice
		// for this entry.
		m_disableEnableReward.Add(userData);

		if (firstCheck) {
			return;
		}
		string name = string.Empty;
		string msg = string.Empty;

		msg = string.Format("google_event_quest_title_{0}", content.Index);
		name = ResourceManager.Instance.GetString(msg);
		
		msg = ResourceManager.Instance.GetString("ui_googleeventquest_complete");
		string notice = string.Format(msg, name);
		
		PopupManager.Instance.AddNoticeSimple(notice, true);
	}
	
	public override void SetDisableEnableReward(MissionUserData userData) {
		m_disableEnableReward.Add(userData);
	}

	public override void SetIncreaseParam(int index, int param) {
		if (NetworkManager.Instance.Market == 1) {
			for (int i = 0; i < Info.Content.Count; ++i) {
				if (Info.Content[i].Index == index) {
					for (int j = 0; j < m_backupUserData.Count; j++) {
						if (m_backupUserData[j].Index == index) {
							// The delta since the last submission: a backup Param of 5 and a param
							// of 8 submit 3.
							int increaseValue = param - m_backupUserData[j].Param;

							// The backup is refreshed from UserData[j], not from param, so the
							// next delta is measured against what UserData holds at this point.
							m_backupUserData[j].Set(UserData[j].Id, UserData[j].Index, UserData[j].Param, UserData[j].Complete);

							// The event is submitted only for an accepted quest, but the backup is
							// refreshed either way.
							if (PlayGameEventQuestManager.Instance.CheckAcceptQuest(Info.Content[i].QuestId)) {
								PlayGameEventQuestManager.Instance.SubmitEvent(Info.Content[i].GamecenterId, increaseValue);
							}
						}
					}
                    break;
				}
			}
		}
	}
	
    private void OnGoogleEventQuest(bool success) {
        if (success) {			
            LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
            if (lobbyScene) {
                lobbyScene.IsEventQuestNewMark = true;
            }
        }
        else {
            ULogger.Log("[OnGoogleEventQuest] fail");
        }
    }
}
