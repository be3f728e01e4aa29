/*
 * Drives the lobby's game-service button and its new-mark sprites. On Awake it activates Play
 * Games when the player is not signed in, and it signs in automatically if a stored flag records
 * an earlier sign-in. A button press opens an achievement popup on the Naver build, or signs in
 * first behind a loading popup, or toggles the menu. After a successful sign-in, Android continues
 * into PlayGameEventQuestManager's sign-in, whose success and failure callbacks both sync
 * achievement and event-quest state. iPhone instead loads the leaderboard score and syncs
 * achievements once the score arrives. The sync callbacks switch on the new-mark sprites.
 */
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine.SocialPlatforms;
using System;

public class OpenGooglePlayGame : MonoBehaviour
{
    public TweenController m_uiBtnGameService;
    /// <summary>
    /// Mirrors whether the menu is open. OpenGameServiceMenu ignores requests that match it, so
    /// only that method should change it.
    /// </summary>
    private bool m_isOpenMenu = false;

    public VisibleSprite m_uiHeadNewmark = null;        //로비 하단 ParticipationHub_OutUp 아이콘
    public VisibleSprite m_uiQuestNewmark = null;       //참여허브 버튼 Event 버튼
    public VisibleSprite m_uiAchievementNewmark = null; //참여허브 버튼 Achievement 버튼
    public VisibleSprite m_uiMissionNewmark = null;     //참여허브 버튼 Mission 버튼

