/*
 * Shows one user's profile in a popup and lets the viewer delete, favorite, befriend or send a
 * present to that user through server requests. Init fills the labels, spawns a character model
 * and an optional pet icon, and picks the visible buttons. The choice depends on whether the user
 * is the local player, a guest or deleted friend, or a friend. OnBtMessage receives clicks by
 * object name and either opens a confirmation notice or starts a request coroutine. Each coroutine
 * wraps NetworkManager.Send in a loading overlay and updates FriendInfo and the buttons when the
 * response code is 0.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class FriendInfoPopup : Popup 
{
	public UILabel m_uiTitle;
	public UILabel m_uiName;
	public UILabel m_uiLevel;
	public UILabel m_uiRecord;
	public GameObject m_uiIconCharacter;
	/// <summary>
	/// Spawned by Init under m_uiIconCharacter and destroyed in OnDisable, so each time the popup
	/// opens it starts with no leftover model.
	/// </summary>
	Character m_character;
	public GameObject m_uiIconPet;
	/// <summary>
	/// Set only when the user's pet id is above zero; OnDisable checks it for null before
	/// destroying it.
	/// </summary>
	GameObject m_iconPet;
	
	public IconFriend m_uiIconFriend;
	public GameObject m_uiButton;
	public GameObject m_uiButtonNoPresent;
	public GameObject m_uiButtonMySelf;
	public GameObject m_uiButtonAddFriend;
	public GameObject m_uiButtonAddFriendAlready;
	public GameObject m_uiFavoriteOn;
	public GameObject m_uiFavoriteOff;
	
	UserInfo m_userInfo;
	
	/// <summary>
	/// Favorite state passed to Init; ClosePopup compares it with the FriendInfo entry to detect a
	/// favorite change made while the popup was open. Init forces it to false for the local player.
	/// </summary>
	bool m_initFavorite = false;
	
	void Awake()
	{
		// Default button layout before Init runs: with IsIOSReview set, the no-present button
		// replaces the present button. Both favorite toggles start hidden, so only Init can show
		// them.
		if( NetworkManager.Instance.IsIOSReview )
		{
			m_uiButton.SetActive(false);
			m_uiButtonNoPresent.SetActive(true);
			m_uiButtonMySelf.SetActive(false);
			m_uiButtonAddFriend.SetActive(false);
			m_uiButtonAddFriendAlready.SetActive(false);
		}
		else
		{
			m_uiButton.SetActive(true);
			m_uiButtonNoPresent.SetActive(false);
			m_uiButtonMySelf.SetActive(false);
			m_uiButtonAddFriend.SetActive(false);
			m_uiButtonAddFriendAlready.SetActive(false);
		}
		m_uiFavoriteOn.SetActive(false);
		m_uiFavoriteOff.SetActive(false);
	}
	
	void OnDisable()
	{
		// Unity object truthiness: false when the character was never created or has already been
		// destroyed.
		if( m_character )
		{
			NGUITools.DestroyImmediate(m_character.gameObject);
			m_character = null;
		}
		if( m_iconPet != null )
		{
			NGUITools.DestroyImmediate(m_iconPet);
			m_iconPet = null;
		}
	}

	public void Init( UserInfo userInfo, bool favorite )
	{
		m_userInfo = userInfo;
		m_initFavorite = favorite;
		
		if( userInfo.Userkey == NetworkManager.Instance.Userkey )
		{
			m_uiTitle.text = ResourceManager.Instance.GetString("lb_friendinfopopup_myinfo_title");
		}
		else
		{
			m_uiTitle.text = ResourceManager.Instance.GetString("lb_friendinfopopup_title");
		}
		m_uiName.text = userInfo.Nickname;
		m_uiLevel.text = userInfo.Level.ToString();
		// Formats with group separators, e.g. 1234567 becomes 1,234,567 under the current culture.
		m_uiRecord.text = userInfo.RankGamePoint.ToString("#,##0");
		
		m_character = Character.CreateCharacter(m_uiIconCharacter, userInfo.CharacterId, userInfo.CapeId);
		m_character.SetStatus(Character.Status.kPlay);
		m_character.SetSpeed(0.5f);
		
		// A pet id of zero or less means no pet, so no icon is loaded.
		if( userInfo.PetId > 0 )
		{
			m_iconPet = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kPet, userInfo.PetId, m_uiIconPet);
		}
		
		m_uiIconFriend.LoadProfile( userInfo.Userkey, userInfo.ProfileURL );
		
		// Each branch turns on one button set: the self button for the local player, add-friend or
		// already-requested for guest and deleted friends, and present plus a favorite toggle for
		// friends. Any other status keeps the layout set in Awake.
		if( m_userInfo.Userkey == NetworkManager.Instance.Userkey )
		{
			m_uiButton.SetActive(false);
			m_uiButtonNoPresent.SetActive(false);
			m_uiButtonMySelf.SetActive(true);
			m_uiButtonAddFriend.SetActive(false);
			m_uiButtonAddFriendAlready.SetActive(false);
			m_uiFavoriteOn.SetActive(false);
			m_uiFavoriteOff.SetActive(false);
			m_initFavorite = false;
		}
		else if( m_userInfo.Status == FriendStatus.kGuestFriend || m_userInfo.Status == FriendStatus.kDeleteFriend )
		{
			m_uiButton.SetActive(false);
			m_uiButtonNoPresent.SetActive(false);
			m_uiButtonMySelf.SetActive(false);
			// RequestAddFriend sets this flag, so reopening the popup for the same UserInfo shows
			// the already-requested button.
			if( m_userInfo.RequestFriendAlready )
			{
				m_uiButtonAddFriend.SetActive(false);
				m_uiButtonAddFriendAlready.SetActive(true);
			}
			else
			{
				m_uiButtonAddFriend.SetActive(true);
				m_uiButtonAddFriendAlready.SetActive(false);
			}
			m_uiFavoriteOn.SetActive(false);
			m_uiFavoriteOff.SetActive(false);
		}
		else if( m_userInfo.Status == FriendStatus.kFriend )
		{
			if( NetworkManager.Instance.IsIOSReview )
			{
				m_uiButton.SetActive(false);
				m_uiButtonNoPresent.SetActive(true);
				m_uiButtonMySelf.SetActive(false);
				m_uiButtonAddFriend.SetActive(false);
				m_uiButtonAddFriendAlready.SetActive(false);
			}
			else
			{
				m_uiButton.SetActive(true);
				m_uiButtonNoPresent.SetActive(false);
				m_uiButtonMySelf.SetActive(false);
				m_uiButtonAddFriend.SetActive(false);
				m_uiButtonAddFriendAlready.SetActive(false);
			}
			
			if( m_initFavorite )
			{
				m_uiFavoriteOn.SetActive(true);
				m_uiFavoriteOff.SetActive(false);
			}
			else
			{
				m_uiFavoriteOn.SetActive(false);
				m_uiFavoriteOff.SetActive(true);			
			}
		}
	}
	
	void OnBtMessage( GameObject go )
	{
		// Dispatches on the clicked GameObject's name; names not listed are ignored.
		switch( go.name )
		{
		case "Bt_Delete":
			{
				string title = ResourceManager.Instance.GetString("ui_notice_title");
				string text = ResourceManager.Instance.GetString("ui_deletefriend");			
				text = string.Format(text, m_userInfo.Nickname);
				// The yes/no notice calls OnDeleteFriend on this gameObject by method name, so
				// that method must keep its name and signature.
				PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, text, gameObject, "OnDeleteFriend", false);
			}
			break;
		case "Bt_Close":
		case "Bt_Ok":
			ClosePopup();
			break;
		case "Bt_Present":
			{
				// The present popup gets the friend's nickname and key, and this popup closes
				// right after, even if the component was not found.
				GameObject popup = PopupManager.Instance.AddPopup("presentcashshop");
				PresentCashShopPopup present = popup.GetComponent<PresentCashShopPopup>();
				if( present )
				{
					present.SetFriend(m_userInfo.Nickname, m_userInfo.Userkey);
				}
				ClosePopup();
			}
			break;
		case "Bt_Profile":
			{
				App.Instance.Main();
			}
			break;
		case "Bt_FavoriteOn":
			// Bt_FavoriteOn is the button shown while the user is a favorite, so pressing it
			// requests false; Bt_FavoriteOff requests true.
			StartCoroutine("RequestFriendFavorite", false);
			break;
		case "Bt_FavoriteOff":
			StartCoroutine("RequestFriendFavorite", true);
			break;
		case "Bt_AddFriend":
			StartCoroutine("RequestAddFriend");
			break;
		default:
			break;
		}
	}
	
	void OnDeleteFriend( Notice.Return ret )
	{
		if( ret == Notice.Return.kYes )
		{
			// Only a Yes reply deletes; any other return leaves the friend as is.
			StartCoroutine(RequestDeleteFriend(m_userInfo.Userkey));
		}
	}
	
	/// <summary>
	/// On code 0, marks the local entry as deleted, passes it to AddFriend and removes it from the
	/// user friend list, then refreshes the daily rank and the lobby rank UI. The popup closes
	/// whatever the outcome, and a non-zero code is not reported here.
	/// </summary>
	IEnumerator RequestDeleteFriend(string friendUserKey)
	{
		Post message = new Post("req_delfriend.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", friendUserKey);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if( NetworkManager.Instance.Success() )
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = Extension.ToInt(xml.GetInnerValue("response/code"));
			if( code == 0 )
			{
				UserFriend friend = FriendInfo.Instance.GetUserFriend(friendUserKey);
				if( friend != null )
				{
					friend.Status = FriendStatus.kDeleteFriend;
					FriendInfo.Instance.AddFriend(friend);
					FriendInfo.Instance.RemoveUserFriend(friendUserKey);
					DailyRankInfo.Instance.UpdateFriendStatus();
				}
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				if( lobby )
				{
					lobby.InitRankUI(false);
				}
			}
		}
		PopupManager.Instance.CloseLoading();
		
		ClosePopup();
	}
	
	/// <summary>
	/// Sends the flag as 1 or 0. On code 0 it updates the FriendInfo entry and swaps the visible
	/// toggle; any other code goes to ResponseFail. A failed transport skips both and only closes
	/// the loading overlay.
	/// </summary>
	IEnumerator RequestFriendFavorite(bool favorite)
	{
		Post message = new Post("req_friend_favorite.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_userInfo.Userkey);
		message.AddField("favorite",  favorite ? 1 : 0);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if( NetworkManager.Instance.Success() )
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = Extension.ToInt(xml.GetInnerValue("response/code"));
			if( code == 0 )
			{
				UserFriend friend = FriendInfo.Instance.GetUserFriend(m_userInfo.Userkey);
				if( friend != null )
				{
					friend.Favorite = favorite;
				}
				if( favorite )
				{
					m_uiFavoriteOn.SetActive(true);
					m_uiFavoriteOff.SetActive(false);
				}
				else
				{
					m_uiFavoriteOn.SetActive(false);
					m_uiFavoriteOff.SetActive(true);
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Rebuilds the lobby rank UI only when the friend's current favorite differs from the value
	/// given to Init. Example: Init with false, then a successful favorite request sets
	/// friend.Favorite to true, so the rank UI reloads. Reads m_userInfo, so Init must have run
	/// first.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();
		
		UserFriend friend = FriendInfo.Instance.GetUserFriend(m_userInfo.Userkey);
		if( friend != null )
		{
			if( m_initFavorite != friend.Favorite )
			{
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				if( lobby )
				{
					lobby.InitRankUI(false);
				}
			}
		}
	}
	
	/// <summary>
	/// On code 0, marks the user as already requested and switches to the already-requested button.
	/// The friend-request mission counts 1 only on success and only after the loading overlay has
	/// closed.
	/// </summary>
	IEnumerator RequestAddFriend()
	{
		Post message = new Post("req_addfriend.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_userInfo.Userkey);
		
		// Declared outside the response branch so the mission check can run after CloseLoading.
		bool success = false;
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if( NetworkManager.Instance.Success() )
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = Extension.ToInt(xml.GetInnerValue("response/code"));
			if( code == 0 )
			{
				success = true;
				
				m_userInfo.RequestFriendAlready = true;
				m_uiButtonAddFriend.SetActive(false);
				m_uiButtonAddFriendAlready.SetActive(true);
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();
		
		if( success )
		{
			MissionManager.Instance.CheckInEtc(Const.MissionType.kFriendRequest, 1);
		}
	}
}
