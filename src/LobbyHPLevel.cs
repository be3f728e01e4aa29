/*
 * Serializable group of HP-level UI references: icon sprite, level-up panels, labels.
 */
using UnityEngine;

[System.Serializable]
public class LobbyHPLevel
{
	public UISprite m_uiHPLevelIcon;
	public GameObject m_uiHPLevelUpInfo;
	public GameObject m_uiHPLevelUpMax;
	public UILabel m_uiHPLevelUpLevel;
	public UILabel m_uiHPLevelUpCost;
}
