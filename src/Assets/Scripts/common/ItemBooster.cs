/*
 * On pickup, tells the game scene a booster was collected and plays the special-item sound.
 */
using UnityEngine;

public class ItemBooster : Item {
	#region protected method
	public override void Affect(Player player) {
		GameGlobalManager.Instance.GameScene.EatBooster();
		GameGlobalManager.Instance.SoundManager.PlaySoundSpecialItem();
	}
	#endregion
}