    /// <summary>
    /// Activation and achievement and leaderboard creation run only when the player is not yet
    /// authenticated. SignIn runs either way, but it skips authentication when already signed in.
    /// </summary>
    private void Awake()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated() == false)
        {
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            PlayGamesPlatform.Instance.CreateAchievement();
            PlayGamesPlatform.Instance.CreateLeaderboard();
        }
        SignIn();
    }

    public void VisibleHeadNewmark(bool flag)
    {
        if (m_uiHeadNewmark != null)
        {
            m_uiHeadNewmark.gameObject.SetActive(flag);
        }
    }

    public void VisibleQuestNewmark(bool flag)
    {
        if (m_uiQuestNewmark != null)
        {
            m_uiQuestNewmark.gameObject.SetActive(flag);
        }
    }

    public void VisibleAchievementNewmark(bool flag)
    {
        if (m_uiAchievementNewmark != null)
        {
            m_uiAchievementNewmark.gameObject.SetActive(flag);
        }
    }

    public void VisibleMissionNewmark(bool flag)
    {
        if (m_uiMissionNewmark != null)
        {
            m_uiMissionNewmark.gameObject.SetActive(flag);
        }
    }

    private void OnBtMessage()
    {
        if( NetworkManager.Instance.IsNaver )
        {
            // 네이버에서 업적 팝업으로 대체
            PopupManager.Instance.AddPopup( "achievement" );
            return;
        }

        // When signed out, this shows a loading popup and authenticates. The callback completes
        // the login and also opens the menu if sign-in succeeded.
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            PopupManager.Instance.AddLoading();
            PlayGamesPlatform.Instance.Authenticate(OnCompleteAuthGooglePlayGames, false);
            return;
        }
        OpenGameServiceMenu(!m_isOpenMenu);
    }

    
    private void SignIn()
    {
        if( NetworkManager.Instance.IsNaver )
        {
            return;
        }

        // The flag is stored as 1 only after a successful sign-in path, so a player who has never
        // signed in is not signed in automatically here.
        if( PlayerPrefs.HasKey("GameCenterSignIn")  ) 
        {
            int flag = PlayerPrefs.GetInt("GameCenterSignIn");
            if( flag == 1 && PlayGamesPlatform.Instance.IsAuthenticated() == false )
            {
                PlayGamesPlatform.Instance.Authenticate(OnComplelteAutoLogin, false);
            }
        }
    }

    /// <summary>
    /// On failure, editors show the achievement popup, and the loading popup closes on every
    /// platform.
    /// </summary>
    private void CompleteLogin(bool flag)
    {
        if (flag)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // The loading popup stays up until OnCompleteEventQuestSignIn or
                // OnFailedEventQuestSignIn closes it.
                PlayGameEventQuestManager.Instance.Authenticate(OnCompleteEventQuestSignIn, OnFailedEventQuestSignIn );
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The score arrives in OnCompleteLoadScore, which passes it to the platform and
                // then syncs achievements.
                PlayGamesPlatform.Instance.LoadScore(
                    "LEADERBOARD_ID_PLACEHOLDER",
                    PlayGamesPlatform.Instance.GetUserId(),
                    OnCompleteLoadScore);
                PlayerPrefs.SetInt("GameCenterSignIn", 1);

                PopupManager.Instance.CloseLoading();
            }
            else
            {
                PopupManager.Instance.CloseLoading();
            }
        }
        else
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                PopupManager.Instance.AddPopup("achievement");
            }
            PopupManager.Instance.CloseLoading();
        }
    }

    private void OnComplelteAutoLogin( bool flag )
    {
        CompleteLogin(flag);
    }

    private void OnCompleteAuthGooglePlayGames(bool flag)
    {
        CompleteLogin(flag);
        // On success this opens the menu. On failure it closes the menu if it was open, and
        // otherwise does nothing.
        OpenGameServiceMenu(flag);
    }

    private void OnCompleteLoadScore(long score)
    {
        PlayGamesPlatform.Instance.SetScore(score);
        
        // 클리어되었는데 포기로 처리되고 있는 업적 동기화
        MissionManager.Instance.CheckSyncGameCenter( Const.MissionCategory.kAchievement, OnSyncAchievementGameCenter );
    }

    private void OnSyncEventQuestGameCenter( bool flag )
    {
        if( flag )
        {
            VisibleQuestNewmark( true );        // 참여허브 버튼 Event 버튼
        }
    }

    private void OnSyncAchievementGameCenter( bool flag )
    {
        if( flag )
        {   
            VisibleAchievementNewmark( true );  // 참여허브 버튼 Achievement 버튼   
            VisibleMissionNewmark( true );      // 참여허브 버튼 Mission 버튼
        }
    }

    /// <summary>
    /// Does nothing without a tween controller, or when flag matches the current state. The object
    /// is kept active on close so the close tween can run. Opening also sets refresh, so the next
    /// LoadQuests reloads quests.
    /// </summary>
    public void OpenGameServiceMenu(bool flag)
    {
        if (m_uiBtnGameService)
        {
            if (flag == m_isOpenMenu)
                return;

            if (flag)
            {
                m_uiBtnGameService.gameObject.SetActive(true);
                m_uiBtnGameService.PlayTweenOpenAnim();
                m_isOpenMenu = true;

                PlayGameEventQuestManager.Instance.refresh = true;
            }
            else
            {
                m_uiBtnGameService.gameObject.SetActive(true);
                m_uiBtnGameService.PlayTweenCloseAnim();
                m_isOpenMenu = false;
            }
        }
    }
    private void OnCompleteEventQuestSignIn()
    {
        // 클리어되었는데 포기로 처리되고 있는 업적 동기화
        MissionManager.Instance.CheckSyncGameCenter( Const.MissionCategory.kAchievement, OnSyncAchievementGameCenter );
        MissionManager.Instance.CheckSyncGameCenter( Const.MissionCategory.kGoogleEventQuest, OnSyncEventQuestGameCenter );
        
        // refresh must be set before LoadQuests, which calls into Java only while it is true and
        // then clears it.
        PlayGameEventQuestManager.Instance.refresh = true;
        PlayGameEventQuestManager.Instance.LoadQuests();

        PlayerPrefs.SetInt("GameCenterSignIn", 1);

        PopupManager.Instance.CloseLoading();
    }

    /// <summary>
    /// Achievement and event-quest sync still runs after the failed quest sign-in, and an OK notice
    /// then reports the connection error.
    /// </summary>
    private void OnFailedEventQuestSignIn()
    {
        PopupManager.Instance.CloseLoading();
        // 클리어되었는데 포기로 처리되고 있는 업적 동기화
        MissionManager.Instance.CheckSyncGameCenter(Const.MissionCategory.kAchievement, OnSyncAchievementGameCenter);
        MissionManager.Instance.CheckSyncGameCenter(Const.MissionCategory.kGoogleEventQuest, OnSyncEventQuestGameCenter);
        
        string title = ResourceManager.Instance.GetString("err_error");
        string description = ResourceManager.Instance.GetString("error_connect_failed_ios_gamecenter");

        PopupManager.Instance.AddNotice(Notice.Type.kOk, title, description, false);
    }

}
