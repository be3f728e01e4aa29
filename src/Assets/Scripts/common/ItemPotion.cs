/*
 * On pickup, heals the player by m_value and adds the same number as game points.
 */
using UnityEngine;

public class ItemPotion : Item {
	#region public property
	public int m_value = 1;	// HP増加分
	#endregion

	#region protected method
	public override void Affect(Player player) {
		player.UpdateHP(m_value);
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_value);
	}
	#endregion
}
