/*
 * Lets the player pick a display language, holding the choice locally until the popup closes.
 * OnEnable records the language in use and shows it. Each button press calls Set, which turns on
 * the chosen language's on widget and the off widgets of the other four. ClosePopup applies the
 * choice only if it differs from the one recorded at opening, and then reloads the first scene
 * asynchronously.
 */
using UnityEngine;

public class LanguagePopup : Popup
{
	public GameObject m_uiKorOn;
	public GameObject m_uiKorOff;
	public GameObject m_uiEngOn;
	public GameObject m_uiEngOff;
	public GameObject m_uiChnOn;
	public GameObject m_uiChnOff;
	public GameObject m_uiChnSimOn;
	public GameObject m_uiChnSimOff;
	public GameObject m_uiJpnOn;
	public GameObject m_uiJpnOff;

	/// <summary>
	/// Language at the time the popup was enabled; ClosePopup compares against it to decide whether
	/// to apply the choice and reload.
	/// </summary>
	private ExLocalization.Language m_languageStart;
	private ExLocalization.Language m_language;

	protected override void OnEnable()
	{
		base.OnEnable();

		m_languageStart = ExLocalization.Instance.CurrentLanguage;
		m_language = ExLocalization.Instance.CurrentLanguage;

		Set(m_language);
	}

	private void Set(ExLocalization.Language language)
	{
		m_language = language;

		m_uiKorOn.SetActive(language == ExLocalization.Language.kKorea);
		m_uiKorOff.SetActive(language != ExLocalization.Language.kKorea);
		m_uiEngOn.SetActive(language == ExLocalization.Language.kEnglish);
		m_uiEngOff.SetActive(language != ExLocalization.Language.kEnglish);
		m_uiChnOn.SetActive(language == ExLocalization.Language.kChinaBunCha);
		m_uiChnOff.SetActive(language != ExLocalization.Language.kChinaBunCha);
		m_uiChnSimOn.SetActive(language == ExLocalization.Language.kChinaSimple);
		m_uiChnSimOff.SetActive(language != ExLocalization.Language.kChinaSimple);
		m_uiJpnOn.SetActive(language == ExLocalization.Language.kJapan);
		m_uiJpnOff.SetActive(language != ExLocalization.Language.kJapan);
	}

	/// <summary>
	/// Both the on and the off button of a language select it, so pressing the one already selected
	/// just keeps it.
	/// </summary>
	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "Bt_Close":
		case "btn_close":
			ClosePopup();
			break;
		case "btn_kor_off":
		case "btn_kor_on":
			Set(ExLocalization.Language.kKorea);
			break;
		case "btn_eng_off":
		case "btn_eng_on":
			Set(ExLocalization.Language.kEnglish);
			break;
		case "btn_chn_off":
		case "btn_chn_on":
			Set(ExLocalization.Language.kChinaBunCha);
			break;
		case "btn_chnsim_off":
		case "btn_chnsim_on":
			Set(ExLocalization.Language.kChinaSimple);
			break;
		case "btn_jpn_off":
		case "btn_jpn_on":
			Set(ExLocalization.Language.kJapan);
			break;

		}
	}

	public override void ClosePopup()
	{
		base.ClosePopup();
		if (m_language != m_languageStart)
		{
			ExLocalization.Instance.SetLanguage(m_language);
			Application.LoadLevelAsync(0);
		}
	}
}
