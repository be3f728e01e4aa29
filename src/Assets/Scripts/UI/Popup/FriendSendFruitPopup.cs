/*
 * Shows a popup for sending one kind of fruit to friends: Init records the fruit and builds one
 * FriendSendFruitSlot per eligible friend, and each slot receives this popup so it can report
 * back. While the popup is open, Update polls the player's fruit count, refreshes the label and
 * may close the popup on its own. RequestSendAll sends the fruit to as many unsent friends as the
 * stock allows in one server call, at 10 fruit per friend. It then updates the local fruit count,
 * friend data and mission progress. OnDisable destroys the slots, so each Init starts from an
 * empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


//#####################################################################################
//  FriendSendFruitPopup
//#####################################################################################
public class FriendSendFruitPopup : Popup
{
	public UIDraggablePanel m_uiPanel;
	public UIGrid m_uiGrid;

	/// <summary>
	/// Local position of the scroll panel, captured in Awake so OnDisable can scroll the list back
	/// to where it started.
	/// </summary>
	Vector3 m_panelPosition;
	GameObject m_prefabSlot;

	/// <summary>
	/// Slots for the current fruit, in the order of the friend list returned in InitUI. Slot i was
	/// created with index i.
	/// </summary>
	List<FriendSendFruitSlot> m_friendSlot = new List<FriendSendFruitSlot>();

	public GameObject m_uiFriendEmpty;
	
	int m_fruitId;
	int m_fruitAmount;
	Color m_fruitColor;
	public UISprite m_uiFruitIcon;
	public UILabel m_uiFruitAmount;

	public UILabel m_uiMessage;

	/// <summary>
	/// Whether the popup was opened automatically rather than by the player. This only matters when
	/// the close button is pressed without any fruit having been sent.
	/// </summary>
	bool m_autoPopup;

	/// <summary>
	/// Lets Update close the popup when fruit runs low or every slot has been sent. Init turns it
	/// back on, and a successful send-all turns it off.
	/// </summary>
	bool m_autoClose = true;

	void Awake()
	{
		m_panelPosition = m_uiPanel.transform.localPosition;

		m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("friend_sendfruit");
	}

	void OnDisable()
	{
		// Destroys the slot objects at once rather than at the end of the frame, so the grid is
		// empty before the Reposition below runs.
		for (int i=0; i<m_friendSlot.Count; ++i)
		{
			NGUITools.DestroyImmediate(m_friendSlot[i].gameObject);
		}
		m_friendSlot.Clear();
		// MoveRelative takes an offset, so passing the difference between the saved and current
		// positions puts the panel back at its saved spot.
		m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
		m_uiGrid.Reposition();
	}

	/// <summary>
	/// Popup을 띄울 때 1번 호출돼서 초기화하는 함수
	/// </summary>
	public void Init(int fruitId, int fruitAmount, bool autoPopup)
	{
		m_fruitId = fruitId;
		m_fruitAmount = fruitAmount;
		m_fruitColor = ColorManager.Instance.GetFruitColor(fruitId);
		m_autoClose = true;
		m_autoPopup = autoPopup;		

		InitUI();
	}

	void SetFruitUI()
	{
		// Pads the id to three digits, so fruit 7 uses the sprite "fruitIcon_007".
		m_uiFruitIcon.spriteName = string.Format("fruitIcon_{0:000}", m_fruitId);

		string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, m_fruitId);
		string fruitAmount = ResourceManager.Instance.GetString("ui_sendfruit_fruitcount");
		// Fills the localized template with the item name as argument 0 and the current count as
		// argument 1.
		m_uiFruitAmount.text = string.Format(fruitAmount, itemName, m_fruitAmount);
		m_uiFruitAmount.color = m_fruitColor;
	}


	void InitUI()
	{
		// The friend list is re-sorted only while the slots are built. The final line of this
		// method restores the game-point order that other code relies on.
		FriendInfo.Instance.SortByReceivedFruit();
		List<UserFriend> friendList = FriendInfo.Instance.GetUserFriendSendFruit(m_fruitId);
		for (int i = 0; i < friendList.Count; ++i)
		{
			GameObject go = (GameObject)NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
			FriendSendFruitSlot slot = go.GetComponent<FriendSendFruitSlot>();
			if (slot)
			{
				slot.Init(friendList[i], m_fruitId, this, i);
			}
			m_friendSlot.Add(slot);	// SortByReceivedFruit()로 정렬보장이 된다고 본다.
		}

		m_uiGrid.Reposition();

		// Shows the empty-list notice only when no eligible friend produced a slot.
		if (m_friendSlot.Count > 0)
		{
			m_uiFriendEmpty.SetActive(false);
		}
		else
		{
			m_uiFriendEmpty.SetActive(true);
		}

		m_uiMessage.text = ResourceManager.Instance.GetString("ui_sendfruit_default");

		SetFruitUI();

		FriendInfo.Instance.SortByGamePointAtDesc(); //원래정렬로 되돌린다.
	}


	/// <summary>
	/// 과일보내기 화면에서 과일 수량 갱신
	/// </summary>
	void Update ()
	{
		// Fruit amounts in PlayerInfo are read at fruitId-1, so fruit 3 reads index 2. The label
		// is refreshed only when the count has changed since the last frame.
		if (m_fruitAmount != PlayerInfo.Instance.GetFruitAmount(m_fruitId-1))
		{
			m_fruitAmount = PlayerInfo.Instance.GetFruitAmount(m_fruitId-1);
			SetFruitUI();
			if (m_autoClose)
			{
				bool empty = false;
				// Sending costs 10 fruit per friend. For example, a count of 9 closes the popup
				// because nobody else can be sent to.
				if (m_fruitAmount < 10)
				{
					empty = true;
				}
				else
				{// 개수가 더이상 부족하지 않더라도. 모두 받았다면 닫히게
					empty = true;
					for (int i=0; i<m_friendSlot.Count; ++i)
					{
						if (!m_friendSlot[i].Sent)
						{
							empty = false;
							break;
						}
					}
				}
				
				if (empty)
				{
					StartCoroutine("ClosePopupNoFruit");		//Coroutine("");으로 하면 Disable될 때 Stop이 된다.
				}
			}
		}
	}

	/// <summary>
	/// 과일을 다 보냈을 경우 팝업을 닫기
	/// </summary>
	IEnumerator ClosePopupNoFruit()
	{
		// The delay leaves the updated count and slot state visible briefly before the popup
		// closes.
		yield return new WaitForSeconds(0.7f);
		ClosePopup();
	}

	/// <summary>
	/// 보내고 닫기
	/// </summary>
	public void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_close":
			if (m_autoPopup)
			{
				// A popup that opened automatically and is closed before anyone was sent to resets
				// the player's send-fruit counter, so it does not reappear right away.
				bool sended = false;
				for (int i=0; i<m_friendSlot.Count; ++i)
				{
					if (m_friendSlot[i].Sent)
					{
						sended = true;
						break;
					}
				}

				if (!sended)
				{// 자동으로 열린 팝업인데도 보낸 사람이 없다면. 1시간후에 안뜨게
					PlayerInfo.Instance.ResetSendFruitCount(6);
				}
			}

			ClosePopup();
			break;
		case "Bt_SendAll":
			StartCoroutine("RequestSendAll");
			break;
		default:
			break;
		}
	}

	public void SetMessage(string msg)
	{
		// Stopping any running message first gives each new message its full two seconds, instead
		// of letting an older timer restore the default text early.
		StopCoroutine("ShowMessage");
		StartCoroutine("ShowMessage", msg);
	}
	
	IEnumerator ShowMessage(string msg)
	{
		m_uiMessage.text = msg;
		yield return new WaitForSeconds(2f);
		m_uiMessage.text = ResourceManager.Instance.GetString("ui_sendfruit_default");
	}
	
	IEnumerator RequestSendAll()
	{
		List<FriendSendFruitSlot> targets = m_friendSlot.FindAll(s => !s.Sent);
		// Each friend costs 10 fruit, and only friends not yet sent to are counted. For example,
		// 35 fruit with 5 unsent friends gives count 3, so the first 3 targets are sent 30 fruit.
		int count = Mathf.Min(m_fruitAmount/10, targets.Count);
			
		if (count <= 0)
		{
			yield break;
		}
			
		Post message = new Post("send_fruits.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("fruitId", m_fruitId);
		for (int i=0; i<count; ++i)
		{
			FriendSendFruitSlot slot = targets[i];
			{
				// Friend keys are posted as an indexed array field: strFriendIds[0],
				// strFriendIds[1], and so on.
				string field = "strFriendIds["+i+"]";
				message.AddField(field, slot.FriendUserKey);
			}
		}
			
		bool success = false;
		bool reloadFruitPoint = false;
		PopupManager.Instance.AddLoading();
		// Waits for the request to finish. The loading overlay added above is closed after the
		// response is handled, whether or not the request succeeded.
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();

			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				success = true;

				int addPoint = xml.GetInnerValue("response/fruitpoint").ToInt();		//과일포인트

				PlayerInfo.Instance.AddFruitPoint(addPoint, Const.FruitPointAddType.kSendFruit);

				int amount = PlayerInfo.Instance.GetFruitAmount(m_fruitId-1);
				// Deducts the spent fruit locally instead of reading the count from the response.
				// On the next frame, Update sees the new count and refreshes the label.
				amount = amount - (10*count);
				PlayerInfo.Instance.SetFruitAmount(m_fruitId-1, amount);

				for (int i=0; i<count; ++i)
				{
					FriendSendFruitSlot slot = targets[i];
					// Marking the slot as sent keeps it out of later send-all targets and counts
					// it in Update's "everyone sent" check.
					slot.Sent = true;

					UserFriend friend = FriendInfo.Instance.GetUserFriend(slot.FriendUserKey);
					if (friend == null)
					{
						continue;
					}

					friend.SendFruitTime = Help.GetUnixTimeNow();
					friend.FriendShip += 3;	// 개수를 서버의 room friend의 sendfriend의 Count를 사용해도 되지만 간단하게 사용하도록 하겠다.
				}

				PlayerInfo.Instance.ResetSendFruitCount(3);		//30분
				// This stops Update from auto-closing the popup in response to the count drop
				// caused by this send.
				m_autoClose = false;
			}
			else if (code == 61 ||
				code == 62 ||
				code == 63 ||
				code == 64)
			{
				PopupManager.Instance.AddErrorNotice(code);
				reloadFruitPoint = true;		//과일포인트에 변동이 있다.
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();

		if (reloadFruitPoint)
		{// 과일포인트에 변동이 있다. 로비에서만 이함수가 호출된다고 믿고 SceneManager.Instance.GetLobbyScene()으로 가져온다.
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if (lobby)
			{
				lobby.StartCoroutine("GetFruitPoint");
			}
		}
		
		// Mission progress grows by the number of friends sent to, not by the amount of fruit.
		if (success)
		{
			MissionManager.Instance.CheckInEtc(Const.MissionType.kFriendSendFruit, count); 		//친구의 과일을 보내는 미션 체크
		}
	}
}
