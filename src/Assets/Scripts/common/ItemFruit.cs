/*
 * Fruit pickup. It first adds points, raised by the kFruitBonus ability. It then acts by category:
 * bonus-all starts bonus mode, or gives 1000 points if bonus mode is already on. Small fruit adds
 * 1.5 fever and heals 20 HP, and big fruit adds 10 fever and heals 100 HP. Healing is raised by
 * the character's kFruitPlus skill and then by pet abilities. Whenever an ability reports a
 * reaction, the pet plays its skill.
 */
using UnityEngine;

public class ItemFruit : Item {
	#region Define
	private const float kRotationSpeed = 100f;
	private const float kAddFeverPercent = 1.5f;
	private const float kAddFeverPercentBig = 10f;
	#endregion
	
	#region private property
	public Const.ItemFruitType m_type;
	public GameObject m_uiBack;
	public int m_value = 10;
	#endregion

	#region protected method
	
	public override void Affect(Player player) {
		int value = m_value;
		float skillParam = 0f;
		bool reaction = false;
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kFruitBonus, out skillParam, out reaction)) {
			if (reaction) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// Integer bonus: with m_value 10 and skillParam 25, value becomes 10 + (int)2.5 = 12.
			value += (int)(value * skillParam / 100);
		}
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(value);
		switch (m_category) {
		case Const.GameItemCategory.kBonusAll:
			if (!GameGlobalManager.Instance.GameScene.IsBonusMode()) {
				GameGlobalManager.Instance.GameScene.EatBonusAll();
			} else {
				GameGlobalManager.Instance.GameScene.UpdateGamePoint(1000);
			}
			GameGlobalManager.Instance.SoundManager.PlaySoundPoint();
			break;
		case Const.GameItemCategory.kFruit:
			float healHP = 20f;
			if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kFruitPlus) {
				// The additive skill bonus is truncated to an integer: skill 50 gives 20 + 10 =
				// 30, and skill 33 gives 20 + 6 = 26.
				healHP += (int)(healHP * PlayerInfo.Instance.SkillParam / 100);
			}
			skillParam = 0f;
			reaction = false;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kFruitPlus, out skillParam, out reaction)) {
				if (reaction) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				// Applied after the character skill and not truncated: 30 HP with a 20 % ability
				// becomes 36.
				healHP *= 1f + skillParam / 100f;
			}
			GameGlobalManager.Instance.GameScene.EatFruit(m_type, kAddFeverPercent, false);
			GameGlobalManager.Instance.GameScene.AddHP(healHP);
			GameGlobalManager.Instance.SoundManager.PlaySoundFruit();
			break;
		case Const.GameItemCategory.kFruitBig:
			// Big fruit reports fever before computing healing, with the flag set to true; small
			// fruit passes false.
			GameGlobalManager.Instance.GameScene.EatFruit(m_type, kAddFeverPercentBig, true);
			float healHPBig = 100f;
			if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kFruitPlus) {
				healHPBig += (int)(healHPBig * PlayerInfo.Instance.SkillParam / 100);
			}
			skillParam = 0f;
			reaction = false;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kFruitPlus, out skillParam, out reaction)) {
				if (reaction) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				healHPBig *= 1f + skillParam / 100f;
			}
			skillParam = 0f;
			reaction = false;
			// Big fruit compounds a second ability: 100 HP with 10 % and then 20 % gives 100 * 1.1
			// * 1.2 = 132.
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kBigFruitPlus, out skillParam, out reaction)) {
				if (reaction) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				healHPBig *= 1f + skillParam / 100f;
			}
			GameGlobalManager.Instance.GameScene.AddHP(healHPBig);
			GameGlobalManager.Instance.SoundManager.PlaySoundFruit();
			break;
		}
	}

	public override void Init () {
	}


	public override void OnMagnetRange() {
		// Guide events come only from small fruit, with apples reported separately from other
		// types.
		if (Category == Const.GameItemCategory.kFruit) {
			if (m_type == Const.ItemFruitType.kApple) {
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateItemFruit01);
			} else {
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateItemFruitOther);
			}
		}
	}

	public override void Update() {
		base.Update();
		if (m_uiBack) {
			// The back sprite spins at 100 degrees per second.
			m_uiBack.transform.Rotate(new Vector3(0, 0, kRotationSpeed * Time.deltaTime));
		}
	}
	#endregion


}
