/*
 * Point pickup. Init can fly the item in a straight line from a start to an end position over a
 * given time. After that, it drops at 400 per second under normal MovingObject updates. Affect
 * scales the value by up to three percentage abilities and reports gems, event items, coke or
 * liquid items, and the clear bonus to the game scene.
 */
using UnityEngine;

public class ItemPoint : Item {
	public const string kItemNameClearBonus = "pointclear";	// アイテム：クリアボーナス
	
	public int m_value;
	public int m_index;
	
	// 移動処理用
	private Vector3 m_moveDiff;
	private Vector3 m_moveEndPos;
	private float m_moveEndTime;
	private bool m_moveOn;
	
	#region protected method
	
	public void Init(Vector2 startPos, Vector2 endPos, float movingTime) {
		transform.SetLocalPosition(startPos);
		// Velocity per second: start (0,0), end (100,200) and 0.5 s give (200,400).
		this.m_moveDiff = (endPos - startPos) / movingTime;
		this.m_moveEndPos = endPos;
		this.m_moveEndTime = Time.time + movingTime;
		this.m_moveOn = true;
	}
	
	public override void Update () {
		// While flying, base.Update is skipped, so none of the MovingObject or Item per-frame
		// logic runs.
		if (m_moveOn) {
			// 移動
			if (Time.time > m_moveEndTime) {
				// 移動終了
				this.transform.localPosition = new Vector3(m_moveEndPos.x, m_moveEndPos.y, this.transform.localPosition.z);
				// After the flight ends, the item falls at 400 per second under normal movement.
				SetSpeed(0, -400f);
				this.m_moveOn = false;
			}
			Vector3 next = this.transform.localPosition + m_moveDiff * Time.deltaTime;
			transform.SetLocalPosition(next.x, next.y);
		} else {
			base.Update();
		}
	}

	public override void Affect(Player player) {
		int value = m_value;
		float skillParam;
		bool reaction;
		bool isBig = false;
		if (m_value > 100) {
			// Values over 100 count as gems and are flagged big for the point update.
			isBig = true;
			GameGlobalManager.Instance.GameScene.EatGem();
		}
		
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kStarPointUp, out skillParam, out reaction)) {
			if (reaction) {
				if (GameGlobalManager.Instance.Pet) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
			}
			// Each multiplier truncates: 50 with a 20 % ability gives 60, and a further 50 %
			// bonus-mode ability gives 90.
			value = (int)(value * (1f + skillParam / 100f));
		}
		
		if (GameGlobalManager.Instance.GameScene.IsBonusMode()) {
			// ボーナスタイム中の上昇処理
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kBonusTimePointUp, out skillParam, out reaction)) {
				if (reaction) {
					if (GameGlobalManager.Instance.Pet) {
						GameGlobalManager.Instance.Pet.UseSkill();
					}
				}
				value = (int)(value * (1f + skillParam / 100f));
			}
		}
		
		// The booster bonus applies only outside bonus mode, so the two mode bonuses never stack.
		if (GameGlobalManager.Instance.GameScene.IsBoosterMode() && !GameGlobalManager.Instance.GameScene.IsBonusMode()) {
			// ブースター中の上昇処理
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kBoosterPointUp, out skillParam, out reaction)) {
				if (reaction) {
					if (GameGlobalManager.Instance.Pet) {
						GameGlobalManager.Instance.Pet.UseSkill();
					}
				}
				value = (int)(value * (1f + skillParam / 100f));
			}
		}
		
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(value, isBig);
		GameGlobalManager.Instance.SoundManager.PlaySoundPoint();
		if (m_category == Const.GameItemCategory.kEvent) {
			// ミニゲーム達成
			GameResultInfo.Instance.EatEventItem(m_index);
			GameGlobalManager.Instance.GameScene.EatPointMagic();
			GameGlobalManager.Instance.SoundManager.PlaySoundSpecialItem();
		}
		if (m_category == Const.GameItemCategory.kCoke || m_category == Const.GameItemCategory.kLiquid) {
			GameGlobalManager.Instance.GameScene.EatSpecialItem(m_category);
		}
		// ポイント取得
		if (name == "GameItemInfo_" + kItemNameClearBonus) {
			// クリアアイテムはボーナスでるようにしてみる
			GameGlobalManager.Instance.GameScene.EatBigStar();
		}
	}
	
	public override void OnMagnetRange() {
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateItemPoint);
	}
	#endregion
}
