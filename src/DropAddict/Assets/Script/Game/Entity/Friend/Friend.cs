/*
 * A companion unit that follows a Player at a fixed sideways offset, fires shots each physics step
 * unless stunned, and keeps its own HP, skill gauge and timed buffs. Init switches the GameObject
 * from Player to Friend behaviour, and SetFriendParam binds the player and character, loads stats
 * from the character info and resets every timer. Update does nothing until a character is
 * attached and the scene is playing; it then follows the player, ends expired states and
 * auto-charges the gauge. Hits flow through CollideEnemy into UpdateHP, which asks the player to
 * part with the friend once HP reaches zero.
 */
using UnityEngine;
using System.Collections;

public class Friend : MonoBehaviour
{
	/// <summary>
	/// Added to the player's world x in UpdatePosition and returned by GetDistanceFromFriend.
	/// </summary>
	private const int kDistanceFromPlayer = 77;
	private const float kShieldTime = 8.0f;
	private const float kShieldBlinkTime = 2.5f;

	//==================================================
	//プレイヤーのデータ
	private SecInt m_characterId = new SecInt(1);
	private SecInt m_skillType = new SecInt(0);
	/// <summary>
	/// Gauge value on a 0 to 100 scale, or -1 for a skill type with no gauge.
	/// </summary>
	private SecFloat m_skillPoint = new SecFloat();
	private SecFloat m_SkillChargeTime = new SecFloat();
	private SecFloat m_skillParam = new SecFloat();
	private SecInt m_characterLevel  = new SecInt();
	private SecInt m_attackLevel = new SecInt();
	private SecInt m_damage = new SecInt();
	private SecFloat m_hp = new SecFloat(1.0f);
	private SecFloat m_hpMax = new SecFloat(1.0f);
	private Player m_player = null;
	/// <summary>
	/// Absolute Time.time at which the shield expires; SetCounterShieldOn only ever moves it later.
	/// </summary>
	private SecFloat m_shieldEndTime = new SecFloat();
	private SecFloat m_shieldBlinkStartTime = new SecFloat();

	private string m_name;

	//GameObejct
	public GameObject m_iconParent = null;

	/// <summary>
	/// Parent the character had before InitCharacter moved it, restored by ReleaseCharacter.
	/// </summary>
	private Transform m_characterPreParent = null;

	//プレイヤーキャラクター
	private Character m_character = null;
	private Transform m_characterTransform = null;
	/// <summary>
	/// While true, CollideEnemy ignores hits; SetBlink sets it to match the blink state.
	/// </summary>
	private bool m_noHpDamage = false;

	//UIのゲージ
	public SkillGauge m_uiSkillGauge = null;
	public UIFilledSprite m_uiFriendHP = null;
	public UIFilledSprite m_uiFriendHPBg = null;
	public GameObject m_uiFriendHPBalloon = null;

	//フレンドのタイマー情報
	private float m_tripleTime = 0.0f;
	/// <summary>
	/// Each timer holds an absolute Time.time end point, with 0 meaning off; the Is properties
	/// below test for a value above 0.
	/// </summary>
	private float m_stunTime = 0.0f;
	private float m_punchTime = 0.0f;
	private float m_skillPunchTime = 0.0f;
	
	public GameObject m_uiFeverEffect;
	public GameObject m_uiMagnetEffect;
	public GameObject m_uiShieldEffect;
	public GameObject m_uiShieldFinEffect;
	public GameObject m_uiHPWarningEffect;

	/// <summary>
	/// Kept so a character attached later by InitCharacter starts with the same blink state.
	/// </summary>
	private bool m_blink = false;
	private Transform myTransform;

	#region プロパティー

	public string Name
	{ 
		get { return m_name; }
		set { m_name = value; }
	}
	
	public int CharacterId {
		get { return m_characterId.Data; }
		set { m_characterId.Data = value;  }
	}
	
	public Const.CharacterSkillType SkillType {
		get { return (Const.CharacterSkillType)m_skillType.Data; }
		set { m_skillType.Data = (int)value; }
	}	
	
	private float SkillPoint {
		get { return m_skillPoint.Data; }
		set { m_skillPoint.Data = value; }
	}

	private float SkillChargeTime {
		get { return m_SkillChargeTime.Data; }
		set { m_SkillChargeTime.Data = value; }
	}
	
	private float SkillParam {
		get { return m_skillParam.Data; }
		set { m_skillParam.Data = value; }
	}	
	
	public int CharacterLevel {
		get { return m_characterLevel.Data; }
		set { m_characterLevel.Data = value; }
	}
	
