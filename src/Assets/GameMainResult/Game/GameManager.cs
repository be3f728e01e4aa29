/*
 * Serializable grouping of the drop-item, enemy and skill managers.
 */
using System;
using UnityEngine;

[Serializable]
public class GameManager
{
	public DropItemManager m_dropItem;
	public EnemyManager m_enemy;
	public SkillManager m_skill;
}
