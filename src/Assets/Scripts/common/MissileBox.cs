/*
 * Enemy box that descends, charges, may fire a missile straight down, and then leaves, driven by
 * the Step state machine. Init chooses a stop height, face sprite and damage immunity from the
 * missile mode and from whether this box really fires. SetStep sets the step's deadline from
 * m_stepTime and configures speed, animation, immunity and tweens. Update advances on reaching the
 * stop height or a deadline. MissileBoxAnimationEvent can also call SetStep and SetAnimation.
 * Destruction or the end of kGoOut returns the object to the pool.
 */
using UnityEngine;

public class MissileBox : Box {
	
	#region Define
	private const float kMoveSpeedGoIn = 200f;
	private const float kMoveSpeedGoOut = 800f;
	private const float kMoveSpeed = 300f;
	private const int kDamageDefault = 1;
	private const int kDamagePunch = 3;
	/// <summary>
	/// Far-down stop height for fake boxes, so they keep descending well past the real stop
	/// heights.
	/// </summary>
	private const float kStopPositionNoMission = -1000f;
	private const int kMaxDifficulty = 5;
	#endregion
	
	#region enum
	public enum AnimStep {
		kIdle = 0,
		kAttack,
		kCharging,
		kChargingPre,
	};

	public enum Step {
		kNone = -1,
		kLoading = 0,
		kGoIn,			// 降りてくる
		kCharging,		// チャージ中
		kShot,			// 発射
		kGoOut,			// 立ち去る
	};
	#endregion

	#region private property
	/// <summary>
	/// Delay per step, indexed by Step value. kLoading moves on at the next Update, while the 10000
	/// s entries effectively leave kCharging and kShot to an external SetStep call.
	/// </summary>
	private float[] m_stepTime = new float[5] {0f, 10000f, 10000f, 10000f, 10000f};
	private Step m_step = Step.kNone;
	private float m_stopPosition;
	private float m_nextStepTime;
	private bool m_chase;		// プレイヤーを追いかけてくる
	/// <summary>
	/// One of these six heights is picked uniformly for a box that really fires.
	/// </summary>
	private float[] kStopPosition = new float[6] {200f, 150f, 100f, 50f, 0f, -50f};
	
	// アニメーション
	private string[] kAnimStepName = new string[4] {"enemy_m_idle", "enemy_m_shoot", "enemy_m_charging", "enemy_m_charging_pre"};
	/// <summary>
	/// Movement used to compute the descent speed; the descent itself ends at m_stopPosition.
	/// </summary>
	private Vector2 kGoInTranslatePos = new Vector2(0, -200);
	#endregion

	#region public property
	public TweenController m_tweenEnergy;
	public TweenController m_tweenWarning;
	
	public Animator m_anim;
	private AnimStep m_animStep = AnimStep.kIdle;
	private bool m_enableMissile = false;
	
	// 偽物ミサイル
	public SpriteRenderer m_uiFace;
	public Sprite m_uiFaceNormal;
	public Sprite m_uiFaceFake;
	#endregion

	#region protected method
	public override void Awake() {
		base.Awake();
		SizeCorrection = 20;
		m_tweenEnergy.ResetTween();
		m_tweenWarning.ResetTween();
	}

	public void Init(bool missileMode, bool enableMissile) {
		Init();
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateMissileBox);
		if (missileMode) {
			// Real boxes start immune and get an immunity change again at kCharging; fake boxes
			// are damageable at once; outside missile mode, immunity is left unchanged and the
			// stop is 200 to 299.
			if (enableMissile) {
				int i = Random.Range(0, kStopPosition.Length);
				m_stopPosition = kStopPosition[i];
				m_uiFace.sprite = m_uiFaceNormal;
				SetNoDamage(true);
			} else {
				m_stopPosition = kStopPositionNoMission;
				m_uiFace.sprite = m_uiFaceFake;
				SetNoDamage(false);
			}
		} else {
			m_stopPosition = Random.Range(200, 300);
			m_uiFace.sprite = m_uiFaceNormal;
		}
		
