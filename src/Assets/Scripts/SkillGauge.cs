/*
 * Skill charge gauge with three layouts (bar, counter, gem); SetGaugeType switches between bar and
 * gem. SetGauge takes a percent for the bar and gem and a count for the counter, and records the
 * value in m_percent. SpendInTime starts a coroutine that switches to the spend colour and drains
 * the gauge linearly from m_percent toward zero over the given seconds, then restores the charge
 * colour. SetGaugeCharge stops that drain. IsEnableCharge reports false while a drain is running.
 */
using UnityEngine;
using System.Collections;

public class SkillGauge : MonoBehaviour {

	public SpriteRenderer	m_uiGaugeNormal;
	public SpriteRenderer	m_uiGaugeGem;

	public GameObject		m_typeGauge;
	public GameObject		m_typeCount;
	public GameObject		m_typeGem;
	
	private float			m_percent;
	private Color			kColorCharge = Color.white;
	private Color			kColorSpend = Color.yellow;

	private enum GaugeType
	{
		kGauge,
		kCount,
		kGem
	}
	private SkillGauge.GaugeType	m_gaugeType;
	public UILabel					m_uiCount;
	/// <summary>
	/// Counter limit. For the gem layout, SetGaugeType fills it from the charge time.
	/// </summary>
	private int						m_maxCount;
	private bool					m_isSpend;

	void OnEnable()
	{
		SetGaugeCharge ();
	}

	public bool IsEnableCharge()
	{
		if (m_isSpend == false) {
			return true;
		}
		return false;
	}

	public void SetGauge(float percent)
	{
		if (m_gaugeType == SkillGauge.GaugeType.kCount) {
			// Counts at or above the limit clamp to it and show MAX. For example, with max 5, a
			// value of 7.3 stores 5 and shows MAX, while 3.9 shows 3/5.
			if ((int)percent >= m_maxCount) {
				percent = m_maxCount;
				m_uiCount.text = "MAX";
			} else {
				m_uiCount.text = ((int)percent).ToString () + "/" + m_maxCount.ToString ();
			}
		}
		else if (m_gaugeType == SkillGauge.GaugeType.kGem) {
			m_uiGaugeGem.transform.localScale = new Vector3 (percent / 100.0f, 1.0f, 1.0f);
		}
		else {
			m_uiGaugeNormal.transform.localScale = new Vector3 (percent / 100.0f, 1.0f, 1.0f);
		}

		m_percent = percent;
	}

	public void SetGaugeType(Const.CharacterSkillType type, float chargeTime)
	{
		if (type == Const.CharacterSkillType.kAlchemy) {
			m_gaugeType = SkillGauge.GaugeType.kGem;
			m_maxCount = (int)chargeTime;		// ※値を流用
			m_typeCount.SetActive (false);
			m_typeGauge.SetActive (false);
			m_typeGem.SetActive (true);
		} else {
			m_gaugeType = SkillGauge.GaugeType.kGauge;
			m_typeCount.SetActive (false);
			m_typeGem.SetActive (false);
			m_typeGauge.SetActive (true);
		}
	}

	public void SetGaugeCharge()
	{
		// Stopping the drain first prevents a running coroutine from re-colouring or lowering the
		// gauge after charging resumes.
		StopCoroutine ("SpendGaugeTime");
		if (m_isSpend) {
			m_isSpend = false;
			if (m_gaugeType == SkillGauge.GaugeType.kGauge) {
				m_uiGaugeNormal.color = kColorCharge;
			} else if (m_gaugeType == SkillGauge.GaugeType.kGem) {
				m_uiGaugeGem.color = kColorCharge;
			}
		}
	}

	void SetGaugeSpend()
	{
		if (m_isSpend == false) {
			m_isSpend = true;
			if (m_gaugeType == SkillGauge.GaugeType.kGauge) {
				m_uiGaugeNormal.color = kColorSpend;
			} else if (m_gaugeType == SkillGauge.GaugeType.kGem) {
				m_uiGaugeGem.color = kColorSpend;
			}
		}
	}

	public void SpendInTime(float time)
	{
		StopCoroutine ("SpendGaugeTime");
		StartCoroutine ("SpendGaugeTime", time);
	}

	IEnumerator SpendGaugeTime(float time)
	{
		SetGaugeSpend ();
		// The drain starts from the last value set. For example, 80 over 2 s gives 40 after 1 s.
		float max = m_percent;

		float start = Time.time;
		while (true) {
			float current = Time.time;
			float diff = current - start;
			// The loop exits once elapsed time passes the duration, so the last value set is just
			// above zero before the charge colour returns.
			if (diff > time) {
				break;
			}
			
			float percent = max * (time - diff) / time;
			SetGauge (percent);

			yield return null;
		}

		SetGaugeCharge ();
	}

	public bool IsAutoCharging()
	{
		if (m_gaugeType == SkillGauge.GaugeType.kCount ||
		    m_gaugeType == SkillGauge.GaugeType.kGem) {
			return false;
		}
		return true;
	}
}
