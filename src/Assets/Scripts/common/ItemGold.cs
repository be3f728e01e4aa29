/*
 * Gold pickup that adds game gold and points. Gold named as missile-box gold gets a flat
 * kMissileGoldUp bonus, and the kRandomMin boost then doubles the total.
 */
using UnityEngine;

public class ItemGold : Item {
	public const string kItemNameMissileBoxGold = "gold3";	// アイテム：ミサイルボックスからでるゴールド
	
	#region public property
	public int m_value = 1;	// ポインット加算
	public int m_gold = 1;	// ゲーム中ゴールド加算値
	#endregion
	
	#region protected method
	public override void Affect(Player player) {
		int value = m_gold;
		// Compares the Name property, not the GameObject name.
		if (Name == kItemNameMissileBoxGold) {
			float skillParam;
			bool reaction;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kMissileGoldUp, out skillParam, out reaction)) {
				if (reaction) {
					if (GameGlobalManager.Instance.Pet) {
						GameGlobalManager.Instance.Pet.UseSkill();
					}
				}
				// Flat bonus truncated to an integer: m_gold 1 with skillParam 2 gives 3.
				value += (int)skillParam;
			}
		}
		if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kRandomMin)) {
			// Doubling comes after the flat bonus, so 3 becomes 6.
			value *= 2;
		}
		GameGlobalManager.Instance.GameScene.UpdateGold(value);
		// Points use m_value and ignore both the ability bonus and the boost.
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_value);
	}
	#endregion
}
