/*
 * Sends a packed Post as an unencrypted GET request to NetworkManager.SysURL and waits for it
 * inside a coroutine, with a five-second CheckTimeout coroutine running alongside. The reply is
 * parsed as JSON. Callers run Send, poll WaitingResponse and Success, then read the parsed data
 * with GetResponseData. Success clears its flag when read, so it reports a result once.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

public class DradevoResponseCode 
{
	public const int Success = 1;
};

public class DradevoManager : MonoBehaviour 
{
	static public DradevoManager Instance = null;
	
	private bool 	m_timeOut = false;
	
	public enum DradevoServerType
	{
		DEV = 0,
		REVIEW,
		REAL,
		kMax,
	}
	
	public DradevoServerType m_dradevoServerType;
	private string[] 	m_serverURL = { "http://203.0.113.113/gsys/", 
										"http://platform-review.example/", 
                                        "http://platform-live.example/" };


	private string[] 	m_serverType = { "Dev", "Review", "Real" };
	
	public string ServerURL
	{
		get
		{
			return NetworkManager.Instance.SysURL;
		}
	}
	
	public string ServerType
	{
		get { return m_serverType[(int)m_dradevoServerType]; }
	}

	
	private WWW 			m_www = null;
	private JsonData		m_jData = new JsonData();
	
	private bool 			m_waitingServerResponse = false;
	private bool			m_success = false;
	
	void Awake()
	{
		if ( Instance == null ) 
		{
			Instance = this;
		}
	}

	private void OnDestory()
	{
		if ( Instance == this )
		{
			Instance = null;
		}
	}

	public IEnumerator Send( Post message)
	{
		// Once CheckTimeout has set m_timeOut, later calls wait one frame and return without
		// sending. The flag is reset only after a sent request completes below.
		if( m_timeOut )
		{
			yield return null;
			yield break;
		}

		m_waitingServerResponse = true;
		m_jData.Clear();

		message.PackingField( false, false );
		m_www = message.SendGetMethod(ServerURL);

		StartCoroutine( "CheckTimeout" );

		yield return m_www;
		
		StopCoroutine( "CheckTimeout" );
		m_timeOut = false;

		m_waitingServerResponse = false;
		
		if( m_www.error != null)
		{
			m_success = false;
			m_waitingServerResponse = false;
		}
		else
		{
			// response data 확인 
			try
			{
				// Any reply that parses and has a status field is marked successful, whatever the
				// status value. The waiting flag is raised again and stays up until
				// GetResponseData clears it.
				m_jData = JsonMapper.ToObject(m_www.text);
			
				string status = m_jData["status"].ToString();
				int responseCode = status.ToInt();
				
				m_success = true;
				m_waitingServerResponse = true;
				
			}
			catch (Exception e)
			{
				m_success = false;
			}
		}

		m_www.Dispose();
		m_www = null;
	}

	/// <summary>
	/// Started by name from Send so it can be stopped by name. After five seconds it marks the
	/// request failed and sets m_timeOut.
	/// </summary>
	private IEnumerator CheckTimeout()
	{
		yield return new WaitForSeconds(5.0f);
		
		StopCoroutine( "Send" );
		
		m_success = false;
		m_waitingServerResponse = false;
		m_timeOut = true;
	}

	public void ResponseFail(JsonData jData)
	{
		string title = ResourceManager.Instance.GetString("ui_notice_title");

		// 미등록 유저 대응  
		if( jData["error"]["errorCode"].ToInt() == -700 ) // 미등록 상태코드 -700 
		{
			return;
		}
		// For any other code, a notice shows the localized message, formatted with the server's
		// errorType.
		string key = ResourceManager.Instance.GetString("err_errormsg_dradevo");
		string msg = string.Format(key, jData["error"]["errorType"]);
		
		PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
	}

	public bool WaitingResponse()
	{
		if (m_waitingServerResponse)
		{
			return true;
		}
		
		return false;
	}
	
	public bool Success()
	{
		if (m_success)
		{
			m_success = false;
			return true;
		}
		
		return false;
	}
	
	public JsonData GetResponseData()
	{
		m_waitingServerResponse = false;
		return m_jData;
	}
};
