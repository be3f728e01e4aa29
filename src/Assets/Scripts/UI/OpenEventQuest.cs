/*
 * Button handler that shows the event quests, signing the player in first when needed and then
 * showing them from the success callback. Awake wires a UIButtonMessage and finds the new-mark
 * sprite in the same way as the other open buttons. Each press also clears the lobby's event-quest
 * mark.
 */
using UnityEngine;

public class OpenEventQuest : MonoBehaviour {
	
	UIButtonMessage		m_uiButtonMessage;
	public VisibleSprite	m_uiNewmark;

	#region Mono
	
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
	#endregion
	
	#region Button
	void OnBtMessage()
	{
		if( PlayGameEventQuestManager.Instance.IsAuthenticate() )
		{
			PlayGameEventQuestManager.Instance.ShowQuests();
		}
		else
		{
			// When the player is not signed in, quests open only after authentication completes; a
			// failure does nothing.
			PlayGameEventQuestManager.Instance.Authenticate( new PlayGameEventQuestManager.onEventComplete(OnAuthenticateComplete),
			                                                new PlayGameEventQuestManager.onEventFail(OnAuthenticateFail) );
		}

		if( m_uiNewmark )
		{
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if( lobbyScene )
			{
				// The stored flag is cleared first and then passed to OnVisible, so the lobby and
				// the sprite agree.
				lobbyScene.IsEventQuestNewMark = false;
				m_uiNewmark.OnVisible( lobbyScene.IsEventQuestNewMark );
			}
		}
	}
	#endregion

	#region private method
	private void OnAuthenticateComplete()
	{
		PlayGameEventQuestManager.Instance.ShowQuests ();
	}
	
	private void OnAuthenticateFail()
	{
	}
	#endregion
	
}
