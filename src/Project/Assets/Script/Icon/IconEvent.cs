/*
 * Shows a percentage label, e.g. 30 gives "30%".
 */
using UnityEngine;

public class IconEvent : MonoBehaviour 
{
	public UILabel m_uiPercentText;

	public void Init(int percent)
	{
		m_uiPercentText.text = string.Format("{0}%", percent);
	}
}
