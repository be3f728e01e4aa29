/*
 * Chooses the game's display language, saves it in PlayerPrefs under "Language", and reloads
 * strings when it changes. Awake picks the starting language and SetLanguage validates and stores
 * it. Load then reloads string data through ResourceManager and broadcasts "OnLocalize" so that
 * ExLocalize components refresh. The per-language arrays are all indexed by the Language value, so
 * their order must match the enum.
 */
using UnityEngine;


// 이 함수를 이용하여 Text를 동적으로 변경됨 
public class ExLocalization : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into every per-language array; kMax is the count, 5, and kInvalid
	/// means no language has been chosen yet.
	/// </summary>
	public enum Language
	{		
		kInvalid = -1,
		kKorea = 0,
		kEnglish,
		kChinaSimple,
		kChinaBunCha,
		kJapan,

		kMax
	}


	/// <summary>
	/// Assigned in the Inspector; SetLanguage accepts a language only if its slot here is set and
	/// the asset is named like its kStringInfoFileName entry.
	/// </summary>
	public TextAsset[] m_LanguageTextAssets;
	/// <summary>
	/// Values written to, and matched against, the saved "Language" preference.
	/// </summary>
	static public string[] kLanguage_PlayerPrefs = 
	{
		"Korea",
		"English",
		"ChinaSimple",
		"ChinaBunCha",
		"Japan"
	};

	private string[] kLanguage_NameStringKey = 
	{
		"language_korea",
		"language_english",
		"language_chinasimple",
		"language_china",
		"language_japan"
	};

	/// <summary>
	/// Suffix that GetSpriteName appends; Korea leaves the name unchanged.
	/// </summary>
	private string[] kLanguage_SpriteName =
	{
		string.Empty,
		"_eng",
		"_chnsim",
		"_chn",
		"_jpn"
	};

	private string[] kStringInfoFileName =
	{
		"StringInfo_Kor",
		"StringInfo_Eng",
		"StringInfo_ChnSim",
		"StringInfo_Chn",
		"StringInfo_Jpn"
	};

	static private ExLocalization m_instance = null;
	/// <summary>
	/// Uses the cached instance, else the first one found in the scene, else a new GameObject with
	/// this component, so the getter does not return null.
	/// </summary>
	static public ExLocalization Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(ExLocalization)) as ExLocalization;

				if (m_instance == null)
				{
					GameObject obj = new GameObject("ExLocalization");
					m_instance = obj.AddComponent<ExLocalization>();
				}
			}

			return m_instance;
		}
	}
	private Language m_language = Language.kInvalid;
	public Language CurrentLanguage
	{
		get
		{
			return m_language;
		}
	}

	public string CurrentStringInfoFileName
	{
		get
		{			
			return kStringInfoFileName[(int)m_language];
		}
	}

	void Awake()
	{
		if (m_instance == null)
		{
			m_instance = this;
		}

		if (kLanguage_PlayerPrefs.Length != (int)Language.kMax)
		{			
		}

		if (kLanguage_NameStringKey.Length != (int)Language.kMax)
		{
		}

		if (kLanguage_SpriteName.Length != (int)Language.kMax)
		{
		}

		if (kStringInfoFileName.Length != (int)Language.kMax)
		{			
		}

		if (m_LanguageTextAssets.Length != (int)Language.kMax)
		{
		}

		//in Native Client is Only Korea
		if( NetworkManager.Instance.IsRenlaren )
		{
			SetLanguage( Language.kKorea );
			return;
		}


		// A saved value that matches no kLanguage_PlayerPrefs entry is ignored, and the device
		// language decides instead.
		if (PlayerPrefs.HasKey("Language"))
		{
			string language = PlayerPrefs.GetString("Language");

			for (int i = 0; i < (int)Language.kMax; ++i)
			{
				if (language == kLanguage_PlayerPrefs[i])
				{
					SetLanguage((Language)i);
					return;
				}				
			}
		}

		// Korean, Simplified Chinese and Japanese map directly; any other device language,
		// Traditional Chinese included, falls back to English.
		SystemLanguage systemLanguage = Application.systemLanguage;

		if (systemLanguage == SystemLanguage.Korean)
		{
			SetLanguage(Language.kKorea);
			return;
		}

		if (systemLanguage == SystemLanguage.ChineseSimplified)
		{
			SetLanguage(Language.kChinaSimple);
			return;
		}

		if (systemLanguage == SystemLanguage.Japanese)
		{
			SetLanguage(Language.kJapan);
			return;
		}

		SetLanguage(Language.kEnglish);
	}

	void OnDestroy()
	{
		// Clears the static only if it points here, so destroying a duplicate leaves the live
		// instance in place.
		if (m_instance == this) 
		{
			m_instance = null;
		}
	}



	/// <summary>
	/// Reloads string data before notifying every UI under UIRoot with "OnLocalize", so receivers
	/// read the new strings.
	/// </summary>
	private void Load(TextAsset asset)
	{				
		ResourceManager.Instance.ReloadStringInfo();
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kStringInfo);

		UIRoot.Broadcast("OnLocalize", this);
	}

	public string GetSpriteName(string spriteName)
	{
		Language language = CurrentLanguage;

		// For example, "icon" in English becomes "icon_eng"; while no language is set, the name is
		// returned unchanged.
		if (language < 0 || language >= Language.kMax)
		{
			return spriteName;
		}

		return spriteName + kLanguage_SpriteName[(int)language];
	}


	public string GetLanguageStringKey(Language language)
	{
		if (language < 0 || language >= Language.kMax)
		{
			return string.Empty;
		}

		return kLanguage_NameStringKey[(int)language];
	}

	public void SetLanguage(Language language)
	{		
		// Choosing the current language again does nothing, so there is no reload or broadcast.
		if (m_language == language)
		{
			return;
		}	

		if (language < 0 || language >= Language.kMax)
		{
			return;
		}

		TextAsset asset = m_LanguageTextAssets[(int)language];

		if (asset == null)
		{
			return;
		}

		string fileName = kStringInfoFileName[(int)language];

		// Rejects an Inspector slot that holds another language's asset; on a mismatch the
		// language stays as it was.
		if (asset.name != fileName)
		{
			return;
		}

		// Stored and saved before Load, so OnLocalize receivers see the new CurrentLanguage.
		m_language = language;
		PlayerPrefs.SetString("Language", kLanguage_PlayerPrefs[(int)m_language]);
		PlayerPrefs.Save();
		Load(m_LanguageTextAssets[(int)m_language]);
	}	
}
