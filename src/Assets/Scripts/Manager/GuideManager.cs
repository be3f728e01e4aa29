/*
 * Runs the first-play tutorial and the later lobby notices as a chain of Unity coroutines. Other
 * code feeds them a first-in, first-out queue of GuideEvent values through AddGuideEvent. With the
 * guide on, Init picks a starting stage from PlayerInfo; with it off, Init jumps to kEnd and
 * schedules the lobby move. StartGuide then runs ShowGuide, whose stage coroutines each wait on
 * queued events or on the "guide" popup closing, and after that ShowRegularNotice. ShowGuidePopup
 * empties the queue and builds a GuidePopupParam for every step, while IgnoreButtonMessage blocks
 * and unblocks PopupManager input between steps. Seven one-time in-game hints are remembered
 * across sessions in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Other code reaches this component through the static Instance. m_guideOn is read by Init to
/// choose the start path, so it has to be set before Init is called.
/// </summary>
public class GuideManager : MonoBehaviour
{
    /// <summary>
    /// Events are pushed into m_guideEventWait by AddGuideEvent and taken out by GetGuideEvent.
    /// kInvalid (-1) is what GetGuideEvent returns on an empty queue, so every polling loop sees it
    /// on idle frames.
    /// </summary>
    public enum GuideEvent
    {
        kInvalid = -1,
        kGuidePopupClose = 0,
        kMoveLeftRight,
        kMoveLeftRightNice,
        kEmptyHPAndAddHP,
        kDescriptionHP,
        kCreateEnemy,
        kEatFruit01_05,
        kCreateItemFruit01,
        kCreateItemFruitOther,
        kCreateItemPoint,
        kLobbyStart,
        kLobbyMain,
        kLobbyReady,
        kLobbyShop,
        kLobbyBoostItem,
        kGameEnd,
        kMoveToLobby,
        kBtReady,
        kBtGameStart,
        kBtFruitPoint,
        kBtFruitPointTodayFruit,
        kBtFruitPointOpenBox,
        kBtFruitPointClose,
        kBtOpenFruitBoxSelect,
        kBtOpenFruitBoxClose,
        kBtRewardPopupClose,
        kFruitPointExchangeSuccess,
        kOpenFruitBoxSuccess,
        kLevelUpHPSuccess,
        kLevelUpAttackSuccess,
        kLevelUpCharacterSuccess,
        kItemInfoPopupOpen,
        kItemInfoPopupClose,
        kCreateFriendBox,
        kCreatePotionBox,
        kCreateMissileBox,
        kCreateTreasureBox,
        kCreateEnemyBomb,
        kCreateItemFriend,
        kEnemyAllKill,
        kBonusStage,
    };

    /// <summary>
    /// GetGuidePopupString turns each member's name into the string resource key "guide_" + name
    /// through ToString, so renaming a member changes the text it looks up. GetGuidePopupParam maps
    /// most members to a popup layout.
    /// </summary>
    public enum GuidePopupType
    {
        kHiHello = 0,
        kGatherFruit01_05,
        kGotoReady,
        kGotoGameStart,
        kGotoGameStart2,
        kMoveLeftRight,
        kDescriptionHP,
        kCreateEnemy,
        kEmptyHPAndAddHP,
        kEatFruit01_05,
        kCreateItemFruit01,
        kCreateItemFruitOther,
        kCreateItemPoint,
        kGotoFruitPoint,
        kThisisFruitPoint,
        kGiveFruit01_05,
        kReceiveFruitPointBox,
        kGatherTodayFruit,
        kOpenFruitPointBox,
        kSelectFruitPointBox,
        kReceiveNewCape,
        kCloseFruitPoint,
        kLevelUpGuideLobbyMain,
        kLevelUpGuideLobbyReady,
        kLevelUpCharacterGiveGold,
        kLevelUpCharacterItemInfoPopup,
        kLevelUpCharacter,
        kLevelUpCharacterItemInfoPopupClose,
        kLevelUpCharacterGameStart,
        kLevelUpGoldFake,
        kCreateItemFriend,
        kCreateFriendBox,
        kCreatePotionBox,
        kCreateMissileBox,
        kCreateTreasureBox,
        kCreateEnemyBomb,
        kLevelUpAttackGiveGold,
        kLevelUpAttack,
        kLevelUpHPGiveGold,
        kLevelUpHP,
        kLevelUpAttackAndHPGameStart,
        kEnemyAllKill,
        kBonusStage,
        kEatGold,
        kSendFruitToFriend,
        kBoostItemUnlocked,
        kEnd,
        kCheckTodayFruit,
        kCheckFruitAmount,
        kCheckLevelUpAvailable,
        kLevel06,
        kMax,
    };

    /// <summary>
    /// Thresholds are compared with PlayerInfo.Instance.Level: 5 for LockedBoostItem, 4 for
    /// LockedMission, 8 for RegularGuideEnd and 2 for LockedDailyRankUserLevel.
    /// </summary>
    const int kLockedBoostItemUserLevel = 5;
    const int kLockedMissionUserLevel = 4;
    const int kRegularGuideEndLevel = 8;
    const int kLockedDailyRankUserLevel = 2;
    /// <summary>
    /// Indexes both m_inGameCommonGuide and kInGameCommonGuidePrefabs, and kMax bounds the loops
    /// over them. A new member therefore needs a key string at the same position in the array.
    /// </summary>
    private enum InGameCommonGuide
    {
        kFriendBox = 0,
        kPotionBox,
        kMissileBox,
        kTreasureBox,
        kEnemyBomb,
        kEnemyAllKill,
        kBonusStage,
        kMax,
    };
    /// <summary>
    /// Holds one PlayerPrefs key per InGameCommonGuide member, in enum order. A key stores 1 once
    /// its hint has been shown and 0 otherwise.
    /// </summary>
    private string[] kInGameCommonGuidePrefabs = new string[]
    {
        "GuideFriendBox",
        "GuidePotionBox",
        "GuideMissileBox",
        "GuideTreasureBox",
        "GuideEnemyBomb",
        "GuideEnemyAllKill",
        "GuideBonusStage",
    };
    
    /// <summary>
    /// Holds the current tutorial stage. kEnd means the staged tutorial is over, and several
    /// properties below read this value to lock or unlock features.
    /// </summary>
    private Const.GuideCategory m_category;
    /// <summary>
    /// Per-hint shown flags. They are loaded in Awake and written back by SaveGuidePlayerPrefs as
    /// soon as a hint fires.
    /// </summary>
    private bool[] m_inGameCommonGuide = new bool[(int)InGameCommonGuide.kMax];
    /// <summary>
    /// Script of the most recently opened guide popup, kept so that CloseGuidePopup and the next
    /// ShowGuidePopup can close it.
    /// </summary>
    private GuidePopup m_guidePopup;
    /// <summary>
    /// Pending events in arrival order. GetGuideEvent removes the front entry. The whole list is
    /// dropped whenever a popup opens through ShowGuidePopup(type) or the stage becomes kEnd.
    /// </summary>
    private List<GuideEvent> m_guideEventWait = new List<GuideEvent>();

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static GuideManager Instance = null;

    // 가이드 진행상태
    public Const.GuideCategory GuideCategory { get { return m_category; } }
    // 게임 설정에서  가이드 ON/OFF 체크
    public bool m_guideOn = false;
    // 로비로 이동
    private bool m_moveToLobby = false;

    /// <summary>
    /// Write-only switch that blocks or restores popup input through PopupManager. The coroutines
    /// set it true while they swap popups and false when they wait for the user's tap.
    /// </summary>
    private bool IgnoreButtonMessage
    {
        set
        {
            PopupManager.Instance.SetIgnoreInput(value);
        }
    }

    /// <summary>
    /// The one-time hint flags are loaded here, before Init can start any coroutine that reads
    /// them.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        LoadGuidePlayerPrefs();
    }

    void OnDestory()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Carries out the lobby move requested by MoveToLobby on a later frame, then clears the flag
    /// so each request runs once.
    /// </summary>
    void Update()
    {
        if (m_moveToLobby)
        {
            // ShowIntro is 0 or missing until the intro has played. It is set and saved before the
            // movie starts, so later lobby moves skip the movie.
            bool playIntro = PlayerPrefs.GetInt("ShowIntro", 0) == 1 ? true : false;
            if (!playIntro)
            {
                PlayerPrefs.SetInt("ShowIntro", 1);
                PlayerPrefs.Save();

                // The movie is played with a black background, and the player can cancel it with
                // input.
                Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
            }
            
            // Queued for any coroutine waiting on kMoveToLobby, such as
            // ShowGuideExchangeFruitPoint, before the scene change is requested.
            Instance.AddGuideEvent(GuideEvent.kMoveToLobby);
            SceneManager.Instance.SetNextScene(Const.SceneType.kLobbyScene);
            m_moveToLobby = false;
        }
    }

    /// <summary>
    /// Clears every one-time hint flag, both in memory and in PlayerPrefs. ShowGuide calls it when
    /// stage 01 begins, so a new tutorial run shows all seven hints again.
    /// </summary>
    void ResetGuidePlayerPrefs()
    {
        // guide
        for (int i = 0; i < (int)InGameCommonGuide.kMax; i++)
        {
            m_inGameCommonGuide[i] = false;
            PlayerPrefs.SetInt(kInGameCommonGuidePrefabs[i], 0);
        }
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Writes all seven flags, not just the one that changed, and saves immediately.
    /// </summary>
    void SaveGuidePlayerPrefs()
    {
        // guide
        for (int i = 0; i < (int)InGameCommonGuide.kMax; i++)
        {
            int saveValue = m_inGameCommonGuide[i] ? 1 : 0;
            PlayerPrefs.SetInt(kInGameCommonGuidePrefabs[i], saveValue);
        }
        PlayerPrefs.Save();
    }
    /// <summary>
    /// A missing key, or any stored value other than 1, reads as not shown.
    /// </summary>
    void LoadGuidePlayerPrefs()
    {
        // guide
        for (int i = 0; i < (int)InGameCommonGuide.kMax; i++)
        {
            m_inGameCommonGuide[i] = false;
            if (PlayerPrefs.HasKey(kInGameCommonGuidePrefabs[i]))
            {
                int loadValue = PlayerPrefs.GetInt(kInGameCommonGuidePrefabs[i]);
                if (loadValue == 1)
                {
                    m_inGameCommonGuide[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Reads m_guideOn to choose between the two start paths, so the flag must be set before this
    /// call.
    /// </summary>
    public void Init()
    {
        // 가이드 OFF
        if (!m_guideOn)
        {
            InitGuideOff();
            return;
        }

        // 가이드 ON
        InitGuideOn();
    }

    /// <summary>
    /// With the guide off, the stage is forced to kEnd. StartGuide then goes straight to
    /// ShowRegularNotice, which leaves on its first pass because m_guideOn is false, and the lobby
    /// move is left to Update.
    /// </summary>
    void InitGuideOff()
    {
        SetGuideCategory(Const.GuideCategory.kEnd);
        StartGuide();
        MoveToLobby();
    }
    /// <summary>
    /// Chooses the first unfinished stage from the player's progress, then runs the stage
    /// coroutines from that stage.
    /// </summary>
    void InitGuideOn()
    {
        InitGuideCategory();
        StartGuide();
    }
    /// <summary>
    /// Coroutines are started by name. ShowGuide starts ShowRegularNotice itself once it reaches
    /// kEnd, so only one of the two is launched here.
    /// </summary>
    void StartGuide()
    {
        if (m_category != Const.GuideCategory.kEnd)
        {
            StartCoroutine("ShowGuide");
            return;
        }

        StartCoroutine("ShowRegularNotice");
    }

    /// <summary>
    /// Every stage change made through here drops the queued events when the new stage is kEnd.
    /// </summary>
    void SetGuideCategory(Const.GuideCategory category)
    {
        m_category = category;

        // 튜토리얼이 끝나면 대기중인 이벤트를 초기화 한다 
        if (m_category == Const.GuideCategory.kEnd)
        {
            m_guideEventWait.Clear();
        }

        SaveGuideCategory();
    }

    public void SaveGuideCategory()
    {
    }
    /// <summary>
    /// Walks the stage chain from stage 01, skips each stage whose goal the player already meets,
    /// and stops at the first stage still needed. Example: a player at Level 3 with CharacterId 1
    /// and CharacterLevel 2 skips 01 (the level is not 1) and stops at 04.
    /// </summary>
    public void InitGuideCategory()
    {
        Const.GuideCategory category = Const.GuideCategory.kGuide01_EatFruit01_05;

        int limit = 0;
        bool found = false;
        while (!found)
        {
            switch (category)
            {
                case Const.GuideCategory.kInvalid:
                    category = Const.GuideCategory.kGuide01_EatFruit01_05;
                    break;
                case Const.GuideCategory.kGuide01_EatFruit01_05:
                    // Stage 01 applies only to a level-1 player; any other level moves on to stage
                    // 04. Stages 02 and 03 are therefore entered by ShowGuide after 01, not by
                    // this walk.
                    if (PlayerInfo.Instance.Level != 1)
                    {
                        category = Const.GuideCategory.kGuide04_LevelUpCharacter;
                        break;
                    }
                    found = true;
                    break;
                case Const.GuideCategory.kGuide02_ExchangeFruitPoint:
                    category = Const.GuideCategory.kGuide04_LevelUpCharacter;
                    break;
                case Const.GuideCategory.kGuide04_LevelUpCharacter:
                    // Stage 04 is skipped unless the character id is 1 and its level is below 4.
                    // ShowGuide makes the same test before it runs the level-up guide.
                    if (PlayerInfo.Instance.CharacterId != 1 ||
                        PlayerInfo.Instance.CharacterLevel >= 4)
                    {
                        category = Const.GuideCategory.kGuide05_EscapeFriend;
                        break;
                    }
                    found = true;
                    break;
                case Const.GuideCategory.kGuide05_EscapeFriend:
                    // Stage 05 is kept only at exactly level 2; any other level moves on to stage
                    // 06.
                    if (PlayerInfo.Instance.Level != 2)
                    {
                        category = Const.GuideCategory.kGuide06_LevelUpAttackAndHP;
                        break;
                    }
                    found = true;
                    break;
                case Const.GuideCategory.kGuide06_LevelUpAttackAndHP:
                    // Stage 06 is skipped once both HP and attack levels reach 3. If either is
                    // below 3, the walk stops here.
                    if (PlayerInfo.Instance.HPLevel >= 3 &&
                        PlayerInfo.Instance.AttackLevel >= 3)
                    {
                        category = Const.GuideCategory.kEnd;
                        break;
                    }
                    found = true;
                    break;
                case Const.GuideCategory.kEnd:
                    found = true;
                    break;
                default:
                    found = true;
                    break;
            }
            // Caps the walk at seven passes and forces kEnd if the cap is hit. The longest chain
            // here, 01→04→05→06→kEnd, ends on the fifth pass with limit at 5, which stays below
            // the cap.
            if (++limit >= 7)
            {
                category = Const.GuideCategory.kEnd;
                break;
            }
        }
        
        SetGuideCategory(category);
    }

    /// <summary>
    /// Runs each stage's coroutine to completion, then advances the stage. A frame passes between
    /// stages, and the loop ends when the stage is kEnd.
    /// </summary>
    IEnumerator ShowGuide()
    {
        while (m_category != Const.GuideCategory.kEnd)
        {
            switch(m_category)
            {
                case Const.GuideCategory.kGuide01_EatFruit01_05:
                    // Stage 01 means a fresh tutorial, so the one-time in-game hints are re-armed
                    // first.
                    ResetGuidePlayerPrefs();
                    yield return StartCoroutine("ShowGuideEatFruit01_05");
                    SetGuideCategory(Const.GuideCategory.kGuide02_ExchangeFruitPoint);
                    break;
                case Const.GuideCategory.kGuide02_ExchangeFruitPoint:
                    yield return StartCoroutine("ShowGuideExchangeFruitPoint");
                    SetGuideCategory(Const.GuideCategory.kGuide03_OpenFruitPointBox);
                    break;
                case Const.GuideCategory.kGuide03_OpenFruitPointBox:
                    yield return StartCoroutine("ShowGuideOpenFruitPointBox");
                    SetGuideCategory(Const.GuideCategory.kGuide04_LevelUpCharacter);
                    break;
                case Const.GuideCategory.kGuide04_LevelUpCharacter:
                    // The goal is rechecked here because the player may already meet it when stage
                    // 03 hands over. The stage advances either way.
                    if (PlayerInfo.Instance.CharacterId == 1 &&
                        PlayerInfo.Instance.CharacterLevel < 4)
                    {
                        yield return StartCoroutine("ShowGuideLevelUpCharacter");    
                    }
                    SetGuideCategory(Const.GuideCategory.kGuide05_EscapeFriend);
                    break;
                case Const.GuideCategory.kGuide05_EscapeFriend:
                    yield return StartCoroutine("ShowGuideEscapeFriend");
                    SetGuideCategory(Const.GuideCategory.kGuide06_LevelUpAttackAndHP);
                    break;
                case Const.GuideCategory.kGuide06_LevelUpAttackAndHP:
                    // Runs the guide if either level is still below 3, which mirrors the skip test
                    // in InitGuideCategory.
                    if (PlayerInfo.Instance.HPLevel < 3 ||
                        PlayerInfo.Instance.AttackLevel < 3)
                    {
                        yield return StartCoroutine("ShowGuideLevelUpAttackAndHP");    
                    }
                    SetGuideCategory(Const.GuideCategory.kEnd);
                    break;
                default:
                    // Assigned directly, so unlike SetGuideCategory this does not clear the queue.
                    m_category = Const.GuideCategory.kEnd;
                    break;
            }
            yield return null;
        }
      
        // Started when the stage loop ends, so the regular notices follow the tutorial in the same
        // session.
        StartCoroutine("ShowRegularNotice");
    }

    /// <summary>
    /// Stage 01 greets the player in the lobby and steers them through the Ready and Game Start
    /// buttons. It then explains the first game through popups that react to events raised during
    /// play. Each button step shows a popup, waits a frame, unblocks input, waits for that button's
    /// event and blocks input again.
    /// </summary>
    IEnumerator ShowGuideEatFruit01_05()
    {
        // Input stays blocked until the first button prompt, so the greeting popups are the only
        // thing the player can respond to.
        IgnoreButtonMessage = true;

        // kGuide01_EatFruit01_05

        // 로비 Main 진입
        while (true)
        {
            // GetGuideEvent consumes whatever is at the front, so any event other than kLobbyMain
            // that arrives here is discarded.
            if (GetGuideEvent() == GuideEvent.kLobbyMain)
            {
                break;
            }
            yield return null;
        }

        // Popups of this kind are closed by the user. The loop polls PopupManager every frame
        // until no "guide" popup is active.
        ShowGuidePopup(GuidePopupType.kHiHello);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // 열매를 모아보세요
        ShowGuidePopup(GuidePopupType.kGatherFruit01_05);      

        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // 준비 버튼을 눌러보세요
        ShowGuidePopup(GuidePopupType.kGotoReady);
        // Input stays blocked through the frame the popup appears and is unblocked on the next
        // frame.
        yield return null;
        IgnoreButtonMessage = false;
        // 준비 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtReady)
            {
                break;
            }
            yield return null;
        }
        // Blocked again at once, so further taps are ignored while this popup is replaced by the
        // next one.
        IgnoreButtonMessage = true;

        yield return null;

        // 준비 화면 Welcome, 게임시작 출력
        CloseGuidePopup();

        // 게임시작 버튼을 눌러보세요
        ShowGuidePopup(GuidePopupType.kGotoGameStart);
        yield return null;
        IgnoreButtonMessage = false;
        // 게임 시작 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtGameStart)
            {
                // Input is blocked and a frame passes before the prompt closes, the same order
                // used by the other button steps.
                IgnoreButtonMessage = true;
                yield return null;
                CloseGuidePopup();
                break;
            }
            yield return null;
        }
        IgnoreButtonMessage = false;

        yield return null;

        // 인게임 가이드 메세지
        {
            bool guideCreateItemFruit01 = true;
            bool guideCreateItemFruitOther = true;
            bool guideCreateItemPoint = true;

            bool play = true;
            // Runs until the fruit-eaten ending or a kGameEnd event. One event is taken per frame,
            // and each branch below reacts to one event type.
            while (play)
            {
                // Yields kInvalid on frames with nothing queued; that value matches no branch.
                GuideEvent ev = GetGuideEvent();
                if (ev == GuideEvent.kMoveLeftRight)
                {
                    // 좌우 이동이 가능해요
                    ShowGuidePopup(GuidePopupType.kMoveLeftRight);
                    // Any other event that arrives before kMoveLeftRightNice is consumed here and
                    // lost.
                    while (true)
                    {
                        if (GetGuideEvent() == GuideEvent.kMoveLeftRightNice)
                        {
                            // 참 잘했어요!
                            // 좌우 이동이 가능해요 출력
                            CloseGuidePopup();
                            break;
                        }
                        yield return null;
                    }
                }
                else if (ev == GuideEvent.kDescriptionHP)
                {
                    // The game is paused while the explanation is open and resumed when the popup
                    // closes. Every in-game hint below uses the same pairing.
                    SceneManager.Instance.SetPauseEnable();
                    // 몸이 아프면 이동 속도가 줄어 들어요!
                    ShowGuidePopup(GuidePopupType.kDescriptionHP);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }
                else if (ev == GuideEvent.kCreateEnemy)
                {
                    // Waits 1.75 seconds before pausing and showing the enemy popup.
                    yield return new WaitForSeconds(1.75f);
                    SceneManager.Instance.SetPauseEnable();
                    // 무찔러야 하는 적!
                    ShowGuidePopup(GuidePopupType.kCreateEnemy);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }
                else if (ev == GuideEvent.kEmptyHPAndAddHP)
                {
                    SceneManager.Instance.SetPauseEnable();
                    // 친구를 많이 만나면 조심해야해요! 체력모두

                    ShowGuidePopup(GuidePopupType.kEmptyHPAndAddHP);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            // Runs after the popup closes and before the game resumes.
                            GameGlobalManager.Instance.Player.UpdateHP(200.0f);
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }
                else if (ev == GuideEvent.kEatFruit01_05)
                {
                    // Waits 2.5 seconds before the closing popup. After that popup closes, the
                    // game is ended from here and the loop stops.
                    yield return new WaitForSeconds(2.5f);
                    // 열매를 모두 먹었어요!
                    ShowGuidePopup(GuidePopupType.kEatFruit01_05);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            GameScene gameScene = SceneManager.Instance.GetGameScene();
                            // Ends the game from this coroutine instead of waiting for a kGameEnd
                            // event.
                            gameScene.SetGameEnd();
                            break;
                        }
                        yield return null;
                    }
                    play = false;
                }
                else if (ev == GuideEvent.kGameEnd)
                {
                    // Reached when the game ends without the fruit-eaten event. It calls
                    // SetFruitAmount(0, 5) and stops the loop.
                    PlayerInfo.Instance.SetFruitAmount(0, 5);
                    play = false;
                }

                // 인게임 아이템 가이드
                if (guideCreateItemFruit01 &&
                    ev == GuideEvent.kCreateItemFruit01)
                {
                    // Local flags allow each item hint once per run of this coroutine. They are
                    // not persisted, unlike the hints in ShowGuideInGameCommon.
                    guideCreateItemFruit01 = false;

                    yield return new WaitForSeconds(0.3f);
                    SceneManager.Instance.SetPauseEnable();
                    // 열매 아이템 출현, 가까이 있는것을 먹어보세요! 10초동안 과일이 두배로 출현해요
                    ShowGuidePopup(GuidePopupType.kCreateItemFruit01);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }
                if (guideCreateItemFruitOther &&
                    ev == GuideEvent.kCreateItemFruitOther)
                {
                    guideCreateItemFruitOther = false;

                    SceneManager.Instance.SetPauseEnable();
                    // 멋진 효과가 있는 다른 과일이 출현, 가까이 있는것을 먹어보세요! 10초동안 과일이 두배로 출현해요
                    ShowGuidePopup(GuidePopupType.kCreateItemFruitOther);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }
                // These three checks follow the else-if chain but test the same ev, so one event
                // can still trigger at most one popup.
                if (guideCreateItemPoint &&
                    ev == GuideEvent.kCreateItemPoint)
                {
                    guideCreateItemPoint = false;

                    SceneManager.Instance.SetPauseEnable();
                    // 내가 모은 열매포인트 아이템 출현
                    ShowGuidePopup(GuidePopupType.kCreateItemPoint);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }

                // One event is read per frame. Events raised while a popup was open stay queued
                // and are read after it closes, because the popup-wait loops do not call
                // GetGuideEvent.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Stage 02 starts after the return to the lobby. It guides the player to the fruit point
    /// screen and through exchanging fruit for a point box.
    /// </summary>
    IEnumerator ShowGuideExchangeFruitPoint()
    {
        // 로비 Main 진입
        while (true)
        {
            // kMoveToLobby and kLobbyMain are awaited in that order, so a kLobbyMain that arrives
            // before kMoveToLobby is discarded by this first loop.
            if (GetGuideEvent() == GuideEvent.kMoveToLobby)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kLobbyMain)
            {
                break;
            }
            yield return null;
        }

        // 가이드 popup
        ShowGuidePopup(GuidePopupType.kGotoFruitPoint);
        yield return null;
        IgnoreButtonMessage = false;
        // 열매변신소 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtFruitPoint)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;

        // This explanation popup is closed by the player, so input is opened a frame after it
        // appears.
        ShowGuidePopup(GuidePopupType.kThisisFruitPoint);
        yield return null;
        IgnoreButtonMessage = false;
        yield return null;
        while(true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // 가이드 popup
        ShowGuidePopup(GuidePopupType.kGiveFruit01_05);
        yield return null;
        IgnoreButtonMessage = false;

        // 열매포인트 구입 성공?
        while (true)
        {
            // Input stays open until the exchange success event. The popup is then closed from
            // code, and the box popup follows 1.5 seconds later.
            if (GetGuideEvent() == GuideEvent.kFruitPointExchangeSuccess)
            {
                break;
            }
            yield return null;
        }
        IgnoreButtonMessage = true;
        yield return null;
        
        CloseGuidePopup();
        yield return new WaitForSeconds(1.5f);
        ShowGuidePopup(GuidePopupType.kReceiveFruitPointBox);

        while(true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Stage 03 explains today's fruit and walks the player through opening a box and choosing from
    /// it. It waits for the reward popup to be closed, then steers the player back to the Ready
    /// button.
    /// </summary>
    IEnumerator ShowGuideOpenFruitPointBox()
    {
        IgnoreButtonMessage = true;
        yield return null;

        // The popup is shown while input is still blocked; it closes through PopupManager, and
        // this loop watches for that.
        ShowGuidePopup(GuidePopupType.kGatherTodayFruit);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // 열매변신소 열매함 상자 열기
        ShowGuidePopup(GuidePopupType.kOpenFruitPointBox);
        yield return null;
        IgnoreButtonMessage = false;
        // 열매변신소 열매함 상자 열기 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtFruitPointOpenBox)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;
        // 찬넬 팝업 닫고
        CloseGuidePopup();
        // Waits 0.2 seconds after closing the previous prompt before showing the selection prompt.
        yield return new WaitForSeconds(0.2f);
        ShowGuidePopup(GuidePopupType.kSelectFruitPointBox);
        yield return null;
        IgnoreButtonMessage = false;

        // 열매변신소 열매함 상자 성공
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kOpenFruitBoxSuccess)
            {
                break;
            }
            yield return null;
        }

        // Closed on success without blocking input, since the next step waits for the reward
        // popup's close button.
        CloseGuidePopup();

        // 보상팝업 close 버튼 입력 대기
        while(true)
        {
            if (GetGuideEvent() == GuideEvent.kBtRewardPopupClose)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;
        ShowGuidePopup(GuidePopupType.kReceiveNewCape);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // The close step is shown only when the fruit point sub-scene is still open; otherwise the
        // guide goes straight on to the Ready prompt.
        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        bool isActiveFruitPoint = lobby.IsSubScene(LobbyScene.LobbySubScene.kFruitPoint);

        // 열매변신소 열매함 닫기
        if (isActiveFruitPoint)
        {
            ShowGuidePopup(GuidePopupType.kCloseFruitPoint);
            yield return null;
            IgnoreButtonMessage = false;

            // 열매변신소 열매함 닫기 버튼 입력 대기
            while (true)
            {
                if (GetGuideEvent() == GuideEvent.kBtFruitPointClose)
                {
                    break;
                }
                yield return null;
            }
            IgnoreButtonMessage = true;
            yield return null;

            CloseGuidePopup();
        }

        yield return new WaitForSeconds(0.2f);

        // The stage ends once Ready is pressed. The prompt is closed a frame later, with input
        // left blocked.
        ShowGuidePopup(GuidePopupType.kLevelUpGuideLobbyMain);
        yield return null;
        IgnoreButtonMessage = false;

        // 준비 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtReady)
            {
                break;
            }
            yield return null;
        }
        IgnoreButtonMessage = true;

        yield return null;
        CloseGuidePopup();
    }

    /// <summary>
    /// Stage 05 passes every in-game event to ShowGuideInGameCommon and shows the friend-item hint
    /// once, across as many games as it takes. It then waits for the lobby.
    /// </summary>
    IEnumerator ShowGuideEscapeFriend()
    {
        {
            bool guideCreateItemFriend = false;

            bool play = true;
            // Exits only when a game has ended (play is false) and the friend hint has been shown.
            // Example: a game ends with no friend item, so play is false but the hint is still
            // pending; the next kBtGameStart sets play true again and the loop goes on.
            while (play || !guideCreateItemFriend)
            {
                GuideEvent ev = GetGuideEvent();
                
                // 인게임 아이템 가이드
                if (!guideCreateItemFriend &&
                    ev == GuideEvent.kCreateItemFriend)
                {
                    guideCreateItemFriend = true;

                    // Waits 0.8 seconds before the game is paused for the friend-item popup.
                    yield return new WaitForSeconds(0.8f);
                    SceneManager.Instance.SetPauseEnable();
                    ShowGuidePopup(GuidePopupType.kCreateItemFriend);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            SceneManager.Instance.SetPauseDisable();
                            break;
                        }
                        yield return null;
                    }
                }

                // Waits for the nested coroutine. When ev matches no unseen hint, including
                // kInvalid on idle frames, that coroutine finishes without yielding.
                yield return StartCoroutine("ShowGuideInGameCommon", ev);
                
                if (ev == GuideEvent.kGameEnd)
                {
                    play = false;
                }
                if (ev == GuideEvent.kBtGameStart)
                {
                    play = true;
                }

                yield return null;
            }
        }

        // 로비로 진입 했다
        while (true)
        {
            // Events other than kLobbyMain are dropped while this loop waits.
            if (GetGuideEvent() == GuideEvent.kLobbyMain)
            {
                break;
            }
            yield return null;
        }

        yield return null;
    }
    /// <summary>
    /// Stage 04 runs in the ready screen. It shows a gold figure from SetGoldFakeForCharacterLevel,
    /// points the player to the item info popup, and keeps them there until the character reaches
    /// level 4.
    /// </summary>
    IEnumerator ShowGuideLevelUpCharacter()
    {
        // 로비 준비로 진입 했다
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kLobbyReady)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;

        ShowGuidePopup(GuidePopupType.kLevelUpCharacterGiveGold);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // The fake gold value is set two seconds after this popup opens, and the loop then waits
        // for the popup to close.
        ShowGuidePopup(GuidePopupType.kLevelUpGoldFake);
        yield return new WaitForSeconds(2.0f);
        SetGoldFakeForCharacterLevel();
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }
        // Input is opened a frame later, and the step waits for the item info popup to be opened.
        ShowGuidePopup(GuidePopupType.kLevelUpCharacterItemInfoPopup);

        yield return null;
        IgnoreButtonMessage = false;
        // 아이템 정보 보기 팝업
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kItemInfoPopupOpen)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;
        CloseGuidePopup();
        yield return new WaitForSeconds(0.2f);
        ShowGuidePopup(GuidePopupType.kLevelUpCharacter);

        yield return null;
        IgnoreButtonMessage = false;

        // 캐릭터 레벨 업
        while (PlayerInfo.Instance.CharacterLevel < 4)
        {
            // The loop ends on the level itself, not on the event. Each success event only
            // refreshes the remaining cost that is shown.
            if (GetGuideEvent() == GuideEvent.kLevelUpCharacterSuccess)
            {
                SetGoldFakeForCharacterLevel();
            }
            yield return null;
        }
        // At level 4 or above the sum is empty, so GoldFake becomes 0.
        SetGoldFakeForCharacterLevel();

        yield return new WaitForSeconds(1.5f);
        IgnoreButtonMessage = true;
        yield return null;
        // Waits 1.5 seconds after the final level-up before input is blocked and the prompt
        // changes.
        CloseGuidePopup();

        ShowGuidePopup(GuidePopupType.kLevelUpCharacterItemInfoPopupClose);
        yield return null;
        IgnoreButtonMessage = false;

        // 아이템 정보 닫기 팝업
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kItemInfoPopupClose)
            {
                break;
            }
            yield return null;
        }

        CloseGuidePopup();
        yield return null;

        ShowGuidePopup(GuidePopupType.kLevelUpCharacterGameStart);
        yield return null;

        IgnoreButtonMessage = false;

        // 게임 시작
        while (true)
        {
            // Once Game Start is pressed, the prompt is closed and the stage ends.
            if (GetGuideEvent() == GuideEvent.kBtGameStart)
            {
                break;
            }
            yield return null;
        }


        CloseGuidePopup();
    }

    /// <summary>
    /// Stage 06 follows the same pattern as stage 04, first for attack and then for HP. Each is
    /// driven up to level 3 while GoldFake shows the remaining cost.
    /// </summary>
    IEnumerator ShowGuideLevelUpAttackAndHP()
    {
        // 로비 준비로 진입 했다
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kLobbyReady)
            {
                break;
            }
            yield return null;
        }

        IgnoreButtonMessage = true;
        yield return null;
        // Two explanation popups are shown in turn, each closed by the player while button input
        // to other controls stays blocked.
        ShowGuidePopup(GuidePopupType.kLevelUpGuideLobbyReady);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }
        ShowGuidePopup(GuidePopupType.kLevelUpAttackGiveGold);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        // The gold figure is set half a second after the popup closes, and the level-up prompt
        // appears half a second after that.
        yield return new WaitForSeconds(0.5f);
        SetGoldFakeForAttackLevel();
        yield return new WaitForSeconds(0.5f);
        ShowGuidePopup(GuidePopupType.kLevelUpAttack);

        yield return null;
        IgnoreButtonMessage = false;

        // 공격력 레벨업
        while (PlayerInfo.Instance.AttackLevel < 3)
        {
            // Success events only refresh the cost; the loop itself ends when AttackLevel reaches
            // 3.
            if (GetGuideEvent() == GuideEvent.kLevelUpAttackSuccess)
            {
                SetGoldFakeForAttackLevel();
            }
            yield return null;
        }
        // Attack level is now 3 or more, so the remaining cost, and with it GoldFake, is 0.
        SetGoldFakeForAttackLevel();

        IgnoreButtonMessage = true;
        yield return null;
        CloseGuidePopup();

        yield return new WaitForSeconds(0.2f);

        ShowGuidePopup(GuidePopupType.kLevelUpHPGiveGold);
        while (true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        SetGoldFakeForHPLevel();
        yield return new WaitForSeconds(0.5f);

        ShowGuidePopup(GuidePopupType.kLevelUpHP);

        yield return null;
        IgnoreButtonMessage = false;

        // 체력 레벨업
        while (PlayerInfo.Instance.HPLevel < 3)
        {
            // Success events only refresh the cost; the loop ends when HPLevel reaches 3.
            if (GetGuideEvent() == GuideEvent.kLevelUpHPSuccess)
            {
                SetGoldFakeForHPLevel();
            }
            yield return null;
        }
        SetGoldFakeForHPLevel();

        IgnoreButtonMessage = true;
        yield return null;
        CloseGuidePopup();

        // Waits 1.5 seconds after the last HP level-up before the start prompt appears.
        yield return new WaitForSeconds(1.5f);
        ShowGuidePopup(GuidePopupType.kLevelUpAttackAndHPGameStart);
        yield return null;
        IgnoreButtonMessage = false;

        while(true)
        {
            if (!PopupManager.Instance.IsActivePopup("guide"))
            {
                break;
            }
            yield return null;
        }
        // Shown after the previous popup closes. This last prompt is closed from code once Game
        // Start is pressed.
        ShowGuidePopup(GuidePopupType.kGotoGameStart);

        // 게임 시작 버튼 입력 대기
        while (true)
        {
            if (GetGuideEvent() == GuideEvent.kBtGameStart)
            {
              
                break;
            }
            yield return null;
        }

        CloseGuidePopup();
    }

    /// <summary>
    /// Shows each of the seven common in-game hints at most once across sessions. A hint runs only
    /// when its event arrives and its stored flag is still false. Any other event, kInvalid
    /// included, falls through every check without yielding.
    /// </summary>
    IEnumerator ShowGuideInGameCommon(GuideEvent guideEvent)
    {
        // 친구 아이템 등장
        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kFriendBox] &&
            guideEvent == GuideEvent.kCreateFriendBox)
        {
            // The flag is set and saved before the delay and the popup, so the hint counts as
            // shown from the moment its event arrives.
            m_inGameCommonGuide[(int)InGameCommonGuide.kFriendBox] = true;
            SaveGuidePlayerPrefs();

            // Each hint has its own delay before the pause: 1.0 s here, then 0.8, 0.5, 1.0, 1.2,
            // 1.0 and 0.3 s for the rest, in order.
            yield return new WaitForSeconds(1.0f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kCreateFriendBox);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kPotionBox] &&
            guideEvent == GuideEvent.kCreatePotionBox)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kPotionBox] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(0.8f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kCreatePotionBox);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kMissileBox] &&
            guideEvent == GuideEvent.kCreateMissileBox)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kMissileBox] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(0.5f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kCreateMissileBox);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kTreasureBox] &&
            guideEvent == GuideEvent.kCreateTreasureBox)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kTreasureBox] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(1.0f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kCreateTreasureBox);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kEnemyBomb] &&
            guideEvent == GuideEvent.kCreateEnemyBomb)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kEnemyBomb] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(1.2f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kCreateEnemyBomb);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kEnemyAllKill] &&
            guideEvent == GuideEvent.kEnemyAllKill)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kEnemyAllKill] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(1.0f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kEnemyAllKill);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }
                yield return null;
            }
        }

        if (!m_inGameCommonGuide[(int)InGameCommonGuide.kBonusStage] &&
            guideEvent == GuideEvent.kBonusStage)
        {
            m_inGameCommonGuide[(int)InGameCommonGuide.kBonusStage] = true;
            SaveGuidePlayerPrefs();

            yield return new WaitForSeconds(0.3f);
            SceneManager.Instance.SetPauseEnable();
            ShowGuidePopup(GuidePopupType.kBonusStage);
            while (true)
            {
                if (!PopupManager.Instance.IsActivePopup("guide"))
                {
                    SceneManager.Instance.SetPauseDisable();
                    break;
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// True only when the guide is on and the level is below 2, so turning the guide off unlocks
    /// daily rank at any level.
    /// </summary>
    public bool LockedDailyRankUserLevel
    {
        get
        {
            if (m_guideOn && PlayerInfo.Instance.Level < kLockedDailyRankUserLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True only when the guide is on and the level is below 5. ShowRegularNotice reads it to
    /// decide when to announce the unlock.
    /// </summary>
    public bool LockedBoostItem
    {
        get
        {
            if (m_guideOn && PlayerInfo.Instance.Level < kLockedBoostItemUserLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Unlike the two properties above, this one ignores m_guideOn: any player below level 4 is
    /// locked.
    /// </summary>
    public bool LockedMission
    {
        get
        {
            if (PlayerInfo.Instance.Level < kLockedMissionUserLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True only while the stage is kInvalid.
    /// </summary>
    public bool LockedGamePause
    {
        get
        {
            if (m_category == Const.GuideCategory.kInvalid)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// From level 8 onward this is true, and ShowRegularNotice stops.
    /// </summary>
    public bool RegularGuideEnd
    {
        get
        {
            if (PlayerInfo.Instance.Level >= kRegularGuideEndLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Appends to the back of the queue, so events are handled in arrival order, one per
    /// GetGuideEvent call.
    /// </summary>
    public void AddGuideEvent(GuideEvent guideEvent)
    {
        m_guideEventWait.Add(guideEvent);
    }
    /// <summary>
    /// Removes and returns the oldest event, or returns kInvalid when none is queued.
    /// </summary>
    GuideEvent GetGuideEvent()
    {
        if (m_guideEventWait.Count > 0)
        {
            GuideEvent ev = m_guideEventWait[0];
            m_guideEventWait.RemoveAt(0);
            return ev;
        }
        return GuideEvent.kInvalid;
    }

    /// <summary>
    /// Builds popup text from string resources keyed by "guide_" + the enum name; three types use
    /// live player data instead. Example: kHiHello looks up "guide_kHiHello".
    /// </summary>
    public string GetGuidePopupString(GuidePopupType type)
    {
        switch (type)
        {
            case GuidePopupType.kCheckTodayFruit:
                {
                    int itemId, progress;
                    // itemId identifies today's fruit, whose name is looked up next; progress
                    // feeds the text.
                    PlayerInfo.Instance.CheckTodayFruitProgress(out itemId, out progress);
                     
                    string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, itemId);
                    string result = string.Empty;
                    // Zero or negative progress selects the "_done" text, which is returned
                    // without formatting.
                    if (progress <= 0)
                    {
                        string resourceId = "guide_" + type.ToString() + "_done";
                        result = ResourceManager.Instance.GetString(resourceId);
                    }
                    else
                    {
                        string resourceId = "guide_" + type.ToString();
                        string text = ResourceManager.Instance.GetString(resourceId);
                        // {0} receives the fruit name and {1} the progress count; for example,
                        // progress 3 inserts 3.
                        result = string.Format(text, itemName, progress);
                    }
                    return result;
                }
            case GuidePopupType.kCheckFruitAmount:
                {
                    List<int> fruitList = PlayerInfo.Instance.CheckOtherFruitAmount();
                    // With no fruit in the list, the popup text is empty.
                    if (fruitList.Count == 0)
                    {
                        return string.Empty;
                    }

                    // The integer Random.Range excludes its upper bound, so the index runs from 0
                    // to Count - 1; for example, 3 entries give 0, 1 or 2.
                    int randIndex = Random.Range(0, fruitList.Count);
                    IconInfo info = ItemCategoryInfo.Instance.GetItemIconInfo(Const.ItemCategory.kFruit, fruitList[randIndex]);
                    string resourceId = "guide_" + type.ToString();
                    string text = ResourceManager.Instance.GetString(resourceId);
                    string result = string.Format(text, ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, fruitList[randIndex]));
                    return result;
                }
            case GuidePopupType.kCheckLevelUpAvailable:
                {
                    // Uses a fixed key rather than the enum name.
                    string resourceId = "guide_kHPLevelUpAvailable";
                    return ResourceManager.Instance.GetString(resourceId);
                }
            default:
                {
                    string resourceId = "guide_" + type.ToString();
                    return ResourceManager.Instance.GetString(resourceId);    
                }
        }
    }

    /// <summary>
    /// Same test as LockedGamePause: true only in the kInvalid stage.
    /// </summary>
    public bool GuideGameOn
    {
        get
        {
            if (m_category == Const.GuideCategory.kInvalid)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True only during stage 03.
    /// </summary>
    public bool GuideOpenFruitPointBox
    {
        get
        {
            if (m_category == Const.GuideCategory.kGuide03_OpenFruitPointBox)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True in kInvalid and in the first two stages.
    /// </summary>
    public bool EraseTodayFruitPopup
    {
        get
        {
            if (m_category == Const.GuideCategory.kInvalid ||
                m_category == Const.GuideCategory.kGuide01_EatFruit01_05 ||
                m_category == Const.GuideCategory.kGuide02_ExchangeFruitPoint)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// This property and LockedRushMode both stay true until the stage reaches kEnd.
    /// </summary>
    public bool LockedPopup
    {
        get
        {
            if (m_category != Const.GuideCategory.kEnd)
            {
                return true;
            }
            return false;
        }
    }

    public bool LockedRushMode
    {
        get
        {
            if (m_category != Const.GuideCategory.kEnd)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Empties the event queue first, so events raised before this popup are dropped and each step
    /// waits only on events that come after it opens.
    /// </summary>
    public void ShowGuidePopup(GuidePopupType type)
    {
        m_guideEventWait.Clear();
        ShowGuidePopup(type, null, string.Empty);
    }
    /// <summary>
    /// Closes the previous guide popup first if it is still active, then asks PopupManager for a
    /// new "guide" popup.
    /// </summary>
    public void ShowGuidePopup(GuidePopupType type, GameObject go, string function)
    {
        if (m_guidePopup != null && m_guidePopup.gameObject.activeSelf)
        {
            CloseGuidePopup();
        }
        GameObject popup = PopupManager.Instance.AddPopup("guide");
        // If PopupManager returns null, nothing is shown and m_guidePopup keeps its previous
        // reference.
        if (popup != null)
        {
            // 팝업에 전달하는 파라미터를 셋팅
            GuidePopupParam param = GetGuidePopupParam(type, go, function);
            // 팝업 스크립트 인스턴스 얻기
            m_guidePopup = popup.GetComponent<GuidePopup>();
            // 팝업init 으로 파라미터 전달
            m_guidePopup.Init(param);
            m_guidePopup.Set(go, function);
        }
    }
    /// <summary>
    /// Picks the layout for a popup type: the cover type, a character or item picture, the message
    /// from GetGuidePopupString, and two flags passed through unchanged. Types with no case here
    /// (kEatGold, kLevel06, kMax) get the message computed but no Init call.
    /// </summary>
    public GuidePopupParam GetGuidePopupParam(GuidePopupType type, GameObject go, string function)
    {
        GuidePopupParam param = new GuidePopupParam();

        // The text is computed before the switch, so the random fruit choice in
        // GetGuidePopupString happens once per popup.
        string message = GetGuidePopupString(type);
        switch (type)
        {
            case GuidePopupType.kHiHello:
            case GuidePopupType.kGatherFruit01_05:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kEmptyHPAndAddHP:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kNone,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateItemFruit01:
                param.InitItem(
                    GuidePopupParam.CoverType.kNone,
                    GuidePopupParam.ItemType.kFruit01,
                    message,
                    true, true);
                break;
            
            case GuidePopupType.kCreateItemFruitOther:
                param.InitItem(
                    GuidePopupParam.CoverType.kNone,
                    GuidePopupParam.ItemType.kFruitOther,
                    message,
                    true, true);
                break;
            case GuidePopupType.kCreateItemPoint:
                param.InitItem(
                    GuidePopupParam.CoverType.kNone,
                    GuidePopupParam.ItemType.kPoint,
                    message,
                    true, true);
                break;
            
            case GuidePopupType.kEatFruit01_05:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kNone,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, false);
                break;

            case GuidePopupType.kGotoReady:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyReady,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kGotoGameStart:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyGameStart,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kGotoGameStart2:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateEnemy:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kGameCreateEnemy,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, false);
                break;

            case GuidePopupType.kDescriptionHP:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kGameShowHP,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, false);
                break;

            case GuidePopupType.kMoveLeftRight:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kGameMoveLeftRight,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kReceiveFruitPointBox:
            case GuidePopupType.kReceiveNewCape:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kGotoFruitPoint:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPoint,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kThisisFruitPoint:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPointFruit,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kGiveFruit01_05:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPointFruit01,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kGatherTodayFruit:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPointTodayFruit,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kOpenFruitPointBox:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPointOpenBox,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kSelectFruitPointBox:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyOpenFruitBoxSelectBox,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kCloseFruitPoint:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyFruitPointClose,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpGuideLobbyMain:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyReady,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpGuideLobbyReady:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpGuide,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kLevelUpHP:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpHP,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpAttack:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpAttack,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpAttackAndHPGameStart:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyGameStart,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpCharacterGiveGold:
            case GuidePopupType.kLevelUpAttackGiveGold:
            case GuidePopupType.kLevelUpHPGiveGold:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kLevelUpGoldFake:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpGoldFake,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;
            
            case GuidePopupType.kLevelUpCharacterItemInfoPopup:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpCharacterItemInfo,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpCharacter:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpCharacater,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpCharacterItemInfoPopupClose:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyLevelUpCharacterItemInfoClose,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kLevelUpCharacterGameStart:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kLobbyGameStart,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    false, false);
                break;

            case GuidePopupType.kCreateItemFriend:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateFriendBox:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kFriendBox,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreatePotionBox:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kPotionBox,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateMissileBox:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kMissileBox,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateEnemyBomb:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kEnemyBomb,
                    message,
                    true, true);
                break;

            case GuidePopupType.kCreateTreasureBox:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kTreasureBox,
                    message,
                    true, true);
                break;

            case GuidePopupType.kEnemyAllKill:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kEnemyAllKill,
                    message,
                    true, true);
                break;
            
            case GuidePopupType.kBonusStage:
                param.InitItem(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.ItemType.kBonusStage,
                    message,
                    true, true);
                break;
            
            case GuidePopupType.kSendFruitToFriend:
            case GuidePopupType.kEnd:
                param.InitCharacter(
                    GuidePopupParam.CoverType.kDefault,
                    GuidePopupParam.CharacterType.kDefault,
                    message,
                    true, true);
                break;

            case GuidePopupType.kBoostItemUnlocked:
                {
                    param.InitCharacter(
                       GuidePopupParam.CoverType.kLobbyBoostItem,
                       GuidePopupParam.CharacterType.kDefault,
                       message,
                       true, true);
                }
                break;

            case GuidePopupType.kCheckTodayFruit:
            case GuidePopupType.kCheckFruitAmount:
            case GuidePopupType.kCheckLevelUpAvailable:
                {
                    param.InitCharacter(
                       GuidePopupParam.CoverType.kDefault,
                       GuidePopupParam.CharacterType.kDefault,
                       message,
                       true, true);    
                }
                break;
        }

        // Records the target object and function name for every type, including those with no case
        // above.
        param.Return(go, function);
        return param;
    }
    /// <summary>
    /// Does nothing when no popup has been opened or the popup is already inactive. Unity's object
    /// test also treats a destroyed popup as absent.
    /// </summary>
    public void CloseGuidePopup()
    {
        if (m_guidePopup && m_guidePopup.gameObject.activeSelf)
        {
            m_guidePopup.ClosePopup();
        }
    }

    /// <summary>
    /// After the tutorial, watches lobby and game events until the player reaches level 8 or the
    /// guide is off. With the guide off, it exits on its first pass.
    /// </summary>
    IEnumerator ShowRegularNotice()
    {
        bool notenoughLevelUpGold = false;
        bool guideBoostItem = false;
        // If the boost item is already unlocked when this starts, its notice counts as shown, so
        // the notice appears only when the level reaches 5 during this run.
        if (!LockedBoostItem)
        {
            guideBoostItem = true;
        }

        while (true)
        {
            if (RegularGuideEnd || !m_guideOn)
            {
                break;
            }

            GuideEvent ev = GetGuideEvent();
            if (ev == GuideEvent.kLobbyReady)
            {
                // Shows the level-up notice only after a game that began short of gold. Example:
                // with an HP cost of 100 and 60 gold at Game Start, the flag is set; back at Ready
                // with 130 gold, the notice shows once and the flag clears.
                if (PlayerInfo.Instance.Gold >= PlayerInfo.Instance.GetLevelUpHPCost() &&
                    notenoughLevelUpGold)
                {
                    ShowGuidePopup(GuidePopupType.kCheckLevelUpAvailable);
                    notenoughLevelUpGold = false;
                }
            }
            else if (ev == GuideEvent.kLobbyBoostItem)
            {
                // Opened from the boost item screen. The loop waits for this popup to close before
                // any further event is read.
                if (!guideBoostItem && !LockedBoostItem)
                {
                    guideBoostItem = true;
                    ShowGuidePopup(GuidePopupType.kBoostItemUnlocked);
                    while (true)
                    {
                        if (!PopupManager.Instance.IsActivePopup("guide"))
                        {
                            break;
                        }
                        yield return null;
                    }
                }
            }
            else if (ev == GuideEvent.kBtGameStart)
            {
                if (PlayerInfo.Instance.Gold < PlayerInfo.Instance.GetLevelUpHPCost())
                {
                    notenoughLevelUpGold = true;
                }
                // While the game runs, every event goes to ShowGuideInGameCommon until kGameEnd
                // arrives. Lobby events in that time are consumed and ignored.
                while (true)
                {
                    GuideEvent ii = GetGuideEvent();
                    yield return StartCoroutine("ShowGuideInGameCommon", ii);
                    if (ii == GuideEvent.kGameEnd)
                    {
                        break;
                    }
                    yield return null;
                }
                yield return null;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Only sets a flag; Update does the work on a later frame.
    /// </summary>
    void MoveToLobby()
    {
        m_moveToLobby = true;
    }

    /// <summary>
    /// Sums the attack level-up costs from the current level up to 3 into GoldFake, and refreshes
    /// the lobby info UI when a lobby scene is present. Example: AttackLevel 1 adds the costs for
    /// levels 1 and 2; level 3 or above leaves 0.
    /// </summary>
    void SetGoldFakeForAttackLevel()
    {
        int cost = 0;
        for (int i = PlayerInfo.Instance.AttackLevel; i < 3; i++)
        {
            cost += PlayerInfo.Instance.GetLevelUpAttackCost(i);
        }
        PlayerInfo.Instance.GoldFake = cost;

        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        if (lobby)
        {
            lobby.SetMyInfoUI();
        }
    }

    /// <summary>
    /// Same as the attack version, but for HP levels up to 3. Example: HPLevel 2 adds only the cost
    /// for level 2.
    /// </summary>
    void SetGoldFakeForHPLevel()
    {
        int cost = 0;
        for (int i = PlayerInfo.Instance.HPLevel; i < 3; i++)
        {
            cost += PlayerInfo.Instance.GetLevelUpHPCost(i);
        }
        PlayerInfo.Instance.GoldFake = cost;

        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        if (lobby)
        {
            lobby.SetMyInfoUI();
        }
    }

    /// <summary>
    /// Uses character info for id 1, which matches the CharacterId == 1 test that gates stage 04.
    /// The sum runs from the current character level up to 4; for example, level 2 adds the costs
    /// for levels 2 and 3.
    /// </summary>
    void SetGoldFakeForCharacterLevel()
    {
        int cost = 0;
        for (int i = PlayerInfo.Instance.CharacterLevel; i < 4; i++)
        {
            CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo(1);
            cost += charInfo.GetLevelUpCost(i);
        }
        PlayerInfo.Instance.GoldFake = cost;

        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        if (lobby)
        {
            lobby.SetMyInfoUI();
        }
    }
}
