/*
 * Fills one collect-item event mission row: a localized count text built from the mission's first
 * parameter, the reward icon and amount, and a complete mark.
 */
using UnityEngine;

public class EventCollectItemSlot : MonoBehaviour {

	public UILabel m_uiMissionText = null;
	public GameObject m_uiIconParent = null;
	private GameObject m_icon = null;
	public UILabel m_uiRewardAmount = null;
	public GameObject m_uiComplete = null;

	public void Init(MissionContent content, bool complete)
	{
		string key = ResourceManager.Instance.GetString("ui_event_collectitem_collectcount");
		// The localized string is a format pattern whose first placeholder receives Param01.
		m_uiMissionText.text = string.Format(key, content.Param01);

		// Any earlier icon is removed so a re-initialized row shows only one reward icon.
		if (m_icon != null)
		{
			m_icon.SetActive(false);
			NGUITools.DestroyImmediate(m_icon);
		}
		m_icon = ItemCategoryInfo.Instance.LoadIcon((Const.ItemCategory)content.RewardCategory, content.RewardItemId, m_uiIconParent);
		m_uiRewardAmount.text = content.RewardAmount.ToString();
		m_uiComplete.SetActive(complete);
	}
}
