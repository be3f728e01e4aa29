/*
 * Tracks per-player mission progress and records which progress entries changed so they can be
 * sent on. Init builds one category object per mission id, and DoStart then enables every check
 * and update method. After that, each game event reaches the shared CheckParam loop through a
 * CheckIn* wrapper, and each changed entry goes into the matching request list. CheckEnableReward
 * compares progress against each content's Param01 target and then refreshes the lobby's new
 * marks. The single static Instance is set by the first component that wakes and cleared when it
 * is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 미션 매니저
/// </summary>
public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// 미션 체크 위치
	/// </summary>
	private enum CheckStatus : int
	{
        /// <summary>
        /// Selects which request list CheckParam fills and which CheckParamIn* comparison it
        /// applies; kMax is not read anywhere in this class.
        /// </summary>
        kPlayerInfo = 0,
		kGameStart  = 1,
        kGameResult = 2,
		kEtc        = 3,

        kMax        = 4,
	}

    /// <summary>
    /// 인스턴스
    /// </summary>
    public static MissionManager Instance = null;

	/// <summary>
	/// 초기화 여부 확인
	/// </summary>
	private bool m_init = false;

	/// <summary>
	/// 미션 데이터 목록
	/// </summary>
	private List<MissionCategoryData> m_mission = new List<MissionCategoryData>();

	/// <summary>
	/// 플레이어 정보에서 체크한 데이터 목록
	/// </summary>
	private List<MissionUserData> m_requestDataInPlayerInfo = new List<MissionUserData>();
	/// <summary>
	/// These request lists are added to by the check methods and are only emptied in Reset, so
	/// entries from repeated checks build up until a caller clears the returned list. The same
	/// entry can be added more than once.
	/// </summary>
	public List<MissionUserData> RequestInPlayerInfo { get { return m_requestDataInPlayerInfo; } }

	/// <summary>
	/// 게임 시작에서 체크한 데이터 목록
	/// </summary>
	private List<MissionUserData> m_requestDataInGameStart = new List<MissionUserData>();
	public List<MissionUserData> RequestInGameStart { get { return m_requestDataInGameStart; } }

	/// <summary>
	/// 게임 결과에서 체크한 데이터 목록
	/// </summary>
	private List<MissionUserData> m_requestDataInGameResult = new List<MissionUserData>();
	public List<MissionUserData> RequestInGameResult { get { return m_requestDataInGameResult; } }

	/// <summary>
	/// 그 외에서 체크한 데이터 목록
	/// </summary>
	private List<MissionUserData> m_requestDataInEtc = new List<MissionUserData>();
	public List<MissionUserData> RequestInEtc { get { return m_requestDataInEtc; } }

	/// <summary>
	/// 리워드 요청 데이터 목록
	/// </summary>
	private List<MissionUserData> m_requestDataReward = new List<MissionUserData>();
	public List<MissionUserData> RequestReward { get { return m_requestDataReward; } }
    
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// 인스턴스 생성
		if (Instance == null)
		{ 
			// A second component that wakes while one is registered does not replace it and stays
			// unreachable through Instance.
			Instance = this;
		}
	}
    
	/// <summary>
	/// OnDestroy
	/// </summary>
	private void OnDestroy()
	{
		// 인스턴스 삭제
		if (Instance == this)
		{ 
			// Only the registered component clears the static, so destroying a duplicate leaves
			// the live instance in place.
			Instance = null; 
		}
	}

	/// <summary>
	/// 초기화
	/// </summary>
	private void Reset()
	{
		// 미션 초기화
		m_mission.Clear();
		// Clears through the public properties, which return the same list objects the check
		// methods fill.
		RequestInPlayerInfo.Clear();
		RequestInGameStart.Clear();
		RequestInGameResult.Clear();
		RequestInEtc.Clear();
		RequestReward.Clear();
	}

	/// <summary>
	/// 미션 초기화
	/// </summary>
	public void Init(List<int> missionIdList, List<int> missionLeftTimeList, List<MissionUserData> userDataList)
	{
		// 리소스 로드
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kMissionInfo);

		// 미션 데이터 생성
		for (int i = 0; i < missionIdList.Count; ++i)
		{
			// missionLeftTimeList is read with the same index, so it is expected to line up with
			// missionIdList entry by entry.
			int id = missionIdList[i];
			int leftTime = missionLeftTimeList[i];
			List<MissionUserData> list = new List<MissionUserData>();
			// Collects every user progress entry for this mission id while keeping their order.
			// That order must match Info.Content, because later loops index both with the same
			// position.
			for (int ii = 0; ii < userDataList.Count; ++ii)
			{
				if (userDataList[ii].Id == id) list.Add(userDataList[ii]);
			}
			MissionInfo info = ResourceManager.Instance.GetMissionInfo(id);
			// Ids that have no mission info are skipped silently, and their user data is dropped.
			if (info != null)
			{
				MissionCategoryData data = MissionCategoryInfo.Instance.CreateMissionCategoryData(info.Category);
				data.Init(id, list, leftTime);
				m_mission.Add(data);
			}
		}
	}

    /// <summary>
    /// 게임 시작시 들어옴
    /// </summary>
    public void DoStart()
    {
		// 초기화 완료
		m_init = true;

		// 미션 종류 중 플레이어 정보에서 변경되는 곳 확인
		CheckInPlayerInfo();

		// 누락된 보상 확인
		CheckEnableReward(true);
    }

	/// <summary>
	/// 미션 정보 설정
	/// </summary>
	public void SetData(int id, int index, int param, bool complete)
	{
		// 초기화가 끝나지 않은 경우 패스
		if (!m_init) return;

		// 미션 데이터 설정
		for (int i = 0; i < m_mission.Count; ++i)
		{
			// Only the first mission with a matching id is updated. The loop stops after it even
			// when the index is out of range, and that bad index is ignored.
			if (m_mission[i].Id != id) continue;
			if (index >= 0 && index < m_mission[i].UserData.Count)
			{
				m_mission[i].UserData[index].Param = param;
				m_mission[i].UserData[index].Complete = complete;
				// Param and Complete are written first, so SetIncreaseParam sees the new values.
				m_mission[i].SetIncreaseParam(index, param);
			}
			break;
		}
	}

	/// <summary>
	/// 현재 이벤트 가져오기
	/// </summary>
	public Const.MissionCategory GetLobbyEvent()
	{
		for (int i = 0; i < m_mission.Count; ++i)
		{
			// Returns the category of the first mission flagged as a lobby event, or kInvalid when
			// no mission is flagged.
			if (m_mission[i].Info.MissionEvent.IsLobbyEvent)
				return m_mission[i].Category;
		}
		return Const.MissionCategory.kInvalid;
	}

	/// <summary>
	/// 플레이 UI 이벤트 가져오기
	/// </summary>
	public Const.MissionCategory GetGameUIEvent()
	{
		for (int i = 0; i < m_mission.Count; ++i)
		{
			// Unlike GetLobbyEvent, this also needs a non-empty game UI prefab, so a lobby event
			// that has no prefab is passed over.
			if (m_mission[i].Info.MissionEvent.IsLobbyEvent && !string.IsNullOrEmpty(m_mission[i].Info.MissionEvent.GameUIPrefab))
			{
				return m_mission[i].Category;
			}
		}
		return Const.MissionCategory.kInvalid;
	}

	/// <summary>
	/// 로비 이벤트 팝업 띄우기
	/// </summary>
	public void ShowLobbyEventPopup()
	{
		for (int i = 0; i < m_mission.Count; ++i)
		{
			// Only the first lobby-event mission is handled, because the loop breaks after it
			// whether or not anything was shown.
			if (!m_mission[i].Info.MissionEvent.IsLobbyEvent) continue;
			if (m_mission[i].Info.MissionEvent.IsURLEvent)
			{
				string url = m_mission[i].Info.MissionEvent.GetURL();
				if (!string.IsNullOrEmpty(url))
				{
					// The URL is a string-table key whose text is used as a format string, and the
					// encrypted user key goes in at placeholder {0}.
					string text = ResourceManager.Instance.GetString(url);
					string key = Encrypt.AESEnc(NetworkManager.Instance.Userkey);
					string full = string.Format(text, key);
					Application.OpenURL(full);
					LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
					if(lobby)
					{
						// Starts the coroutine by name on the lobby scene, so it runs on that
						// object's lifetime and not on this manager's.
						lobby.StartCoroutine("WaitAndCheckPromotion");
					}
				}
			}
			else
			{
				string popupName = m_mission[i].Info.MissionEvent.PopupName;
				if (!string.IsNullOrEmpty(popupName))
				{
					PopupManager.Instance.AddPopup(popupName);
				}
			}
			break;
		}
	}

    /// <summary>
    /// 미션 카테고리 정보 가져오기
    /// </summary>
    public MissionCategoryData GetMissionCategoryData(Const.MissionCategory category)
    {
		// Returns null before DoStart even if Init has already filled the missions.
		if (!m_init) return null;
		for (int i = 0; i < m_mission.Count; ++i)
		{
			if (m_mission[i].Category == category)
			{
				return m_mission[i];
			}
		}
		return null;
    }

	/// <summary>
	/// 미션 카테고리 정보 가져오기
	/// </summary>
	public MissionCategoryData GetMissionCategoryDataById(int id)
	{
		if (!m_init) return null;
		for (int i = 0; i < m_mission.Count; ++i)
		{
			if (m_mission[i].Id == id)
			{
				return m_mission[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 보상 받을 수 있는 항목 체크
	/// </summary>
	public void CheckEnableReward(bool firstCheck)
	{
		if (!m_init)return;

		// 이전 리스트 지우기
		m_requestDataReward.Clear();

		for (int i = 0; i < m_mission.Count; ++i)
		{
			for (int ii = 0; ii < m_mission[i].UserData.Count; ++ii)
			{
				MissionUserData userData = m_mission[i].UserData[ii];
				if (userData.Complete)
					continue;

				// Content is taken at the same position as the user entry, so a null content skips
				// that entry without touching the StepByStep break below.
				MissionContent content = m_mission[i].Info.Content[ii];
				if (content == null)
					continue;

				// Param01 is the target value. For example, with Param 10 and Param01 10 the entry
				// qualifies, while with Param 9 it does not.
				if (userData.Param >= content.Param01)
				{
					m_mission[i].DoEnableReward(content, userData, firstCheck);
				}

				// Step-by-step missions look at just the first incomplete entry that has content,
				// so later steps wait until earlier ones are complete.
				if (m_mission[i].Info.StepByStep) break;
			}   
		}

		//넘어온 데이타로 뉴마크를 갱신함.
		LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
		if (lobbyScene)
		{
			lobbyScene.VisibleMissionNewmark(lobbyScene.IsMissionNewMark);
			lobbyScene.VisibleAchievementNewmark(lobbyScene.IsAchivementNewMark);
			lobbyScene.VisibleQuestNewmark(lobbyScene.IsEventQuestNewMark);
			
			// The head mark is on when any of the three section marks is on.
			if (lobbyScene.IsMissionNewMark == false && lobbyScene.IsEventQuestNewMark == false && lobbyScene.IsAchivementNewMark == false)
			{
				lobbyScene.IsHeadNewMark = false;
			}
			else
			{
				lobbyScene.IsHeadNewMark = true;
			}

			lobbyScene.VisibleHeadNewmark(lobbyScene.IsHeadNewMark);
		}
		
	}

	/// <summary>
	/// 구글 게임센터 업적 체크해서 수행하기 (이미 달성된 업적이면 패스)
	/// </summary>
	public void CheckSyncGameCenter(Const.MissionCategory category, Action<bool> onCompleteSync)
	{
		// The outer loop runs over every mission, but only kAchievement missions do any work, and
		// kGoogleEventQuest is ignored.
		for (int i = 0; i < m_mission.Count; ++i)
		{
			switch (category)
			{
			case Const.MissionCategory.kAchievement:
				if (m_mission[i].Category == category)
				{
					for (int ii = 0; ii < m_mission[i].UserData.Count; ++ii)
					{
						MissionUserData userData = m_mission[i].UserData[ii];
						MissionContent content = m_mission[i].Info.Content[ii];

						// An achievement already completed on the platform is skipped, so it is
						// not reported again.
						bool checkComplete = GooglePlayGames.PlayGamesPlatform.Instance.GetCheckCompleteAchivement(content.GamecenterId);
						if (!checkComplete)
						{
                            if (userData.Complete || userData.Param >= content.Param01)
                            {
								// Reports full progress when the entry is complete or its Param
								// has reached the target. onCompleteSync can be called once for
								// each achievement reported, or not called at all.
								GooglePlayGames.PlayGamesPlatform.Instance.CompleteAchivement(content.GamecenterId, 100, onCompleteSync);
                            }
                        }
					}
				}
				break;
			case Const.MissionCategory.kGoogleEventQuest:
				break;
			}
		}
	}

	/// <summary>
	/// 플레이어 정보에서 변경되는 미션 체크
	/// </summary>
	public void CheckInPlayerInfo()
	{
		// The unused arguments are zero, null or kInvalid. Only the fields that the chosen
		// CheckStatus branch reads matter.
		CheckParam(CheckStatus.kPlayerInfo, 0, 0, null, 0, 0, null, null, null, 0, 0, Const.MissionType.kInvalid, 0);
	}

	/// <summary>
	/// 게임 시작에서 변경되는 미션 체크
	/// </summary>
	public void CheckInGameStart(int characterId, int petId, List<int> boostItemId)
	{
		CheckParam(CheckStatus.kGameStart, characterId, petId, boostItemId, 0, 0, null, null, null, 0, 0, Const.MissionType.kInvalid, 0);
	}

	/// <summary>
	/// 게임 결과에서 변경되는 미션 체크
	/// </summary>
	public void CheckInGameResult(int characterId, int petId, int gamePoint, int gameDistance, List<int> friendCharacterId, List<int> eventItemCount, List<int> fruitCount, int enemyKillCount, int enemyAllClear)
	{
		CheckParam(CheckStatus.kGameResult, characterId, petId, null, gamePoint, gameDistance, friendCharacterId, eventItemCount, fruitCount, enemyKillCount, enemyAllClear, Const.MissionType.kInvalid, 0);
	}

	/// <summary>
	/// 그 외에서 변경되는 미션 체크
	/// </summary>
	public void CheckInEtc(Const.MissionType missionType, int count)
	{
		CheckParam(CheckStatus.kEtc, 0, 0, null, 0, 0, null, null, null, 0, 0, missionType, count);
	}

	/// <summary>
	/// 파라미터를 확인하여 미션 체크
	/// </summary>
	private void CheckParam(CheckStatus status, int characterId, int petId, List<int> boostItemId, 
		int gamePoint, int gameDistance, List<int> friendCharacterId, List<int> eventItemCount, List<int> fruitCount,
		int enemyKillCount, int enemyAllClear, Const.MissionType missionType, int etcCount)
	{
		// 초기화가 끝나지 않은 경우 패스
		if (!m_init) return;

		for (int i = 0; i < m_mission.Count; ++i)
		{
			for (int ii = 0; ii < m_mission[i].UserData.Count; ++ii)
			{
				MissionUserData userData = m_mission[i].UserData[ii];
				if (userData.Complete)
					continue;

				MissionContent content = m_mission[i].Info.Content[ii];
                // Google event quest entries are only updated once the quest has been accepted. A
                // skipped entry moves on to the next one before the StepByStep break is reached.
                if (m_mission[i].Category == Const.MissionCategory.kGoogleEventQuest)
                {
					if (!PlayGameEventQuestManager.Instance.CheckAcceptQuest(content.QuestId))
						continue;
                }
				// Each branch adds the entry to its request list only when the comparison changed
				// data.Param.
				switch (status)
				{
                    case CheckStatus.kPlayerInfo:
					{
						if (CheckParamInPlayerInfo(content, userData))
						{
							m_requestDataInPlayerInfo.Add(userData);
						}
						break;
					}
				case CheckStatus.kGameStart:
					{
						if (CheckParamInGameStart(content, userData, characterId, petId, boostItemId))
						{
							m_requestDataInGameStart.Add(userData);
						}
						break;
					}
				case CheckStatus.kGameResult:
					{
						if (CheckParamInGameResult(content, userData, characterId, petId, gamePoint, gameDistance, friendCharacterId,
							eventItemCount, fruitCount, enemyKillCount, enemyAllClear))
						{
							m_requestDataInGameResult.Add(userData);
						}
						break;
					}
				case CheckStatus.kEtc:
					{
						if (CheckParamInEtc(content, userData, missionType, etcCount))
						{
							m_requestDataInEtc.Add(userData);
						}
						break;
					}
				}

				// As in CheckEnableReward, step-by-step missions only advance their first eligible
				// incomplete entry.
				if (m_mission[i].Info.StepByStep) break;
			}   
		}
	}

	/// <summary>
	/// 플레이어 정보에서 파라미터 확인
	/// </summary>
	public bool CheckParamInPlayerInfo(MissionContent content, MissionDataBase data)
	{
		// Each case here keeps the larger of the stored value and the current player value, so
		// Param never goes down. For example, with stored 5 and Level 7 the result is 7 and the
		// method returns true, while with Level 4 nothing changes.
		int originalParam = data.Param;
		int resultParam = originalParam;
		switch (content.MissionType)
		{
		// 레벨
		case Const.MissionType.kLevel:
			if (originalParam < PlayerInfo.Instance.Level)
			{
				resultParam = PlayerInfo.Instance.Level;
			}
			break;
		// 체력 레벨
		case Const.MissionType.kHPLevel:
			if (originalParam < PlayerInfo.Instance.HPLevel)
			{
				resultParam = PlayerInfo.Instance.HPLevel;
			}
			break;
		// 공격력 레벨
		case Const.MissionType.kAttackLevel:
			if (originalParam < PlayerInfo.Instance.AttackLevel)
			{
				resultParam = PlayerInfo.Instance.AttackLevel;
			}
			break;
		// 골드
		case Const.MissionType.kGold:
			if (originalParam < PlayerInfo.Instance.GoldReal)
			{
				resultParam = PlayerInfo.Instance.GoldReal;
			}
			break;
		// 친구 획득
		case Const.MissionType.kFriendCount:
			int friendCount = FriendInfo.Instance.GetFriendCount();
			if (originalParam < friendCount)
			{
				resultParam = friendCount;
			}
			break;
		// 아이템 종류별로 소장한 갯수
        case Const.MissionType.kItemCategoryCount:
			// Param02 is read as the item category whose owned count is tracked.
			int charCount = ShopItemInfo.Instance.GetHasItemCount((Const.ItemCategory)content.Param02);
			if (originalParam < charCount)
			{
				resultParam = charCount;
			}
			break;
		// 소장한 아이템 등급별 갯수
		case Const.MissionType.kItemGradeCount:
			int itemCount = 0;
			// Adds together the owned items of the Param02 grade across the four item categories
			// checked here.
			itemCount += ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kCharacter, (Const.GradeType)content.Param02);
			itemCount += ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kPet, (Const.GradeType)content.Param02);
            itemCount += ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kCape, (Const.GradeType)content.Param02);
            itemCount += ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kDeco, (Const.GradeType)content.Param02);
			if (originalParam < itemCount)
			{ 
				resultParam = itemCount;
			}
			break;
		}

		// 변경을 체크하고 결과 회신
		if (originalParam != resultParam)
		{
			data.Param = resultParam;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 게임 시작에서 파라미터 확인
	/// </summary>
	public bool CheckParamInGameStart(MissionContent content, MissionUserData data, int characterId, int petId, List<int> boostItemId)
	{
		int originalParam = data.Param;
		int resultParam = originalParam;
		switch (content.MissionType)
		{
		// 게임 플레이 횟수
		case Const.MissionType.kGamePlayCount:
			// A Param02 of 0 matches any character and a Param03 of 0 matches any pet. Otherwise
			// the ids must match before the play count goes up by one.
			if (content.Param02 == 0 ||
				content.Param02 == characterId)
			{
				if (content.Param03 == 0 ||
					content.Param03 == petId)
				{
					resultParam++;
				}
			}
			break;
		// 부스터 아이템 사용
		case Const.MissionType.kGameBoostItem:
			if (content.Param02 == 0)
			{
				// With Param02 set to 0 every boost used counts. Otherwise only matching ids
				// count, so boosts [3,5,3] with Param02 3 add 2.
				resultParam += boostItemId.Count;
			}
			else
			{
				for (int i = 0; i < boostItemId.Count; ++i)
				{
					if (content.Param02 == boostItemId[i])
					{
						resultParam++;
					}
				}
			}
			break;
		}

		// 변경을 체크하고 결과 회신
		if (data.Param != resultParam)
		{
			data.Param = resultParam;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 게임 결과에서 파라미터 확인
	/// </summary>
	public bool CheckParamInGameResult(MissionContent content, MissionUserData data, int characterId, int petId, int gamePoint, 
		int gameDistance, List<int> friendCharacterId, List<int> eventItemCount, List<int> fruitCount,
		int enemyKillCount, int enemyAllClear)
	{
		int originalParam = data.Param;
		int resultParam = originalParam;
		switch (content.MissionType)
		{
		// 게임 점수
		case Const.MissionType.kGamePoint:
			if (content.Param02 == 0 ||
				content.Param02 == characterId)
			{
				if (content.Param03 == 0 ||
					content.Param03 == petId)
				{
					// Points and distance store the best single result, not a running total.
					if (originalParam < gamePoint)
						resultParam = gamePoint;
				}
			}
			break;
		// 게임 거리
		case Const.MissionType.kGameDistance:
			if (content.Param02 == 0 ||
				content.Param02 == characterId)
			{
				if (content.Param03 == 0 ||
					content.Param03 == petId)
				{
					if (originalParam < gameDistance)
						resultParam = gameDistance;
				}
			}
			break;
		// 과일 획득
		case Const.MissionType.kGameEatFruit:
			// Fruit and event items are lists indexed by type minus one. For example, fruitCount
			// [2,0,4] with Param02 3 adds 4, and with Param02 0 it adds 6.
			for (int i = 0; i < fruitCount.Count; ++i)
			{
				if (content.Param02 == 0 ||
					content.Param02 == (i + 1))
				{
					resultParam += fruitCount[i];
				}
			}
			break;
		// 필드의 아이템 획득
		case Const.MissionType.kGameEatEvent:
			for (int i = 0; i < eventItemCount.Count; ++i)
			{
				if (content.Param02 == 0 ||
					content.Param02 == (i + 1))
				{
					resultParam += eventItemCount[i];
				}
			}
			break;
		// 친구 구출
		case Const.MissionType.kGameEscapeFriend:
			if (content.Param02 == 0)
			{
				resultParam += friendCharacterId.Count;
			}
			else
			{
				for (int i = 0; i < friendCharacterId.Count; ++i)
				{
					if (content.Param02 == friendCharacterId[i])
					{
						resultParam++;
					}
				}
			}
			break;
		// 적 섬멸
		case Const.MissionType.kGameEnemyKill:
			// Kill and all-clear counts are added straight to the running total with no filter.
			resultParam += enemyKillCount;
			break;
		// 적 전부 섬멸
		case Const.MissionType.kGameEnemyAllClear:
			resultParam += enemyAllClear;
			break;
		}

		// 변경을 체크하고 결과 회신
		if (data.Param != resultParam)
		{
			data.Param = resultParam;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 그 외에서 파라미터 확인
	/// </summary>
	public bool CheckParamInEtc(MissionContent content, MissionUserData data, Const.MissionType missionType, int etcCount)
	{
		int originalParam = data.Param;
		int resultParam = originalParam;
		// Only mission types whose int value is 301 to 303 react here, and then only when they
		// equal the reported type.
		if ((int)content.MissionType > 300 &&
			(int)content.MissionType < 304)
		{
			if (content.MissionType == missionType)
			{
				resultParam += etcCount;
			}
		}

		// 변경을 체크하고 결과 회신
		if (data.Param != resultParam)
		{
			data.Param = resultParam;
			return true;
		}
		return false;
	}
}
