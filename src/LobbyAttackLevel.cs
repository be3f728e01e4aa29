/*
 * Serializable group of lobby UI references for the attack level: icon parent, level-up panels and
 * labels.
 */
using UnityEngine;

[System.Serializable]
public class LobbyAttackLevel
{
	public GameObject m_uiAttackLevelIconParent;
	[HideInInspector]
	public GameObject m_uiAttackLevelIcon;
	public GameObject m_uiAttackLevelUpInfo;
	public GameObject m_uiAttackLevelUpMax;
	public UILabel m_uiAttackLevelUpLevel;
	public UILabel m_uiAttackLevelUpCost;
}
