/*
 * One guest row in the friend list with a request button. Clicking it runs a chain of checks: the
 * player's own key, an earlier request, existing friendship, an earlier request recorded in
 * FriendInfo, and a 200-friend cap. Only if all pass does it post the add-friend request to the
 * server. On success the request flag is set on the row's UserFriend and on FriendInfo's entry.
 * Update polls that flag so the button turns into the requested state even when another path sets
 * it.
 */
using UnityEngine;
using System.Collections;

public class FriendGuestFriendSlot : MonoBehaviour {
	public UILabel m_uiName = null;
	public UILabel m_uiLevel = null;
	public IconFriend m_uiIconFriend = null;
	public GameObject m_uiRequest = null;
	public GameObject m_uiRequested = null;
	public GameObject m_uiBgOdd = null;
	public GameObject m_uiBgEven = null;

	private UserFriend m_userFriend = null;

	private bool m_waitAddFriend = false;

	void Awake()
	{
		m_uiRequest.SetActive(true);
		m_uiRequested.SetActive(false);
	}

	void Update()
	{
		// Runs every frame and dereferences m_userFriend, so the slot must be given its UserFriend
		// through Init before its first Update.
		if (m_userFriend.RequestFriendAlready == true)
		{
			m_uiRequest.SetActive(false);
			m_uiRequested.SetActive(true);
		}
	}

	public void Init(UserFriend userFriend, int index)
	{
		m_userFriend = userFriend;

		m_uiName.text = userFriend.Nickname;
		m_uiLevel.text = string.Format("Lv.{0}", userFriend.Level);

		m_uiIconFriend.LoadProfile(userFriend.Userkey, userFriend.ProfileURL);

		// Even indexes get the even background, e.g. 0, 2, 4; odd indexes get the other.
		if (index % 2 == 0)
		{
			m_uiBgEven.SetActive(true);
			m_uiBgOdd.SetActive(false);
		}
		else
		{
			m_uiBgEven.SetActive(false);
			m_uiBgOdd.SetActive(true);
		}

		m_uiRequest.SetActive(true);
		m_uiRequested.SetActive(false);
	}

	void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		// Each rejection shows a notice and also switches the button to requested, so it can't be
		// pressed again for that row.
		case "btn_request":
			if (m_userFriend.Userkey == NetworkManager.Instance.Userkey)
			{
				string key = ResourceManager.Instance.GetString("ui_addfriend_error_myself");
				PopupManager.Instance.AddNoticeSimple(key, true);

				m_uiRequest.SetActive(false);
				m_uiRequested.SetActive(true);
			}
			else if (m_userFriend.RequestFriendAlready == true)
			{
				string key = ResourceManager.Instance.GetString("ui_addfriend_error_alreadyrequest");
				PopupManager.Instance.AddNoticeSimple(key, true);

				m_uiRequest.SetActive(false);
				m_uiRequested.SetActive(true);
			}
			else
			{
				UserFriend friend = FriendInfo.Instance.GetFriend(m_userFriend.Userkey);
				if (friend != null)
				{
					if (friend.Status == FriendStatus.kFriend)
					{
						string key = ResourceManager.Instance.GetString("ui_addfriend_error_alreadyfriend");
						PopupManager.Instance.AddNoticeSimple(key, true);

						m_uiRequest.SetActive(false);
						m_uiRequested.SetActive(true);
						// Leaves the switch directly, so the friend-count cap check and the
						// request below are skipped.
						break;
					}
					else if (friend.RequestFriendAlready == true)
					{
						string key = ResourceManager.Instance.GetString("ui_addfriend_error_alreadyrequest");
						PopupManager.Instance.AddNoticeSimple(key, true);

						m_uiRequest.SetActive(false);
						m_uiRequested.SetActive(true);
						break;
					}
				}

				// 200 or more current friends blocks the request with an OK notice instead of
				// contacting the server.
				if (FriendInfo.Instance.GetFriendCount() >= 200)
				{
					string title = ResourceManager.Instance.GetString("lb_notice_title");
					string msg = ResourceManager.Instance.GetString("err_over_friends_count");
					PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, false);
				}
				else
				{
					StartCoroutine("RequestAddFriend");
				}
			}
			break;
		}
	}

	/// <summary>
	/// Shows a yes/no confirm and keeps the coroutine alive until m_waitAddFriend is cleared,
	/// either by a No answer or at the end of RequestAddFriend.
	/// </summary>
	IEnumerator AddFriend()
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string key = ResourceManager.Instance.GetString("ui_addfriend");
		string msg = string.Format(key, m_userFriend.Nickname);
		PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, this.gameObject, "OnReturnAddFriend", false);

		m_waitAddFriend = true;
		while (m_waitAddFriend)
		{
			yield return null;
		}
	}

	void OnReturnAddFriend(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			StartCoroutine("RequestAddFriend");
			break;
		case Notice.Return.kNo:
			m_waitAddFriend = false;
			break;
		}
	}

	IEnumerator RequestAddFriend()
	{
		Post message = new Post("req_addfriend.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_userFriend.Userkey);

		bool success = false;

		PopupManager.Instance.AddLoading();
		// Waits for the send to finish; if the transport fails, the code check is skipped and only
		// the loading popup is closed.
		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success())
		{
			System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			// A response code of 0 means accepted; any other code is passed to the network
			// manager's failure handling.
			int code = xml.GetInnerValue("response/code").ToInt();

			if (code == 0)
			{
				success = true;
				m_userFriend.RequestFriendAlready = true;
				m_uiRequest.SetActive(false);
				m_uiRequested.SetActive(true);

				// FriendInfo's entry is a separate lookup from m_userFriend, so both are flagged
				// to keep later checks in OnBtMessage consistent.
				UserFriend friend = FriendInfo.Instance.GetFriend(m_userFriend.Userkey);
				if (friend != null)
				{
					friend.RequestFriendAlready = true;
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}

		PopupManager.Instance.CloseLoading();

		// Clears the wait flag whether or not the request succeeded, which ends a pending
		// AddFriend loop.
		m_waitAddFriend = false;

		if (success)
		{
			// The friend-request mission is counted only after a code-0 response, once per
			// request.
			MissionManager.Instance.CheckInEtc(Const.MissionType.kFriendRequest, 1);
		}
	}
}
