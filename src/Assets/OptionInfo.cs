/*
 * Non-MonoBehaviour singleton holding the player's sound, push, input and control options. They
 * are loaded from PlayerPrefs on first access and written back only by Save. Setting EventVolumeOn
 * and loading both push the effect volume into NGUITools.soundVolume at once, while BGMVolume only
 * reports a value for callers to apply. Release drops the instance, so the next access reloads
 * from PlayerPrefs.
 */
using UnityEngine;

public class OptionInfo 
{
	const float	kMaxBGMVolume = 0.6f;
	const float kMaxEventVolume = 1.0f;
	
	private bool	m_bgmVolumeOn 		= true;
	private bool	m_eventVolumeOn 	= true;
	private bool 	m_push 				= true;
	private bool 	m_inputTouch 		= true;
	private bool	m_hardwareHigh 		= true;	
	
	/// <summary>
	/// 조이스틱 컨트롤 레벨
	/// </summary>
	private int 	m_controlLevel 		= 1;
	public const int kMaxControlLevel = 3;
	private const int	kControlLevelDefault = 1;
	
	/// <summary>
	/// Indexed by ControlLevel minus one, so levels 1 to 3 map to slots 0 to 2.
	/// </summary>
	private float[] kControlScaleTouch = new float[3] { 1.0f, 1.5f, 2.0f };	
	
	private float[] kControlScaleButton = new float[3] { 1.0f, 1.5f, 2.0f };	
	
	private OptionInfo()
	{
		Load();
	}

	private static OptionInfo	m_Instance = null;
	public static OptionInfo	Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				m_Instance = new OptionInfo();
			}
			
			return m_Instance;
		}
	}
	
	public static void Release()
	{
		m_Instance = null;
	}
	
	public bool		BGMVolumeOn
	{
		get { return m_bgmVolumeOn; }
		set { m_bgmVolumeOn = value; }
	}
	
	public bool		EventVolumeOn
	{
		get { return m_eventVolumeOn; }
		set 
		{ 
			m_eventVolumeOn = value;
			
			
			if ( m_eventVolumeOn )
			{
				NGUITools.soundVolume = kMaxEventVolume;
			}
			else
			{
				NGUITools.soundVolume = 0.0f;
			}
		}
	}
	
	public bool		Push
	{
		get { return m_push; }
		set { m_push = value; }
	}

	public bool		InputTouch
	{
		get { return m_inputTouch; }
		set { m_inputTouch = value; }
	}

	public float	BGMVolume
	{
		get { return (m_bgmVolumeOn) ? kMaxBGMVolume : 0.0f; }
	}

	public float	EventVolume
	{
		get { return (m_eventVolumeOn) ? kMaxEventVolume : 0.0f; }
	}

	public Const.InputType	InputType
	{
		get { return (m_inputTouch) ? Const.InputType.INPUT_SCREEN : Const.InputType.INPUT_BUTTON; }
	}

	public int 	ControlLevel
	{
		get { return m_controlLevel; }
		set { m_controlLevel = value; }
	}

	public float ControlScaleTouch
	{
		get 
		{ 
			// Example: level 2 reads slot 1, giving 1.5; an out-of-range level such as 0 or 4
			// falls back to 1.0.
			if ( ControlLevel >= 1 && ControlLevel <= kMaxControlLevel )
			{
				return kControlScaleTouch[ControlLevel - 1];
			}
			
			return kControlScaleTouch[0];
		}
	}

	public float ControlScaleButton
	{
		get 
		{ 
		  	// Uses the same lookup and fallback as ControlScaleTouch.
		  	if ( ControlLevel >= 1 && ControlLevel <= kMaxControlLevel  )
			{
				return kControlScaleTouch[ControlLevel - 1];
			}
			
			return kControlScaleTouch[0];
		}
	}

	/// <summary>
	/// 옵션데이터 Load
	/// </summary>
	private void Load()
	{
		// Flags are stored as 1 or 0; a missing key defaults to on, and any stored value other
		// than 1 reads as off.
		m_bgmVolumeOn		= ( PlayerPrefs.GetInt("Option_BGMVolume", 1) == 1 ) ? true : false;
		m_eventVolumeOn		= ( PlayerPrefs.GetInt("Option_EventVolume", 1) == 1 ) ? true : false;
		m_push				= ( PlayerPrefs.GetInt("Option_Push", 1) == 1 ) ? true : false;
		m_inputTouch		= ( PlayerPrefs.GetInt("Option_Input", 1) == 1 ) ? true : false;
		m_hardwareHigh		= ( PlayerPrefs.GetInt("Option_Hardware", 1) == 1 ) ? true : false;
		
		// Not range-checked here; the scale getters fall back to the first slot for bad levels.
		m_controlLevel 		= PlayerPrefs.GetInt("Option_ControlLevel", kControlLevelDefault );
		
		if ( m_eventVolumeOn )
		{
			NGUITools.soundVolume = kMaxEventVolume;
		}
		else
		{
			NGUITools.soundVolume = 0.0f;
		}
	}
	
	/// <summary>
	/// 옵션데이터 저장
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetInt("Option_BGMVolume", ( m_bgmVolumeOn ) ? 1 : 0);
		PlayerPrefs.SetInt("Option_EventVolume", ( m_eventVolumeOn ) ? 1 : 0);
		PlayerPrefs.SetInt("Option_Push", ( m_push ) ? 1 : 0);
		PlayerPrefs.SetInt("Option_Input", ( m_inputTouch ) ? 1 : 0);
		PlayerPrefs.SetInt("Option_Hardware", ( m_hardwareHigh ) ? 1 : 0);
		
		PlayerPrefs.SetInt("Option_ControlLevel", m_controlLevel);
	}
}
