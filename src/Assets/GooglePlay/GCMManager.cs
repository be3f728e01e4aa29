/*
 * Holds the current Android activity, taken from the Unity player class in Awake, and forwards
 * GetRegistrationId and Destroy to it as Java method calls. The id itself is stored when
 * SetRegistrationId receives a non-empty string.
 */
using UnityEngine;

public class GCMManager : MonoBehaviour
{
	static public GCMManager Instance = null;
	
	private AndroidJavaObject m_curActivity;
	string m_regId = string.Empty;	
	public string RegId
	{
		get{ return m_regId;}
		set{ m_regId = value;}
	}
	

	private void Awake()
	{
		if ( Instance == null ) 
		{
			Instance = this;
		}		
		
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		m_curActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");	
	}	
	
	private void OnDestory()
	{
		if ( Instance == this )
		{
			Instance = null;
		}
	}
	
	public void GetRegistrationId()
	{
		if(m_curActivity != null)
		{
			m_curActivity.Call("GetRegistrationId");
		}
	}
	
	public void SetRegistrationId(string arg)
	{
		if(arg!= string.Empty)
		{
			RegId = arg;
		}
	}
	
	public void Destroy()
	{
		if(m_curActivity != null)
		{
			m_curActivity.Call("Destroy");
		}
	}
}
