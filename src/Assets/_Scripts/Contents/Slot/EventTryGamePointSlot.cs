/*
 * Fills one game-point event mission row: localized mission text chosen by the mission index, the
 * reward icon and amount, and a complete mark.
 */
using UnityEngine;

public class EventTryGamePointSlot : MonoBehaviour {

	public UILabel m_uiMissionText = null;
	public GameObject m_uiIconParent = null;
	private GameObject m_icon = null;
	public UILabel m_uiRewardAmount = null;
	public GameObject m_uiComplete = null;

	public void Init(MissionContent content, bool complete)
	{
		// The index is zero-padded to three digits, so index 7 builds the key
		// "ui_event_trygamepoint_mission007".
		string key = string.Format("ui_event_trygamepoint_mission{0:000}", content.Index);
		m_uiMissionText.text = ResourceManager.Instance.GetString(key);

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
