/*
 * On pickup, triggers the game scene's point-magic effect and plays the special-item sound.
 */
using UnityEngine;

public class ItemPointMagic : Item {
	#region protected method
	public override void Affect(Player player) {
		GameGlobalManager.Instance.GameScene.EatPointMagic();
		GameGlobalManager.Instance.SoundManager.PlaySoundSpecialItem();
	}
	#endregion
}
