/*
 * Drives the lobby's main screen from the PlayerInfo singleton: fruit-point boxes and progress,
 * today's fruit count, the mail and friend-request badges, the character icon, the event button
 * and the friend rank panel. Awake fills the fruit widgets, and Init must then be called to start
 * two polling coroutines and build the remaining widgets. Update compares cached copies of counts
 * and ids with PlayerInfo and redraws a widget only when its value has changed. The coroutines
 * count the displayed fruit points up toward the real value and show gain tooltips, but only while
 * the main sub-scene is active and no popup is open. OnBtMessage routes button presses by
 * GameObject name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Functions

/// <summary>
/// 로비의 메인 UI Manager
/// </summary>
public class LobbyMain : MonoBehaviour
{
	private const bool EnableDailyRank = false;

	#region Variable
	/// <summary>
	/// Move uses the integer value of SubSceneMoveType as the tween index, and InitPosition sets
	/// this object's local position directly.
	/// </summary>
	public TweenControllerStep m_uiTween;

	/// <summary>
	/// 과일포인트 상자 레이블
	/// </summary>
	public UILabel m_uiFruitStoreOpenBox;

	/// <summary>
	/// 과일 포인트의 퍼센트 표시
	/// ex) 15%
	/// </summary>
	public UILabel m_uiFruitStorePercent;

	/// <summary>
	/// 과일 포인트 진행도
	/// </summary>
	public UIFilledSprite m_uiFruitStoreFilled;

	/// <summary>
	/// 현재 과일포인트 양
	/// 100이되면 상자 하나 오픈 가능
	/// </summary>
	private int m_fruitPoint;

	/// <summary>
	/// 과일포인트 획득 툴팁
	/// </summary>
	public GameObject m_uiFruitPointTooltip;

	/// <summary>
	/// 근성의 과일 포인트 툴팁 내용물
	/// </summary>
	public UILabel m_uiFruitPointTooltipText;

	/// <summary>
	/// 오늘의 도전 과일 아이콘
	/// </summary>
	public UISprite m_uiTodayFruitIcon;

	/// <summary>
	/// 오늘의 과일을 획득한 양
	/// ex) 10/100
	/// 10 이부분
	/// </summary>
	public UILabel m_uiTodayFruitNum;

	/// <summary>
	/// 오늘의 과일 획득 목표 양
	/// ex) 10/100
	/// /100 이부분
	/// </summary>
	public UILabel m_uiTodayFruitNecessary;

	/// <summary>
	/// 현재 오늘의 도전 과일 갯수 저장 (Update에서 매턴 UI 변경 작업을 피하기 위해)
	/// </summary>
	private int m_todayFruitAmount;

	/// <summary>
	/// Shown only while the mail count is above zero; SetMailBoxCount switches it.
	/// </summary>
	public GameObject m_uiMailBoxNew;

	/// <summary>
	/// 메일 수 저장 (Update에서 매턴 UI 변경 작업을 피하기 위해)
	/// </summary>
	private int m_mailBoxCount;

	/// <summary>
	/// SetEventButton instantiates the current lobby event's button prefab under this object.
	/// </summary>
	public GameObject m_uiEventButtonParent;

	public GameObject m_uiFriendRequestNew;
	/// <summary>
	/// Cached count, so Update touches the badge only when PlayerInfo's value changes.
	/// </summary>
	private int m_friendRequestCount;

	#region ItemView
	public GameObject m_uiIconParent;
	/// <summary>
	/// The icon instance currently shown; SetItemIcon destroys it before loading a replacement.
	/// </summary>
	private GameObject m_icon = null;
	/// <summary>
	/// Id of the character whose icon is shown; Update reloads the icon when PlayerInfo's id
	/// differs.
	/// </summary>
	private int m_characterId;
	#endregion ItemView

	public LobbyMainRank m_uiMainRank;
	public LobbyDailyRank m_uiDailyRank;
	/// <summary>
	/// UpdateDailyRank writes the same remaining-time text into each of these labels.
	/// </summary>
	public UILabel[] m_uiDailyRankLeftTime;

	/// <summary>
	/// The four On/Off objects are tab states switched in pairs by ShowFriendList and
	/// ShowDailyRank.
	/// </summary>
	public GameObject m_uiFriendOn;
	public GameObject m_uiFriendOff;
	public GameObject m_uiDailyRankOn;
	public GameObject m_uiDailyRankOff;

	public GameObject m_uiInviteNew;

	/// <summary>
	/// Found among the children in Start and may stay null, so every use checks for null first.
	/// </summary>
	OpenGooglePlayGame openGameCenter;

	#endregion  Variable

	#region Unity Callback Function
	/// <summary>
	/// 초기화 함수
	/// </summary>
	private void Awake()
	{
		if (m_uiTween.tweenAnim.Length != 4)
		{
		}

		// Zero-padded to three digits, e.g. id 7 gives "itemFruit_rank_007".
		int todayFruitId = PlayerInfo.Instance.TodayFruitId;
		m_uiTodayFruitIcon.spriteName = string.Format("itemFruit_rank_{0:000}", todayFruitId);

		UpdateTodayFruit();

		// Starting at the real value means no count-up animation plays when the lobby first opens.
		m_fruitPoint = PlayerInfo.Instance.FruitPoint;
		SetFruitPointUI();

		m_uiFruitPointTooltip.SetActive(false);

		m_uiInviteNew.SetActive(false);
	}

	private void Start()
	{
		if (openGameCenter == null)
		{
			// Any button press or newmark call made before Start finds this null and does nothing
			// with the game service menu.
			openGameCenter = GetComponentInChildren<OpenGooglePlayGame>();
		}
	}

	public void Init()
	{
		// Coroutines are started by name. Each call to Init starts another copy of both loops and
		// adds another event button.
		StartCoroutine("UpdateFruitPoint");
		StartCoroutine("UpdateFruitPointTooltip");

		SetEventButton();

		SetMailBoxCount(PlayerInfo.Instance.MailBoxCount);
		SetFriendRequestCount(PlayerInfo.Instance.FriendRequestCount);
		SetItemIcon();
		m_uiMainRank.Init();
	}

	private void OnDisable()
	{
		// Snaps the displayed points to the real value, so a count-up left unfinished while hidden
		// does not resume from a stale number.
		m_fruitPoint = PlayerInfo.Instance.FruitPoint;
		SetFruitPointUI();
	}

	private void Update()
	{
		if (m_characterId != PlayerInfo.Instance.CharacterId)
		{
			SetItemIcon();
		}

		if (m_mailBoxCount != PlayerInfo.Instance.MailBoxCount)
		{
			SetMailBoxCount(PlayerInfo.Instance.MailBoxCount);
		}

		if (m_friendRequestCount != PlayerInfo.Instance.FriendRequestCount)
		{
			SetFriendRequestCount(PlayerInfo.Instance.FriendRequestCount);
		}

		int todayFruitId = PlayerInfo.Instance.TodayFruitId;
		// The amount is read at index TodayFruitId - 1, e.g. today's fruit id 3 reads index 2,
		// matching UpdateTodayFruit.
		if (m_todayFruitAmount != PlayerInfo.Instance.GetFruitAmount(todayFruitId - 1))
		{
			UpdateTodayFruit();
		}
	}
	#endregion  Unity Callback Function

	#region UI Update Function

	/// <summary>
	/// 오늘의 과일 정보 갱신
	/// </summary>
	private void UpdateTodayFruit()
	{
		// Caching the amount here is what stops Update from redrawing this every frame.
		m_todayFruitAmount = PlayerInfo.Instance.GetFruitAmount(PlayerInfo.Instance.TodayFruitId - 1);
		m_uiTodayFruitNum.text = m_todayFruitAmount.ToString();
		m_uiTodayFruitNecessary.text = string.Format("/{0}", PlayerInfo.Instance.TodayFruitNecessary);
	}

	private void UpdateDailyRank()
	{
		for (int i = 0; i < m_uiDailyRankLeftTime.Length; i++)
		{
			// Treated as seconds: 7384 gives hour 2 and min 3 ("02:03"). Leftover seconds are
			// dropped, and 100 hours or more prints three digits.
			int leftTime = DailyRankInfo.Instance.ResetLeftTime;
			int hour = leftTime / 3600;
			int min = leftTime / 60 % 60;
			m_uiDailyRankLeftTime[i].text = string.Format("{0:00}:{1:00}", hour, min);
		}
	}

	private void SetEventButton()
	{
		Const.MissionCategory target = MissionManager.Instance.GetLobbyEvent();
		// kInvalid means there is no lobby event, so no button is added.
		if (target == Const.MissionCategory.kInvalid) return;

		MissionCategoryData data = MissionManager.Instance.GetMissionCategoryData(target);
		if (data == null) return;

		string prefabName = data.Info.MissionEvent.LobbyButtonPrefab;
		// The "as" cast yields null when the resource is missing or is not a GameObject, and that
		// case adds nothing.
		GameObject prefab = ResourceManager.Instance.LoadResource(prefabName, typeof(GameObject)) as GameObject;

		if (prefab != null)
		{
			GameObject obj = NGUITools.AddChild(m_uiEventButtonParent, prefab);
		}
	}

	/// <summary>
	/// 메일 개수 알림 true, false 일단 명시적
	/// </summary>
	private void SetMailBoxCount(int count)
	{
		// Zero or negative counts hide the badge. Storing the count afterwards lets Update detect
		// the next change.
		if (count > 0)
		{
			m_uiMailBoxNew.SetActive(true);
		}
		else
		{
			m_uiMailBoxNew.SetActive(false);
		}

		m_mailBoxCount = count;
	}

	private void SetFriendRequestCount(int count)
	{
		if (count > 0)
		{
			m_uiFriendRequestNew.SetActive(true);
		}
		else
		{
			m_uiFriendRequestNew.SetActive(false);
		}

		m_friendRequestCount = count;
	}

	/// <summary>
	/// 프루트 포인트 UI 갱신
	/// </summary>
	private IEnumerator UpdateFruitPoint()
	{
		while (true)
		{
			// Polls every 0.02 seconds. A null lobby does not pause the loop; only another active
			// sub-scene or an open popup does.
			yield return new WaitForSeconds(0.02f);
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if (lobby != null && !lobby.IsSubScene(LobbyScene.LobbySubScene.kMain))
			{
				continue;
			}

			if (!PopupManager.Instance.PopupEmpty)
			{
				continue;
			}

			if (m_fruitPoint != PlayerInfo.Instance.FruitPoint)
			{
				// Steps up by one per tick while more than one point behind, then sets the exact
				// value. For 40 shown and 45 real it shows 41, 42, 43, 44, then 45. A lower real
				// value is applied at once.
				if (m_fruitPoint + 1 < PlayerInfo.Instance.FruitPoint)
				{
					++m_fruitPoint;
				}
				else
				{
					m_fruitPoint = PlayerInfo.Instance.FruitPoint;
				}
				SetFruitPointUI();
			}
		}
	}

	/// <summary>
	/// 과일 포인트 획득 시 툴팁 표시
	/// </summary>
	private IEnumerator UpdateFruitPointTooltip()
	{
		m_uiFruitPointTooltip.SetActive(false);
		while (true)
		{
			yield return new WaitForSeconds(0.02f);
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if (lobby != null && !lobby.IsSubScene(LobbyScene.LobbySubScene.kMain))
			{
				continue;
			}

			if (!PopupManager.Instance.PopupEmpty)
			{
				continue;
			}

			Const.FruitPointAddType type = Const.FruitPointAddType.kInvalid;
			int add = 0;
			// Takes one pending gain per pass, so queued gains are shown one after another, each
			// for two seconds.
			if (PlayerInfo.Instance.GetAndRemoveFruitPointAdd(out type, out add))
			{
				// The type is an index into kFruitPointAddString. An out-of-range type consumes
				// the entry and still waits two seconds, but the tooltip stays hidden.
				if ((int)type >= 0 && (int)type < Const.kFruitPointAddString.Length)
				{
					m_uiFruitPointTooltip.SetActive(true);
					string key = ResourceManager.Instance.GetString(Const.kFruitPointAddString[(int)type]);
					m_uiFruitPointTooltipText.text = string.Format(key, add);
				}

				// The sub-scene and popup checks are not repeated during this wait.
				yield return new WaitForSeconds(2.0f);

				m_uiFruitPointTooltip.SetActive(false);
			}
		}
	}

	private void SetFruitPointUI()
	{
		// Each 100 points is one box. 235 points shows "x2", formats 35 into the percent string
		// and fills the bar to 0.35.
		int percent = m_fruitPoint % 100;
		int box = m_fruitPoint / 100;

		m_uiFruitStoreOpenBox.text = string.Format("x{0}", box);

		string key = ResourceManager.Instance.GetString("ui_lobby_fruitpoint_percent");
		m_uiFruitStorePercent.text = string.Format(key, percent);
		m_uiFruitStoreFilled.fillAmount = percent / 100f;
	}
	#endregion UI Update Function

	#region UI Message Function
	void OnBtMessage(GameObject go)
	{
		// Buttons are identified by GameObject name, so renaming a button in the scene breaks its
		// case here. Unmatched names fall through to the menu close below.
		switch (go.name)
		{
		case "Bt_FruitStore":
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtFruitPoint);
			SceneManager.Instance.GetLobbyScene().SetSubScene(LobbyScene.LobbySubScene.kFruitPoint);
			break;
		case "Bt_FruitPointOpenBox":
			// Checks the real PlayerInfo value, not the animated m_fruitPoint, so a box can open
			// while the bar is still counting up.
			if (PlayerInfo.Instance.FruitPoint < 100)
			{
				string key = ResourceManager.Instance.GetString("ui_notenough_fruitpoint");
				PopupManager.Instance.AddNoticeSimple(key);
				// Returning here also skips closing the game service menu.
				return;
			}
			PopupManager.Instance.AddPopup("fruitpoint_openbox");
			break;
		case "Bt_Mail":
			PopupManager.Instance.AddPopup("mailbox");
			break;
		case "Bt_FriendAdd":
			break;
		case "Bt_Friends":
			PopupManager.Instance.AddPopup("friend_request");
			break;
		case "Bt_Friend_Off":
			break;
		case "Bt_DailyRank_Off":
			break;
		case "Bt_Option":
			PopupManager.Instance.AddPopup("option");
			break;
		case "Bt_Ready":
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtReady);
			SceneManager.Instance.GetLobbyScene().SetSubScene(LobbyScene.LobbySubScene.kReady);
			PlayGameEventQuestManager.Instance.LoadQuests();
			break;
		case "Bt_Shop":
			SceneManager.Instance.GetLobbyScene().MoveShopCategory(Const.ItemCategory.kCharacter);
			break;
		case "Bt_Rank":
			SceneManager.Instance.GetLobbyScene().SetSubScene(LobbyScene.LobbySubScene.kMain);
			break;
		case "Bt_Heart":
			PopupManager.Instance.AddPopup("heartshop");
			break;
		case "Bt_Achievement_IOS":
			PopupManager.Instance.AddPopup("achievement");
			break;
		default:
			break;
		}

		// Closes the game service menu after every press except the not-enough-points notice.
		if (openGameCenter != null)
		{
			openGameCenter.OpenGameServiceMenu(false);
		}
	}
	#endregion UI Message Function

	#region UI - Lobby
	private void SetItemIcon()
	{
		// The id is stored before loading, so Update does not retry every frame if LoadIcon fails.
		m_characterId = PlayerInfo.Instance.CharacterId;

		if (m_icon != null)
		{
			// Deactivated before DestroyImmediate so the old icon is hidden at once.
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}

		m_icon = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kCharacter, m_characterId, m_uiIconParent);
	}
	#endregion UI - Lobby

	public void ResetUI(bool moveToMyRank)
	{
		// Only flags the rank list; LobbyMainRank rebuilds it on its next Update.
		m_uiMainRank.ResetUI(moveToMyRank);
	}

	#region Game Service
	public void VisibleHeadNewmark(bool flag)
	{
		if (openGameCenter != null)
		{
			openGameCenter.VisibleHeadNewmark(flag);
		}
	}

	public void VisibleQuestNewmark(bool flag)
	{
		if (openGameCenter != null)
		{
			openGameCenter.VisibleQuestNewmark(flag);
		}
	}

	public void VisibleAchievementNewmark(bool flag)
	{
		if (openGameCenter != null)
		{
			openGameCenter.VisibleAchievementNewmark(flag);
		}
	}

	public void VisibleMissionNewmark(bool flag)
	{
		if (openGameCenter != null)
		{
			openGameCenter.VisibleMissionNewmark(flag);
		}
	}
	#endregion

	public void Move(LobbyScene.SubSceneMoveType moveType)
	{
		m_uiTween.PlayTweenAnim((int)moveType);
	}

	public void InitPosition(Vector3 pos)
	{
		m_uiTween.gameObject.transform.localPosition = pos;
	}

	/*
	 * LobbyMain에서 순위 리스트 보여지는 탭 정리
	 */

	private void ShowFriendList()
	{
		// Shows the friend rank panel and sets Friend tab On and DailyRank tab Off; ShowDailyRank
		// below is the exact mirror.
		m_uiMainRank.gameObject.SetActive(true);
		m_uiDailyRank.gameObject.SetActive(false);

		m_uiFriendOn.SetActive(true);
		m_uiFriendOff.SetActive(false);
		m_uiDailyRankOn.SetActive(false);
		m_uiDailyRankOff.SetActive(true);
	}

	private void ShowDailyRank()
	{
		m_uiMainRank.gameObject.SetActive(false);
		m_uiDailyRank.gameObject.SetActive(true);

		m_uiFriendOn.SetActive(false);
		m_uiFriendOff.SetActive(true);
		m_uiDailyRankOn.SetActive(true);
		m_uiDailyRankOff.SetActive(false);
	}
}
#endregion Functions
