/*
 * Runs the result screen. On Awake the new-record effect is hidden, then shown after a short delay
 * if the result is a new record. The Lobby or Close button starts a coroutine that may first show
 * a guest-friend popup and wait for it to close, then calls GotoLobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameResultMain : MonoBehaviour
{
	public GameObject m_uiNewRecordEffect;

	private bool m_showPopupGuest = false;
	private int m_gotoLobbyCount = 0;

	private void Awake()
	{
		InitUI();
	}

	private void InitUI()
	{
		m_uiNewRecordEffect.SetActive(false);
		StartCoroutine("ShowGamePointIncrease");
	}

	private void SetNewRecord()
	{
		if (GameResultInfo.Instance.NewRecord)
		{
			m_uiNewRecordEffect.SetActive(true);
		}
	}

	private IEnumerator ShowGamePointIncrease()
	{
		yield return new WaitForSeconds(0.7f * Time.timeScale);

		SetNewRecord();
	}

	private void Update()
	{
	}

	private void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
			case "Bt_Lobby":
			case "Bt_Close":
				// Stopping the coroutine first keeps repeated presses from running two lobby
				// transitions at once.
				StopCoroutine("CheckFriendEscapeAndGotoLobby");
				StartCoroutine("CheckFriendEscapeAndGotoLobby");
				break;
		}
	}

	private IEnumerator CheckFriendEscapeAndGotoLobby()
	{
		List<string> friendList = GameFriendsInfo.Instance.GetRescuedFriendList();

		if (PlayerInfo.Instance.Experience == false && friendList.Count > 0)
		{
			FriendInfo.Instance.SetRescuedFriend(friendList);


			bool hasGuest = false;
			for (int i = 0; i < friendList.Count; ++i)
			{
				UserFriend friend = FriendInfo.Instance.GetGuestFriend(friendList[i]);

				if (friend != null && friend.RequestFriendAlready == false)
				{
					hasGuest = true;
					break;
				}
			}

			// m_showPopupGuest lets the guest popup appear at most once on this screen, and only
			// while the friend count is under 200.
			if (FriendInfo.Instance.GetFriendCount() < 200 && hasGuest == true && m_showPopupGuest == false)
			{
				m_showPopupGuest = true;
				PopupManager.Instance.AddPopup("friend_escapeguest");

				while (PopupManager.Instance.IsActivePopup("friend_escapeguest"))
				{
					yield return null;
				}
			}
		}

		SceneManager.Instance.GetGameResultScene().GotoLobby();

		// From the fourth lobby attempt on, each attempt also triggers a network reconnect.
		++m_gotoLobbyCount;
		if (m_gotoLobbyCount > 3)
		{
			NetworkManager.Instance.OnReconnect();
		}
	}
}