	public int AttackLevel {
		get { return m_attackLevel.Data; }
		set { m_attackLevel.Data = value; }
	}

	public int Damage {
		get { return m_damage.Data;  }
		set { m_damage.Data = value;  }
	}
	
	public float HP {
		get { return m_hp.Data; }
		set { m_hp.Data = value;  }
	}

	public float HPMax {
		get { return m_hpMax.Data; }
		set { m_hpMax.Data = value;  }
	}
	
	public Character Character
	{
		get { return m_character; }
	}
	
	/// <summary>
	/// Example: SetTripleOn(5) at Time.time 10 stores 15; IsTriple stays true until Update sees
	/// Time.time above 15 and zeroes the timer.
	/// </summary>
	private bool IsTriple
	{
		get { return m_tripleTime > 0.0f; }
	}

	private bool IsStun
	{
		get { return m_stunTime > 0.0f; }
	}

	private bool IsPunch
	{
		get { return m_punchTime > 0.0f; }
	}

	private bool IsSkillPunch
	{
		get { return m_skillPunchTime > 0.0f; }
	}	
	
	private float ShieldEndTime {
		get { return m_shieldEndTime.Data; }
		set { m_shieldEndTime.Data = value; }
	}
	
	private float ShieldBlinkStartTime {
		get { return m_shieldBlinkStartTime.Data; }
		set { m_shieldBlinkStartTime.Data = value; }
	}
	#endregion
	
	void Awake()
	{
		myTransform = transform;
	}
	
	void Start()
	{
		// UpdatePosition later copies the player's world position, z included, so this z holds
		// only until the first playing Update.
		Vector3 pos = myTransform.localPosition;
		pos.z = -700;
		myTransform.localPosition = pos; 
	}

	public void Init()
	{
		// Enabling this component and disabling the Player component on the same object makes it
		// act as the friend.
		enabled = true;
		
		Player player = GetComponent<Player>();
		player.enabled = false;
	}
	
	/// <summary>
	/// The character is destroyed here only if still attached; SetDie releases it first, so a
	/// normal death keeps the character object.
	/// </summary>
	void OnDisable()
	{
		m_uiFriendHP.gameObject.SetActive(false);
		m_uiFriendHPBg.gameObject.SetActive(false);
		m_uiFriendHPBalloon.gameObject.SetActive(false);
		SetPunchOff();

		if (m_character)
		{
			Destroy(m_character.gameObject);
			m_character = null;
		}
	}
	
	void InitCharacter(Character character)
	{
		// Any previous character is released back to its old parent before the new one is taken.
		if(m_character)
		{
			ReleaseCharacter();
		}
		
		m_character = character;
		m_characterTransform = character.transform;
		m_characterPreParent = m_characterTransform.parent;
		// The character is shown under the icon parent with its local transform reset and z set to
		// 10.
		m_characterTransform.parent = m_iconParent.transform;
		m_character.transform.localPosition = new Vector3(0, 0, 10);
		m_character.transform.localScale = Vector3.one;
		m_character.transform.localRotation = Quaternion.identity;
		m_character.gameObject.SetActive(true);
		m_character.SetBlink(m_blink);
	}
	
	void ReleaseCharacter()
	{
		if (m_character)
		{
			m_character.gameObject.SetActive(false);
			m_characterTransform.parent = m_characterPreParent;
			m_character = null;
		}
	}	

	public void SetFriendParam(Player player, Character character,
	                          int characterId, int characterLevel,int attackLevel,int damage,int hpMax,int capeId)
	{
		m_player = player;
		InitCharacter(character);
		// Damage and HP max are scaled by 0.7 and truncated, e.g. damage 100 becomes 70 and hpMax
		// 1000 becomes 700.
		m_character.SetStatus(global::Character.Status.kPlay);

		//キャラクターのパラメータ設定
		CharInfo info = ResourceManager.Instance.GetCharacterInfo(characterId);		
		CharacterId = characterId;
		SkillType = info.CharacterSkillType;
		SkillChargeTime = info.GetSkillGauge(characterLevel);
		SkillParam = info.GetSkillParam(characterLevel);
		SkillPoint = 0.0f;

		if(GameGlobalManager.Instance.SkillManager.IsCharacterSkillGauge(SkillType))
		{
			m_uiSkillGauge.gameObject.SetActive(true);
			m_uiSkillGauge.SetGaugeType(SkillType, SkillChargeTime);
			m_uiSkillGauge.SetGauge(0.0f);
		}
		else
		{
			SkillPoint = -1.0f;
			m_uiSkillGauge.gameObject.SetActive(false);
		}

		// Magnet is passive and applied at once; SetDie removes it by passing 0.
		if(SkillType == Const.CharacterSkillType.kMagnet)
		{
			GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, true);
			m_player.ApplyFriendMagnetSkill(SkillParam);
		}
		
