/*
 * One incoming friend request row with accept and reject buttons. Accepting first checks the
 * 200-friend cap. Keys containing "Q" are rejected with a notice. Any other key goes to an
 * external friends service, and only its success callback runs the server accept post. Both the
 * accept and reject posts end by disabling the request, switching the buttons to a result state,
 * telling the parent popup, and lowering the player's pending request count.
 */
using UnityEngine;
using System.Collections;

public class FriendRequestSlot : MonoBehaviour {
	public UILabel m_uiName = null;
	public UILabel m_uiLevel = null;
	public IconFriend m_uiIconFriend = null;
	public GameObject m_uiAccept = null;
	public GameObject m_uiAccepted = null;
	public GameObject m_uiReject = null;
	public GameObject m_uiRejected = null;
	public GameObject m_uiBgOdd = null;
	public GameObject m_uiBgEven = null;

	private FriendRequest m_friendRequest = null;
	private FriendRequestPopup m_popup = null;

	void Awake()
	{
		// Both buttons start active with neither result marker shown until a server reply arrives.
		m_uiAccept.SetActive(true);
		m_uiAccepted.SetActive(false);
		m_uiReject.SetActive(true);
		m_uiRejected.SetActive(false);
	}

	void Update()
	{
	}

	public void Init(FriendRequest request, FriendRequestPopup popup, int index)
	{
		m_friendRequest = request;
		m_popup = popup;

		m_uiName.text = request.UserId;
		m_uiLevel.text = string.Format("Lv.{0}", request.Level);
		m_uiIconFriend.LoadProfile(request.UserKey, request.ProfileURL);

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


	}

	void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_accept":
			if (FriendInfo.Instance.GetFriendCount() >= 200)
			{
				string title = ResourceManager.Instance.GetString("lb_notice_title");
				string msgTooMany = ResourceManager.Instance.GetString("err_over_friends_count");
				PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msgTooMany, false);
			}
			else
			{
				// The loading popup is opened here and closed by the success or failure callback.
				PopupManager.Instance.AddLoading();

				// Any "Q" in the request key sends the row down the reject path with a notice
				// instead of an add.
				if (m_friendRequest.UserKey.IndexOf("Q") != -1)
				{
					string NoticeTitle = ResourceManager.Instance.GetString("lb_notice_title");
					string QuitMassge = ResourceManager.Instance.GetString("Dradevo_QUIT_USER");
					PopupManager.Instance.AddNotice(Notice.Type.kOk, NoticeTitle, QuitMassge, false);
					StartCoroutine("RequestFriendReject");
				}
				else
				{
					// The key is parsed as an int, so a non-numeric key throws a FormatException
					// here before any request is made.
					Friends.Instance.RequestAddFriend(int.Parse(m_friendRequest.UserKey), OnResponseAddFriendsComplete, OnResponseAddFriendsFail);
				}
			}
			break;
		case "btn_reject":
			OnRequestFriendReject();
			break;
		}
	}

	public void OnResponseAddFriendsComplete()
	{
		PopupManager.Instance.CloseLoading();
		// The friends service succeeded; the game server is told about the acceptance in a
		// separate post.
		StartCoroutine("RequestFriendAccept");
	}

	public void OnResponseAddFriendsFail(int errorCode, string errorMessage)
	{
		PopupManager.Instance.CloseLoading();

		// The numeric error code is turned into its enum member name, and that name is used as the
		// string key for the localized message.
		string dradevoCodeKey = ((DradevoErrorCode)errorCode).ToString();

		string titleKey = ResourceManager.Instance.GetString("err_error");
		string messageKey = ResourceManager.Instance.GetString(dradevoCodeKey);

		// Each listed code shows its localized message with this object as the notice target and
		// "OnRejectFriend" as the callback name; unknown codes get a generic message with the code
		// filled in.
		switch (errorCode)
		{
			case (int)DradevoErrorCode.ERR_QUIT_USER:
				{
					// ERR_QUIT_USER - 탈퇴한 유저
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}

			case (int)DradevoErrorCode.ERR_DIFFERENT_PARTICPATION_TYPE:
				{
					// ERR_DIFFERENT_PARTICPATION_TYPE - 타 유저에서 참여요청이 들어왔을때
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}
			case (int)DradevoErrorCode.ERR_FRIEND_COUNT_OVER:
				{
					// ERR_FRIEND_COUNT_OVER - 나의제한 인원초과 시
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}
			case (int)DradevoErrorCode.ERR_FRIEND_OTHER_COUNT_OVER:
				{
					// ERR_FRIEND_OTHER_COUNT_OVER - 상대 제한 인원 초과 시
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}
			case (int)DradevoErrorCode.ERR_FRIEND_REQ_OVER:
				{
					// ERR_FRIEND_REQ_OVER - 친구 요청 카운트 초과
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}
			case (int)DradevoErrorCode.ERR_FRIEND_OTHER_REQ_OVER:
				{
					// ERR_FRIEND_OTHER_REQ_OVER - 상대 친구 요청 초과
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, gameObject, "OnRejectFriend", false);
					break;
				}
			default:
				{
					// ERR_APPLICATION 및 기타 오류
					string errorMessage2 = ResourceManager.Instance.GetString("err_errormsg_dradevo");
					// The generic pattern receives the raw numeric code, e.g. code 500 shows that
					// number in the message.
					messageKey = string.Format(errorMessage2, errorCode);
					PopupManager.Instance.AddNotice(Notice.Type.kOk, titleKey, messageKey, false);
					break;
				}

		}
	}

	IEnumerator RequestFriendAccept()
	{
		Post message = new Post("req_friendrequest_accept.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_friendRequest.UserKey);

		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success())
		{
			System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();

			// Code 0 shows the accepted marker; any other code still disables the request and
			// shows the rejected marker, so both outcomes lower the pending count.
			if (code == 0)
			{
				m_popup.SetAddFriend();

				m_friendRequest.Enable = false;
				m_uiAccept.SetActive(false);
				m_uiAccepted.SetActive(true);
				m_uiReject.SetActive(false);
				m_uiRejected.SetActive(false);

				// Decremented per handled request so the player's request counter drops as each
				// request is resolved.
				PlayerInfo.Instance.FriendRequestCount -= 1;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
				m_friendRequest.Enable = false;
				m_uiAccept.SetActive(false);
				m_uiAccepted.SetActive(false);
				m_uiReject.SetActive(false);
				m_uiRejected.SetActive(true);

				PlayerInfo.Instance.FriendRequestCount -= 1;
			}
		}

		PopupManager.Instance.CloseLoading();
	}

	void OnRequestFriendReject()
	{
		StartCoroutine("RequestFriendReject");
	}

	IEnumerator RequestFriendReject()
	{
		Post message = new Post("req_friendrequest_reject.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_friendRequest.UserKey);

		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success())
		{
			System.Xml.XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();

			// Only a code-0 reply updates the row and the count; other codes go to the failure
			// handler and leave the row unchanged.
			if (code == 0)
			{
				m_popup.SetAddFriend();

				m_friendRequest.Enable = false;
				m_uiAccept.SetActive(false);
				m_uiAccepted.SetActive(false);
				m_uiReject.SetActive(false);
				m_uiRejected.SetActive(true);

				PlayerInfo.Instance.FriendRequestCount--;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}

		PopupManager.Instance.CloseLoading();
	}
}
