/*
 * Runs one play session as a status machine driven by Update: loading (the Loading coroutine
 * spawns the player and friend and fetches event data), play, death, saving the result to the
 * server, and switching to the result scene. During play, each frame asks the active ModeStrategy,
 * picked by m_modeType and fed from a queue of waiting modes, for speeds and enemy spawns, then
 * advances distance and the booster, bonus, slow-enemy, point-magic and HP-warning timers.
 * FixedUpdate reads button or touch steering. Other objects reach this instance through
 * GameGlobalManager and call its Eat*, HP, booster and effect methods. Score, gold, distance and
 * fruit state live here until RequestSaveGameResult sends them with the player's bonuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class GameScene : Scene {
	/// <summary>
	/// The integer value of each status indexes m_statusTime, so adding a status needs a matching
	/// entry there at the same position.
	/// </summary>
	private enum GameStatus {
		kLoading,
		kPlay,
		kDead,
		kSaveGameResult,
		kCheckDailyRank,
		kGotoGameResult,
	};
	/// <summary>
	/// Each value indexes m_gameEffect, so the inspector array must list its effects in this order;
	/// kMax is their count.
	/// </summary>
	public enum GameEffectType {
		kHPWarning,
		kSkillImage,
		kHPAdd,
		kHPMinus,
		kSkillText,
		kClearBonus,
		kDamage,
        kEnemyMissileDamage,
        kBooster,
		kGold,
		kStarGem,

		kMax,
	};

	const float kCameraTweenScale = 5.0f;
    const float kBgScroll = -100.0f;
	const float kHPWarningMax = 80.0f;
    const float kHPWarningStringPosY = 50.0f;
    const float kMovingSpeedByTouch = 1.0f;
    const float kMovingSpeedByButton = 13.0f;
	const float kBonusEffectWaitTime = 0.5f;
    const float kBonusEffectTime = 1.5f;
    /// <summary>
    /// Scales distance gained per second in UpdatePlay, and converts booster ability parameters
    /// into extra booster distance in EatBooster.
    /// </summary>
    const float kDistanceSpeed = 30.0F;
    /// <summary>
    /// Used as a percent divisor: ability parameters and the player level are read as percentages
    /// and divided by this 100.
    /// </summary>
    const float kFeverPercentMax = 100.0f;
	/// <summary>
	/// Halves enemy speed while slowing is active; UpdateSkill later multiplies live enemies by the
	/// reciprocal, 2, to undo the halving.
	/// </summary>
	const float m_slowEnemySpeed = 0.5f;
	const float m_slowEnemyTime = 6.0f;
	/// <summary>
	/// Length of a fruit reservation window. Awake opens the first window to 2500 distance, and
	/// each completed fruit set opens a new one 5000 past the current distance. GetRandomFruitId
	/// avoids the reserved fruit until the window ends.
	/// </summary>
	const float kReserverFruitDistance = 5000.0f;

    public TweenSimple m_mainCameraTween;
	public GameObject m_uiGame;
	public GameObject m_uiGameLoading;
    public LoadingUI m_gameLoading;
	public GameBg m_uiGameBg;
	public GameTextUI m_gameText;
    public UIGrid m_uiGridBoostItem;
    public UIGrid m_uiGridDeco;
	public GameHPUI m_HP;
	public GameHPWarningUI m_HPWanringUI;
	private bool m_isHPWarning;
    /// <summary>
    /// Taken from the HP bar in Awake; AddHP and MinusHP place their effects from this point, 9
    /// units apart per 20-HP segment.
    /// </summary>
    private Vector3 m_HPPosDefault = Vector3.zero;
	public GameFriendUI m_friendUI;
	public GameObject m_uiEffectParent;
    public GameObject m_uiEffectParentHP;
	public GameEffectUI[] m_gameEffect;
	public InputUI m_inputUI;
	/// <summary>
	/// Set and cleared by the press and release callbacks below; UpdateInput polls them on each
	/// fixed step, and left wins when both are held.
	/// </summary>
	private bool m_isBtLeftPressed = false;
	private bool m_isBtRightPressed = false;
	public GameObject m_parent;
	public GameObject m_playerPrefab;
	public GameObject m_friendPrefab;
	private Player m_player;
	private Friend m_friend;
    private Pet m_pet;
	
	private enum	TouchStatus
	{
		kTouchNone = -1,
		kTouchBegin = 0,
		kTouchMove,
		kTouchEnd,
	};

	/// <summary>
	/// Steering state for touch or mouse: UpdateTouch advances it None/End → Begin → Move, and
	/// UpdateInput drops it back when contact ends.
	/// </summary>
	private TouchStatus		m_touchStatus = TouchStatus.kTouchNone;
	private Vector2 m_touchPrePosition;

    public GameBonusUI m_bonus;
    /// <summary>
    /// m_bonusTime is the Time.time at which the bonus period ends, 0 when none; m_bonusEffectTime
    /// is the end of the banner fade, 0 when hidden.
    /// </summary>
    private float m_bonusTime = 0.0f;
    private float m_bonusEffectTime = 0.0f;

	public GameObject m_uiEventGameUIParent;
	private EventGameUI m_eventGameUI;
	
	public GameManager m_manager;
	private int m_gold;
	private int m_gamePoint;
	private float m_distance;

	/// <summary>
	/// Indexed by (int)Const.ModeType; GetModeStrategy returns the slot for m_modeType, so every
	/// mode value that gets set needs a strategy in its slot.
	/// </summary>
	public ModeStrategy[] m_modeStrategy = new ModeStrategy[8];
	private Const.ModeType m_modeType;
	/// <summary>
	/// First-in, first-out list of modes to enter after the current one ends; AddNextMode appends
	/// and UpdateNextMode takes the front.
	/// </summary>
	private List<Const.ModeType> m_modeTypeWait = new List<Const.ModeType>();

	private bool m_isPause;
	public TweenController[] m_pauseEndTween;

	private GameStatus m_status = GameStatus.kLoading;
	private bool m_loadingComplete = false;
    /// <summary>
    /// Minimum seconds per status, in GameStatus order: loading 3, play effectively unbounded, dead
    /// 0, saving 3, the last two 0. SetStatus adds the entry to Time.time to get m_statusNextTime.
    /// </summary>
    private float[] m_statusTime =
        new float[] {
            3.0f, 100000.0f, 0.0f, 3.0f, 0.0f, 0.0f
        };
    private float m_statusNextTime = 0.0f;
	
    /// <summary>
    /// m_boosterDistance is the absolute distance where a distance booster ends and m_boosterTime
    /// the Time.time where a timed booster ends; 0 means that kind is off, and the booster stops
    /// only when both are 0. m_boosterEndAllKill asks UpdateEffect to clear enemies at that moment,
    /// and SetBoosterSpeed ramps m_boosterSpeedScale.
    /// </summary>
    private bool m_boosterEndAllKill;
	private float m_boosterSpeedScale = 1.0f;
	private float m_boosterDistance = 0.0f;
	private float m_boosterTime = 0.0f;
	
	private bool m_flagStartBooster = false;
	public bool IsFlagStartBooster { get { return m_flagStartBooster; } }
	
	/// <summary>
	/// 0 means enemies are not slowed; any other value is the Time.time at which UpdateSkill ends
	/// the slowing.
	/// </summary>
	private float m_slowEnemyEndTime = 0.0f;
    /// <summary>
    /// m_speedMultiple (ApplySkill) and m_speedMultiple2 (EatBigStar, capped at 0.2) are added
    /// together and scale both scroll and enemy speed; m_speedTemporary scales only scroll and
    /// distance and is driven by revive and the speed-down coroutine.
    /// </summary>
    private float m_speedMultiple = 1.0f;
    private float m_speedMultiple2 = 0.0f;
    public float SpeedMultiple2 { set { m_speedMultiple2 = value; } }
    private float m_speedTemporary = 1.0f;
    public float SpeedTemporary { get { return m_speedTemporary; } set { m_speedTemporary = value; } }
	
	/// <summary>
	/// Update polls this in kSaveGameResult; only a successful RequestSaveGameResult sets it.
	/// </summary>
	private bool m_saveGameResultSuccess = false;
	private bool m_isCreateFriendFirst = false;

    // 적 출현 예고
    public GameObject m_prefabEnemyWaveWarning;
    public GameObject m_prefabEnemyWaveSiren;
    TweenController m_enemyWaveWarningTween;
    TweenController m_enemyWaveTween;


    /// <summary>
    /// Last boss stage row CheckBossMode acted on; compared by reference, so each stage row starts
    /// PlayBoss once.
    /// </summary>
    private StageInfo m_lastStageInfo;

	// 팀원 구출 예고
	public GameObject m_prefabFriendHelp;
	public GameObject m_prefabFriendEscape;
	FriendHelp m_friendHelp;
	FriendEscape m_friendEscape;
	
	private bool m_bNoMissileBox;
	private bool m_bNoSpecialEnemy;
	
	/// <summary>
	/// One flag per fruit type for the current set; CollectItemBonus clears them all when the set
	/// completes.
	/// </summary>
	private bool[] m_collectFruit = new bool[(int)Const.ItemFruitType.kMax];
	/// <summary>
	/// 1-based fruit id (type index + 1) held back until m_reserveFruitDistance; 0 means no fruit
	/// is reserved.
	/// </summary>
	private int m_reserveFruit = 0;
	private float m_reserveFruitDistance = 0.0f;
	
	/// <summary>
	/// Time.time at which point magic ends, 0 when off; PointMagicOn only tests for non-zero.
	/// </summary>
	private float m_pointMagicTime;
	
	/// <summary>
	/// While Time.time is before m_createBonusItemTime, UpdatePlay drops items each time Time.time
	/// passes m_createBonusItemInterval, which then moves 0.5 s ahead.
	/// </summary>
	private float m_createBonusItemTime = 0.0f;
	private float m_createBonusItemInterval = 0.0f;
	
	public float Distance { get { return m_distance; } }

	public bool IsPlaying { get { return m_status == GameStatus.kPlay; } }
	
	public float BoosterSpeedScale { get { return m_boosterSpeedScale; } }
	public bool PointMagicOn { get { return (m_pointMagicTime == 0.0f) ? false : true; } }
	
	/// <summary>
	/// Reset in Awake and sent with the game result as the "crash" field.
	/// </summary>
	public int LogCrash = 0;

    /// <summary>
    /// Runs after Awake: clears the global registry, registers this scene and the managers held by
    /// m_manager, loads every data table the game reads, then enters kLoading, which starts the
    /// Loading coroutine.
    /// </summary>
    void Start()
    {
        GameGlobalManager.Instance.Reset();

        GameGlobalManager.Instance.GameScene = this;
        GameGlobalManager.Instance.DropItemManager = m_manager.m_dropItem;
        GameGlobalManager.Instance.EnemyManager = m_manager.m_enemy;
        GameGlobalManager.Instance.SkillManager = m_manager.m_skill;
		GameGlobalManager.Instance.SoundManager = SoundManager.Instance;

		ResourceManager.Instance.Load(ResourceManager.ResourceType.kGameItemInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kEnemyInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kEnemyGameItemInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kStageInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kStageInfoRushMode);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kBonusBoxInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kBoxInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kEffectInfo);
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kSkillMissileInfo);

        SetStatus(GameStatus.kLoading);
    }

	/// <summary>
	/// Prepares UI objects and per-run state before Start. The warning, siren, friend-help and
	/// friend-escape objects are made hidden under m_uiEffectParent, and each gets its prefab's
	/// local position again after parenting. It also resets timers, speeds and fruit flags, builds
	/// the event mission UI, and picks the first reserved fruit.
	/// </summary>
	void Awake () 
	{
		///////////친구 UI
        m_friendUI.m_uiHPFriendTween.gameObject.SetActive(false);

		m_friendUI.m_uiHPFriendTween.ResetTween();

        //bonus effect
        for (int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
        {
            // Caches each fruit icon's tween by fruit index so CollectItemBonus can play it.
            m_bonus.m_fruitTween[i] = m_bonus.m_uiFruit[i].gameObject.GetComponent<TweenController>();
        }

        // 적 웨이브 출현 알림
        Vector3 enemyWaveWarningPos = m_prefabEnemyWaveWarning.transform.localPosition;
        GameObject warning = NGUITools.AddChild(m_uiEffectParent, m_prefabEnemyWaveWarning);
        warning.SetActive(false);
        warning.transform.localPosition = enemyWaveWarningPos;
        m_enemyWaveWarningTween = warning.GetComponent<TweenController>();
        m_enemyWaveWarningTween.ResetTween();

        Vector3 enemyWavePos = m_prefabEnemyWaveSiren.transform.localPosition;
        GameObject wave = NGUITools.AddChild(m_uiEffectParent, m_prefabEnemyWaveSiren);
        wave.SetActive(false);
        wave.transform.localPosition = enemyWavePos;
        m_enemyWaveTween = wave.GetComponent<TweenController>();
        m_enemyWaveTween.ResetTween();

		// 구출 예고
		Vector3 friendHelpPos = m_prefabFriendHelp.transform.localPosition;
        GameObject obj1 = NGUITools.AddChild(m_uiEffectParent, m_prefabFriendHelp);
        obj1.SetActive(false);
        obj1.transform.localPosition = friendHelpPos;
		m_friendHelp = obj1.GetComponent<FriendHelp>();
		
		Vector3 friendEscapePos = m_prefabFriendEscape.transform.localPosition;
        GameObject obj2 = NGUITools.AddChild(m_uiEffectParent, m_prefabFriendEscape);
        obj2.SetActive(false);
        obj2.transform.localPosition = friendEscapePos;
		m_friendEscape = obj2.GetComponent<FriendEscape>();
		
        m_boosterTime = 0.0f;
        m_boosterDistance = 0.0f;
		m_flagStartBooster = false;
		
		m_bonusTime = 0.0f;
		m_bonusEffectTime = 0.0f;
		
		GameResultInfo.Instance.Reset();
		m_saveGameResultSuccess = false;

        m_HPPosDefault = m_HP.m_uiHP.transform.localPosition;
        m_speedMultiple = 1.0f;
        m_speedMultiple2 = 0.0f;
        m_speedTemporary = 1.0f;

		for(int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
		{
			m_collectFruit[i] = false;
		}
		
		SetEventGameUI();
		
		// 10 percent of runs reserve no fruit (0); otherwise a 1-based id from 1 to kMax is held
		// back until distance 2500.
		if(Random.Range(0, 100) < 10)
		{
			m_reserveFruit = 0;
		}
		else
		{
			m_reserveFruit = Random.Range(0, (int)Const.ItemFruitType.kMax) + 1;
		}
		m_reserveFruitDistance = kReserverFruitDistance * 0.5f;
		
		m_HP.Init();
        SetHPWarningUI(false);
		LogCrash = 0;

		audio.volume = OptionInfo.Instance.BGMVolume;

        RushModeInfo.Instance.UpdatePlayCount();

        m_gameLoading = m_uiGameLoading.GetComponent<LoadingUI>();
    }

    /// <summary>
    /// Steering is read only in kPlay and only at the fixed step, so the button step of
    /// kMovingSpeedByButton per call does not depend on frame rate.
    /// </summary>
    void FixedUpdate()
    {
		switch(m_status)
		{
		case GameStatus.kLoading:
        case GameStatus.kDead:
        case GameStatus.kSaveGameResult:
        case GameStatus.kCheckDailyRank:
        case GameStatus.kGotoGameResult:
            break;
        case GameStatus.kPlay:
            UpdateInput();
            break;
		default:
			break;
		};
    }

    void Update()
    {
        // The Android back key pauses the game when no popup is open; otherwise it only closes the
        // topmost popup.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (PopupManager.Instance.PopupEmpty)
            {
                OnBtPause();
            }
            else
            {
                PopupManager.Instance.ClosePopupAtLast();
            }
        }

        // Loading ends once its 3 s minimum has passed and the Loading coroutine has finished.
        // kDead has a 0 s entry, so it moves on to saving on a later frame. kSaveGameResult needs
        // both its 3 s and a successful save. kCheckDailyRank needs no work here because SetStatus
        // moves straight on from it.
        switch (m_status)
        {
        case GameStatus.kLoading:
            if (Time.time > m_statusNextTime && m_loadingComplete)
            {
                SetStatus(GameStatus.kPlay);
            }
            break;
        case GameStatus.kPlay:
            // Per-frame play order: spawn enemies and stage boxes, let the mode update itself,
            // advance speed, distance and timers in UpdatePlay, then refresh the distance label.
            AppearEnemy();
            AppearRegularItem();
            GetModeStrategy().UpdateMode();
            UpdatePlay();
            SetDistanceText();
            break;
        case GameStatus.kDead:
            if (Time.time > m_statusNextTime)
            {
                SetStatus(GameStatus.kSaveGameResult);
            }
            break;
        case GameStatus.kSaveGameResult:
            if (Time.time > m_statusNextTime)
            {
                if (m_saveGameResultSuccess)
                {
                    SetStatus(GameStatus.kCheckDailyRank);
                }
            }
            break;
        case GameStatus.kCheckDailyRank:
            break;
        case GameStatus.kGotoGameResult:
            // Once the result scene is requested the deadline becomes float.MaxValue, so any later
            // frame takes the else branch and slides the player down by 200 units per second times
            // the current speed.
            if (Time.time > m_statusNextTime)
            {
                SoundManager.Instance.StopSoundWave();
                SceneManager.Instance.SetNextScene(Const.SceneType.kGameResultScene);
                m_statusNextTime = float.MaxValue;	// once: this scene lives until the frame's end
            }
            else
            {
                m_player.Move(new Vector3(0, -200 * GetCurrentSpeed() * Time.deltaTime, 0));
            }
            break;
        default:
            break;
        }
    }
	
	/// <summary>
	/// Nothing moves while paused or after death. Button mode moves a fixed step per call; touch
	/// mode feeds positions into UpdateTouch, using mouse button 0 on platforms other than iPhone
	/// and Android.
	/// </summary>
	void UpdateInput()
	{
        if (m_isPause)
        {
            return;
        }
		if(m_player.IsDie) {
			return;
		}

		if(OptionInfo.Instance.InputType == Const.InputType.kButton)
		{
			// Example: ControlScaleButton 1.5 gives 13 × 1.5 = 19.5 units per fixed step. After
			// each move, UpdatePositionAtScreenOut runs on the player.
			float speed = kMovingSpeedByButton * OptionInfo.Instance.ControlScaleButton;
			if(m_isBtLeftPressed)
			{
				m_player.TouchBegin();
				m_player.Move(new Vector3(-1 * speed, 0, 0));
				m_player.UpdatePositionAtScreenOut();
			}
			else if(m_isBtRightPressed)
			{
				m_player.TouchBegin();
				m_player.Move(new Vector3(1 * speed, 0, 0));
				m_player.UpdatePositionAtScreenOut();
			}
			else
			{
				m_player.TouchEnd();
			}
		}
		else
		{
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				if(Input.GetMouseButton(0))
				{
	                UpdateTouch(m_touchStatus, Input.mousePosition);
				}
				else
				{
					m_touchStatus = TouchStatus.kTouchEnd;
				}
			}
			else
			{
				// With no touches the status becomes End or None and the player stops. Because the
				// count is then not 1, the else below also runs, so the status finishes the step
				// as kTouchNone. Two or more touches also reset it to None without moving.
				if(Input.touchCount == 0)
				{
					if(m_touchStatus == TouchStatus.kTouchBegin || m_touchStatus == TouchStatus.kTouchMove)
					{
						m_touchStatus = TouchStatus.kTouchEnd;
					}
					else
					{
						m_touchStatus = TouchStatus.kTouchNone;
					}
					
					m_player.TouchEnd();
				}
				if(Input.touchCount == 1)
				{
					Touch touch = Input.touches[0];
	                UpdateTouch(m_touchStatus, touch.position);
				}
				else
				{
					m_touchStatus = TouchStatus.kTouchNone;
				}
			}
		}
    }

	/// <summary>
	/// Neither this hook nor OnApplicationFocus reads its bool, so losing and regaining focus both
	/// try to pause; OnBtPause does nothing outside kPlay.
	/// </summary>
	void OnApplicationPause(bool focus) 
	{
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (PopupManager.Instance.PopupEmpty)
            {
                OnBtPause();
            }
        }
	}

    void OnApplicationFocus(bool focus)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (PopupManager.Instance.PopupEmpty)
            {
                OnBtPause();
            }
        }
    }
	
	/// <summary>
	/// Takes the status from the previous step. The first contact frame only stores the position,
	/// and the second stores it again and calls TouchBegin, so movement starts on the third frame.
	/// The step is the horizontal delta as a fraction of screen width, times 640 and the touch
	/// scale: a 64-pixel drag on a 1280-pixel screen at scale 1 moves 32 units.
	/// </summary>
	void UpdateTouch(TouchStatus touchPreStatus, Vector2 touchPosition)
	{
		switch(touchPreStatus)
		{
		case TouchStatus.kTouchNone:
		case TouchStatus.kTouchEnd:
			m_touchStatus = TouchStatus.kTouchBegin;
			m_touchPrePosition = touchPosition;
			
			break;
		case TouchStatus.kTouchBegin:
			m_touchStatus = TouchStatus.kTouchMove;
			m_touchPrePosition = touchPosition;
			m_player.TouchBegin();
			
			break;
		case TouchStatus.kTouchMove:
		
			float speed = kMovingSpeedByTouch * OptionInfo.Instance.ControlScaleTouch;
			m_touchStatus = TouchStatus.kTouchMove;
			float move = (touchPosition.x - m_touchPrePosition.x) / Screen.width * 640 * speed;
			m_player.Move(new Vector3(move, 0, 0));
			m_touchPrePosition = touchPosition;

			m_player.UpdatePositionAtScreenOut();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Left and right buttons are shown only in button input mode; touch mode hides them.
	/// </summary>
	void InitInputUI()
	{
		if (OptionInfo.Instance.InputType == Const.InputType.kButton)
		{
			m_inputUI.m_uiLeft.gameObject.SetActive(true);
			m_inputUI.m_uiRight.gameObject.SetActive(true);
		}
		else
		{
			m_inputUI.m_uiLeft.gameObject.SetActive(false);
			m_inputUI.m_uiRight.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// When the strategy says a spawn is due, it spawns at the whole current distance and current
	/// enemy speed. The interval CreateEnemy returns is truncated to int and stored as the next
	/// spawn time. StartCreateEnemy and EndCreateEnemy bracket the work.
	/// </summary>
	void AppearEnemy()
	{
		if(m_status == GameStatus.kPlay)
		{
            var strategy = GetModeStrategy();
            if (strategy.IsCreateEnemy())
            {
                strategy.StartCreateEnemy();
                float speed = GetCurrentEnemySpeed();
                int nextTime = (int)strategy.CreateEnemy((int)m_distance, speed);
			    strategy.SetNextCreateEnemyTime(nextTime);
                strategy.EndCreateEnemy();
            }
		}
	}
	
	/// <summary>
	/// Stage boxes are checked against the whole current distance; the guide game skips them.
	/// </summary>
	void AppearRegularItem()
	{
		if (!GuideManager.Instance.GuideGameOn)
		{
			GameGlobalManager.Instance.DropItemManager.CheckStageBox((int)m_distance);
		}
    }
	
	/// <summary>
	/// Enters kDead and tells the default mode's strategy to spawn no enemies for 10 s.
	/// </summary>
	public void PlayerDead()
	{
        SetStatus(GameStatus.kDead);
		SetNoEnemyTime(10.0f);
    }

	/// <summary>
	/// The status and its deadline are set before the switch, so a nested call, as from
	/// kCheckDailyRank to kGotoGameResult, overwrites both. kDead slows time to 0.1.
	/// kSaveGameResult restores 1.0 and shows the loading popup that kGotoGameResult closes.
	/// </summary>
	void SetStatus(GameStatus status)
	{
        m_status = status;
        m_statusNextTime = Time.time + m_statusTime[(int)m_status];
		
		switch(status)
		{
		case GameStatus.kLoading:
			m_uiGame.SetActive(false);
			m_uiGameLoading.SetActive(true);
			m_uiGameBg.gameObject.SetActive(false);
					
			// Started by name, like the other coroutines here, so StopCoroutine with the same
			// string can stop it.
			StartCoroutine("Loading");
			break;
		
		case GameStatus.kPlay:
			audio.Play();

			m_uiGame.SetActive(true);
			m_uiGameLoading.SetActive(false);
			m_uiGameBg.gameObject.SetActive(true);

			InitPlayer();
			InitUI();

			// The guide, rush or normal strategy is chosen by GetDefaultMode.
			SetDefaultMode();

			break;
		case GameStatus.kDead:
			m_isPause = false;
            Time.timeScale = 0.1f;
			SetHPWarningUI(false);
			m_player.SetHPWarning(false);
            if (m_pet)
            {
                m_pet.gameObject.SetActive(false);
            }

			break;
		case GameStatus.kSaveGameResult:
			PopupManager.Instance.AddLoading();
			m_isPause = false;
			Time.timeScale = 1.0f;
			
			SaveGameResult();
			break;
		case GameStatus.kCheckDailyRank:
			SetStatus(GameStatus.kGotoGameResult);
			break;
		case GameStatus.kGotoGameResult:
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kGameEnd);
			PopupManager.Instance.CloseLoading();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Creates the player and friend inactive, so InitPlayer can turn them on when play starts. It
	/// builds shot pools for the player's character and every friend's character, then waits for
	/// RequestEvent, which gives up after three attempts. Finally it applies skills and sets
	/// m_loadingComplete, which Update checks.
	/// </summary>
	IEnumerator Loading()
	{
		for (int i = 0; i < m_gameEffect.Length; ++i)
			m_gameEffect[i].Init();
		m_player = NGUITools.AddChild(m_parent, m_playerPrefab).GetComponent<Player>();
		m_player.gameObject.SetActive(false);
		m_friend = NGUITools.AddChild(m_parent, m_friendPrefab).GetComponent<Friend>();
		m_friend.gameObject.SetActive(false);
		GameGlobalManager.Instance.Player = m_player;
		GameGlobalManager.Instance.Friend = m_friend;

		GameFriendsInfo.Instance.Reset();
		GameFriendsInfo.Instance.ResetInGame(m_parent);
		List<int> friendCharacterId = new List<int>();
		for (int i = 0; i < GameFriendsInfo.Instance.FriendList.Count; ++i)
			friendCharacterId.Add(GameFriendsInfo.Instance.FriendList[i].CharacterId);
		ShotManager.Instance.InitObjectPool(PlayerInfo.Instance.CharacterId, friendCharacterId);

		yield return StartCoroutine("RequestEvent");

		ApplySkill();
		m_loadingComplete = true;
	}

	/// <summary>
	/// The revive coroutine also calls this. The start booster flag in PlayerInfo is cleared before
	/// use, so a later call does not grant it again. The booster itself runs 2000 distance ahead at
	/// speed scale 8 with magnet.
	/// </summary>
	void InitPlayer()
	{
		m_player.gameObject.SetActive(true);
		m_player.Init();
        m_player.SetCharacter(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.CapeId);

        if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kStartBooster))
        {
            m_flagStartBooster = true;
			
			PlayerInfo.Instance.SetBoost(Const.BoostItemType.kStartBooster, false);
            
			SetBoosterDistance(2000, 8, true, false);
			
            m_player.Character.SetStatus(Character.Status.kPlayBoosterIn);
			
			if (m_friend && m_friend.Character)
			{
				m_friend.Character.SetStatus(Character.Status.kPlayBoosterIn);
			}
        }
	}
	
	/// <summary>
	/// Acts only in kPlay. OnPauseEnd first hides the resume tweens; the pause then stops audio and
	/// sets m_isPause. The popup reports back by calling OnReturnInGamePause on this object.
	/// </summary>
	void OnBtPause()
	{
		if(m_status == GameStatus.kPlay)
		{
			OnPauseEnd();
			SetPauseEnable(true);
		
			GameObject popup = PopupManager.Instance.AddPopup("ingamepause");
			if(popup != null)
			{
				InGamePausePopup comp = popup.GetComponent<InGamePausePopup>();
				comp.Set(gameObject, "OnReturnInGamePause");
			}
		}	
	}

	/// <summary>
	/// Continue and Option only start the resume tweens, and m_isPause stays set here. Going to the
	/// lobby ends the run through the normal save path.
	/// </summary>
	void OnReturnInGamePause(InGamePausePopup.Return ret)
	{
		switch(ret)
		{
		case InGamePausePopup.Return.kContinue:
			ShowPauseEnd();
			break;
		case InGamePausePopup.Return.kGotoLobby:
			SetGameEnd();
			break;
		case InGamePausePopup.Return.kOption:
			ShowPauseEnd();
			break;
		default:
			break;
		}
	}
	
	void ShowPauseEnd()
	{
		for(int i = 0; i < m_pauseEndTween.Length; ++i)
		{
			m_pauseEndTween[i].gameObject.SetActive(true);
			m_pauseEndTween[i].PlayTweenOpenAnim();
		}
	}

	void OnPauseEnd()
	{
		for(int i = 0 ; i < m_pauseEndTween.Length; ++i)
		{
			m_pauseEndTween[i].gameObject.SetActive(false);
		}
		
		SetPauseEnable(false);
	}
	
    /// <summary>
    /// Statuses before saving jump to kSaveGameResult; later statuses ignore the call, so several
    /// callers ending the game do not start the save twice.
    /// </summary>
    public void SetGameEnd()
    {
		switch(m_status)
		{
		case GameStatus.kLoading:
		case GameStatus.kPlay:
		case GameStatus.kDead:
			SetStatus(GameStatus.kSaveGameResult);
			break;
		case GameStatus.kSaveGameResult:
		case GameStatus.kCheckDailyRank:
		case GameStatus.kGotoGameResult:
		default:
			break;
		}
    }
	
	/// <summary>
	/// m_isPause gates UpdateInput; SceneManager is told as well, and background music pauses or
	/// resumes with it.
	/// </summary>
	void SetPauseEnable(bool pause)
	{
		if(pause)
		{
			SceneManager.Instance.SetPauseEnable();
			audio.Pause();
		}
		else
		{
			SceneManager.Instance.SetPauseDisable();
			audio.Play();
		}

		m_isPause = pause;
	}

    void OnBtLeftPress()
    {
        m_isBtLeftPressed = true;
    }

    void OnBtRightPress()
    {
        m_isBtRightPressed = true;
    }

    void OnBtLeftRelease()
    {
        m_isBtLeftPressed = false;
    }

    void OnBtRightRelease()
    {
        m_isBtRightPressed = false;
    }

	public bool IsPause()
	{
		return m_isPause;
	}

	/// <summary>
	/// Speed, distance speed and HP consumption all come from the active strategy; speed and HP
	/// consumption also depend on the current distance.
	/// </summary>
	public float GetCurrentSpeed()
	{
        return GetModeStrategy().GetCurrentSpeed(m_distance);
	}

    public float GetDistanceSpeed()
    {
        return GetModeStrategy().GetDistanceSpeed();
    }

	public float GetHPConsumeSpeed()
	{
		return GetModeStrategy().GetHPConsumeSpeed(m_distance);
	}

	/// <summary>
	/// Reads the stage enemy row for the current distance, or row 0 in the guide game, and returns
	/// -270 when there is none. It adds 80 (kHPWarningMax) for player level 5 or below, halves the
	/// value while slowing, then applies both speed multipliers. Example: row speed -300, level 3,
	/// slowed, multipliers 1.2 + 0.1 give (-300 + 80) × 0.5 × 1.3 = -143.
	/// </summary>
	public float GetCurrentEnemySpeed()
	{
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo((int)m_distance);

		if (GuideManager.Instance.GuideGameOn)
		{
			info = ResourceManager.Instance.GetStageEnemyInfo(0);
		}
		
		if(info == null)
		{
			return -270;
		}
		
		float speed = info.Speed;
		
		if(PlayerInfo.Instance.Level <= 5)
		{
			speed += kHPWarningMax;
		}
		
		if(IsSlowEnemySpeed())
		{
			speed *= m_slowEnemySpeed;
		}

        speed *= (m_speedMultiple + m_speedMultiple2);
		return speed;
	}

    void UpdatePlay()
    {
		// A disabled player component or a missing character ends the run through SetGameEnd.
		bool gameEnd = false;
		if (!m_player.enabled)
		{
			gameEnd = true;
		}
		if (m_player.Character == null)
		{
			gameEnd = true;
		}
		if (gameEnd)
		{
			SetGameEnd();
			return;
		}

        // Scroll and distance use the strategy speed times both multipliers and the temporary
        // factor. Example: speed 1, multipliers 1.2 + 0, temporary 1, distance speed 1 and a 0.02
        // s frame add 30 × 0.02 × 1.2 = 0.72 distance.
        float currentSpeed = GetCurrentSpeed();
        currentSpeed *= (m_speedMultiple + m_speedMultiple2);
        currentSpeed *= m_speedTemporary;

        m_uiGameBg.SetScroll(0, kBgScroll * currentSpeed);

		float distanceSpeed = GetDistanceSpeed();
        UpdateDistance(kDistanceSpeed * Time.deltaTime * currentSpeed * distanceSpeed);

        CheckBossMode();

		//다음 모드로 넘어가느냐?
		if(GetModeStrategy().IsModeEnd())
		{
			// Strategies decide their own end; the next mode then comes from the queue, or the
			// default mode when the queue is empty.
			UpdateNextMode();
		}
		
		UpdateSkill();
		UpdatePointMagic();
		UpdateEffect();

        // Bonus drop window opened by EatFriend for 2 s. Every 0.5 s it drops 2 gold and 2 points
        // at separate random x from -240 to 239 at y 460, which is about four bursts per window.
        if (Time.time < m_createBonusItemTime && m_createBonusItemInterval < Time.time)
        {
            m_createBonusItemInterval = Time.time + 0.5f;

            Vector2 position;
            position.x = Random.Range(-240, 240);
            position.y = 460.0f;
            GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(2, position);

            position.x = Random.Range(-240, 240);
            GameGlobalManager.Instance.DropItemManager.CreateRandomPoints(2, position);
        }
    }

    /// <summary>
    /// Each booster target is cleared once passed, and the booster ends only when both are 0. The
    /// speed scale then ramps back to 1 and magnet goes to 0. Effects and character states switch
    /// to booster-out, and a pending kill-all runs once.
    /// </summary>
    void UpdateEffect()
    {
        if (m_boosterDistance > 0 || m_boosterTime > 0)
        {
            if (m_distance > m_boosterDistance)
            {
                m_boosterDistance = 0;
            }
            if (Time.time > m_boosterTime)
            {
                m_boosterTime = 0;
            }

            if (m_boosterDistance == 0 && m_boosterTime == 0)
            {
                StartCoroutine("SetBoosterSpeed", 1.0f);
                m_player.ApplyMagnetItem(0);

				EndBooster();
				
                m_player.Character.SetStatus(Character.Status.kPlayBoosterOut);
				
				if (m_friend && m_friend.Character)
				{
					m_friend.Character.SetStatus(Character.Status.kPlayBoosterOut);
				}
				
				if(m_boosterEndAllKill)
				{
					m_boosterEndAllKill = false;
					KillEnemyAll();
				}
			}
		}

        //보너스 
        if (m_bonusTime > 0 && !IsBonusTime())
        {
            // The bonus period ends once Time.time passes m_bonusTime; zeroing it in
            // SetBonusEffectTime makes this run once.
            SetBonusEffectTime(false);
        }

        // The banner stays opaque for the first 0.5 s of its 1.5 s window, then fades: its alpha
        // is the remaining time clamped to 1, so 0.4 s left gives 0.4.
        if (m_bonusEffectTime > 0)
        {
            if (Time.time > m_bonusEffectTime)
            {
                m_bonus.m_uiEffect.gameObject.SetActive(false);
                m_bonusEffectTime = 0.0f;
            }
            else
            {
                float time = m_bonusEffectTime - Time.time;
                float alpha = time / 1.0f;
                if (alpha > 1.0f)
                {
                    alpha = 1.0f;
                }

                m_bonus.m_uiEffect.SetAlpha(alpha);
            }
        }

        //떨림 체크
        if (m_player.HP >= 0 && m_player.HP < kHPWarningMax)
        {
            // HP from 0 up to but not including 80 keeps player and friend in the tired state
            // every frame. m_isHPWarning lets the warning coroutine start only on the first such
            // frame. The else branch stops it and resets the states once HP leaves that range.
            m_player.Character.SetStatus(Character.Status.kPlayTired);
			
			if (m_friend && m_friend.Character)
			{
				m_friend.Character.SetStatus(Character.Status.kPlayTired);
			}
			
            if (!m_isHPWarning)
            {
                m_player.SetHPWarning(true);
                SetHPWarningUI(true);
                StartCoroutine("UpdateHPWarning");
            }
        }
        else
        {
            if (m_isHPWarning)
            {
                StopCoroutine("UpdateHPWarning");
                SetHPWarningUI(false);
                m_player.SetHPWarning(false);
                m_player.Character.ResetStatus();
				
				if (m_friend && m_friend.Character)
				{
					m_friend.Character.ResetStatus();
				}
            }
        }
    }

	public void ResumeBgm()
	{
		audio.Play();
	}

	public void ChangeBackground(bool bonusMode, bool proceedNext)
	{
		m_uiGameBg.SetNextSprite(bonusMode, proceedNext);
    }

	public void ReserveNextBackGround()
	{
		m_uiGameBg.ReserveNextSprite();
	}
	
	/// <summary>
	/// Called when the active strategy reports its end: the front of the queue is entered, or the
	/// default mode when nothing waits.
	/// </summary>
	void UpdateNextMode()
	{
		if(m_modeTypeWait.Count == 0)
		{
			SetDefaultMode();
			return;
		}
		
		Const.ModeType modeType = m_modeTypeWait[0];
		m_modeTypeWait.RemoveAt(0);
		SetMode(modeType);
	}
	
	public bool HasNextMode()
	{
		if(m_modeTypeWait.Count > 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A mode starts at once only from the default mode with nothing queued; otherwise it waits
	/// behind the modes already queued.
	/// </summary>
	private void AddNextMode(Const.ModeType modeType)
	{
		if(IsDefaultMode() && (m_modeTypeWait.Count == 0))
		{
			SetMode(modeType);
			return;
		}
		
		m_modeTypeWait.Add(modeType);
	}

    /// <summary>
    /// Active enemies below y 460 are killed through SetDie; those at or above it go straight back
    /// to the object pool. Missile boxes follow the same split, using SetDestroy.
    /// </summary>
    public void KillEnemyAll()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject obj in objs)
        {
            if (obj.activeSelf)
            {
                Enemy enemy = obj.GetComponent<Enemy>();
                if (enemy)
                {
					if(obj.transform.position.y < 460.0f)
					{
						enemy.SetDie(true);
					}
					else
					{
						ObjectPoolManager.Instance.ReturnPoolObject(obj);
					}
                }
            }
        }

        objs = GameObject.FindGameObjectsWithTag("MissileBox");
        foreach (GameObject obj in objs)
        {
            if (obj.activeSelf)
            {
				if(obj.transform.position.y < 460.0f)
				{
					MissileBox box = obj.GetComponent<MissileBox>();
                	if (box) {
                    	box.SetDestroy(true);
                	}
				}
				else
				{
					ObjectPoolManager.Instance.ReturnPoolObject(obj);
				}
            }
        }
    }

    /// <summary>
    /// With the magnet active, the gain is scaled by the ability percent: 10 gold with param 150
    /// becomes 15. The shown effect uses the scaled amount.
    /// </summary>
    public void UpdateGold(int delta)
    {
		if (m_player.UsingMagnetItem())
		{
			float param = 0;
			bool isPet = false;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kMagnetGoldUp, out param, out isPet))
			{
				delta = (int)(delta * param / kFeverPercentMax);
			}
		}
		
        SetGold(m_gold + delta);
        m_gameEffect[(int)GameEffectType.kGold].SetEnable(string.Format("x{0}", delta),
                m_player.transform.localPosition);
		GameGlobalManager.Instance.SoundManager.PlaySoundGold();
    }
	
	/// <summary>
	/// The booster effect slot is turned on with no text at the origin, or turned off.
	/// </summary>
	void SetBoosterEffect(bool enable)
	{
		if(enable) {
			m_gameEffect[(int)GameEffectType.kBooster].SetEnable(string.Empty, Vector3.zero);
		}
		else {
			m_gameEffect[(int)GameEffectType.kBooster].SetDisable();
		}
	}
	
	void SetHPAddEffect(Vector3 pos)
	{
		m_gameEffect[(int)GameEffectType.kHPAdd].SetEnable(string.Empty, pos);
	}
	
	void SetHPMinusEffect(Vector3 pos)
	{
		m_gameEffect[(int)GameEffectType.kHPMinus].SetEnable(string.Empty, pos);
	}
	
	public void SetSkillTextEffect(string spriteName, Vector3 pos)
	{
		m_gameEffect[(int)GameEffectType.kSkillText].SetEnable(spriteName, pos);
	}

	public void SetClearBonusEffect(string text, Vector3 pos)
	{
		m_gameEffect[(int)GameEffectType.kClearBonus].SetEnable(text, pos);
	}
	
	public void ShowDamageEffect()
	{
		m_gameEffect[(int)GameEffectType.kDamage].SetEnable(string.Empty, Vector3.zero);
	}
	
	public void ShowMissileDamageEffect()
	{
		m_gameEffect[(int)GameEffectType.kEnemyMissileDamage].SetEnable(string.Empty, Vector3.zero);
	}

	/// <summary>
	/// Categories not listed leave the name empty and show nothing.
	/// </summary>
	public void SetEatItemEffect(Const.GameItemCategory category, Vector3 pos)
	{
		string spriteName = string.Empty;
		
		switch(category)
		{
		case Const.GameItemCategory.kBooster:
			spriteName = ResourceManager.Instance.GetString("sp_game_eatitem_booster");
			break;
		case Const.GameItemCategory.kMagnet:
			spriteName = ResourceManager.Instance.GetString("sp_game_eatitem_magnet");
			break;
		case Const.GameItemCategory.kPunch:
			spriteName = ResourceManager.Instance.GetString("sp_game_eatitem_punch");
			break;
		case Const.GameItemCategory.kPointMagic:
			spriteName = ResourceManager.Instance.GetString("sp_game_eatitem_event");
			break;
		default:
			break;
		}
		
		if(spriteName == string.Empty)
		{
			return;
		}
		
		SetSkillTextEffect(spriteName, pos);
	}

    /// <summary>
    /// The one-argument overload applies the change and returns the same delta, which the star-gem
    /// effect shows as "+delta".
    /// </summary>
    public void UpdateGamePoint(int delta, bool showEffect)
    {
    	int deltaEffect = UpdateGamePoint(delta);
		
		if(showEffect)
		{
			m_gameEffect[(int)GameEffectType.kStarGem].SetEnable(string.Format("+{0}", deltaEffect), 
                	m_player.transform.localPosition);
		}
    }

	public int UpdateGamePoint(int delta)
    {
        SetGamePoint(m_gamePoint + delta);
		return delta;
    }

    void UpdateDistance(float delta)
    {
        SetDistance(m_distance + delta);
    }
	
	/// <summary>
	/// When slowing expires, it is cleared and live enemies are multiplied by 2 to undo the halving
	/// they got.
	/// </summary>
	void UpdateSkill()
	{
		if(IsSlowEnemySpeed() && Time.time > m_slowEnemyEndTime)
		{
			SetSlowEnemySpeed(false);

			SetEnemySpeedAll(1.0f / m_slowEnemySpeed);
		}
	}
	
	/// <summary>
	/// Point magic turns off by zeroing its end time once Time.time passes it.
	/// </summary>
	void UpdatePointMagic()
	{
		if(PointMagicOn && Time.time > m_pointMagicTime)
		{
			m_pointMagicTime = 0.0f;
		}
	}
	
	/// <summary>
	/// The first gold label gets the formatted value and every other label copies its text;
	/// SetGamePoint and SetDistanceText follow the same pattern.
	/// </summary>
	void SetGold(int gold)		
    {
        m_gold = gold;

        m_gameText.m_uiGold[0].text = m_gold.ToString();
        
		for(int i = 1; i < m_gameText.m_uiGold.Length; ++i)
		{
			m_gameText.m_uiGold[i].text = m_gameText.m_uiGold[0].text;
		}
    }

    void SetGamePoint(int gamePoint)
    {
        m_gamePoint = gamePoint;

        m_gameText.m_uiGamePoint[0].text = m_gamePoint.ToString();

		for(int i = 1; i < m_gameText.m_uiGamePoint.Length; ++i)
		{
			m_gameText.m_uiGamePoint[i].text = m_gameText.m_uiGamePoint[0].text;
		}
    }

    void SetDistance(float distance)
    {
        m_distance = distance;
    }
	
	void SetDistanceText()
	{
		m_gameText.m_uiDistance[0].text = ((int)m_distance).ToString();

		for(int i = 1; i < m_gameText.m_uiDistance.Length; ++i)
		{
			m_gameText.m_uiDistance[i].text = m_gameText.m_uiDistance[0].text;
		}
	}

    /// <summary>
    /// A fruit already collected in this set changes nothing. Once every type is collected, the
    /// flags reset, a new random fruit is reserved until 5000 past the current distance, and bonus
    /// mode starts.
    /// </summary>
    public void CollectItemBonus(Const.ItemFruitType type)
    {
		if(m_collectFruit[(int)type] == true)
		{
			return;
		}
		
        m_collectFruit[(int)type] = true;
        m_bonus.m_uiFruit[(int)type].color = Color.white;
        m_bonus.m_fruitTween[(int)type].PlayTweenOpenAnim();

		for(int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
		{
			if(m_collectFruit[i] == false)
			{
				return;
			}
		}
        
		for(int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
		{
			m_collectFruit[i] = false;
		}
		
		m_reserveFruit = Random.Range(0, (int)Const.ItemFruitType.kMax) + 1;
		m_reserveFruitDistance = m_distance + kReserverFruitDistance;
		
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBonusStage);
		
		SetMode(Const.ModeType.kBonus);
    }

    /// <summary>
    /// Collected fruits are white. Uncollected ones are dimmed to 64/255 on every channel,
    /// including alpha, and any uncollected fruit also hides the bonus effect.
    /// </summary>
    public void ResetBonusUI()
    {
		for(int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
		{
			if(m_collectFruit[i])
			{
				m_bonus.m_uiFruit[i].color = Color.white;
			}
			else
			{
				m_bonus.m_uiFruit[i].color = new Color(64.0f, 64.0f, 64.0f, 64.0f) / 255.0f;
				m_bonus.m_uiEffect.gameObject.SetActive(false);
			}
		}
    }
	
    /// <summary>
    /// Called on entering kPlay, after InitPlayer, so the HP bar can read the player's HP; gold,
    /// points and distance start at 0.
    /// </summary>
    void InitUI()
    {
		InitInputUI();
		ResetBonusUI();
        
		InitHPBar();
        SetGold(0);
        SetGamePoint(0);
        SetDistance(0);
    }

	void InitHPBar()
    {
		m_HP.InitHP(m_player.HP, m_player.HPBase);
    }

    public void SetHPBar(float hp)
    {
		m_HP.SetHP(hp);
    }

    public void ResetFriendIcon()
    {
		m_friendUI.m_uiHPFriendName.text = string.Empty;

		m_friendUI.m_uiHPFriendTween.PlayTweenCloseAnim();
    }

	/// <summary>
	/// Base 250 distance plus param × 30 for each of the two abilities present. Example: params 5
	/// and 2 give 250 + 150 + 60 = 460 distance ahead, with target speed scale 3 and no magnet. The
	/// pet plays its skill when a pet supplies the ability.
	/// </summary>
	public void EatBooster()
	{

        float boost = 250;

		float duration = 3;
		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseBoosterTime, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			float value = param * kDistanceSpeed;
            boost += value;
		}

		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseItemTime, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			float value = param * kDistanceSpeed;
			boost += value;
		}

        SetBoosterDistance(boost, duration, false, false);
		
		SetEatItemEffect(Const.GameItemCategory.kBooster, new Vector3(0, -180, 0));
		
		m_player.Character.SetStatus(Character.Status.kPlayBoosterIn);
        if (m_friend && m_friend.Character)
        {
            m_friend.Character.SetStatus(Character.Status.kPlayBoosterIn);
        }
	}
	
	/// <summary>
	/// Applies the magnet item with the value 6 and shows its pickup text.
	/// </summary>
	public void EatMagnet()
	{
		m_player.ApplyMagnetItem(6);
		SetEatItemEffect(Const.GameItemCategory.kMagnet, new Vector3(0, -180, 0));
	}

	/// <summary>
	/// Jumps straight to the short bonus mode, without the fruit set.
	/// </summary>
	public void EatBonusAll()
	{
		SetMode(Const.ModeType.kBonusShort);
    }

    public void EatPunch()
    {
        float time = 3;

        m_player.SetPunchOn(time);
		SetEatItemEffect(Const.GameItemCategory.kPunch, new Vector3(0, -180, 0));
    }

	/// <summary>
	/// Lasts 4 s plus the kIncreaseItemTime parameter in seconds. A second pickup restarts the
	/// timer from now rather than adding to it.
	/// </summary>
	public void EatPointMagic()
	{
		float duration = 4;
		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseItemTime, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			duration += param;
		}
		
		m_pointMagicTime = Time.time + duration;
		SetEatItemEffect(Const.GameItemCategory.kPointMagic, new Vector3(0, -180, 0));
	}

    /// <summary>
    /// The previous strategy gets SetModeEnd only when the type changes, while the new strategy's
    /// SetMode runs even when re-entering the same mode. Bonus modes start the bonus timer with the
    /// kBonus strategy's m_modeTime, swap the background and pause the music.
    /// </summary>
    public void SetMode(Const.ModeType modeType)
    {
        Const.ModeType prevModeType = m_modeType;

        m_modeType = modeType;

		if(prevModeType != modeType)
		{
			m_modeStrategy[(int)prevModeType].SetModeEnd(m_player);
		}
		
        GetModeStrategy().SetMode(m_player);

		if(IsDefaultMode())
		{
			if(m_isCreateFriendFirst == false)
			{
				m_isCreateFriendFirst = true;
			}
		}
		
		if(IsBonusMode())
		{
            SetBonusEffectTime(true);
            ChangeBackground(true, false);
            audio.Pause();
		}
    }

    /// <summary>
    /// Only enemies alive now are changed; new spawns take their speed from GetCurrentEnemySpeed.
    /// </summary>
    public void SetEnemySpeedAll(float multiple)
    {
        // 즉시적용만 검토
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject obj in objs)
        {
            if (obj.activeSelf)
            {
                Enemy enemy = obj.GetComponent<Enemy>();
                if (enemy)
                {
                    enemy.Speed = enemy.Speed * multiple;
                }
            }
        }
    }

	ModeStrategy GetModeStrategy()
	{
		return m_modeStrategy[(int)m_modeType];
	}

	/// <summary>
	/// The base result is stored before bonuses. Then the point-up boost multiplies by 1.15 and the
	/// ability by 1 + param/100, each truncating. Example: 1000 → 1150 → with param 10, 1265. The
	/// adjusted value is what the request sends.
	/// </summary>
	void SaveGameResult()
	{
        GameResultInfo.Instance.SaveBaseResult(m_gamePoint, m_gold, (int)m_distance);

        if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kPointUp))
        {
            m_gamePoint = (int)(m_gamePoint * 1.15f);
        }
		
		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kPointUp, out param, out isPet))
			{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			float value = 1.0f + param / kFeverPercentMax;
			m_gamePoint = (int)(m_gamePoint * value);
		}

        StartCoroutine("RequestSaveGameResult");
	}

	/// <summary>
	/// Sends the run's totals, character setup and bonuses. On a server success it updates fruit
	/// amounts, rewards, missions, play counts and the leaderboard, and sets the flag Update waits
	/// on.
	/// </summary>
	IEnumerator RequestSaveGameResult()
	{
		Post message = new Post("req_gameresult.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("point", m_gamePoint);
		message.AddField("gold", m_gold);
		message.AddField("dist", (int)m_distance);
		message.AddField("hp", PlayerInfo.Instance.HP);
		message.AddField("damage", PlayerInfo.Instance.Damage);
		message.AddField("attacklevel", PlayerInfo.Instance.AttackLevel);
		message.AddField("char", PlayerInfo.Instance.CharacterId);
        message.AddField("charlevel", PlayerInfo.Instance.CharacterLevel);
        message.AddField("pet", PlayerInfo.Instance.PetId);
		message.AddField("cape", PlayerInfo.Instance.CapeId);
		message.AddField("crash", LogCrash);
		
		message.AddField("experience", PlayerInfo.Instance.Experience);
        message.AddField("rushmode", PlayerInfo.Instance.RushMode);
        
		

		// 개체별 경험치 보너스
		float expBonus = 0;

		// 캐릭터 보너스
		if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kExpUp)
		{
			// The character skill percent and the ability percent are added into one experience
			// bonus, stored in GameResultInfo and sent; gold uses the same scheme below.
			expBonus += PlayerInfo.Instance.SkillParam;
		}

		// 펫 보너스
		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kExpUp, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			expBonus += param;
		}

		GameResultInfo.Instance.ExpBonus = expBonus;
		message.AddField("ebonus", expBonus);
		
        
		float goldBonus = 0;

		// 캐릭터 보너스
		if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kGoldUp)
		{
			goldBonus += PlayerInfo.Instance.SkillParam;
		}

		// 펫 보너스
        if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kGoldUp, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			goldBonus += param;
		}

		GameResultInfo.Instance.GoldBonus = goldBonus;
		message.AddField("gbonus", goldBonus);
		
        
        // Every fruit type's count is sent, but event item counts only when positive; the mission
        // check still receives all counts.
        List<int> fruitCount = new List<int>();
        for (int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
        {
            int count = GameResultInfo.Instance.GetEatFruitCount(i);
			string field = "f[" + i + "]";
            message.AddField(field, count);
			fruitCount.Add(count);
        }
        List<int> eventItemCount = new List<int>();
        for (int i = 0; i < (int)Const.GameItemCategory.kEventMax; ++i)
        {
            int count = GameResultInfo.Instance.GetEventItemCount(i);
            if (count > 0)
            {
                string field = "e[" + i + "]";
                message.AddField(field, count);
            }
            eventItemCount.Add(count);
        }

        // Missions are checked here only outside Experience runs. The points passed include a
        // level percent: 1000 points at level 12 gives 1000 + 12000/100 = 1120. Pending mission
        // updates are then sent as indexed fields and cleared.
        if (PlayerInfo.Instance.Experience == false)
		{
	        System.Collections.Generic.List<int> friendCharacterId = GameFriendsInfo.Instance.GetRescuedFriendCharacterIdList();
	        int gamePoint = m_gamePoint + (int)(m_gamePoint * PlayerInfo.Instance.Level / kFeverPercentMax);
	        MissionManager.Instance.CheckInGameResult(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.PetId, gamePoint, (int)m_distance, friendCharacterId, eventItemCount, fruitCount, GameResultInfo.Instance.EnemyKillCount, GameResultInfo.Instance.EnemyAllClear);
			
			for(int i = 0; i < MissionManager.Instance.RequestInGameResult.Count; ++i)
			{
				MissionUserData userData = MissionManager.Instance.RequestInGameResult[i];
				
				string field_id = "mission_id[" + i + "]";
				message.AddField(field_id, userData.Id);
				string field_index = "mission_index[" + i + "]";
				message.AddField(field_index, userData.Index);
				string field_param = "mission_param[" + i + "]";
				message.AddField(field_param, userData.Param);
			}
			
			MissionManager.Instance.RequestInGameResult.Clear();
		}
        
		// Up to three tries. A transport failure waits 2 s and retries; code 0 parses the result
		// and sets the success flag; any other code goes to ResponseFail and ends the loop.
		// Without success, OnReconnect is called.
		int tryCount = 3;
		while(tryCount > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(message));
			if(NetworkManager.Instance.Success() == true)
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
					
				int code = xml.GetInnerValue("response/code").ToInt();
				if(code == 0)
				{
					XmlNode node = xml.SelectSingleNode("response/result");
					int point = node.GetInnerValue("point").ToInt();
					int exp = node.GetInnerValue("exp").ToInt();
					int expBase = node.GetInnerValue("exp_base").ToInt();
					int gold = node.GetInnerValue("gold").ToInt();
					int goldBase = node.GetInnerValue("gold_base").ToInt();
					
					int expEventPercent = node.GetInnerValue("eventexp").ToInt();
					int goldEventPercent = node.GetInnerValue("eventgold").ToInt();
					
					int todayplaycount = node.GetInnerValue("todayplaycount").ToInt();

                    // 과일 수집 기록
                    for (int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
                    {
                        // Stored fruit amounts are capped at 100: 95 with 8 eaten becomes 100, and
                        // an amount already at 100 is left alone.
                        int eatItemCount = GameResultInfo.Instance.GetEatFruitCount(i);
                        int amount = PlayerInfo.Instance.GetFruitAmount(i);
                        if (amount < 100)
                        {
                            amount = amount + eatItemCount;
                            if (amount > 100)
                            {
                                amount = 100;
                            }
                            PlayerInfo.Instance.SetFruitAmount(i, amount);
                        }
                    }

					PlayerInfo.Instance.TodayPlayCount = todayplaycount;
					RushModeInfo.Instance.CheckRushMode();
					
					GameResultInfo.Instance.ExpBase = expBase;
					GameResultInfo.Instance.GoldBase = goldBase;
					GameResultInfo.Instance.SetResult(point, gold, exp, goldEventPercent, expEventPercent);
					
					// A local play counter in PlayerPrefs goes up by one for each saved run.
					int playcount = UnityEngine.PlayerPrefs.GetInt(Const.strPlayCount);
					UnityEngine.PlayerPrefs.SetInt(Const.strPlayCount, playcount + 1);

					XmlNodeList reward = xml.SelectNodes("response/reward");
					// A reward flagged as inventory-full is not pushed; ShowInvenFull waits 1.5 s
					// for each such reward and then shows the mailbox notice.
					foreach(XmlNode rnode in reward)
					{
						int rewardCategory = rnode.GetAttrValue("category").ToInt();
						int rewardItemId = rnode.GetAttrValue("itemid").ToInt();
						int rewardLevel = rnode.GetAttrValue("level").ToInt();
						int rewardAmount = rnode.GetAttrValue("amount").ToInt();
						
						bool rewardInvenFull = rnode.GetAttrValue("inven_full").ToBool();

						string rewardMsg = ResourceManager.Instance.GetString("ui_reward_todayplay");
						if(rewardInvenFull == true)
						{
							yield return StartCoroutine("ShowInvenFull");
						}
						else
						{
							PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, rewardMsg, true);
						}
					}

					XmlNodeList mission = xml.SelectNodes("response/mission_userdata");
					foreach(XmlNode mnode in mission)
					{
						int id = mnode.GetAttrValue("id").ToInt();
						int index = mnode.GetAttrValue("index").ToInt();
						int param2 = mnode.GetAttrValue("param").ToInt();
						bool complete = mnode.GetAttrValue("complete").ToBool();
						
						MissionManager.Instance.SetData(id, index, param2, complete);
					}
					
                    // 리더보드
                    CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo(PlayerInfo.Instance.CharacterId);
                    // Only characters with a leaderboard id report; the score is also set locally
                    // when the report succeeds.
                    if(string.IsNullOrEmpty(charInfo.LeaderboardId) == false)
                    {
                        GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(GameResultInfo.Instance.GamePoint, charInfo.LeaderboardId, (bool successs) => {
                            if(successs)
                            {
                                GooglePlayGames.PlayGamesPlatform.Instance.SetScore(GameResultInfo.Instance.GamePoint);
                            }
                        });
                    }
					
					m_saveGameResultSuccess = true;
					break;
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
					break;
				}
			}

            yield return new WaitForSeconds(2.0f);
			--tryCount;
		}
		
		if(m_saveGameResultSuccess == false)
		{
			NetworkManager.Instance.OnReconnect();
		}
	}

    /// <summary>
    /// After the bonus effect time, 1.5 s, it shows the notice and raises the local mailbox count
    /// by one.
    /// </summary>
    IEnumerator ShowInvenFull()
    {
        yield return new WaitForSeconds(kBonusEffectTime);

        string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
        PopupManager.Instance.AddNoticeSimple(msg, false);

        PlayerInfo.Instance.MailBoxCount = PlayerInfo.Instance.MailBoxCount + 1;
    }

    /// <summary>
    /// The eaten count is recorded first, then fruit skills and set collection; a big fruit also
    /// switches player and friend to the big-fruit state.
    /// </summary>
    public void EatFruit(Const.ItemFruitType type, float addPercent, bool isBig)
    {
		int index = (int)type;
        GameResultInfo.Instance.AddEatFruit(index);

        m_player.CheckFruitSkill(type);

        CollectItemBonus(type);
        if (isBig)
        {
            m_player.Character.SetStatus(Character.Status.kPlayEatBigFruit);
            if (m_friend && m_friend.Character)
            {
                m_friend.Character.SetStatus(Character.Status.kPlayEatBigFruit);
            }
        }
    }

    public bool IsFeverTime()
    {
        if (m_modeType == Const.ModeType.kFever)
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Covers only the distance booster; a timed booster alone does not count.
	/// </summary>
	public bool IsBoosterMode()
	{
		if(m_boosterDistance > m_distance)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsDefaultMode()
	{
		if(m_modeType == GetDefaultMode())
		{
			return true;
		}
		
		return false;
	}

    bool IsBonusTime()
    {
        return m_bonusTime > Time.time;
    }

    /// <summary>
    /// On activation the bonus period is the kBonus strategy's m_modeTime, even when kBonusShort
    /// starts it, and the banner gets kBonusEffectTime to fade.
    /// </summary>
    void SetBonusEffectTime(bool active)
    {
        if (active)
        {
            float bonusTime = m_modeStrategy[(int)Const.ModeType.kBonus].m_modeTime;
            m_bonusTime = Time.time + bonusTime;
            m_bonusEffectTime = Time.time + kBonusEffectTime;
            m_bonus.m_uiEffect.gameObject.SetActive(true);
        }
        else
        {
            m_bonusTime = 0;
            m_bonus.m_uiEffect.gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// Always targets the default mode's strategy, whichever mode is active.
	/// </summary>
	public void SetNoEnemyTime(float duration)
	{
		m_modeStrategy[(int)GetDefaultMode()].SetNoEnemyTime(duration);
	}
	
	public void SetNoMissileBox(bool b)
	{
		m_bNoMissileBox = b;
	}

	public bool IsNoMissileBox()
	{
		return m_bNoMissileBox;
	}
	
	public void SetNoSpecialEnemy(bool b)
	{
		m_bNoSpecialEnemy = b;
	}

	public bool IsNoSpecialEnemy()
	{
		return m_bNoSpecialEnemy;
	}
	
	public bool IsBonusMode()
	{
        return m_modeType == Const.ModeType.kBonus || m_modeType == Const.ModeType.kBonusShort;
    }

	/// <summary>
	/// Each frame looks up the stage row for the current distance. A boss row not yet handled,
	/// outside the guide game, starts PlayBoss once.
	/// </summary>
	private void CheckBossMode() 
	{
		StageInfo stageInfo = ResourceManager.Instance.GetStageInfo((int)m_distance);
		if (stageInfo == null) 
		{
			return;
		}

		if (stageInfo.Boss == false) 
		{
			return;
		}

		if (GuideManager.Instance.GuideGameOn)
		{
			return;
		}

		if (m_lastStageInfo == stageInfo)
		{
			return;
		}

		m_lastStageInfo = stageInfo;

		//보스 등장조건 체크	
		StartCoroutine("PlayBoss");
	}

	/// <summary>
	/// Drops a friend box at a random x and y 460, then checks each frame until GameGlobalManager's
	/// FriendBox is inactive.
	/// </summary>
	IEnumerator PlayBoss() 
	{
		Vector2 position;
		position.x = Random.Range(-240, 240);
		position.y = 460.0f;
		GameGlobalManager.Instance.DropItemManager.CreateFriendBox(position);
		while (true)
		{
			if(GameGlobalManager.Instance.FriendBox.gameObject.activeSelf == false) {
				break;
			}
			
			yield return null;
		}
	}
	
	public bool IsSlowEnemySpeed()
	{
		if (m_slowEnemyEndTime == 0.0f) 
		{
			return false;
		}
		
		return true;
	}
	
	void SetSlowEnemySpeed(bool enable)
	{
		if (enable)
		{
			m_slowEnemyEndTime = Time.time + m_slowEnemyTime;
		}
		else
		{
			m_slowEnemyEndTime = 0.0f;
		}
	}
	
	/// <summary>
	/// Opens the friend HP panel. NPC friends use their icon texture; other friends load a profile
	/// only when they are found in the friend list.
	/// </summary>
	public void SetFriendUI(string userKey)
    {
        m_friendUI.m_uiHPFriendTween.gameObject.SetActive(true);
        m_friendUI.m_uiHPFriendTween.PlayTweenOpenAnim();

        GameFriendInfo info = GameFriendsInfo.Instance.GetFriendInfo(userKey);

		m_friendUI.m_uiHPFriendName.text = info.FriendName;
		
		if(info.IsNPC)
		{
			m_friendUI.m_uiIconFriendTexture.mainTexture = info.IconSprite.texture;
		}
		else
		{
			UserFriend friend = FriendInfo.Instance.GetFriend(userKey);
			if(friend != null)
			{
				m_friendUI.m_uiIconFriend.LoadProfile(friend.Userkey, friend.ProfileURL);
			}
		}
    }

    /// <summary>
    /// All four camera shakes share kCameraTweenScale and differ only in the second argument.
    /// </summary>
    public void SetCameraTweenAtDamaged()
    {
        m_mainCameraTween.SetTweenSimple(kCameraTweenScale, 1);
    }

	public void SetCameraTweenAtPunch() 
	{
        m_mainCameraTween.SetTweenSimple(kCameraTweenScale, 2);
    }

    public void SetCameraTweenAtFireCracker()
    {
        m_mainCameraTween.SetTweenSimple(kCameraTweenScale, 2);
    }

    public void SetCameraTweenAtExplode()
    {
        m_mainCameraTween.SetTweenSimple(kCameraTweenScale, 3);
    }

    public void StartFeverMode()
    {
        StartBooster();
    }

	public void EndFeverMode()
    {
        EndBooster();
    }

	/// <summary>
	/// Shared by fever mode and the item boosters: player booster state, booster effect and fever
	/// sound.
	/// </summary>
	public void StartBooster()
	{
		m_player.StartBooster();
		SetBoosterEffect(true);
		GameGlobalManager.Instance.SoundManager.PlaySoundFever();
	}
	
	public void EndBooster()
	{
		m_player.StopBooster();
		SetBoosterEffect(false);
    }

    // 게임 이벤트 로딩
    IEnumerator RequestEvent()
    {
		// Up to three attempts with no wait; a non-zero code also retries. On success, drop
		// probabilities are reloaded from the table, then each event item's probability is
		// overridden and event enemies are registered. After three failures loading goes on with
		// the probabilities unchanged.
		Post message = new Post("get_event.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);

		int tryCount = 3;
		while(tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(message));
			if(NetworkManager.Instance.Success() == true)
            {
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
					
				int code = xml.GetInnerValue("response/code").ToInt();
				if(code == 0)
				{
                    ResourceManager.Instance.ReloadGameItemDropProb();

					XmlNodeList itemList = xml.SelectNodes("response/eventitem/item");
					foreach(XmlNode node in itemList)
					{
						string itemName = node.GetAttrValue("name");
						int prob = node.GetAttrValue("prob").ToInt();

					    ResourceManager.Instance.ResetGameItemProb(itemName, prob);
					}

					XmlNodeList enemyList = xml.SelectNodes("response/eventenemy/enemy");
					foreach(XmlNode node in enemyList)
					{
						string enemyName = node.GetAttrValue("name");
						int prob = node.GetAttrValue("prob").ToInt();

						GameGlobalManager.Instance.EnemyManager.AddEventEnemy(enemyName, prob);
					}
					
					break;
				}
			}
		}
	}

    /// <summary>
    /// Runs once during loading; all effects add up. Example: the speed-up boost plus param 10
    /// gives a multiplier of 1 + 0.2 + 0.1 = 1.3. HP consumption is 0.85 with the boost, and param
    /// 5 lowers it to 0.80; without the boost the ability subtracts from the player's current
    /// value.
    /// </summary>
    public void ApplySkill()
    {
        if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kSpeedUp))
        {
            m_speedMultiple += 0.2f;
        }

		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kSpeedUp, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			m_speedMultiple += param / kFeverPercentMax;
		}

		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kAttackDamageUp, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			PlayerInfo.Instance.Damage += (int)param;
		}

        if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kSlowHPConsumption))
        {
            m_player.HpConsumptionMultiple = 0.85f;
        }

		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kSlowHPConsumption, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			m_player.HpConsumptionMultiple -= param / kFeverPercentMax;
		}
    }
    
	/// <summary>
	/// Clears the field, blocks missile boxes and special enemies, and after the delay changes or
	/// reserves the background. Two seconds later it clears the no-enemy time and lifts both
	/// blocks.
	/// </summary>
	public void GotoNextStage(float delay)
	{
		KillEnemyAll();
        SetNoMissileBox(true);
        SetNoSpecialEnemy(true);
        StartCoroutine("WaitAndNextStage", delay);
    }

    IEnumerator WaitAndNextStage(float delay)
    {
        yield return new WaitForSeconds(delay);
		
		if (IsBonusMode())
		{
			ReserveNextBackGround();
		}
		else
		{
			ChangeBackground(false, true);
		}

        yield return new WaitForSeconds(2.0f);
		
		SetNoEnemyTime(0);
		SetNoMissileBox(false);
        SetNoSpecialEnemy(false);
    }

    /// <summary>
    /// Restarts the ramp only when the target scale is higher than the current one, so a weaker
    /// booster keeps the stronger speed. The end distance only moves outward: at 1000 with 250 it
    /// becomes 1250 unless it is already further. The kill-all flag takes the latest call's value.
    /// </summary>
    public void SetBoosterDistance(float distance, float speed, bool magnet, bool boosterEndAllKill)
    {
        if (m_boosterSpeedScale < speed)
        {
            StopCoroutine("SetBoosterSpeed");
            StartCoroutine("SetBoosterSpeed", speed);
        }

        if (m_boosterDistance < m_distance + distance)
        {
            m_boosterDistance = m_distance + distance;
        }

        if (magnet)
        {
            m_player.ApplyMagnetItem(1000);
        }
		
		m_boosterEndAllKill = boosterEndAllKill;

		StartBooster();
    }

    /// <summary>
    /// Same rules as SetBoosterDistance, applied to the end time instead of the end distance.
    /// </summary>
    public void SetBoosterTime(float time, float speed, bool magnet)
   	{
        if (m_boosterSpeedScale < speed)
        {
            StopCoroutine("SetBoosterSpeed");
            StartCoroutine("SetBoosterSpeed", speed);
        }

        if (m_boosterTime < Time.time + time)
        {
            m_boosterTime = Time.time + time;
        }
		
        if (magnet)
        {
            m_player.ApplyMagnetItem(1000);
        }
		
		StartBooster();
    }

    /// <summary>
    /// Moves a quarter of the starting gap every 0.05 s, then snaps to the target. Example: from 1
    /// to 8 the step is 1.75, giving 2.75, 4.5, 6.25 and 8.
    /// </summary>
    IEnumerator SetBoosterSpeed(float targetSpeed)
    {
        float incdec = (targetSpeed - m_boosterSpeedScale) * 0.25f;
        while(true)
        {
            m_boosterSpeedScale += incdec;
            if (incdec > 0 && m_boosterSpeedScale >= targetSpeed)
            {
                break;
            }
            if (incdec < 0 && m_boosterSpeedScale <= targetSpeed)
            {
                break;
            }
            yield return new WaitForSeconds(0.05f);
        }
        m_boosterSpeedScale = targetSpeed;

        yield return null;
    }
	
	public void UpdateMagnetRange(float range)
	{
		m_player.ApplyMagnetSkill(range);
	}
	
	/// <summary>
	/// The guide game takes precedence over rush mode, and normal mode is the fallback.
	/// </summary>
	Const.ModeType GetDefaultMode()
	{
        if (GuideManager.Instance.GuideGameOn)
        {
            return Const.ModeType.kGuide;
        }
		
		if (RushModeInfo.Instance.RushMode)
		{
			return Const.ModeType.kRushMode;
		}
		
        return Const.ModeType.kNormal;
	}

    void SetDefaultMode()
    {
		SetMode(GetDefaultMode());
    }

    /// <summary>
    /// Consumes the start booster flag, sets the distance to 6000 and starts the background at
    /// stage 4.
    /// </summary>
    void CheckJumpingItem()
    {
        if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kStartBooster))
        {
            PlayerInfo.Instance.SetBoost(Const.BoostItemType.kStartBooster, false);

            SetDistance(6000);
            m_uiGameBg.SetStartStage(4);
        }
    }

    public bool IsNormalMode()
    {
        return m_modeType == Const.ModeType.kNormal;
    }

	/// <summary>
	/// Skills whose sprite name is empty show nothing; other names are localized before display.
	/// </summary>
	public void ShowSkillEffect(Const.CharacterSkillType skillType, bool isFriend)
	{
		string name = Const.kCharacterSkillSpriteName[(int)skillType];
		if(name != string.Empty)
		{
			name = ExLocalization.Instance.GetSpriteName(name);
			m_gameEffect[(int)GameEffectType.kSkillImage].SetEnable(name, Vector3.zero);
		}
	}

    /// <summary>
    /// Rush mode suppresses the warning. Showing plays both tweens and starts the sound sequence;
    /// hiding drops the warning at once, closes the siren and stops the wave sound 2 s later.
    /// </summary>
    public void ShowEnemyWaveWarning(bool enable)
    {
        if (enable)
        {
			if(RushModeInfo.Instance.RushMode) {
				return;
			}
			
            m_enemyWaveWarningTween.gameObject.SetActive(true);
            m_enemyWaveWarningTween.PlayTweenOpenAnim();
            m_enemyWaveTween.gameObject.SetActive(true);
            m_enemyWaveTween.PlayTweenOpenAnim();
			StartCoroutine("PlaySoundWave");
        }
        else
        {
            m_enemyWaveWarningTween.gameObject.SetActive(false);
            m_enemyWaveTween.PlayTweenCloseAnim();
			StartCoroutine("StopSoundWave");
        }
    }
	
	/// <summary>
	/// Start sound 1 s after the warning, loop sound 3 s after that.
	/// </summary>
	public IEnumerator PlaySoundWave()
    {
        yield return new WaitForSeconds(1.0f);

        SoundManager.Instance.PlaySoundWaveStart();

        yield return new WaitForSeconds(3.0f);

		SoundManager.Instance.PlaySoundWaveIng();
    }

    public IEnumerator StopSoundWave()
    {
        yield return new WaitForSeconds(2.0f);
		
        SoundManager.Instance.StopSoundWave();
    }

	public void ShowFindFriendBoxTween(GameFriendInfo gameFriendInfo)
	{
		m_friendHelp.gameObject.SetActive(true);
		m_friendHelp.Init(gameFriendInfo);
	}
	
	public void ShowEscapeFriendTween(GameFriendInfo gameFriendInfo)
	{
		m_friendEscape.gameObject.SetActive(true);
		m_friendEscape.Init(gameFriendInfo);
	}

    /// <summary>
    /// HP is counted in 20-point segments, rounded up. Example: 45 HP is (45 + 19) / 20 = 3
    /// segments; adding 20 gives 65, or 4 segments, so one effect appears at segment 3, 27 units
    /// right of the bar's default position.
    /// </summary>
    public void AddHP(float delta)
    {
        int hpBefore = (int)(m_player.HP + 20 - 1) / 20;
		m_player.UpdateHP(delta);
        int hpAfter = (int)(m_player.HP + 20 - 1) / 20;
        for (int i = hpBefore; i < hpAfter; ++i)
        {
            Vector3 pos = m_HPPosDefault;
            pos.x = pos.x + i * 9;
            SetHPAddEffect(pos);
        }
    }

    /// <summary>
    /// Mirror of AddHP: 65 HP (4 segments) minus 30 leaves 35 (2 segments), so effects appear at
    /// segments 2 and 3.
    /// </summary>
    public void MinusHP(float delta)
    {
        int hpBefore = (int)(m_player.HP + 20 - 1) / 20;
        m_player.UpdateHP(delta);
        int hpAfter = (int)(m_player.HP + 20 - 1) / 20;

        for (int i = hpAfter; i < hpBefore; ++i)
        {
            Vector3 pos = m_HPPosDefault;
            pos.x = pos.x + i * 9;
            SetHPMinusEffect(pos);
        }
    }
	
	/// <summary>
	/// In the guide game, fruit 1 has a 70 percent chance. Before the reserve distance it rerolls
	/// until the id differs from the reserved fruit. After it, with a fruit reserved, it has a 60
	/// percent chance of giving the highest-index uncollected fruit; otherwise it picks uniformly
	/// from 1 to kMax.
	/// </summary>
	public int GetRandomFruitId()
	{
		int id = 0;
		
		if(GuideManager.Instance.GuideGameOn && Random.Range(0, 100) < 70) {
			return 1;
		}
		
		if(m_distance < m_reserveFruitDistance)
		{
			do
			{
				id = Random.Range(0, (int)Const.ItemFruitType.kMax) + 1;
				
			} while(m_distance < m_reserveFruitDistance && id == m_reserveFruit);
		}
		else if(m_reserveFruit > 0 && Random.Range(0, 100) < 60)
		{
			for(int i = 0; i < (int)Const.ItemFruitType.kMax; ++i)
			{
				if(m_collectFruit[i] == false)
				{
					id = i + 1;
				}
			}
		}
		else
		{
			id = Random.Range(0, (int)Const.ItemFruitType.kMax) + 1;
		}
		
		return id;
	}
	
	/// <summary>
	/// A negative index means the enemy belongs to no group. The group's survivor count drops by
	/// one. A fully killed group earns the ability's bonus points, sends a guide event when it had
	/// 5 or more members, and returns true.
	/// </summary>
	public bool CheckAllKillBonus(int enemyGroupIndex)
	{
		if(enemyGroupIndex < 0)
		{
			return false;
		}
		
        GetModeStrategy().SurvivorCount[enemyGroupIndex] = GetModeStrategy().SurvivorCount[enemyGroupIndex] - 1;
		if(GetModeStrategy().IsGroupKill(enemyGroupIndex))
		{
			float param = 0;
			bool isPet = false;
			if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kGroupKillBonus, out param, out isPet))
			{
				UpdateGamePoint((int)param);
			}
            
			if(GetModeStrategy().CreateCount[enemyGroupIndex] >= 5)
			{
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kEnemyAllKill);
			}
			
            return true;
        }

        return false;
	}

	/// <summary>
	/// Marks the friend rescued, binds it to the player with its stats and shows its panel. It
	/// passes CharacterId - 1 to the event mission, opens a 2 s bonus drop window and adds a 2 s
	/// booster at speed scale 3.
	/// </summary>
	public void EatFriend(string userKey)
	{
        GameFriendInfo info = GameFriendsInfo.Instance.GetFriendInfo(userKey);

        int hp = info.HP;
        int damage = info.Damage;
		
		GameFriendsInfo.Instance.SetRescue(userKey);
        m_player.PartWithFriend(false);
        m_player.SetFriend(m_friend);
        SetFriendUI(userKey);
        m_friend.SetFriendParam(m_player, info.Character, info.CharacterId, 
            info.CharacterLevel, info.AttackLevel, damage, hp, info.CapeId);
        m_friend.gameObject.SetActive(true);

        CheckMission(Const.MissionType.kGameEscapeFriend, info.CharacterId - 1);

		ShowEscapeFriendTween(info);
        m_createBonusItemTime = Time.time + 2.0f;

        SetBoosterTime(2, 3, false);
	}
	
	public void EatSpecialItem(Const.GameItemCategory category)
	{
		m_player.EatSpecialItem(category);
		if(m_friend && m_friend.Character)
		{
			m_friend.EatSpecialItem(category);
		}
	}
	
	/// <summary>
	/// Each pickup adds the ability percent to m_speedMultiple2, capped at 0.2: param 15 gives
	/// 0.15, then 0.2 after a second pickup.
	/// </summary>
	public void EatBigStar()
	{
		m_player.EatBigStar();
		if(m_friend && m_friend.Character)
		{
			m_friend.EatBigStar();
		}

		float param = 0;
		bool isPet = false;
		if(PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kSpeedUp2, out param, out isPet))
		{
			if(isPet && m_pet) {
				m_pet.UseSkill();
			}
			m_speedMultiple2 += param / kFeverPercentMax;
			if(m_speedMultiple2 > 0.2f) {
				m_speedMultiple2 = 0.2f;
			}
		}
	}
	
	public void EatGem()
	{
		m_player.EatGem();
		if(m_friend && m_friend.Character)
		{
			m_friend.EatGem();
		}
	}

	#region HPWarning
	/// <summary>
	/// Runs until UpdateEffect stops it by name. After one frame it keeps the warning label 50
	/// units above the player every frame and toggles the HP bar blink every 0.17 s.
	/// </summary>
	IEnumerator UpdateHPWarning() 
	{
		for(int i = 0; i < m_HPWanringUI.m_uiAnim.Length; ++i)
		{
			m_HPWanringUI.m_uiAnim[i].gameObject.SetActive(true);
			m_HPWanringUI.m_uiAnim[i].SetTrigger("Blink");
		}
		
		yield return null;
		
		float blinkTime = Time.time + 0.170f;
		bool bShowBlink = false;
		
		while(true)
		{
			Vector3 hpWarningPos = m_player.transform.localPosition;
			hpWarningPos.y += kHPWarningStringPosY;
			m_HPWanringUI.m_uiLabel.transform.localPosition = hpWarningPos;
			
			if(Time.time > blinkTime) {
				m_HP.SetBlink(bShowBlink);
				bShowBlink = !bShowBlink;
				blinkTime = Time.time + 0.170f;
			}
			
			yield return null;
		}
	}
	#endregion

    #region EventGameUI
	/// <summary>
	/// Shows an in-game mission UI only when MissionManager reports a category: the first
	/// incomplete content, with UserData[i] paired with Content[i], goes to the category's prefab.
	/// It returns early when nothing fits, leaving m_eventGameUI null.
	/// </summary>
	void SetEventGameUI()
	{
		Const.MissionCategory missionCategory = MissionManager.Instance.GetGameUIEvent();
		if(missionCategory == Const.MissionCategory.kInvalid) {
			return;
		}
		
		MissionCategoryData missionCategoryData = MissionManager.Instance.GetMissionCategoryData(missionCategory);
		if(missionCategoryData == null) {
			return;
		}
		
		MissionContent missionContent = null;
		for(int i = 0; i < missionCategoryData.Info.Content.Count; ++i)
		{
			MissionUserData missionData = missionCategoryData.UserData[i];
			if(missionData.Complete == true) {
				continue;
			}
			
			missionContent = missionCategoryData.Info.Content[i];
			break;
		}
		
		if(missionContent == null) {
			return;
		}
		
		string resource = missionCategoryData.Info.MissionEvent.GameUIPrefab;
		GameObject src = ResourceManager.Instance.LoadResource(resource, typeof(GameObject)) as GameObject;
		if(src == null) {
			return;
		}
		
		GameObject obj = NGUITools.AddChild(m_uiEventGameUIParent, src);
		if(obj == null) {
			return;
		}
		
		m_eventGameUI = obj.GetComponent<EventGameUI>();
		m_eventGameUI.InitMissionContent(missionContent);
	}
	#endregion

    /// <summary>
    /// m_isHPWarning is what UpdateEffect checks to start the warning once. Turning it off also
    /// hides the label and stops the HP bar blink.
    /// </summary>
    private void SetHPWarningUI(bool enable)
    {
        m_isHPWarning = enable;
        if (enable)
        {
            for(int i = 0; i < m_HPWanringUI.m_uiAnim.Length; ++i)
			{
				m_HPWanringUI.m_uiAnim[i].gameObject.SetActive(true);
				m_HPWanringUI.m_uiAnim[i].SetTrigger("Blink");
			}
        }
        else
        {
			for(int i = 0; i < m_HPWanringUI.m_uiAnim.Length; ++i)
			{
				m_HPWanringUI.m_uiAnim[i].gameObject.SetActive(false);
			}
            m_HPWanringUI.m_uiLabel.gameObject.SetActive(false);
            m_HP.SetBlink(false);
        }
    }

    #region ReviveShield
    public void SetRevive(float hp)
    {
        StartCoroutine("SetPlayerRevive", hp);
    }

    /// <summary>
    /// Freezes scroll and HP loss and plays the death animation; revive starts 2 s in and the end
    /// effect at 2.9 s. At 3.0 s it re-runs InitPlayer, restores HP and speed, and adds a
    /// 150-distance booster at scale 3 that clears enemies when it ends. Effects turn off at 5.0 s.
    /// </summary>
    IEnumerator SetPlayerRevive(float hp)
    {
        m_player.SetNoHpConsumption(true);
        StopCoroutine("SetTemporarySpeedDown");
        SpeedTemporary = 0.0f;
        m_player.Character.SetStatus(Character.Status.kPlayDie);
		m_player.OffMagnetRange();
        m_player.SetEffectDisable();
		m_player.m_uiSkillGauge.gameObject.SetActive(false);

        yield return new WaitForSeconds(2.0f);
        m_player.Character.SetStatus(Character.Status.kPlayRevive);
        m_player.SetReviveEffect(true);

        yield return new WaitForSeconds(0.9f);
        m_player.SetReviveEndEffect(true);

		yield return new WaitForSeconds(0.1f);
		InitPlayer();
		m_player.SetBlinkDisable();
		m_player.SetEffectEnable();
		m_player.RefreshMagnetRange();
		
        m_player.HP = hp;
        m_player.SetNoHpConsumption(false);
		
        SpeedTemporary = 1f;

        SetBoosterDistance(150, 3, false, true);
        
		yield return new WaitForSeconds(2.0f);

        m_player.SetReviveEffect(false);
		m_player.SetReviveEndEffect(false);
    }

    /// <summary>
    /// Scroll speed recovers from 0.2 in 0.2 steps every 0.1 s, then snaps to 1.
    /// </summary>
    IEnumerator SetTemporarySpeedDown()
    {
        SpeedTemporary = 0.2f;
        while (SpeedTemporary < 1)
        {
            SpeedTemporary = SpeedTemporary + 0.2f;
            yield return new WaitForSeconds(0.1f);
        }

        SpeedTemporary = 1;

        yield return null;
    }
    #endregion

	#region EventMission
	/// <summary>
	/// Forwards to the event mission UI only when SetEventGameUI created one.
	/// </summary>
	public void CheckMission(Const.MissionType type, int index)
	{
		if (m_eventGameUI == null)
		{
			return;
		}
		m_eventGameUI.AddEvent(type, index);
	}
	#endregion

    /// <summary>
    /// Stun applies to the player and, when present, to the friend.
    /// </summary>
    public void SetStunOn(float time)
    {
        m_player.SetStunOn(time);
		if(m_friend) {
			m_friend.SetStunOn(time);
		}
    }

	public void SetStunOff()
	{
        m_player.SetStunOff();
		if(m_friend) {
			m_friend.SetStunOff();
		}
	}

	#region DailyRank
	/// <summary>
	/// Collects reward-bearing ranks of other users whose score this run's points have reached or
	/// passed. The reward request runs when there are any; otherwise the status goes straight to
	/// kGotoGameResult.
	/// </summary>
	private void CheckDailyRank()
	{
		DailyRankInfo.Instance.SetMyGamePoint(GameResultInfo.Instance.GamePoint);

		List<DailyRank> receiveRewards = new List<DailyRank>();
		int gamePoint = GameResultInfo.Instance.GamePoint;
        for (int i = 0; i < DailyRankInfo.Instance.DailyRankList.Count; ++i)
        {
            DailyRank dailyRank = DailyRankInfo.Instance.DailyRankList[i];
            if (dailyRank.MySelf == true)
            {
                continue;
            }

			if (dailyRank.RewardExist == false)
			{
				continue;
			}
			
            if (dailyRank.RankGamePoint > gamePoint)
            {
                continue;
            }

            receiveRewards.Add(dailyRank);
        }

		if(receiveRewards.Count > 0)
        {
			StartCoroutine("RequestDailyRankReward", receiveRewards);
		}
		else
		{
	        SetStatus(GameStatus.kGotoGameResult);
        }
	}

	/// <summary>
	/// Up to three attempts with no wait. On code 0 it pushes each reward with a message naming
	/// that rank's user, or shows the mailbox notice for inventory-full rewards, and marks the
	/// ranks as rewarded. The status moves on to kGotoGameResult whether or not a request
	/// succeeded.
	/// </summary>
	private IEnumerator RequestDailyRankReward(List<DailyRank> dailyRankList)
	{
		Post message = new Post("req_daily_ranking_reward.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
        
		for(int i = 0; i < dailyRankList.Count; ++i)
        {
			string field = "reward_ranks[" + i + "]";
            message.AddField(field, dailyRankList[i].RankId);
        }
		
		int tryCount = 3;
		while(tryCount-- > 0)
		{
			yield return StartCoroutine(NetworkManager.Instance.Send(message));
			if(NetworkManager.Instance.Success() == true)
            {
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
					
				int code = xml.GetInnerValue("response/code").ToInt();
				if(code == 0)
				{

					XmlNodeList reward = xml.SelectNodes("response/rewarditem");
					foreach(XmlNode node in reward)
					{
						int rewardCategory = node.GetAttrValue("category").ToInt();
						int rewardItemId = node.GetAttrValue("itemid").ToInt();
						int rewardLevel = node.GetAttrValue("level").ToInt();
						int rewardAmount = node.GetAttrValue("amount").ToInt();
						
						bool rewardInvenFull = node.GetAttrValue("inven_full").ToBool();
						
						int rankId = node.GetAttrValue("daily_rank").ToInt();
						
						if(rewardInvenFull == true)
						{
		                    yield return StartCoroutine("ShowInvenFull");
						}
						else
						{
							string key = ResourceManager.Instance.GetString("ui_reward_dailyrank");
							string userId = DailyRankInfo.Instance.GetUserId(rankId);
							string msg = string.Format(key, userId);
							PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, msg, true);
						}
					}

					for(int i = 0; i < dailyRankList.Count; ++i)
			        {
			            dailyRankList[i].RewardExist = false;
			        }

					break;
				}
			}
		}
		
		SetStatus(GameStatus.kGotoGameResult);
	}
	#endregion
}