		//スキルパラメータ
		CharacterLevel = characterLevel;
		AttackLevel = attackLevel;
		Damage = (int)(damage*0.7f);
		HPMax = (int)(hpMax*0.7f);
		HP = HPMax;
		
		// In rush mode the HP bars stay hidden and UpdateHP ignores all HP changes.
		if(PlayerInfo.Instance.RushMode)
		{
			m_uiFriendHP.gameObject.SetActive(false);
			m_uiFriendHPBg.gameObject.SetActive(false);
			m_uiFriendHPBalloon.SetActive(false);
		}
		else
		{
			m_uiFriendHP.gameObject.SetActive(true);
			m_uiFriendHPBg.gameObject.SetActive(true);
			m_uiFriendHPBalloon.SetActive(true);
		}
		
		ResetEffect();
		
		// Clearing every timer keeps a reused friend from inheriting old buffs or stun.
		m_tripleTime = 0.0f;
		m_stunTime = 0.0f;
		m_punchTime = 0.0f;
		m_skillPunchTime = 0.0f;
		ShieldEndTime = 0.0f;
		ShieldBlinkStartTime = 0.0f;

		ShotManager.Instance.SetShot(CharacterId, true,false);
	}

	/// <summary>
	/// Runs regardless of the scene's playing state; only stun stops firing.
	/// </summary>
	void FixedUpdate()
	{
		if (!IsStun)
		{
			FireShot();
		}
	}

	void Update()
	{
		if (GameGlobalManager.Instance.GameScene == null || !GameGlobalManager.Instance.GameScene.IsPlaying)
		{
			return;
		}
		
		if (!m_character)
		{
			return;
		}

		UpdatePosition();

		// Returning here leaves the other timers to be checked on the next frame.
		if (m_uiShieldEffect.activeSelf && Time.time > ShieldEndTime)
		{
			SetCounterShieldOff();
			return;
		}

		if (IsTriple && Time.time > m_tripleTime)
		{
			SetTripleOff();
		}

		if (IsStun && Time.time > m_stunTime)
		{
			SetStunOff();
		}
		
		if (IsPunch && Time.time > m_punchTime)
		{
			SetPunchOff();
		}
		
		// Skill punch has no off method, so it is cleared here.
		if (IsSkillPunch && Time.time > m_skillPunchTime)
		{
			m_skillPunchTime = 0.0f;
		}

		//ゲージ増加
		if(GameGlobalManager.Instance.SkillManager.IsCharacterSkillGauge(SkillType) && SkillChargeTime > 0.0f)
		{
			if(m_uiSkillGauge.IsAutoCharging())
			{
				// Fills 0 to 100 over SkillChargeTime seconds, e.g. charge time 20 and deltaTime
				// 0.02 give 0.1 points per frame.
				float deltaGauge = 100.0f* Time.deltaTime/SkillChargeTime;
				IncreaseSkillPoint(deltaGauge);
			}
		}
	}

	void FireShot()
	{
		Vector3 pos = myTransform.localPosition;
		// Shots spawn 80 units above the friend.
		pos.y += 80;

		if (IsPunch)
		{
			// Punch mode always fires a single shot, even while triple is active.
			ShotManager.Instance.FireShot(pos, CharacterId, CharacterLevel, AttackLevel, Damage, 1, true, true, IsSkillPunch);
		}
		else
		{
			ShotManager.Instance.FireShot(pos, CharacterId, CharacterLevel, AttackLevel, Damage, IsTriple ? 3 : 1, true, false,  IsSkillPunch);
		}
	}

	void UpdatePosition()
	{
		Vector3 pos = m_player.myTransform.position;
		pos.x += kDistanceFromPlayer;

		myTransform.position = pos;
	}

	public void UpdateHP(float deltaHP)
	{
		if(PlayerInfo.Instance.RushMode)		{
			return;
		}
		
		// HP is clamped to the range 0 to HPMax, and the bar is refreshed after each change.
		HP += deltaHP;

		if (HP <= 0)
		{
			HP = 0;
			m_player.PartWithFriend(true);
		}
		else if (HP > HPMax)
		{
			HP = HPMax;
		}
		
		SetFriendHPBar(HP);
	}
	
	void SetFriendHPBar(float hp)
	{
		// At zero the background and balloon are hidden; the fill sprite stays with an empty fill.
		if(hp <= 0)
		{
			m_uiFriendHPBg.gameObject.SetActive(false);
			m_uiFriendHPBalloon.SetActive(false);
		}

		m_uiFriendHP.fillAmount = hp/HPMax;
	}

	/// <summary>
	/// Checks run in order: component enabled, no-damage flag, playing scene, then the shield,
	/// which absorbs a whole hit and ends.
	/// </summary>
	public void CollideEnemy(Enemy enemy)
	{
		if(!enabled)
		{
			return;
		}

		if (m_noHpDamage == true)
		{
			return;
		}
		
		if (GameGlobalManager.Instance.GameScene == null || !GameGlobalManager.Instance.GameScene.IsPlaying)
		{
			return;
		}
		
		if(IsCounterShieldOn())
		{
			SoundManager.Instance.PlaySoundShield();

			SetCounterShieldOff();
			return;
		}

		//当たったときのエフェクト
		if(enemy != null && enemy.Category != Const.EnemyCategory.kMissile)
		{
			EffectInfo info = ResourceManager.Instance.GetEffectInfo("player_damage");
			GameObject go = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);			
			go.transform.localPosition = myTransform.localPosition;
		}

		// Fixed damage of 120, so a 700 HP friend reaches 0 on the sixth hit (700 to 100 after
		// five, then clamped from -20).
		UpdateHP(-120);
	}
	
	public Player GetPlayer()
	{
		return m_player;
	}
	
	public int GetDistanceFromFriend()
	{
		return kDistanceFromPlayer;
	}
	
	/// <summary>
	/// The character is released before the object is deactivated, so the OnDisable that follows
	/// does not destroy it.
	/// </summary>
	public void SetDie()
	{
		if(SkillType == Const.CharacterSkillType.kMagnet)
		{
			m_player.ApplyFriendMagnetSkill(0);
		}
		
		SetFriendHPBar(0);
		GameGlobalManager.Instance.GameScene.ResetFriendIcon();
		ResetEffect();
		
		m_uiSkillGauge.gameObject.SetActive(false);
		m_uiFriendHP.gameObject.SetActive(false);
		m_uiFriendHPBg.gameObject.SetActive(false);
		m_uiFriendHPBalloon.gameObject.SetActive(false);
		
		ReleaseCharacter();
		gameObject.SetActive(false);
	}
	
	public void StartBooster()
	{
		m_uiFeverEffect.SetActive(true);
	}
	
	public void StopBooster()
	{
		m_uiFeverEffect.SetActive(false);
	}
	
	public void SetBlink(bool enable)
	{
		m_blink = enable;
		
		if (m_character != null)
		{
			m_character.SetBlink(enable);
		}
		
		SetNoHpDamage(enable);
	}

	public void SetNoHpDamage(bool noHpDamage)
	{
		m_noHpDamage = noHpDamage;
	}
	
	//ゲージリチャージ
	public void IncreaseSkillPoint(float delta)
	{
		// Nothing is added while the gauge disallows charging. At 100 an auto-charging gauge fires
		// the skill and restarts at 0, dropping the overflow; otherwise the value is held at 100,
		// e.g. 95 + 17 becomes 0 or 100.
		if(m_uiSkillGauge.IsEnableCharge())
		{
			SkillPoint += delta;
			
			//ゲージMAX
			if(SkillPoint >= 100.0f)
			{
				//オートチャージだったら発動してゼロから始める
				if(m_uiSkillGauge.IsAutoCharging())
				{
					GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, true);
					SkillPoint = 0;
				}
				else
				{
					SkillPoint = 100.0f;
				}
			}
			
			m_uiSkillGauge.SetGauge(SkillPoint);
		}
	}

	public void SetTripleOn(float time)
	{
		// The gauge drains over the same time the buff lasts.
		m_tripleTime = Time.time + time;
		SetSkillGaugeSpendTime(time);
	}

	public void SetTripleOff()
	{
		m_tripleTime = 0.0f;
	}

	public void SetSkillPunchOn(float time)
	{
		m_skillPunchTime = Time.time + time;
		SetSkillGaugeSpendTime(time);
	}

	public void SetStunOn(float time)
	{
		m_stunTime = Time.time + time;
	}
	
	public void SetStunOff()
	{
		// The punch flag is kept, so unstunning during punch stays in punch shot mode.
		ShotManager.Instance.SetShot(CharacterId, true, IsPunch);
		m_stunTime = 0.0f;
	}

	public void SetPunchOn(float time)
	{
		// The shot mode switches only on entering punch; repeated calls replace the end time and
		// may shorten it.
		if (!IsPunch)
		{
			ShotManager.Instance.SetShot(CharacterId, true, true);
		}
		m_punchTime = Time.time + time;
	}

	public void SetPunchOff()
	{
		ShotManager.Instance.SetShot(CharacterId, true, false);
		m_punchTime = 0.0f;
	}

	public void SetCounterShield(float time)
	{
		// When the object is inactive the call does nothing, so the player gets no shield either.
		if(!gameObject.activeSelf)
		{
			return;
		}
		
		SetCounterShieldOn(time);
		SetSkillGaugeSpendTime(time);
		m_player.SetCounterShieldOn(time);
	}
	
	public void SetCounterShieldOn(float duration)
	{
		m_uiShieldEffect.SetActive(true);
		m_uiShieldFinEffect.SetActive(false);
		ShieldBlinkStartTime = Time.time;
		
		// The end time is only extended, so a shorter shield never cuts a longer one.
		if (ShieldEndTime < Time.time + duration)
		{
			ShieldEndTime = Time.time + duration;
		}
	}

	public void SetCounterShieldOff()
	{
		// ShieldEndTime is left as is; shield state lives in the effect's active flag, which
		// IsCounterShieldOn and Update read.
		m_uiShieldEffect.SetActive(false);
		m_uiShieldFinEffect.SetActive(true);
		m_uiSkillGauge.SetGaugeCharge();
	}
	
	public bool IsCounterShieldOn()
	{
		return m_uiShieldEffect.activeSelf;
	}

	public void EatSpecialItem(Const.GameItemCategory category)
	{
		//コーラ
		if(category == Const.GameItemCategory.kCoke && SkillType == Const.CharacterSkillType.kCokeMania)
		{
			// Cola gives a kCokeMania friend 17 points, so six pickups fill an empty gauge.
			float delta = 17.0f;
			IncreaseSkillPoint(delta);
		}

		if(category == Const.GameItemCategory.kLiquid && SkillType == Const.CharacterSkillType.kAlchemy && m_uiSkillGauge.IsEnableCharge())
		{
			// The coroutine is started by name, so the string must match the TryAlchemy method.
			StartCoroutine("TryAlchemy");
		}
	}

	/// <summary>
	/// 星を食べた
	/// </summary>
	public void EatBigStar()
	{

	}

	/// <summary>
	/// 宝石 : シールドゲージ 増量済み
	/// </summary>
	public void EatGem()
	{
		//シールドスキル
		if (SkillType == Const.CharacterSkillType.kShield)
		{
			IncreaseSkillPoint(10.0f);
		}

		//どくちん
		if (SkillType == Const.CharacterSkillType.kAlchemy)
		{
			// The gem gives 100 divided by the charge time, e.g. a charge time of 20 gives 5
			// points; the shield skill gets a fixed 10.
			float delta = 100.0f / this.SkillChargeTime;
			IncreaseSkillPoint(delta);
		}

	}

	IEnumerator TryAlchemy()
	{
		// After the 2.2 second wait, whatever SkillPoint then holds is truncated into a success
		// chance, e.g. 63.8 becomes 63, and the gauge is reset to 0.
		SetSkillGaugeSpendTime(2.2f);
		GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, true);

		SoundManager.Instance.PlaySoundAlchemy();
		
		EffectInfo info = ResourceManager.Instance.GetEffectInfo("player_skill_alchemy");
		GameObject go = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);
		
		EffectPlayerSkill effect = go.GetComponent<EffectPlayerSkill>();
		if(effect)
		{
			effect.Init(true);
		}

		yield return new WaitForSeconds(2.2f);
		
		int successProb = (int)(SkillPoint);
		SkillPoint = 0;
		m_player.ProgressAlchemy(successProb, myTransform.position);
	}
	
	/// <summary>
	/// 終了までにゲージを消費する
	/// </summary>
	public void SetSkillGaugeSpendTime(float time)
	{
		m_uiSkillGauge.SpendInTime(time);
	}

	public void ResetSkillGauge()
	{
		m_uiSkillGauge.SetGauge(0);
	}
	
	/// <summary>
	/// Called on setup and on death so no effect stays visible from an earlier state.
	/// </summary>
	private void ResetEffect()
	{
		m_uiFeverEffect.SetActive(false);
		m_uiMagnetEffect.SetActive(false);
		m_uiShieldEffect.SetActive(false);
		m_uiShieldFinEffect.SetActive(false);
		m_uiHPWarningEffect.SetActive(false);
	}
	
	public void SetHPWarning(bool enable)
	{
		m_uiHPWarningEffect.SetActive(enable);
	}
}
