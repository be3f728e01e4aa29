/*
 * Central game-server client. A lazily created singleton keeps the server selection, endpoint
 * URLs, market and user identity, and runs requests as coroutines. Send queues requests one at a
 * time on m_waitingServerResponse, attaches the session cookie, packs and optionally encrypts the
 * Post, and waits under a 20-second CheckTimeout watchdog. It then optionally bzip2-decompresses
 * the body, parses it as XML and maps response/code to success or to ResponseFail popups. Callers
 * check Success, which is consumed on read, and then must call GetResponseXml, which releases the
 * waiting flag so the next queued Send can proceed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;

public enum LogLevel 
{
	kNone,
	kPacket,
	kAll,
};

public class NetworkManager : MonoBehaviour 
{
	/// <summary>
	/// Values index the parallel five-entry arrays m_serverURL, m_serverURLGetVersion,
	/// m_serverType, m_assetBundleURL and m_globalZoneURL; kMax is their count and not a valid
	/// index.
	/// </summary>
	public enum GameServerType
	{
		kLocalTestServer = 0,
		kBServer = 1,
		kQAServer = 2,
		kReview = 3,
		kRelease = 4,
		kMax = 5,
	};

	public enum ServerTypeList
	{
		kDev = 0,
	};

	private		const	string	m_nodeID				= "NODE0000000457";

	private static NetworkManager m_instance = null;

	/// <summary>
	/// Returns the cached instance, else any NetworkManager found in the scene, else a new
	/// GameObject carrying one, so callers get an instance even if none was placed.
	/// </summary>
	public static NetworkManager Instance
	{
		get 
		{
			if ( m_instance == null )
			{
				m_instance = FindObjectOfType( typeof( NetworkManager ) ) as NetworkManager;
				
				if ( m_instance == null )
				{
					GameObject container = new GameObject( "NetworkManager" );
					m_instance = container.AddComponent<NetworkManager>();
				}
			}

			return m_instance;
		}
	}

	public NetworkManager.GameServerType ServerType
	{
		get { return m_gameServerType; }
		set { m_gameServerType = value; }
	}

	public string ServerName
	{
		get { return m_serverType[(int)m_gameServerType]; }
	}

	public MarketCode	m_marketCode;
	
	public string GameServerURL
	{
		get 
		{	
			return m_gameServerURL; 
		}
		set { m_gameServerURL = value; }
	}

	public string GameCdnURL
	{
		get 
		{	
			return m_gameCdnURL; 
		}
		set { m_gameCdnURL = value; }
	}
	
	public string AccountURL
	{
		get 
		{	
			return m_accountURL; 
		}
		set { m_accountURL = value; }
	}	
	
	public string ContentURL
	{
		get 
		{	
			return m_contentURL; 
		}
		set { m_contentURL = value; }
	}
	
	public string SysURL
	{
		get 
		{	
			return m_sysURL; 
		}
		set { m_sysURL = value; }
	}	
	
	public string BillingURL
	{
		get 
		{	
			return m_billingURL; 
		}
		set { m_billingURL = value; }
	}
	
	public string PushURL
	{
		get 
		{	
			return m_pushURL; 
		}
		set { m_pushURL = value; }
	}	

	private string[] 	m_serverURL = { "http://localhost/htdocs/game/", 
										"http://203.0.113.20/rtsb/apple/htdocs/game/", 
										"http://203.0.113.35/game/", 
										"http://203.0.113.124/game/", 
										"http://release-lb.example/game/" };

	/// <summary>
	/// Parallel to m_serverURL, but here the review and release slots hold the same entry.
	/// </summary>
	private string[] 	m_serverURLGetVersion = { "http://localhost/htdocs/game/", 
										"http://203.0.113.20/rtsb/apple/htdocs/game/", 
										"http://203.0.113.35/game/", 
										"http://release-lb.example/game/", 
										"http://release-lb.example/game/"  };										
	
	private string[] 	m_serverType = { "LocalHost", "B_Server", "QA", "RV", "Release" };	
	/// <summary>
	/// The first two slots share one entry, as do the last two.
	/// </summary>
	private string[] 	m_assetBundleURL = {"http://203.0.113.20/rtsb/apple/assetbundles/",
										"http://203.0.113.20/rtsb/apple/assetbundles/",
										"http://qa-bundles.example/QA/",
										"http://live-bundles.example/Live/",
										"http://live-bundles.example/Live/"};	

	private string[] 	m_globalZoneURL = {"http://203.0.113.112/gbranch/branch/getzone",
										"http://203.0.113.112/gbranch/branch/getzone",
										"http://203.0.113.112/gbranch/branch/getzone",
										"https://zone-review.example/branch/getzone", 
										"https://zone-live.example/branch/getzone" };

	
	/// <summary>
	/// Serialized, so the choice made in the Inspector picks every table entry and URL branch
	/// below; defaults to kBServer.
	/// </summary>
	[SerializeField]
	private NetworkManager.GameServerType m_gameServerType = GameServerType.kBServer;
	
	private string			m_gameServerURL = string.Empty;
	private string			m_gameCdnURL = string.Empty;
	private string			m_accountURL = string.Empty;					
	private string			m_contentURL = string.Empty;
	private string			m_sysURL = string.Empty;
	private string			m_billingURL = string.Empty;
	private string			m_pushURL = string.Empty;	
	
	public bool m_renlaren = false;
	public bool IsRenlaren
	{
		get { return m_renlaren; }
	}

	public bool m_encrpyt = true;
	public bool m_showEncryptedParam = false;

	public string ServerURLGetVersion
	{
		get
		{
			return m_serverURLGetVersion[ (int)m_gameServerType ];
		}
	}

	public string GetZoneURL
	{
		get
		{
			return m_globalZoneURL[ (int)m_gameServerType ];
		}
	}

	/// <summary>
	/// Only kBServer uses the built-in table; every other type returns GameServerURL, which stays
	/// empty until something assigns it.
	/// </summary>
	public string ServerURL
	{
		get
		{
			if ( m_gameServerType == NetworkManager.GameServerType.kBServer )
			{
				return m_serverURL[ (int)m_gameServerType ];
			}
			else
			{
				return GameServerURL;
			}
		}
	}

	/// <summary>
	/// Same rule as ServerURL: only kBServer reads the table, others return GameCdnURL.
	/// </summary>
	public string AssetBundleURL
	{
		get
		{
			if ( m_gameServerType == NetworkManager.GameServerType.kBServer )
			{
				return m_assetBundleURL[ (int)m_gameServerType ];
			}
			else
			{
				return GameCdnURL;
			}
		}
	}

	public int Market
	{
		get { return (int)m_marketCode; }
	}
	
	public LogLevel m_logLevel;
	public LogLevel LogLevel
	{
		get { return m_logLevel; }
		set { m_logLevel = value; }
	}	

	public bool m_noResourceUpdate = false;
	public bool NoResourceUpdate
	{
		get { return m_noResourceUpdate; }
		set { m_noResourceUpdate = value; }
	}
	
	string		m_marketURL = string.Empty;
	public string MarketURL
	{
		get { return m_marketURL; }
		set { m_marketURL = value; }
	}

	/// <summary>
	/// Markets not listed map to kAll.
	/// </summary>
	public PlatformCode GetPlatform()
	{
		switch ( m_marketCode )
		{
			case MarketCode.APPLE: 	return PlatformCode.kApple;
			case MarketCode.GOOGLE: return PlatformCode.kGoogle;
			case MarketCode.NAVER: return PlatformCode.kNaver;
			case MarketCode.TSTORE: return PlatformCode.kTStore;
			default:				break;
		}

		return PlatformCode.kAll;
	}
	
	public string GetPackageName()
	{
		return GetPackageName( m_marketCode );
	}
	
	/// <summary>
	/// The result follows IsNaver, so it reflects m_marketCode rather than the market argument.
	/// </summary>
	public string GetPackageName( MarketCode market )
	{
		if ( IsNaver )
		{
			return "com.welmeza.animaln";
		}
		
		return "com.welmeza.animal";
	}

	public string NodeId
	{
		get { return m_nodeID; }
	}
	
	private string	m_currentUserId = string.Empty;
	public string 	Userkey
	{
		get 
		{ 
			return m_currentUserId; 
		}
		set { m_currentUserId = value; }
	}
	
	
	/// <summary>
	/// Counts Send calls that have started but not finished, including those still queued in its
	/// wait loop.
	/// </summary>
	public bool IsWaiting
	{
		get { return m_waitingCount > 0; }
	}

	public bool 		IsIOSReview
	{
		get
		{
			// True only on the iPhone player when the review server is selected.
			if ( Application.platform == RuntimePlatform.IPhonePlayer &&
				m_gameServerType == GameServerType.kReview )
			{
				return true;
			}
			
			return false;
		}
	}

	public bool 		IsNaver
	{
		get
		{
			return Market == (int)MarketCode.NAVER;
		}
	}

	private UnityEngine.WWW 	m_www = null;

	private bool 				m_waitingServerResponse = false;
	private int					m_waitingCount = 0;
	private bool				m_success = false;
	
	private XmlDocument			m_xmlDoc = new XmlDocument();
	
	private string				m_strUserId = string.Empty;
	private string				m_profileURL = string.Empty;
	
	public  string				Nickname
	{
		get 
		{ 
			return m_strUserId; 
		}
		set { m_strUserId = value; }
	}
	
	public string				ProfileURL		
	{
		get { return m_profileURL; }
		set { m_profileURL = value; }
	}
	
	void Awake()
	{
		if ( m_instance == null ) 
		{
			m_instance = this;
		}
	}

	void OnDestroy()
	{
		if ( m_instance == this )
		{
			m_instance = null;
		}
	}	

	/// <summary>
	/// These overloads target ServerURL; SendToGetVersion passes an explicit URL instead.
	/// </summary>
	public IEnumerator Send( Post message )
	{
		yield return StartCoroutine( Send( message, ServerURL, false ) );
	}

	public IEnumerator Send( Post message, bool zip )
	{
		yield return StartCoroutine( Send( message, ServerURL, zip ) );
	}

	public IEnumerator SendToGetVersion( Post message, string serverURL )
	{
		yield return StartCoroutine( Send( message, serverURL, false ) );
	}

	public IEnumerator Send(Post message, string serverURL, bool zip)
	{
		// Incremented before queuing so IsWaiting covers waiting requests; each return path below
		// decrements it.
		++m_waitingCount;

		// Waits while an earlier request is in flight or its successful response has not yet been
		// collected by GetResponseXml, since success leaves the flag set.
		while( m_waitingServerResponse == true )
		{
			yield return null;
		}

		m_waitingServerResponse = true;
		
		// One XmlDocument is shared by all requests, so the previous response is discarded here.
		m_xmlDoc.RemoveAll ();

		string ps = GameGlobalManager.Instance.GetSessionCookie();
		// The cookie is added as a field before packing, so it is encrypted along with the other
		// parameters.
		if ( !string.IsNullOrEmpty( ps ) )
		{
			message.SetCookie( ps );
		}
		
		message.PackingField( m_encrpyt, m_showEncryptedParam );
		m_www = message.Send( serverURL, zip );

		// Started by name so the StopCoroutine call below can cancel it.
		StartCoroutine( "CheckTimeout" );

		// CheckTimeout disposes and nulls m_www on expiry, which ends this loop and takes the
		// early exit below.
		while ( m_www != null && !m_www.isDone )
		{
			yield return null;
		}
		
		StopCoroutine( "CheckTimeout" );

		// Timeout path: the watchdog has already shown its notice, so only the flag and counter
		// are released here.
		if ( m_www == null )
		{
			m_waitingServerResponse = false;
			--m_waitingCount;
			yield break;
		}

		string output;
		// With zip the body is bzip2 bytes, requested through the Accept-Encoding header in
		// Post.Send; it is decompressed in memory and decoded as UTF-8. Plain replies are trimmed
		// instead.
		if ( zip && m_www.error == null )
		{
			using ( System.IO.MemoryStream ms = new System.IO.MemoryStream(m_www.bytes) )		
			{
				using ( System.IO.MemoryStream unzip = new System.IO.MemoryStream() )
				{
					ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(ms, unzip, false);
					output = System.Text.Encoding.UTF8.GetString(unzip.ToArray());
				}
			}
		}
		else
		{
			output = m_www.text.Trim();
		}

		// Transport errors show a generic notice and release the queue.
		if( m_www.error != null)
		{
			string title = ResourceManager.Instance.GetString("err_error");
			string key = ResourceManager.Instance.GetString("err_errormsg_404");
			string msg = string.Format(key);
			PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
			
			m_success = false;
			m_waitingServerResponse = false;
		}
		else
		{
			try
			{
				// A body that is not well-formed XML fails the request with no popup.
				m_xmlDoc.LoadXml(output);
			}
			catch ( XmlException )
			{
				m_success = false;
				m_waitingServerResponse = false;
				m_www.Dispose();
				m_www = null;
				--m_waitingCount;
				yield break;
			}
			
			// A returned cookie replaces the stored session cookie, so the next request sends it.
			if ( m_www.responseHeaders.ContainsKey( "SET-COOKIE" ) )
			{
				string value = m_www.responseHeaders[ "SET-COOKIE" ];
				GameGlobalManager.Instance.SetSessionCookie( value );
			}

			// Example: a response/code value of -3 goes to ResponseFail, which offers OnReconnect.
			int code = Extension.GetInnerValue( m_xmlDoc, "response/code" ).ToInt();
			
			// The listed negative codes fail. Any other value, including zero or positive, counts
			// as success and keeps the flag set until GetResponseXml.
			m_waitingServerResponse = false;

			switch ( code )
			{
				case -9:
				case -13:
				case -14:		{	ResponseFail( code ); m_success = false; break; }
				case -1:
				case -3:
				case -4:
				case -5:
				case -7:		{	ResponseFail( code ); m_success = false; break; }

				case -9999:		{	ResponseFail( code ); m_success = false; break; }	

				default: 		{	m_success = true; m_waitingServerResponse = true; break; }
			}
		}

		m_www.Dispose();
		m_www = null;
		--m_waitingCount;
	}
	
	/// <summary>
	/// After 20 seconds it disposes the pending request and nulls m_www so Send's wait loop exits,
	/// closes the loading popup and shows a timeout notice; Send's early exit then clears the
	/// waiting flag.
	/// </summary>
	private IEnumerator CheckTimeout()
	{
		yield return new WaitForSeconds(20.0f);
		
		m_www.Dispose();
		m_www = null;
		
		m_success = false;
		
		PopupManager.Instance.CloseLoading();
		
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		string msg = ResourceManager.Instance.GetString("err_errormsg_timeout");
		PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
	}

	/// <summary>
	/// Maps a failure code to UI. Some codes show a plain error notice. Others attach OnReconnect
	/// or OnBinaryUpdate on this GameObject. Codes 21, 31 and 32 open shortage popups only when a
	/// lobby scene exists.
	/// </summary>
	public void ResponseFail( int code )
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		switch ( code )
		{
			case -9:
			case 8:
			case 9:
			case 22:
			case 2:
			case 91:
										{	PopupManager.Instance.AddErrorNotice( code ); break; }
			
			// 재접속
			case -4:			
			case -3:		
			case -9999:		{	PopupManager.Instance.AddErrorNotice( code, gameObject, "OnReconnect" ); break; }
				
			// 강제 이동
			case -14:		
			case -13:		{	PopupManager.Instance.AddErrorNotice( code, gameObject, "OnBinaryUpdate" ); break; }
			
			case 21:				// heart
				LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
				if ( lobbyScene )
				{
					lobbyScene.AddPopupNotEnoughHeart();
				}
				break;
			case 31:				// gold
				LobbyScene lobbyScene1 = SceneManager.Instance.GetLobbyScene();
				if ( lobbyScene1 )
				{
					lobbyScene1.AddPopupNotEnoughGold();
				}
				break;
			case 32:				// cash
				LobbyScene lobbyScene2 = SceneManager.Instance.GetLobbyScene();
				if ( lobbyScene2 )
				{
					lobbyScene2.AddPopupNotEnoughCash();
				}				
				break;

			// From Send, codes -1, -5 and -7 land here, and the code fills placeholder {0} of the
			// localized message.
			default:		{	string key = ResourceManager.Instance.GetString("err_errormsg_default");
								string msg = string.Format( key, code);
								PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
								break; }
		}
	}

	public bool WaitingResponse()
	{
		if ( m_waitingServerResponse )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Read-once: returns true a single time per successful request.
	/// </summary>
	public bool Success()
	{
		if ( m_success )
		{
			m_success = false;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Clears the waiting flag, so it must be called after a successful Send or later Sends stay
	/// blocked in their wait loop.
	/// </summary>
	public XmlDocument GetResponseXml()
	{
		m_waitingServerResponse = false;
		return m_xmlDoc;
	}

	public void RequestIncreaseFruitPoint( int type, string inviteCode, int amount )
	{
		StartCoroutine( IncreaseFruitPoint( type, inviteCode, amount ) );
	}

	IEnumerator IncreaseFruitPoint( int type, string inviteCode, int amount )
	{
		Post message = new Post( "increase_fruitpoint.php" );
		message.AddField( "strId", Userkey );
		message.AddField( "type", type );
		message.AddField( "invitecode", inviteCode );
		message.AddField( "amount", amount );

		yield return StartCoroutine( Send( message ) );

		if ( Success() )
		{
			// The XML is not used here; the call releases the waiting flag.
			GetResponseXml();
		}
	}

	public void OnReconnect()
	{
		// Reloads scene index 0.
		Application.LoadLevel( 0 );
	}

	public void OnBinaryUpdate()
	{
		// Opens MarketURL, which must be assigned beforehand.
		Application.OpenURL( MarketURL );
	}
};
