/*
 * Shows incoming friend requests fetched from the server, or the guest friends not yet requested,
 * as two tabs in one popup. After Init clears m_init, Update starts the fetch once. When the fetch
 * ends, InitUI opens the guest tab if any guest friend is unrequested and the request tab
 * otherwise. Switching tabs releases both tabs' slots through DragData before spawning new ones
 * from a prefab. SetAddFriend makes ClosePopup reload the lobby friend list.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scrollable slot list. Init records the panel's start position, and Release moves the panel
/// back to it after destroying each slot in m_slotList. If Init has not run, Release moves the
/// panel back to the zero vector.
/// </summary>
[Serializable]
public class DragData
{
	public GameObject m_uiParent;
	public UIDraggablePanel m_uiPanel;
	public UIGrid m_uiGrid;
	
	Vector3 m_panelPosition = Vector3.zero;
	/// <summary>
	/// Release destroys only slots held in this list, so every spawned slot must be added to it.
	/// </summary>
	[HideInInspector]
	public List<GameObject> m_slotList = new List<GameObject>();
	
	public void Init()
	{
		m_panelPosition = m_uiPanel.transform.localPosition;
	}
	
	public void Release()
	{
		for( int i=0; i<m_slotList.Count; i++ )
		{
			NGUITools.DestroyImmediate(m_slotList[i]);
		}
		m_slotList.Clear();
		
		m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
		m_uiGrid.Reposition();
	}
}

public class FriendRequest
{
	public string UserKey;
	public string UserId;
	public int Level;
	public int CharacterId;
	public string ProfileURL;
	/// <summary>
	/// InitRequestFriend skips entries whose Enable is false; the fetch always sets it to true.
	/// </summary>
	public bool Enable = true;
}

public class FriendRequestPopup : Popup 
{
	public UILabel m_uiTitle;
	public DragData m_uiRequest;
	public DragData m_uiGuest;
	
	public GameObject m_uiRequestOn;
	public GameObject m_uiRequestOff;
	public GameObject m_uiGuestOn;
	public GameObject m_uiGuestOff;
	public GameObject m_uiEmpty;
	public GameObject m_uiEmptyGuest;
	
	GameObject m_prefabRequestSlot;
	GameObject m_prefabGuestSlot;
	
	List<FriendRequest> m_friendRequest = new List<FriendRequest>();
	/// <summary>
	/// Set by SetAddFriend and cleared by Init; decides whether ClosePopup reloads the lobby friend
	/// list.
	/// </summary>
	bool m_bAddFriend;
	
	/// <summary>
	/// False until the request fetch has started; Init and OnDisable reset it, so Update fetches
	/// again the next time the popup runs.
	/// </summary>
	bool m_init;
	
	void Awake()
	{
		m_uiRequest.Init();
		m_uiGuest.Init();

		m_prefabRequestSlot = ResourceManager.Instance.GetSlotPrefab("friend_request");
		m_prefabGuestSlot = ResourceManager.Instance.GetSlotPrefab("friend_guestfriend");
	}
	
	void OnDisable()
	{
		m_uiRequest.Release();
		m_uiGuest.Release();
		
		m_init = false;
	}

	public override void Init()
	{
		base.Init();

		m_bAddFriend = false;
		
		m_init = false;
	}

	/// <summary>
	/// The flag limits this to one fetch until Init or OnDisable resets it.
	/// </summary>
	void Update()
	{
		if( !m_init )
		{
			m_init = true;
			StartCoroutine("RequestFriendRequest");
		}
	}
	
	IEnumerator RequestFriendRequest()
	{
		Post message = new Post("get_friendrequest.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		int code = -1000;
		if( NetworkManager.Instance.Success() )
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			code = Extension.ToInt(xml.GetInnerValue("response/code"));
			if( code == 0 )
			{
				// The list is cleared only on code 0, so a failed fetch keeps the earlier
				// requests; InitUI runs in either case.
				m_friendRequest.Clear();
				
				XmlNodeList nodeList = xml.SelectNodes("response/data");
				foreach( XmlNode node in nodeList )
				{
					FriendRequest request = new FriendRequest();
					request.UserKey = node.GetAttrValue("appid");
					request.UserId = node.GetAttrValue("userid");
					request.Level = node.GetAttrValue("level").ToInt();
					request.CharacterId = node.GetAttrValue("characterid").ToInt();
					
					string profileURL = node.GetAttrValue("url");
					// The url attribute arrives URL-escaped, e.g. %2F becomes /.
					request.ProfileURL = WWW.UnEscapeURL(profileURL);
					request.Enable = true;
					m_friendRequest.Add( request );
				}
				// PlayerInfo's request count is set to the number of entries received.
				PlayerInfo.Instance.FriendRequestCount = m_friendRequest.Count;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();
		
		InitUI();
	}
	
	void InitUI()
	{
		// The guest tab is chosen whenever at least one guest friend has not been requested yet.
		if( CheckGuestFriend() )
		{
			InitGuestFriend();
		}
		else
		{
			InitRequestFriend();
		}
	}
	
	bool CheckGuestFriend()
	{
		List<UserFriend> userFriend = FriendInfo.Instance.GuestFriendList;
		for( int i=0; i<userFriend.Count; i++ )
		{
			if( !userFriend[i].RequestFriendAlready )
			{
				return true;
			}
		}
		return false;
	}
	
	void InitGuestFriend()
	{
		m_uiTitle.text = ResourceManager.Instance.GetString("lb_friendrequestpopup_guest");
		
		m_uiRequest.Release();
		m_uiGuest.Release();
		
		m_uiRequestOn.SetActive(true);
		m_uiRequestOff.SetActive(false);
		m_uiGuestOn.SetActive(false);
		m_uiGuestOff.SetActive(true);
		
		m_uiGuest.m_uiParent.SetActive(true);
		m_uiRequest.m_uiParent.SetActive(false);
		
		DragData data = m_uiGuest;
		
		List<UserFriend> userFriend = FriendInfo.Instance.GuestFriendList;
		int index = 0;
		for( int i=0; i<userFriend.Count; i++ )
		{
			// Only unrequested guests get slots, and index counts only slots that have the
			// component. Example: guests A (requested), B and C give B index 0 and C index 1.
			if( !userFriend[i].RequestFriendAlready )
			{
				GameObject item = NGUITools.AddChild( data.m_uiGrid.gameObject, m_prefabGuestSlot );
				
				FriendGuestFriendSlot slot = item.GetComponent<FriendGuestFriendSlot>();
				if( slot )
				{
					slot.Init(userFriend[i], index);
					index++;
				}
				data.m_slotList.Add( item );
			}
		}
		data.m_uiGrid.Reposition();
		
		// The guest tab only ever shows m_uiEmptyGuest; m_uiEmpty belongs to the request tab.
		if( data.m_slotList.Count > 0 )
		{
			m_uiEmpty.SetActive(false);
			m_uiEmptyGuest.SetActive(false);
		}
		else
		{
			m_uiEmpty.SetActive(false);
			m_uiEmptyGuest.SetActive(true);
		}
	}
	
	void InitRequestFriend()
	{
		m_uiTitle.text = ResourceManager.Instance.GetString("lb_friendrequestpopup_request");
		
		m_uiRequest.Release();
		m_uiGuest.Release();
		
		m_uiRequestOn.SetActive(false);
		m_uiRequestOff.SetActive(true);
		m_uiGuestOn.SetActive(true);
		m_uiGuestOff.SetActive(false);
		
		m_uiGuest.m_uiParent.SetActive(false);
		m_uiRequest.m_uiParent.SetActive(true);

		DragData data = m_uiRequest;

		int _Index = 0;
		// Disabled requests get no slot, and _Index counts only the slots initialized, so it can
		// be lower than i.
		for( int i=0; i<m_friendRequest.Count; i++ )
		{
			if( !m_friendRequest[i].Enable )
			{
				continue;
			}
			GameObject item = NGUITools.AddChild( data.m_uiGrid.gameObject, m_prefabRequestSlot );
			
			FriendRequestSlot slot = item.GetComponent<FriendRequestSlot>();
			if( slot )
			{
				slot.Init( m_friendRequest[i], this, _Index );
			    _Index++;
			}
			
			data.m_slotList.Add( item );
		}
		data.m_uiGrid.Reposition();
		
		if( data.m_slotList.Count > 0 )
		{
			m_uiEmpty.SetActive(false);
			m_uiEmptyGuest.SetActive(false);
		}
		else
		{
			m_uiEmpty.SetActive(true);
			m_uiEmptyGuest.SetActive(false);
		}
	}
	
	public void OnBtMessage(GameObject go)
    {
		switch( go.name )
		{
		// The tab buttons rebuild the chosen tab from the data already loaded, with no new fetch.
		case "Bt_guestfriend_on":
			InitGuestFriend();
			break;
		case "Bt_request_on":
			InitRequestFriend();
			break;
		case "Bt_Close":
			ClosePopup();
			break;
		case "Bt_Search":
			PopupManager.Instance.AddPopup("friend_search");
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Marks that a friend was added while the popup was open, so ClosePopup reloads the lobby
	/// friend list.
	/// </summary>
	public void SetAddFriend()
	{
		m_bAddFriend = true;
	}

	public override void ClosePopup()
	{
		base.ClosePopup();
		
		if( m_bAddFriend )
		{
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if( lobby )
			{
				lobby.ReloadUserFriend();
			}
		}
	}
}
