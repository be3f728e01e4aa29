/*
 * Bridges in-app purchases between the game and the current Android activity through
 * AndroidJavaObject calls, then settles the paid keys with the game server. A buy or gift call
 * opens a loading popup, starts a 20-second CheckTimeout coroutine and asks the activity to buy.
 * The native side answers through OnBuySuccess or OnBuyFailed. OnBuySuccess posts the payment key
 * to the charge or present endpoint, depending on whether a receiver key was stored. Results are
 * applied through ResponseGem and reported to the GameObject and method name kept from the last
 * buy call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using SimpleJSON;

public class BillingManager : MonoBehaviour 
{
    /// <summary>
    /// Its ToString() text is the only argument passed to the native billing setup in
    /// InitBillingService.
    /// </summary>
    public ServerInfo m_serverInfo = null;            // 서버 정보

	#region System
    public static BillingManager Instance = null;
    /// <summary>
    /// Target object for result messages, set only by BuyInAppProduct. PresentInAppProduct leaves
    /// it and m_functionMessage as they were, so gift results go to the receiver stored by the last
    /// BuyInAppProduct call.
    /// </summary>
    private GameObject m_goMessage = null;
    private AndroidJavaObject m_curActivity = null;

    /// <summary>
    /// Empty means the purchase is for the current user; a non-empty key sends OnBuySuccess down
    /// the gift request for that user instead.
    /// </summary>
    private string m_receiverUserKey = string.Empty;
    private string m_functionMessage = string.Empty;

	private void Awake()
	{
		if( Instance == null )
			Instance = this;

        // Fetches the running activity from UnityPlayer. Every native billing call below goes
        // through it and is skipped when it is null.
        AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
        m_curActivity = jc.GetStatic<AndroidJavaObject>( "currentActivity" );
	}
	
	private void OnDestory()
	{
		if( Instance == this )
			Instance = null;
	}
	#endregion

    #region Public
    public void InitBillingService()
    {
        if( m_curActivity != null )
        {
            m_curActivity.Call( "initialBillingService", m_serverInfo.ToString() );
        }
    }

    public void StartBillingService()
    {
        if( m_curActivity != null )
        {
            // Passes the logged-in user key from NetworkManager to the native billing start.
            m_curActivity.Call( "startBillingService", NetworkManager.Instance.Userkey );
        }
    }

    public void RequestQueryItems( List<string> list )
    {
    }

    public void BuyInAppProduct( string productId, int price )
    {
        BuyInAppProduct( productId, price, null, null );
    }

    /// <summary>
    /// Clearing the receiver key makes a later OnBuySuccess charge the buyer's own account rather
    /// than send a gift.
    /// </summary>
    public void BuyInAppProduct( string productId, int price, GameObject go, string function )
    {
        m_goMessage = go;
        m_functionMessage = function;
        m_receiverUserKey = string.Empty;

        PopupManager.Instance.AddLoading();
        // Started by name so OnBuySuccess and OnBuyFailed can stop it with StopCoroutine using the
        // same string. If neither arrives within 20 seconds, the coroutine only closes the loading
        // popup.
        StartCoroutine( "CheckTimeout" );
        if( m_curActivity != null )
        {
            m_curActivity.Call( "buyInAppProduct", productId, price );
        }
    }

    public void PresentInAppProduct( string productId, int price, string friendUserKey )
    {
        // Storing the friend key here is what routes the later success callback to
        // RequestPresentGem.
        m_receiverUserKey = friendUserKey;

        PopupManager.Instance.AddLoading();
        StartCoroutine( "CheckTimeout" );
        if( m_curActivity != null )
        {
            m_curActivity.Call( "buyInAppProduct", productId, price );
        }
    }

    public void OnBuySuccess( string paymentKey )
    {
        StopCoroutine( "CheckTimeout" );

        // Only the text before the first '#' goes to the server; for example "abc#xyz" becomes
        // "abc". A key with no '#' is used whole.
        string[] keyList = paymentKey.Split( '#' );
        paymentKey = keyList[0];

        if( m_receiverUserKey == string.Empty )
            StartCoroutine( RequestChargeGem( paymentKey, true ) );
        else
            StartCoroutine( RequestPresentGem( paymentKey, m_receiverUserKey, true ) );
        PopupManager.Instance.CloseLoading();
    }

    public void OnBuyFailed( string result )
    {
        StopCoroutine( "CheckTimeout" );

        PopupManager.Instance.CloseLoading();

        string message = ResourceManager.Instance.GetString( "ui_notice_title" );
        JSONNode info = SimpleJSON.JSON.Parse( result );
        int errorCode = info["errorCode"].AsInt;
        // The two cancel codes only report Return.kFail to the caller. Every other code also shows
        // the errorMessage from the JSON in an OK notice titled with the ui_notice_title string.
        switch( errorCode )
        {
            case -3202: // FAILURE_USER_CANCELED
            case 1:     // iOS FAILURE_USER_CANCELED
                {
                    if( m_goMessage )
                        m_goMessage.SendMessage( m_functionMessage, Return.kFail );
                }
                break;

            default:
                {
                    string errorMsg = (string)info["errorMessage"];

                    if( m_goMessage )
                        m_goMessage.SendMessage( m_functionMessage, Return.kFail );
                    PopupManager.Instance.AddNotice( Notice.Type.kOk, message, errorMsg, true );
                }
                break;
        }
    }

	public void CheckRestoreProducts()
	{
        if( m_curActivity != null )
        {
            m_curActivity.Call( "restoreProducts" );
        }
	}

	public void OnRestoreSuccess( string paymentKey )
	{
        PopupManager.Instance.AddLoading();
        StartCoroutine( RequestRestorePaymentKey( paymentKey ) );
        PopupManager.Instance.CloseLoading();
	}

    /// <summary>
    /// The gems are applied only when both response/code and response/errorcode are 0. Any other
    /// outcome ends the coroutine without a message.
    /// </summary>
    private IEnumerator RequestRestorePaymentKey( string paymentKey )
    {
        Post message = new Post( "req_restore_paymentkey.php" );
        message.AddField( "strId", NetworkManager.Instance.Userkey );
        message.AddField( "paymentKey", paymentKey );

        yield return StartCoroutine( NetworkManager.Instance.Send( message ) );

        if( NetworkManager.Instance.Success() )
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();

            int code = xml.GetInnerValue( "response/code" ).ToInt();
            if( code == 0 )
            {
                int errorCode = xml.GetInnerValue( "response/errorcode" ).ToInt();
                if( errorCode == 0 )
                {
                    ResponseGem( xml );
                }
            }
        }
    }

    /// <summary>
    /// showMsg decides whether success and failure popups appear. If NetworkManager.Success() is
    /// false, the caller receives no result message at all.
    /// </summary>
    private IEnumerator RequestChargeGem( string paymentKey, bool showMsg )
    {
        Post message = new Post( "req_chargegem.php" );
        message.AddField( "strId", NetworkManager.Instance.Userkey );
        message.AddField( "paymentKey", paymentKey );

        yield return StartCoroutine( NetworkManager.Instance.Send( message ) );

        if( NetworkManager.Instance.Success() )
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();

            int code = xml.GetInnerValue( "response/code" ).ToInt();
            // A nonzero response code goes to NetworkManager.ResponseFail and reports kFail. A
            // zero code with a nonzero errorcode goes through OnBuyFailed instead.
            if( code == 0 )
            {
                int errorCode = xml.GetInnerValue( "response/errorcode" ).ToInt();
                if( errorCode == 0 )
                {
                    ResponseGem( xml );

                    if( showMsg == true )
                    {
                        string msg = ResourceManager.Instance.GetString( "ui_purchase_success" );
                        PopupManager.Instance.AddNoticeSimple( msg, true );

                    }

                if( m_goMessage )
                    m_goMessage.SendMessage( m_functionMessage, Return.kSuccess );
                }
                else if( showMsg == true )
                {
                    OnBuyFailed( errorCode.ToString() );
                }
            }
            else
            {
                if( showMsg == true )
                    NetworkManager.Instance.ResponseFail( code );
                if( m_goMessage )
                    m_goMessage.SendMessage( m_functionMessage, Return.kFail );
            }
        }
    }

    /// <summary>
    /// Applies a successful server reply: it refreshes the lobby's player info as a purchase,
    /// updates every mission entry returned and stores a new card expiry. It requires GetLobbyScene
    /// to return a scene, because it calls SetMyInfo on the result directly.
    /// </summary>
    private void ResponseGem( XmlDocument xml )
    {
        XmlNode node = xml.SelectSingleNode( "response/myinfo" );       // fruit

        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );

        // 미션 정보
        XmlNodeList missionNodeList = xml.SelectNodes( "response/mission_userdata" );    // mission
        // Each mission_userdata node carries id, index, param and complete attributes, which are
        // copied into MissionManager one entry at a time.
        foreach( XmlNode node2 in missionNodeList )
        {
            int id = node2.GetAttrValue( "id" ).ToInt();
            int index = node2.GetAttrValue( "index" ).ToInt();
            int param = node2.GetAttrValue( "param" ).ToInt();
            bool complete = node2.GetAttrValue( "complete" ).ToBool();

            MissionManager.Instance.SetData( id, index, param, complete );
        }

        int expire = xml.GetInnerValue( "response/mcard_expire" ).ToInt();
        // A zero or negative expiry leaves the stored expiry time as it was.
        if( expire > 0 )
            PlayerInfo.Instance.MCardExpireTime = expire;
    }

    /// <summary>
    /// Mirrors RequestChargeGem with an extra receiver field. It does not call ResponseGem, so the
    /// buyer's own info and missions are not refreshed by a gift.
    /// </summary>
    private IEnumerator RequestPresentGem( string paymentKey, string friendUserKey, bool showMsg )
    {
        Post message = new Post( "req_presentgem.php" );
        message.AddField( "strId", NetworkManager.Instance.Userkey );
        message.AddField( "paymentKey", paymentKey );
        message.AddField( "receiver", friendUserKey );

	    PopupManager.Instance.AddLoading();
        yield return StartCoroutine( NetworkManager.Instance.Send( message ) );

        if( NetworkManager.Instance.Success() )
        {
            XmlDocument xml = NetworkManager.Instance.GetResponseXml();

            int code = xml.GetInnerValue( "response/code" ).ToInt();
            if( code == 0 )
            {
                int errorCode = xml.GetInnerValue( "response/errorcode" ).ToInt();
                if( errorCode == 0 )
                {
                    if( showMsg == true )
                    {
                        string msg = ResourceManager.Instance.GetString( "ui_present_success" );
                        PopupManager.Instance.AddNoticeSimple( msg, true );
                    }

                    if( m_goMessage )
                        m_goMessage.SendMessage( m_functionMessage, Return.kSuccess );
                }
                else if( showMsg == true )
                {
                    OnBuyFailed( errorCode.ToString() );
                }
            }
            else
            {
                if( showMsg == true )
                    NetworkManager.Instance.ResponseFail( code );
                if( m_goMessage )
                    m_goMessage.SendMessage( m_functionMessage, Return.kFail );
            }
        }
    }

    public void RequestNStoreCPA()
    {
        if( m_curActivity != null )
        {
            m_curActivity.Call( "requestNStoreCPI" );
        }
    }

    /// <summary>
    /// Waits 20 seconds, then closes the loading popup. Stopping it by name in the buy callbacks
    /// cancels this close.
    /// </summary>
    private IEnumerator CheckTimeout()
    {
        yield return new WaitForSeconds( 20.0f );

        PopupManager.Instance.CloseLoading();
    }
    #endregion

    /// <summary>
    /// Sent as the SendMessage argument to the stored callback: kNone is -1, kSuccess 0 and kFail
    /// 1.
    /// </summary>
    public enum Return : int
    {
        kNone = -1,
        kSuccess,
        kFail
    }
}
