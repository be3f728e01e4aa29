/*
 * Looks up a user by nickname on the server and shows the result in a single guest-friend slot.
 * OnEnable hides the slot and clears the input. The search button checks the text before starting
 * RequestFriendSearch. A code 0 response builds a UserFriend, which InitFriendUI passes to the
 * slot.
 */
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class FriendSearchPopup : Popup 
{
	public UIInput m_uiInput;
	public FriendGuestFriendSlot m_uiSlot;
	
	private UserFriend m_userFriend;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		m_uiSlot.gameObject.SetActive(false);
		m_uiInput.text = string.Empty;
	}
	
	private void OnDestroy()
	{
		m_userFriend = null;
	}
	
	private void OnBtMessage(GameObject obj)
	{
		switch( obj.name )
		{
		case "Bt_Search":
			// Empty text shows a notice. Text that fails NickName.IsValidText sends no request and
			// gets no message here.
			if( m_uiInput.text.Length != 0 )
			{
				if( true == NickName.IsValidText(m_uiInput.text) )
				{
					StartCoroutine( "RequestFriendSearch" );
				}
			}
			else
			{
				PopupManager.Instance.AddNoticeSimple(ResourceManager.Instance.GetString("notice_write_nickname"), false );
			}
			break;
		case "Bt_Ok":
		case "Bt_Close":
			ClosePopup();
			break;
		default:
			break;
		}
	}
	
	IEnumerator RequestFriendSearch()
	{
		Post msg = new Post( "get_friend_search.php" );
		msg.AddField( "strUserId", m_uiInput.text );
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(msg));
		if( NetworkManager.Instance.Success() )
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			if( code == 0 )
			{
				// Only the key, profile url, user id and level are read, and the user id fills
				// Nickname.
				string userKey = xml.GetInnerValue("response/appid");
				string url = xml.GetInnerValue("response/profileurl");
         		string profileURL = WWW.UnEscapeURL(url);
				string userId = xml.GetInnerValue("response/userid");
				int level = xml.GetInnerValue("response/level").ToInt();
				
				m_userFriend = new UserFriend();
				m_userFriend.Userkey = userKey;
				m_userFriend.ProfileURL = profileURL;
				m_userFriend.Level = level;
				m_userFriend.Nickname = userId;
				InitFriendUI();
			}
			else
			{
				// A non-zero code goes to AddErrorNotice, and any earlier result slot stays
				// visible.
				PopupManager.Instance.AddErrorNotice(code);
			}
		}
		PopupManager.Instance.CloseLoading();
	}
	
	void InitFriendUI()
	{
		m_uiSlot.gameObject.SetActive(true);
		m_uiSlot.Init( m_userFriend, 0 );
	}
}
