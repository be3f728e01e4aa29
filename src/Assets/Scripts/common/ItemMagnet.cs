/*
 * On pickup, tells the game scene a magnet was collected; no sound is played here.
 */
using UnityEngine;

public class ItemMagnet : Item {
	#region protected method
	public override void Affect(Player player) {
		GameGlobalManager.Instance.GameScene.EatMagnet();
	}
	#endregion
}
