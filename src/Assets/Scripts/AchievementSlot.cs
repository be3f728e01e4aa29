/*
 * Shows an achievement's name and, for each mission content, its capped progress and completion.
 */
using UnityEngine;

public class AchievementSlot : MonoBehaviour
{
	public UILabel m_uiName;
	public UILabel[] m_uiProgress;
	public GameObject[] m_uiComplete;

	public void Init(int index, MissionContent[] content, MissionUserData[] userData)
	{
		// The index is zero-based: index 0 reads the key Achievement001_Name.
		string key = string.Format("Achievement{0:000}_Name", index + 1);
		m_uiName.text = ResourceManager.Instance.GetString(key);

		// userData, m_uiProgress and m_uiComplete each need at least as many entries as content.
		for (int i = 0; i < content.Length; ++i)
		{
			int param = Mathf.Min(userData[i].Param, content[i].Param01);
			m_uiProgress[i].text = string.Format("{0}/{1}", param, content[i].Param01);
			m_uiComplete[i].SetActive(userData[i].Complete);
		}
	}
}