		m_enableMissile = enableMissile;
		m_tweenEnergy.ResetTween();
		m_tweenWarning.ResetTween();
		SetAnimation(AnimStep.kIdle);
		m_chase = false;
		SetStep(Step.kLoading);
	}

	public void SetChace(bool b) {
		m_chase = b;
		if (b) {
			// 体力が10倍
			HPMax *= 10;
			HP *= 10;
		}
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if (other) {
			if (other.tag == "Shot" || other.tag == "Missile") {
				if (Time.time > NoDamageTime) {
					// The cooldown restarts before the immunity check, so hits during immunity
					// also delay the next accepted hit.
					NoDamageTime = Time.time + kNoDamageDelay;
					if (NoDamage) {
						return;
					}
					StartCoroutine("SetEffectDamage");
					float damage = 1f;
					bool punch = false;
					if (other.tag == "Missile") {
						damage = 2f;
					} else {
						Shot shot = other.gameObject.GetComponent<Shot>();
						// Ordinary shots are deactivated on impact, while pass and punch shots
						// keep going.
						if (shot.ShotType != Const.ShotType.kPass && shot.ShotType != Const.ShotType.kPunch) {
							other.gameObject.SetActive(false);
						}
						if (shot.ShotType == Const.ShotType.kPunch) {
							// Damage is 1 for a shot, 2 for a missile and 3 for a punch before the
							// ability scales it.
							damage = 3f;
							punch = true;
						}
					}
					float skillParam = 0f;
					bool reaction = false;
					if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kMissileKiller, out skillParam, out reaction)) {
						if (reaction) {
							if (GameGlobalManager.Instance.Pet) {
								GameGlobalManager.Instance.Pet.UseSkill();
							}
						}
						float value = 1f + skillParam / 100f;
						// A punch of 3 with a 50 % kMissileKiller ability deals 4.5.
						damage *= value;
					}
					ApplyDamage(damage, punch);
				}
			}
		}
	}
	
	// Overwrite
	public override void SetDestroy(bool force) {
		GameGlobalManager.Instance.SoundManager.PlaySoundBoom();
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_gamePoint);
		// ゴールド散らすとか
		GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(1, this.transform.position);
		EffectInfo effectInfo = ResourceManager.Instance.GetEffectInfo("enemy_explosion");
		GameObject obj = ObjectPoolManager.Instance.GetPoolObject(effectInfo.ObjectName);
		// The explosion effect taken from the pool is placed at the box's local position.
		obj.transform.localPosition = this.transform.localPosition;
		EndFriendBox();
	}
	
	private void EndFriendBox() {
		m_tweenEnergy.ResetTween();
		m_tweenWarning.ResetTween();
		ObjectPoolManager.Instance.ReturnPoolObject(this.gameObject);
	}

	private void SetSpeedAndNextTime(Vector2 diff, float moveSpeed) {
		// 移動時間計算
		float length = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);
		// Time needed to cover diff: (0,-200) at 200 per second gives a length of 200, 1 s, Speed
		// (0,-200), and a deadline 1 s later.
		float time = length / moveSpeed;
		Speed = diff / time;
		m_nextStepTime = Time.time + time;		
	}

	public override void Update() {
		base.Update();
		switch (m_step) {
		case Step.kLoading:
			if (Time.time > m_nextStepTime) {
				SetStep(Step.kGoIn);
			}
			break;
		case Step.kGoIn:
			// Descent ends on height, not on the deadline that SetSpeedAndNextTime set.
			if (transform.localPosition.y <= m_stopPosition) {
				SetStep(Step.kCharging);
			}
			break;
		case Step.kCharging:
			if (m_chase) {
				Vector3 playerPos = GameGlobalManager.Instance.Player.transform.localPosition;
				// Closes 40 % of the horizontal gap to the player per second; a gap of 100 moves
				// about 40 units per second, shrinking as it closes.
				float xDiff = -(transform.localPosition.x - playerPos.x) * Time.deltaTime * 0.4f;
				transform.Translate(xDiff, 0f, 0f);
			}
			if (Time.time > m_nextStepTime) {
				SetStep(Step.kShot);
			}
			break;
		case Step.kShot:
			if (Time.time > m_nextStepTime) {
				SetStep(Step.kGoOut);
			}
			break;
		case Step.kGoOut:
			if (Time.time > m_nextStepTime) {
				// The deadline comes from the leave distance, so the box returns to the pool once
				// it reaches its exit height.
				EndFriendBox();
			}
			break;
		}
	}
	
	public void SetStep(Step step) {
		m_step = step;
		// kGoIn and kGoOut overwrite this deadline below through SetSpeedAndNextTime.
		m_nextStepTime = Time.time + m_stepTime[(int)m_step];
		if (GameGlobalManager.Instance.SimulatePlay) {
			Vector3 pos = transform.localPosition;
			// In simulated play, a box below y 360 is destroyed at any step change; the switch
			// still runs afterwards.
			if (pos.y < 360f) {
				SetDestroy(true);
			}
		}
		switch (m_step) {
		case Step.kLoading:
			break;
		case Step.kGoIn:
			SetSpeedAndNextTime(kGoInTranslatePos, kMoveSpeedGoIn);
			break;
		case Step.kCharging:
			SetAnimation(AnimStep.kChargingPre);
			Speed = new Vector2(0, 0);
			SetNoDamage(false);
			SetShowHPBar(true);
			if (m_enableMissile) {
				m_tweenEnergy.PlayTweenOpenAnim();
				m_tweenWarning.PlayTweenOpenAnim();
			}
			break;
		case Step.kShot:
			if (m_enableMissile) {
				ShotMissile();
				m_tweenEnergy.ResetTween();
			}
			break;
		case Step.kGoOut:
			// 退場
			SetShowHPBar(false);
			SetNoDamage(true);
			Vector2 diff = Vector2.zero;
			diff.x = 0;
			// The exit target height reuses the 800 speed value: from y 150 the box moves 650
			// units in 0.8125 s.
			diff.y = kMoveSpeedGoOut - transform.localPosition.y;
			SetSpeedAndNextTime(diff, kMoveSpeedGoOut);
			break;
		}
	}
	
	public void SetAnimation(AnimStep step) {
		m_animStep = step;
		// Layer -1 plays the first state with this name, restarting it at normalized time 0.
		m_anim.Play(kAnimStepName[(int)m_animStep], -1, 0f);
		if (m_animStep == AnimStep.kAttack) {
			// The attack animation hides the HP bar.
			SetShowHPBar(false);
		}
	}
	
	private void ApplyDamage(float damage, bool punch) {
		// Damage is passed as a negative change to HP.
		UpdateHP(-damage);
		if (punch) {
			GameGlobalManager.Instance.GameScene.SetCameraTweenAtPunch();
			GameGlobalManager.Instance.SoundManager.PlaySoundPunch();
		} else {
			GameGlobalManager.Instance.SoundManager.PlaySoundHit();
		}
	}
	
	// ミサイル発射
	private void ShotMissile() {
		// Uses the first object name of the missile enemy category.
		string enemyName = GameGlobalManager.Instance.EnemyManager.GetEnemyObjectName(
			Const.EnemyCategory.kMissile, 0);
		// オブジェクト取得
		GameObject missileObject = ObjectPoolManager.Instance.GetPoolObject(enemyName);
		missileObject.SetActive(true);
		missileObject.transform.localPosition = transform.localPosition;
		// 下方向に移動する
		MovingObject map = missileObject.GetComponent<MovingObject>();
		// The missile starts at the box's local position and moves down at 900 per second.
		map.Speed = new Vector2(0f, -900f);
		GameGlobalManager.Instance.SoundManager.PlaySoundMissile();
	}
	#endregion
}
