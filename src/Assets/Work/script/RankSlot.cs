/*
 * Shows one row of a friend ranking and lets the player send a fruit to that friend. Init copies
 * the rank, friend record and favorite flag from a FriendRank, then fills the labels and icons.
 * Update redraws the fruit area every frame from that stored data. A send starts at the
 * Bt_SendFruit button and passes SendFruit's checks. It may then wait for an OK/Cancel notice, and
 * it ends in the RequestSendFruit coroutine. That coroutine posts to the server and, on success,
 * updates the player's fruit counts, the friend's send time and mission progress.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class RankSlot : MonoBehaviour
{
	// Label
	public UILabel		m_uiRank;

	/// <summary>
	/// Sprites for ranks 1 to 3; any other rank uses the m_uiRank label instead.
	/// </summary>
	public UISprite		m_uiRank01;
	public UISprite		m_uiRank02;
	public UISprite		m_uiRank03;

	public UILabel		m_uiName;
	public UILabel		m_uiGamePoint;
	public IconFriend	m_uiIconFriend;

	/// <summary>
	/// UpdateFruitUI keeps only one of the self, friend and favorite backgrounds active at a time.
	/// </summary>
	public GameObject	m_uiBgSelf;
	public GameObject	m_uiBgFriend;
	public GameObject	m_uiBgFavorite;

	public GameObject	m_uiTodayFruit;
	public UISprite     m_uiTodayFruitIcon;

	public GameObject m_uiFriendFruit;

	/// <summary>
	/// On another player's row, UpdateFruitUI makes exactly one of these two send states active.
	/// </summary>
	public GameObject	m_uiFriendFruitSendEnable;
	public GameObject	m_uiFriendFruitSendDisable;

	public UISprite     m_uiFriendFruitIconEnable;
	public UISprite     m_uiFriendFruitIconDisable;
	public UILabel      m_uiFriendFruitDisableTimeText;
	public UISprite     m_uiFruitIconEnable;
	public UISprite     m_uiFruitIconDisable;

	public GameObject	m_uiIconCharacterParent;
	private GameObject m_iconCharacter;
	public GameObject	m_uiIconPetParent;
	private GameObject m_iconPet;
	public GameObject m_uiIconFavorite;
	
	// data
	private string m_userKey;
	/// <summary>
	/// Holds the friend's nickname, not a key; it is only used to fill the send confirmation
	/// message.
	/// </summary>
	private string m_userId;
	/// <summary>
	/// Fruit id from the friend's TodayFruit; ids start at 1, so fruit counts are read at index
	/// m_fruitId-1.
	/// </summary>
	private int m_fruitId;
	private int m_rank;
	private UserFriend m_userFriend;
	private bool m_favorite;

	public RankSlot()
	{
	}
	
	private void Awake()
	{	
	}

	// Update is called once per frame
	void Update()
	{
		// The per-frame redraw keeps the cooldown countdown and the send button state current
		// without an explicit refresh.
		UpdateFruitUI();
	}

	public void Init(FriendRank friendRank)
	{
		// init data
		m_rank = friendRank.Rank;
		m_userFriend = friendRank.UserFriend;
		m_favorite = friendRank.favorite;

		// Favorite rows show no rank at all.
		if(m_favorite)
		{
			m_uiRank.gameObject.SetActive(false);
			m_uiRank01.gameObject.SetActive(false);
			m_uiRank02.gameObject.SetActive(false);
			m_uiRank03.gameObject.SetActive(false);
		}
		else
		{
			// Example: rank 2 shows only the second sprite, while rank 7 writes "7" into the label
			// and hides all three sprites.
			switch(m_rank)
			{
			case 1:
				m_uiRank.gameObject.SetActive(false);

				m_uiRank01.gameObject.SetActive(true);
				m_uiRank02.gameObject.SetActive(false);
				m_uiRank03.gameObject.SetActive(false);
				break;
			case 2:
				m_uiRank.gameObject.SetActive(false);
				
				m_uiRank01.gameObject.SetActive(false);
				m_uiRank02.gameObject.SetActive(true);
				m_uiRank03.gameObject.SetActive(false);
				break;
			case 3:
				m_uiRank.gameObject.SetActive(false);

				m_uiRank01.gameObject.SetActive(false);
				m_uiRank02.gameObject.SetActive(false);
				m_uiRank03.gameObject.SetActive(true);
				break;
			default:
				m_uiRank.text = m_rank.ToString();

				m_uiRank.gameObject.SetActive(true);
				m_uiRank01.gameObject.SetActive(false);
				m_uiRank02.gameObject.SetActive(false);
				m_uiRank03.gameObject.SetActive(false);
				break;
			}
		}

		m_fruitId = m_userFriend.TodayFruit;
		m_userKey = m_userFriend.Userkey;
		m_userId = m_userFriend.Nickname;

		// init ui
		m_uiName.text = m_userFriend.Nickname;
		// Groups thousands, e.g. 1234567 shows as 1,234,567 and 0 shows as 0.
		m_uiGamePoint.text = m_userFriend.RankGamePoint.ToString("#,##0");
		InitIconUI(m_userFriend.CharacterId, m_userFriend.PetId, m_userFriend.CapeId);
		// Called here as well as from Update, so the row is right on its first frame.
		UpdateFruitUI();

		m_uiIconFriend.LoadProfile(m_userFriend.Userkey, m_userFriend.ProfileURL);
	}

	private void UpdateFruitUI()
	{
		// Update can run before Init; without a friend record there is nothing to draw.
		if(m_userFriend == null) return;

		// The player's own row shows their today fruit and no send controls.
		if(m_userKey == NetworkManager.Instance.Userkey)
		{
			m_uiBgSelf.SetActive(true);
			m_uiTodayFruit.SetActive(true);
			// Pads the id to three digits, e.g. fruit 3 uses the sprite itemFruit_rank_003.
			m_uiTodayFruitIcon.spriteName = string.Format("itemFruit_rank_{0:000}", m_fruitId);

			m_uiBgFriend.SetActive(false);
			m_uiBgFavorite.SetActive(false);
			m_uiFriendFruit.SetActive(false);
			m_uiIconFavorite.SetActive(false);
		}
		else
		{
			m_uiBgSelf.SetActive(false);
			m_uiTodayFruit.SetActive(false);
			m_uiFriendFruit.SetActive(true);
			if(m_favorite)
			{
				m_uiBgFriend.SetActive(false);
				m_uiBgFavorite.SetActive(true);
				m_uiIconFavorite.SetActive(true);
			}
			else
			{
				m_uiBgFriend.SetActive(true);
				m_uiBgFavorite.SetActive(false);
				m_uiIconFavorite.SetActive(false);
			}

			// 시간전 보낸 과일
			if(m_userFriend.SendFruitTimeOn == false)
			{
				// When SendFruitTimeOn is false, the button is shown disabled together with a
				// countdown.
				m_uiFriendFruitSendEnable.SetActive(false);
				m_uiFriendFruitSendDisable.SetActive(true);

				m_uiFriendFruitIconDisable.spriteName = string.Format("itemFruit_rank_{0:000}", m_fruitId);
				m_uiFriendFruitDisableTimeText.gameObject.SetActive(true);

				// The cooldown is two hours (120*60 = 7200 s) counted from SendFruitTime, in Unix
				// seconds. Example: a send 1800 s ago leaves 5400 s, which gives hour 1, min 30,
				// sec 0 and the text 1:30:00. A send 6600 s ago leaves 600 s and shows 10:00 with
				// no hour field.
				int now = Help.GetUnixTimeNow();
				float remainTime = 120*60 - (now - m_userFriend.SendFruitTime);
				int hour = (int)remainTime / 3600;
				int min = (int)(remainTime%3600)/60;
				int sec = (int)remainTime%60;
				if(hour > 0)
				{
					m_uiFriendFruitDisableTimeText.text = string.Format("{0}:{1:00}:{2:00}", hour, min, sec);
				}
				else
				{
					m_uiFriendFruitDisableTimeText.text = string.Format("{0:00}:{1:00}", min, sec);
				}
			}
			else if(PlayerInfo.Instance.GetFruitAmount(m_fruitId-1) < 10)	// 보유개수 체크
			{
				// Having fewer than 10 of this fruit also disables sending, but with no countdown,
				// since each send spends 10.
				m_uiFriendFruitSendDisable.SetActive(true);
				m_uiFriendFruitSendEnable.SetActive(false);

				m_uiFriendFruitIconDisable.spriteName = string.Format("itemFruit_rank_{0:000}", m_fruitId);
				m_uiFriendFruitDisableTimeText.gameObject.SetActive(false);
			}
			else
			{
				// Enabled only when both the time check and the 10-fruit check pass.
				m_uiFriendFruitSendDisable.SetActive(false);
				m_uiFriendFruitSendEnable.SetActive(true);

				m_uiFriendFruitIconEnable.spriteName = string.Format("itemFruit_rank_{0:000}", m_fruitId);
			}
		}
	}

	private void InitIconUI(int characterId, int petId, int capeId)
	{		
		// Destroys the previous icons first, so calling Init again on a reused row does not stack
		// icons.
		if(m_iconCharacter != null)
		{
			NGUITools.DestroyImmediate(m_iconCharacter);
		}
		
		// An id of 0 or less loads no icon.
		if(characterId > 0)
		{
			m_iconCharacter = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kCharacter, characterId, m_uiIconCharacterParent);
		}
		
		// Pet
		if(m_iconPet != null)
		{
			NGUITools.DestroyImmediate(m_iconPet);
		}
		
		if(petId > 0)
		{
			m_iconPet = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kPet, petId, m_uiIconPetParent);
		}
	}

	private void OnBtMessage(GameObject go)
	{
		// Buttons are told apart by their GameObject name; only Bt_SendFruit is handled.
		switch(go.name)
		{
		case "Bt_SendFruit":
			SendFruit(m_fruitId);
			break;
		}
	}

	private void SendFruit(int fruitId)
	{
		if(m_userFriend == null) return;

		// Rejects an id that no longer matches this row's fruit.
		if(fruitId != m_fruitId)
		{
			return;
		}

		// Allows only fruit ids 1 to 7, so the index m_fruitId-1 stays within 0 to 6.
		if(m_fruitId-1 < 0 || m_fruitId-1 >= 7)
		{
			return;
		}

		// 0. 보유개수 체크
		if(PlayerInfo.Instance.GetFruitAmount(m_fruitId-1) < 10)
		{
			// Each send costs 10 of the fruit, so having fewer shows a notice and stops here,
			// before the cooldown check.
			string message = ResourceManager.Instance.GetString("ui_lobby_sendfruitnofruit");
			PopupManager.Instance.AddNoticeSimple(message, true);
			return;
		}

		// 1. 시간 체크
		if(m_userFriend.SendFruitTimeOn == false)
		{
			string message = ResourceManager.Instance.GetString("ui_lobby_sendfruitnotime");
			PopupManager.Instance.AddNoticeSimple(message, true);
			return;
		}

		// 2. 보낼지 물어본다.
		string title = ResourceManager.Instance.GetString("ui_notice_title");

		// Only sending the player's own today fruit asks for confirmation; any other fruit goes
		// straight to the request, as if OK had been chosen.
		if(m_fruitId == PlayerInfo.Instance.TodayFruitId)
		{
			string format = ResourceManager.Instance.GetString("ui_sendfruit_friend_todayfruit");
			string fruitName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, m_fruitId); 
			// Message arguments in order: the friend's nickname, the fruit name, the cost of 10,
			// and the current amount.
			string message = string.Format(format, m_userId, fruitName, 10, PlayerInfo.Instance.GetFruitAmount(m_fruitId-1));
			// Names OnReturnSendFruit as the handler for the player's answer.
			PopupManager.Instance.AddNotice(Notice.Type.kOkCancel, title, message, gameObject, "OnReturnSendFruit", false);
		}
		else
		{
			OnReturnSendFruit(Notice.Return.kOk);
		}
	}

	private void OnReturnSendFruit(Notice.Return ret)
	{
		switch(ret)
		{
		case Notice.Return.kOk:
			// Starts the coroutine by its name; a Cancel answer does nothing.
			StartCoroutine("RequestSendFruit");
			break;
		case Notice.Return.kCancel:
			break;
		}
	}

	private IEnumerator RequestSendFruit()
	{
		// Posts the player's key, the friend's key and the fruit id.
		Post message = new Post("send_fruit.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("strFriendId", m_userKey);
		message.AddField("fruitId", m_fruitId);
		
		bool success = false;
		bool reloadFruitPoint = false;
		
		// The loading popup is closed after the response, whether or not the network call
		// succeeded.
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			// Code 0 applies the result locally: it adds the returned fruit points, takes away 10
			// of the fruit, stamps the FriendInfo record with the current time and raises
			// friendship by 3.
			if (code == 0)
			{
				int addPoint = xml.GetInnerValue("response/fruitpoint").ToInt();
				PlayerInfo.Instance.AddFruitPoint(addPoint, Const.FruitPointAddType.kSendFruit);

				int amount = PlayerInfo.Instance.GetFruitAmount(m_fruitId-1);
				amount -= 10;
				PlayerInfo.Instance.SetFruitAmount(m_fruitId-1, amount);

				UserFriend userFriend = FriendInfo.Instance.GetUserFriend(m_userKey);
				if(userFriend != null)
				{
					userFriend.SendFruitTime = Help.GetUnixTimeNow();
					userFriend.FriendShip += 3;
				}

				PlayerInfo.Instance.ResetSendFruitCount(3);

				success = true;
			}
			else if(code == 61 ||
			        code == 62 ||
			        code == 63 ||
			        code == 64)
			{
				// These four codes show an error notice and also ask the lobby to reload fruit
				// points once loading has closed.
				PopupManager.Instance.AddErrorNotice(code);
				reloadFruitPoint = true;
			}
			else
			{
				// Any other nonzero code goes to the general failure handler.
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();

		// Runs after CloseLoading; skipped when no lobby scene is found.
		if(reloadFruitPoint)
		{
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if(lobby)
			{
				lobby.StartCoroutine("GetFruitPoint");
			}
		}

		// The mission counts one send, and only for code 0.
		if(success)
		{
			MissionManager.Instance.CheckInEtc(Const.MissionType.kFriendSendFruit, 1);
		}
	}

	private void OnBtFriendInfo()
	{
		GameObject obj = PopupManager.Instance.AddPopup("friend_info");
		FriendInfoPopup popup = obj.GetComponent<FriendInfoPopup>();
		if(popup)
		{
			// Passes the friend record's own Favorite flag, not the m_favorite value taken from
			// FriendRank.
			popup.Init(m_userFriend, m_userFriend.Favorite);
		}
	}
}
