/*
 * Button handler that opens the Google Play Games achievements screen when the player is signed
 * in, and clears the lobby's achievement new-mark. Awake adds a UIButtonMessage targeting
 * OnBtMessage when none is attached, and searches the children for the mark sprite if none is
 * assigned.
 */
using UnityEngine;

public class OpenAchievement : MonoBehaviour {

	UIButtonMessage		m_uiButtonMessage;
	public VisibleSprite	m_uiNewmark;

	void Awake()
	{
		m_uiButtonMessage = GetComponent<UIButtonMessage>();
		if (m_uiButtonMessage == null) {
			m_uiButtonMessage = this.gameObject.AddComponent<UIButtonMessage>();
			m_uiButtonMessage.functionName = "OnBtMessage";
			m_uiButtonMessage.target = this.gameObject;
		}

		if( m_uiNewmark == null )
		{
			m_uiNewmark = this.GetComponentInChildren<VisibleSprite>();
		}
	}

	void OnBtMessage()
	{
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated ()) {
			GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI ();
		}


		// The mark is cleared whether or not the player is signed in.
		if( m_uiNewmark )
		{
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if( lobbyScene )
			{
				lobbyScene.IsAchivementNewMark = false;
				m_uiNewmark.OnVisible( lobbyScene.IsAchivementNewMark );
			}
		}
	}

	void ShowGoGameCenterPopup()
	{
		string title = ResourceManager.Instance.GetString ("err_error");
		string text = ResourceManager.Instance.GetString ("error_connect_failed_ios_gamecenter");
		// OnGotoGameCenter receives the player's yes or no answer to this notice.
		PopupManager.Instance.AddNotice (Notice.Type.kYesNo, title, text, OnGotoGameCenter, false);
	}
	
	void OnGotoGameCenter(Notice.Return ret)
	{
		switch (ret) {
		case Notice.Return.kYes:
			// GameCenterへ誘導
			Application.OpenURL("gamecenter:");
			break;
		case Notice.Return.kNo:
			break;
		default:
			break;
		}
	}
}
