/*
 * Button handler that opens the popup named achievement and clears the lobby's mission new-mark.
 * Awake wires it the same way as the other open buttons.
 */
using UnityEngine;

public class OpenGameMission : MonoBehaviour {
	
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
		PopupManager.Instance.AddPopup ("achievement");

		if( m_uiNewmark )
		{
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			if( lobbyScene )
			{
				// The flag is cleared before it is passed to OnVisible, so the mark is hidden
				// using the same value the lobby stores.
				lobbyScene.IsMissionNewMark = false;
				m_uiNewmark.OnVisible( lobbyScene.IsMissionNewMark );
			}
		}
	}
	#endregion
}
