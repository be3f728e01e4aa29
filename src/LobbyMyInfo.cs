/*
 * Shows the player's level, gold, cash and experience percentage, each mirrored into a shadow
 * label. Awake fills everything from PlayerInfo, and SetGoldUI updates only the gold pair. Button
 * presses open the cash or gold shop popups or show a level tooltip for 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyMyInfo : MonoBehaviour {
	public UILabel m_uiLevel;
	public UILabel m_uiLevelShadow;
	public UILabel m_uiLevelPercent;
	public UILabel m_uiCash;
	public UILabel m_uiCashShadow;
	public UILabel m_uiGold;
	public UILabel m_uiGoldShadow;
	public UIFilledSprite m_uiLevelPercentFilled;

	public GameObject m_uiLevelTooltip;
	public UILabel m_uiLevelTooltipText;

	private void Awake()
	{
		SetMyInfoUI();
	}

	private void Start()
	{

	}

	public void SetMyInfoUI()
	{
		m_uiLevel.text = PlayerInfo.Instance.Level.ToString();
		// Each shadow label copies its main label's text.
		m_uiLevelShadow.text = m_uiLevel.text;

		// Gold 정보 갱신
		m_uiGold.text = PlayerInfo.Instance.Gold.ToString();
		m_uiGoldShadow.text = m_uiGold.text;

		// Cash 정보 갱신
		m_uiCash.text = PlayerInfo.Instance.Cash.ToString();
		m_uiCashShadow.text = m_uiCash.text;

		// Level Percent 정보 갱신
		int percent = LevelInfo.Instance.GetExpPercent(PlayerInfo.Instance.Level, PlayerInfo.Instance.Exp);
		// Max level always shows 100. Below max the value is capped at 99 so the bar never looks
		// full before a level-up, and negative values show 0.
		if (PlayerInfo.Instance.Level == LevelInfo.Instance.kLevelMax)
		{
			percent = 100;
		}
		else if (percent >= 100)
		{
			// 만약 퍼센티지가 100을 넘길 경우 1가량 떨어트린다.
			percent = 99;
		}
		else if (percent < 0)
		{
			percent = 0;
		}

		// ex) 95%
		m_uiLevelPercent.text = percent.ToString() + "%";
		m_uiLevelPercentFilled.fillAmount = percent / 100.0f;

		// Also hides a tooltip that ShowLevelTooltip is still displaying.
		m_uiLevelTooltip.SetActive(false);
	}

	public void SetGoldUI(int gold)
	{
		m_uiGold.text = gold.ToString();
		m_uiGoldShadow.text = m_uiGold.text;
	}

	void OnBtMessage(GameObject go)
	{
		switch ( go.name )
		{
			case "btn_cash":
				PopupManager.Instance.AddPopup("cashshop");
				break;
			case "btn_gold":
				PopupManager.Instance.AddPopup("goldshop");
				break;
			case "btn_exp":
				// Each press starts another coroutine, and an earlier one's timer can hide the
				// tooltip before the newer one's 2.5 seconds end.
				StartCoroutine("ShowLevelTooltip");
				break;
			default:
				break;
		}
	}

	private IEnumerator ShowLevelTooltip()
	{
		m_uiLevelTooltip.SetActive(true);

		int level = PlayerInfo.Instance.Level;

		if (level == LevelInfo.Instance.kLevelMax)
		{
			string key = ResourceManager.Instance.GetString("ui_exp_description_max");
			m_uiLevelTooltipText.text = string.Format(key, level);
		}
		else
		{
			int expMax = LevelInfo.Instance.GetExp(level + 1);
			// The value GetExp returns for the next level minus current Exp, e.g. 500 and 320 give
			// 180.
			int expDiff = expMax - PlayerInfo.Instance.Exp;

			string key = ResourceManager.Instance.GetString("ui_exp_description");
			m_uiLevelTooltipText.text = string.Format(key, level, expDiff);
		}

		yield return new WaitForSeconds(2.5f);

		m_uiLevelTooltip.SetActive(false);
	}
}
