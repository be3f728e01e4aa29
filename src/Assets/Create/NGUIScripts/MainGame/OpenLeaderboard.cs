/*
 * Opens the Play Games leaderboard when the object's button is pressed. When signed out, the press
 * does nothing. If the object has no UIButtonMessage, Awake adds one that sends OnBtMessage to
 * this object.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class OpenLeaderboard : MonoBehaviour
{
	private UIButtonMessage m_uiButtonMessage = null;

	private void Awake()
	{
		m_uiButtonMessage = GetComponent<UIButtonMessage>();
		// An existing UIButtonMessage keeps its own settings, so it must already be set to call
		// OnBtMessage.
		if (m_uiButtonMessage == null)
		{
			m_uiButtonMessage = gameObject.AddComponent<UIButtonMessage>();
			m_uiButtonMessage.functionName = "OnBtMessage";
			m_uiButtonMessage.target = gameObject;
		}
	}

	private void OnBtMessage()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
		else
		{
		}
	}

	/// <summary>
	/// Yes/No notice whose answer goes to OnGotoGameCenter, where Yes opens the game center app
	/// through its URL scheme.
	/// </summary>
	private void ShowGoGameCenterPopup()
	{
		string title = ResourceManager.Instance.GetString("err_error");
		string description = ResourceManager.Instance.GetString("error_connect_failed_ios_gamecenter");
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, description, OnGotoGameCenter, false);
	}

	private void OnGotoGameCenter(Notice.Return ret)
	{
		switch(ret)
		{
			case Notice.Return.kYes:
				Application.OpenURL("gamecenter:");
				break;
			case Notice.Return.kNo:
				break;
		}
	}
}
