/*
 * On pickup, tells the game scene a punch item was collected.
 */
using UnityEngine;

public class ItemPunch : Item {
#region protected method
	public override void Affect(Player player) {
		GameGlobalManager.Instance.GameScene.EatPunch();
	}
	#endregion
}
