/*
 * Keeps one NGUI label or sprite in step with the current language by looking up m_key in
 * ResourceManager strings. It refreshes on Start, on each re-enable after Start, and whenever
 * ExLocalization broadcasts OnLocalize for a language it has not shown yet.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/ExLocalize")]
public class ExLocalize : MonoBehaviour
{	
	public string m_key;
	
	private ExLocalization.Language m_language;
	/// <summary>
	/// Stops OnEnable from localizing before Start has run once.
	/// </summary>
	private bool m_started = false;

	void OnLocalize (ExLocalization loc)
	{		
		if (m_language != loc.CurrentLanguage)
		{
			Localize ();
		}		
	}

	void OnEnable()
	{
		if (m_started && ExLocalization.Instance != null)
		{
			Localize();
		}
	}

	void Start()
	{
		m_started = true;

		if (ExLocalization.Instance != null)
		{
			Localize ();		
		}		
	}

	public void Localize()
	{
		ExLocalization localization = ExLocalization.Instance;

		UIWidget widget = GetComponent<UIWidget>();
		UILabel lbl = widget as UILabel;
		UISprite sprite = widget as UISprite;


		if (string.IsNullOrEmpty(m_key) == false)
		{
			string value = string.IsNullOrEmpty(m_key) ? string.Empty : ResourceManager.Instance.GetString(m_key);

			if (lbl != null)
			{
				UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

				// A label that serves as a UIInput's own label gets the value as defaultText
				// instead of text.
				if (input != null && input.label == lbl)
				{
					input.defaultText = value;
				}
				else
				{
					lbl.text = value;				
				}
			}
			else if (sprite != null)
			{
				sprite.spriteName = value;
				sprite.MakePixelPerfect();
			}			
		}

		m_language = localization.CurrentLanguage;
	}
}
