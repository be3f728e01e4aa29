/*
 * Runs the player's side of a play session: HP, magnet ranges, shield, blink immunity and timed
 * shot modes, with many of these mirrored onto an attached Friend. OnEnable resets per-round state
 * from PlayerInfo, and SetCharacter then builds the character and applies HP and magnet bonuses on
 * top of those values. Update calls UpdateGame only while a GameScene is playing; it expires timed
 * effects by comparing Time.time with stored end times, drains HP and charges the skill gauge,
 * while FixedUpdate fires shots unless stunned or dead. Enemy and item hits arrive through
 * CollideEnemy and CollideItem. UpdateHP clamps HP and calls SetDie at zero, where revive boosts
 * or abilities can intercept death. Damage immunity is reference-counted through SetNoHpDamage so
 * that blink and booster can overlap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤーのクラスです
/// </summary>
public class Player : MonoBehaviour
{
	public GameObject 				m_iconParent;		//!< キャラクターアイコンの親オブジェクト
	
	/// <summary>
	/// Created by SetCharacter and destroyed by OnDisable, so after a disable/enable cycle
	/// SetCharacter has to run again before anything touches the character.
	/// </summary>
	Character						m_character;		//!< キャラクター制御
	float							m_hp;				//!< HP
	float							m_hpMax;			//!< 最大HP
	float							m_hpBase;			//!< ベースHP
	
	public CircleCollider2D			m_magnetRange;		//!< アイテムの吸引範囲
	bool							m_eatMagnetItem;	//!< 吸引アイテムを食べているか
	float							m_eatMagnetEndTime;	//!< 吸引アイテムの効果時間
	public CircleCollider2D			m_goldMagnet;		//!< ゴールド吸引範囲
	
	/// <summary>
	/// Number of outstanding SetNoHpDamage(true) calls; NoHpDamage is cleared only when this count
	/// falls back to zero.
	/// </summary>
	int								m_noHpDamageCount;	//!< HP減少をさせない設定を行った数
	bool							m_noHpConsumption;	//!< HP減少をさせない
	
	bool							m_blink;			//!< 点滅が有効か
	float							m_blinkEndTime;		//!< 点滅の終了時刻
	
	Friend							m_friend;			//!< フレンド	
	
	public GameObject				m_uiFeverEffect;							//!< フィーバー
	public GameObject				m_uiMagnetEffect;							//!< マグネット
	public GameObject				m_uiShieldEffect;							//!< シールド
	public GameObject				m_uiShieldFinEffect;						//!< シールド(終了)
	public GameObject				m_uiHPWarningEffect;						//!< HP少ない
	public EffectRevive				m_uiReviveEffect;							//!< 復活エフェクト
	public GameObject				m_uiReviveEndEffect;						//!< 復活エフェクト(終了)
	
	/// <summary>
	/// These four hold absolute Time.time moments at which each mode ends, not durations; 0 means
	/// the mode is off.
	/// </summary>
	float							m_tripleTime;		//!< トリプルショットの持続時間
	float							m_stunTime;			//!< 気絶している時間
	float							m_punchTime;		//!< パンチショットの持続時間
	float							m_skillPunchTime;	//!< パンチショット(スキル)の持続時間
	
	/// <summary>
	/// Values above 0 replace the character level passed to FireShot; the default of -1 leaves the
	/// real level in use.
	/// </summary>
	public int						m_testShotLevel = -1;	//!< ショットのテスト用レベル
	
	public SkillGauge				m_uiSkillGauge;			//!< スキルゲージ
	
	/// <summary>
	/// The values wrapped in Sec types are read and written only through their Data members, via
	/// the private properties below.
	/// </summary>
	SecInt							m_characterId			= new SecInt(1);		//!< キャラクターID
	SecInt							m_skillType				= new SecInt(0);		//!< スキルタイプ
	SecFloat						m_skillPoint			= new SecFloat();		//!< スキルポイント
	SecFloat						m_skillChargeTime		= new SecFloat();		//!< スキルチャージ時間
	SecFloat						m_skillParam			= new SecFloat();		//!< スキルパラメータ
	SecInt							m_magnetRangeDefault	= new SecInt();			//!< デフォルトのマグネット範囲
	SecInt							m_magnetRangeByItem		= new SecInt();			//!< アイテム使用時のマグネット範囲
	SecInt							m_magnetRangeByFriend	= new SecInt();			//!< フレンド発動時のマグネット範囲
	SecInt							m_goldMagnetRange		= new SecInt();			//!< ゴールドマグネット範囲
	SecBool							m_noHpDamage			= new SecBool();		//!< HPダメージを受けない
	SecFloat						m_shieldEndTime			= new SecFloat();		//!< シールドの終了時刻
	SecFloat						m_shieldBlinkStartTime	= new SecFloat();		//!< シールドの点滅開始時刻
	
	bool							m_booster;			//!< ブースト中
	/// <summary>
	/// Multiplies the time-based HP drain in ConsumeHP; Init and OnEnable reset it to 1.
	/// </summary>
	float							m_hpConsumptionMultiple = 1.0f;		//!< HP消費率
	
	SecFloat						m_lastMoveTime			= new SecFloat();		//!< 最後に移動したタイミング
	
	public Transform				myTransform;
	
	const float 					kMagnetItemDuration = 6.0f;		//!< 吸引アイテムの効果時間
	const float						kBlinkTime = 2.5f;				//!< 無敵時間
	const float						kShieldTime = 8.0f;				//!< シールドの時間
	const float						kShieldBlinkTime = 2.5f;		//!< シールドで点滅している時間
	
	/// <summary>
	/// キャラクター
	/// </summary>
	public Character Character
	{
		get { return m_character; }
	}
	
	/// <summary>
	/// HP
	/// </summary>
	public float HP
	{
		get { return m_hp; }
		set { m_hp = value; }
	}
	
	/// <summary>
	/// ベースHP
	/// </summary>
	public float HPBase
	{
		get { return m_hpBase; }
		set { m_hpBase = value; }
	}
		
	/// <summary>
	/// 最大HP
	/// </summary>
	public float HPMax
	{
		get { return m_hpMax; }
		set { m_hpMax = value; }
	}
	
	/// <summary>
	/// HPが無くなったかを取得
	/// </summary>
	public bool IsDie
	{
		// An exact comparison with 0 works because UpdateHP clamps any result at or below 0 to
		// exactly 0; a value written through the HP setter skips that clamp.
		get { return m_hp == 0;}
	}
	
	/// <summary>
	/// プレイヤーのキャラクターID
	/// </summary>
	int CharacterId
	{
		get { return m_characterId.Data; }
		set { m_characterId.Data = value; }
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// スキルのタイプ
	/// </summary>
	Const.CharacterSkillType SkillType
	{
		// Stored as an int inside m_skillType and cast back to the enum on every read.
		get { return (Const.CharacterSkillType)m_skillType.Data; }
		set { m_skillType.Data = (int)value; }
	}

	/// <summary>
	/// スキルポイント
	/// </summary>
	float SkillPoint
	{
		get { return m_skillPoint.Data; }
		set { m_skillPoint.Data = value; }
	}

	/// <summary>
	/// スキル発動のチャージ時間
	/// </summary>
	float SkillChargeTime
	{
		get { return m_skillChargeTime.Data; }
		set { m_skillChargeTime.Data = value; }
	}

	/// <summary>
	/// スキルのパラメータ(使用の閾値)
	/// </summary>
	float SkillParam
	{
		get { return m_skillParam.Data; }
		set { m_skillParam.Data = value; }
	}
	
	/// <summary>
	/// 吸引アイテムを取得しているか
	/// </summary>
	bool EatMagnetItem
	{
		get { return m_eatMagnetItem; }
		set { m_eatMagnetItem = value; }
	}

	/// <summary>
	/// 吸引アイテムの効果終了時間
	/// </summary>
	float EatMagnetEndTime
	{
		get { return m_eatMagnetEndTime; }
		set { m_eatMagnetEndTime = value; }
	}
	
	/// <summary>
	/// キャラクタースキルのマグネット範囲
	/// </summary>
	int MagnetRangeDefault
	{
		get { return m_magnetRangeDefault.Data; }
		set { m_magnetRangeDefault.Data = value; }
	}
	
	/// <summary>
	/// 吸引アイテム取得時のマグネット範囲
	/// </summary>
	int MagnetRangeByItem
	{
		get { return m_magnetRangeByItem.Data; }
		set { m_magnetRangeByItem.Data = value; }
	}
	
	/// <summary>
	/// フレンド発動時の吸引範囲
	/// </summary>
	int MagnetRangeByFriend
	{
		get { return m_magnetRangeByFriend.Data; }
		set { m_magnetRangeByFriend.Data = value; }
	}
	
	/// <summary>
	/// ゴールドマグネットの範囲
	/// </summary>
	int GoldMagnetRange
	{
		get { return m_goldMagnetRange.Data; }
		set { m_goldMagnetRange.Data = value; }
	}
	
	/// <summary>
	/// HP減少をさせない設定か
	/// </summary>
	public bool NoHpDamage
	{
		get { return m_noHpDamage.Data; }
		set { m_noHpDamage.Data = value; }
	}
	
	/// <summary>
	/// HP減少をさせない件数
	/// </summary>
	int NoHpDamageCount
	{
		get { return m_noHpDamageCount; }
		set { m_noHpDamageCount = value; }
	}
	
	/// <summary>
	/// HP減少をさせない設定か
	/// </summary>
	bool NoHpConsumption
	{
		get { return m_noHpConsumption; }
		set { m_noHpConsumption = value; }
	}
	
	/// <summary>
	/// ダメージを受けた際に点滅する割合
	/// </summary>
	bool EnableBlink
	{
		get { return m_blink; }
		set { m_blink = value; }
	}
	
	/// <summary>
	/// 点滅の終了時刻
	/// </summary>
	float BlinkEndTime
	{
		get { return m_blinkEndTime; }
		set { m_blinkEndTime = value; }
	}
	
	/// <summary>
	/// シールドの終了時刻
	/// </summary>
	float ShieldEndTime
	{
		get { return m_shieldEndTime.Data; }
		set { m_shieldEndTime.Data = value; }
	}
	
	/// <summary>
	/// シールドの点滅時刻
	/// </summary>
	float ShieldBlinkStartTime
	{
		get { return m_shieldBlinkStartTime.Data; }
		set { m_shieldBlinkStartTime.Data = value; }
	}

	/// <summary>
	/// HP消費倍率
	/// </summary>
	public float HpConsumptionMultiple
	{
		get { return m_hpConsumptionMultiple; }
		set { m_hpConsumptionMultiple = value; }
	}
	
	/// <summary>
	/// トリプルショット中か
	/// </summary>
	bool IsTriple
	{
		// True from SetTripleOn until UpdateGame sees Time.time pass the stored end time and calls
		// SetTripleOff.
		get { return m_tripleTime > 0; }
	}
	
	/// <summary>
	/// スタン中か
	/// </summary>
	bool IsStun
	{
		get { return m_stunTime > 0; }
	}
	
	/// <summary>
	/// パンチショット中か
	/// </summary>
	bool IsPunch
	{
		get { return m_punchTime > 0; }
	}

	/// <summary>
	/// スキル使用中にパンチショット中か
	/// </summary>
	bool IsSkillPunch
	{
		get { return m_skillPunchTime > 0; }
	}

	/// <summary>
	/// 直前の移動時刻
	/// </summary>
	float LastMoveTime
	{
		get { return m_lastMoveTime.Data; }
		set { m_lastMoveTime.Data = value; }
	}
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		myTransform = transform;
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start()
	{
	    //init position
	    Vector3 position = transform.localPosition;
	    // Only z is forced, once at start; x and y keep their scene values.
	    position.z = -600.0f;
	    transform.localPosition = position;
	}
	/// <summary>
	/// リザルト前等のポジション初期化処理
	/// </summary>
	public void Init()
	{
		// Re-enabling the component makes Unity call OnEnable if it was disabled, which resets HP,
		// magnet ranges, timers and effects.
		enabled = true;

		// Disables the Friend component that sits on this same GameObject.
		Friend friend = GetComponent<Friend>();
		friend.enabled = false;

		HpConsumptionMultiple = 1.0f;

		SkillType = PlayerInfo.Instance.SkillType;
	}

	/// <summary>
	/// キャラクターを設定
	/// </summary>
	/// <param name='characterId'>
	/// キャラクターID
	/// </param>
	/// <param name='capeId'>
	/// ケープID
	/// </param>
	public void SetCharacter(int characterId, int capeId)
	{
		// Removes any previous character first, so repeated calls do not leave an extra icon under
		// m_iconParent.
		if (m_character)
		{
			NGUITools.Destroy(m_character.gameObject);
			m_character = null;
		}

		CharacterId = characterId;
		m_character = Character.CreateCharacter(m_iconParent, characterId, capeId);
		m_character.transform.localPosition = new Vector3(0, 0, 10);
		m_character.SetStatus(Character.Status.kPlay);	

		
		m_friend = null;
		// HPBase takes HPMax before the boost is added, so it excludes the +80 HP boost but
		// includes the ability bonus. Example: HPMax 300 from OnEnable, with the boost it becomes
		// 380 and HPBase 300; an ability param of 50 then gives 430 and 350. Each call adds these
		// bonuses to the current HPMax.
		HPBase = HPMax;
		//ブースト
		if(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kHPUp)){
			HPMax += 80.0f;
		}
        //衣装効果
		float param = 0;
		bool isFriend = false;
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kHPUp, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			HPMax += param;
			HPBase += param;
		}
		// Refills HP to the boosted maximum.
		HP = HPMax;

		// The magnet character skill is applied immediately at setup instead of waiting for a
		// gauge charge.
		if (SkillType == Const.CharacterSkillType.kMagnet)
		{
			GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, false);
		}

		//衣装効果
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kMagnet, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// Adds the ability range on top of MagnetRangeDefault, which OnEnable has already set
			// to 60 or 400.
			ApplyMagnetSkill(param);
		}
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kGoldMagnet, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// The int copy is what RefreshMagnetRange later restores; the collider takes the float
			// param directly here.
			GoldMagnetRange = (int)param;
			m_goldMagnet.radius = param;
		}

		// Starts in normal (non-punch) shot mode for this character.
		ShotManager.Instance.SetShot(CharacterId, false, false);
	}

	/// <summary>
	/// ゲーム開始時の設定を行った時にコールされます
	/// </summary>
	void OnEnable()
	{
		transform.localRotation = Quaternion.identity;

		// SetCharacter builds its HP bonuses on these values, so it has to run after this method.
		HPMax = PlayerInfo.Instance.HP;
		HP = HPMax;

		// 60 is the normal radius; simulated play and the magnet boost raise it to 400, which is
		// also the cap enforced in RefreshMagnetRange.
		MagnetRangeDefault = 60;
		if (GameGlobalManager.Instance.SimulatePlay)
		{			// 画面外の吸引もシミュレート
			MagnetRangeDefault = 400;
		}
		if(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kMagnet)){
			MagnetRangeDefault = 400;
		}
	
		MagnetRangeByItem = 0;
		MagnetRangeByFriend = 0;
		RefreshMagnetRange();
		
		NoHpDamage = false;
		NoHpDamageCount = 0;
		NoHpConsumption = false;
		
		EnableBlink = false;
		BlinkEndTime = 0;
		
		LastMoveTime = Time.time;

		// SetCounterShieldOff turns on the shield-finish effect; ResetEffect at the end of this
		// method hides it again, so that call has to stay last.
		SetCounterShieldOff();
		SetPunchOff();
		// SkillType must be set before the gauge check below, which depends on it.
		SkillType = PlayerInfo.Instance.SkillType;
		SkillChargeTime = PlayerInfo.Instance.SkillChargingTime;
		SkillParam = PlayerInfo.Instance.SkillParam;
		SkillPoint = 0;

		if (GameGlobalManager.Instance.GameScene)
		{
			if (GameGlobalManager.Instance.SkillManager.IsCharacterSkillGauge(SkillType))
			{
				m_uiSkillGauge.gameObject.SetActive(true);
				m_uiSkillGauge.SetGaugeType((Const.CharacterSkillType)SkillType, SkillChargeTime);	// ゲージ設定
				m_uiSkillGauge.SetGauge(0);
				// チャージ短縮
				if (SkillChargeTime > 0){
					float param = 0;
					bool isFriend = false;
					if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kSkillGaugeBoost, out param, out isFriend)) {
						SkillChargeTime -= param;
					}
				}
			}
			else
			{
				m_uiSkillGauge.gameObject.SetActive(false);
			}
		}
		else
		{
			m_uiSkillGauge.gameObject.SetActive(false);
		}

		// Clears the triple, stun and punch end times so no mode carries over into the new round.
		m_tripleTime = 0;
		m_stunTime = 0;
		m_punchTime = 0;
		
		m_booster = false;
		// 一旦エフェクト解除
		ResetEffect();
	}
	
	/// <summary>
	/// エフェクトリセット
	/// </summary>
	void ResetEffect()
	{
		// Hides all seven UI effects. Because IsCounterShieldOn reads the shield effect's active
		// state, this also ends any shield.
		m_uiFeverEffect.SetActive(false);
		m_uiMagnetEffect.SetActive(false);
		m_uiShieldEffect.SetActive(false);
		m_uiShieldFinEffect.SetActive(false);
		m_uiHPWarningEffect.SetActive(false);
		m_uiReviveEffect.gameObject.SetActive(false);
		m_uiReviveEndEffect.SetActive(false);
	}

	/// <summary>
	/// ゲーム非アクティブになった時に呼ばれます
	/// </summary>
	void OnDisable()
	{
		// Pairs with SetCharacter: the character object exists only while this component is
		// enabled.
		if (m_character)
		{
			Destroy(m_character.gameObject);
			m_character = null;
		}
	}

	/// <summary>
	/// Update処理
	/// </summary>
	void Update()
	{
		// Nothing in UpdateGame runs without a playing GameScene. FixedUpdate has no such check
		// and keeps firing.
		if (GameGlobalManager.Instance.GameScene == null || !GameGlobalManager.Instance.GameScene.IsPlaying)
		{
			return;
		}
		
		UpdateGame();
	}

	/// <summary>
	/// FixedUpdate処理
	/// </summary>
	void FixedUpdate()
	{
		// Shots use the physics step, so the fire rate follows the fixed timestep rather than the
		// frame rate.
		if(!IsStun && !IsDie){
			FireShot();
		}
	}

	/// <summary>
	/// ゲーム中の更新処理
	/// </summary>
	void UpdateGame()
	{
		if (EatMagnetItem)
		{
			// Passing 0 to ApplyMagnetItem means "clear"; it removes the item's 180 range and
			// hides the magnet effect.
			if (Time.time > EatMagnetEndTime)
			{
				ApplyMagnetItem(0);
			}
		}
		
		ConsumeHP();
		
		if (EnableBlink && m_character)
		{
			if (Time.time > BlinkEndTime)
			{
				SetBlinkDisable();
			}
		}
		
		// When the shield expires this frame, the early return skips the triple, stun and punch
		// checks and gauge charging until the next frame.
		if (m_uiShieldEffect.activeSelf)
		{
			if (Time.time > ShieldEndTime)
			{
				SetCounterShieldOff();
				return;
			}
		}
		
		if (IsTriple)
		{
			if(Time.time > m_tripleTime){
				SetTripleOff();
			}
		}
		
		if (IsStun)
		{
			if(Time.time > m_stunTime){
				SetStunOff();
			}
		}
		
		if (IsPunch)
		{
			if(Time.time > m_punchTime){
				SetPunchOff();
			}
		}

		if (IsSkillPunch)
		{
			if (Time.time > m_skillPunchTime)
			{
				// Skill punch only clears its end time; unlike SetPunchOff, it does not reset the
				// shot mode.
				m_skillPunchTime = 0;
			}
		}

		// チャージ
		if (GameGlobalManager.Instance.SkillManager.IsCharacterSkillGauge(SkillType))
		{
			if (SkillChargeTime > 0)
			{
				if (m_uiSkillGauge.IsAutoCharging())
				{
					// Fills 100 points over SkillChargeTime seconds. Example: a 20 s charge at 60
					// fps adds 100 × 0.0167 / 20 ≈ 0.083 per frame, so the gauge fills in 20 s, or
					// in 2 s under simulated play.
					float delta = 100 * Time.deltaTime / SkillChargeTime;
					if (GameGlobalManager.Instance.SimulatePlay)
					{
						delta *= 10;	// シミュレートプレイ中は10倍速でチャージする
					}
					IncreaseSkillPoint(delta);
				}
			}
		}
	}

	/// <summary>
	/// スキルポイント増加
	/// </summary>
	/// <param name='delta'>
	/// スキルポイント増加量
	/// </param>
	void IncreaseSkillPoint(float delta)
	{
		if (IsDie)
		{
			return;
		}

		// Points are ignored while the gauge refuses charging.
		if (m_uiSkillGauge.IsEnableCharge())
		{
			SkillPoint += delta;
			// Anything past 100 is discarded. Example: 95 + 17 = 112 either fires the skill and
			// drops to 0 (auto charging) or is held at 100 until the skill is used.
			if (SkillPoint >= 100)
			{
				if (m_uiSkillGauge.IsAutoCharging())
				{
					GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, false);
					SkillPoint = 0;
				}
				else {
					SkillPoint = 100;
				}
			}
			m_uiSkillGauge.SetGauge(SkillPoint);
		}
	}

	/// <summary>
	/// 敵に衝突
	/// </summary>
	public void CollideEnemy(Enemy enemy)
	{
		// The guards run in order: disabled component, no scene, not playing, dead, immune (blink
		// or booster) and simulated play each ignore the hit entirely.
		if (!enabled)
		{
			return;
		}
		if (GameGlobalManager.Instance.GameScene == null)
		{
			return;
		}
		if (!GameGlobalManager.Instance.GameScene.IsPlaying)
		{
			return;
		}
		if (IsDie)
		{
			return;
		}

		if (NoHpDamage)
		{
			return;
		}
		if (GameGlobalManager.Instance.SimulatePlay)
		{
			return;
		}
		
		// バリア
		float param = 0;
		bool isFriend = false;
		// The one-time barrier ability absorbs the whole hit before the shield is checked, so an
		// active shield is left intact; clearing the slot makes it single-use.
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kProtectBooster, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// 使用済み設定
			PlayerInfo.Instance.SetAbilitySlot(Const.AbilitySkillType.kProtectBooster, 0, false, false);
			return;
		}

		// シールド抜刀スキル
		if (IsCounterShieldOn())
		{
			SoundManager.Instance.PlaySoundShield();
			SetCounterShieldOff();
			return;
		}
		// 透明化
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kTransparent, out param, out isFriend)) {
			// Random.Range with ints returns 0..99, so a param of 30 succeeds on 30 of 100 values.
			// Success grants blink immunity with no damage.
			if ((int)param > Random.Range(0, 100)) {
				if (isFriend && GameGlobalManager.Instance.Pet) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				GameGlobalManager.Instance.SoundManager.PlaySoundSkill();
				SetBlink(kBlinkTime);
				return;
			}
		}

		// ダメージ量の決定
		GameGlobalManager.Instance.SoundManager.PlaySoundDamaged();

		if(enemy != null){
			if (enemy.Category == Const.EnemyCategory.kMissile)
			{
				EffectInfo info = ResourceManager.Instance.GetEffectInfo("player_damage_missile");
				GameObject go = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);
				go.transform.localPosition = transform.localPosition;
			}
			else
			{
				EffectInfo info = ResourceManager.Instance.GetEffectInfo("player_damage");
				GameObject go = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);
				go.transform.localPosition = transform.localPosition;
			}
		}
		
		// Base damage is 120; a missile deals 480 and is destroyed by the collision.
		float damage = 120;
		if (enemy != null && enemy.Category == Const.EnemyCategory.kMissile)
		{
			damage = 480;
			enemy.SetDie(true);
			GameGlobalManager.Instance.GameScene.ShowMissileDamageEffect();
			GameGlobalManager.Instance.GameScene.SetCameraTweenAtExplode();
		}
		else {
			GameGlobalManager.Instance.GameScene.ShowDamageEffect();
			GameGlobalManager.Instance.GameScene.SetCameraTweenAtDamaged();
		}
		// ブーストチェック
		if(PlayerInfo.Instance.IsBoost(Const.BoostItemType.kShockProof)){
			// Reductions apply in order. Example with a missile: 480 halved by the shock-proof
			// boost gives 240, then a 25 percent decrease ability gives 240 − 60 = 180.
			damage /= 2;
		}
		//衣装効果
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kDecreaseDamage, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			damage -= damage * param / 100;
		}
		
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kSpeedUp2, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// Any damaging hit sets SpeedMultiple2 to 0 on the scene when this ability is present.
			GameGlobalManager.Instance.GameScene.SpeedMultiple2 = 0;
		}
		
		// Blink after a hit gives kBlinkTime (2.5 s) of immunity through the SetNoHpDamage count.
		SetBlink(kBlinkTime);
		// The damage is passed negated, the same sign convention ConsumeHP uses with MinusHP.
		GameGlobalManager.Instance.GameScene.MinusHP(-damage);
		
		// The slow-down and tired status apply only if the player is still alive after the HP
		// change.
		if (!IsDie)
		{
			GameGlobalManager.Instance.GameScene.StartCoroutine("SetTemporarySpeedDown");
			this.Character.SetStatus(Character.Status.kPlayTired);
			if (m_friend && m_friend.Character)
			{
				m_friend.Character.SetStatus(Character.Status.kPlayTired);
			}
		}

		// 被ダメージ量をログに記録しておく
		GameGlobalManager.Instance.GameScene.LogCrash += (int)damage;
	}
	
	/// <summary>
	/// アイテムに衝突
	/// </summary>
	public void CollideItem(Item item)
	{
		if (!enabled)
		{
			return;
		}
		if (GameGlobalManager.Instance.GameScene == null)
		{
			return;
		}
		if (!GameGlobalManager.Instance.GameScene.IsPlaying)
		{
			return;
		}
		if (IsDie)
		{
			return;
		}
		
		// The item applies its effect before it is returned to the pool.
		item.Affect(this);
		ObjectPoolManager.Instance.ReturnPoolObject(item.gameObject);

		List<EffectInfo> infos = ResourceManager.Instance.GetEffectInfo(Const.EffectCategory.kPlayerEatItem);
		string itemCategoryName = GetItemCategoryName(item.Category);
		// Spawns at most one pickup effect: the first entry whose Param matches the item's
		// category name.
		for (int i = 0; i < infos.Count; ++i)
		{
			if (EffectEatItem.IsCollect(infos[i].Param, itemCategoryName))
			{
				ObjectPoolManager.Instance.GetPoolObject(infos[i].ObjectName, false);
				break;
			}
		}
	}

	/// <summary>
	/// アイテムカテゴリ名を取得
	/// </summary>
	/// <returns>
	/// カテゴリ名
	/// </returns>
	/// <param name='category'>
	/// アイテムカテゴリ
	/// </param>
	string GetItemCategoryName(Const.GameItemCategory category)
	{
		// Indexes the name array by the enum's integer value, so each category needs a matching
		// entry at that position.
		return Const.GameItemCategoryName[(int)category];
	}
	
	/// <summary>
	/// ショット発射
	/// </summary>
	void FireShot()
	{
		Vector3 position = transform.localPosition;
		// Shots spawn 80 units above the player.
		position.y += 80;
		
		int charaLevel = PlayerInfo.Instance.CharacterLevel;
		int attackLevel = PlayerInfo.Instance.AttackLevel;
		if (m_testShotLevel > 0)
		{
			charaLevel = m_testShotLevel;
		}
		// 今の攻撃力を計算する
		int damage = PlayerInfo.Instance.Damage;
		// Punch mode always fires a single shot, so triple shot has no effect while punching.
		if (IsPunch)
		{
			ShotManager.Instance.FireShot(position, CharacterId, charaLevel, attackLevel, damage, 1, false, true, IsSkillPunch);
		}
		else
		{
			ShotManager.Instance.FireShot(position, CharacterId, charaLevel, attackLevel, damage, IsTriple ? 3 : 1, false, false, IsSkillPunch);
		}
	}
	
	/// <summary>
	/// HP 更新
	/// </summary>
	/// <param name='deltaHP'>
	/// 変動値
	/// </param>
	public void UpdateHP(float deltaHP)
	{
		m_hp += deltaHP;
		
		// HP is kept in [0, m_hpMax]; reaching or passing 0 triggers SetDie, which may revive
		// instead of ending the run.
		if (m_hp <= 0)
		{
			m_hp = 0;
			SetDie();
		}
		else if (m_hp > m_hpMax)
		{
			m_hp = m_hpMax;
		}

		GameScene gameScene = GameGlobalManager.Instance.GameScene;
		gameScene.SetHPBar(m_hp);
	}
	
	/// <summary>
	/// 時間経過によるHP消費量計算
	/// </summary>
	void ConsumeHP()
	{
		if (NoHpConsumption)
		{
			return;
		}
		
		// ゲージ上昇速度 1以外は、スキルによる変化
		float speedMultiple = GameGlobalManager.Instance.GameScene.GetHPConsumeSpeed();

		// ゲージ基本上昇値
		float baseValue = 9;
		
		// 100 / 1秒で消滅するために、それ以下のフレームレートは考慮
		float value = baseValue * speedMultiple * Time.deltaTime;
		// Drain is 9 × speed × deltaTime × multiplier. Example: speed 1 and multiplier 1 drain 9
		// HP per second, so 300 HP lasts about 33 s without pickups.
		value *= HpConsumptionMultiple;
		
		// A friend is drained by the same amount as the player.
		if (HasFriend())
		{
			// HP減少させない設定でも友達は減らす
			m_friend.UpdateHP(-value);
		}

		// 自信のHP減少
		GameGlobalManager.Instance.GameScene.MinusHP(-value);
	}

	/// <summary>
	/// 死亡
	/// </summary>
	void SetDie()
	{
		GameGlobalManager.Instance.SoundManager.PlaySoundCry();
		// The friend is always lost on death, even when a revive follows.
		PartWithFriend(true);
		
		// 復活
		float param = 0;
		bool isFriend = false;
		// The revive boost takes priority over the revive ability and is spent on use. It restores
		// 200 HP plus any ReviveHPUp bonus.
		if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kRevive)) {
			PlayerInfo.Instance.SetBoost(Const.BoostItemType.kRevive, false);
			float hp = 200;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kReviveHPUp, out param, out isFriend)) {
				if (isFriend && GameGlobalManager.Instance.Pet) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				hp += param;
			}
			GameGlobalManager.Instance.GameScene.SetRevive(hp);
			return;
		}
		// The revive ability restores its own param as HP, plus any ReviveHPUp bonus, and clears
		// its slot so it works once.
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kRevive, out param, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			// 使用済み設定
			PlayerInfo.Instance.SetAbilitySlot(Const.AbilitySkillType.kRevive, 0, false, false);
			float hp = param;
			// 復活HPの追加分
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kReviveHPUp, out param, out isFriend)) {
				if (isFriend && GameGlobalManager.Instance.Pet) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				hp += param;
			}
			GameGlobalManager.Instance.GameScene.SetRevive(hp);
			return;
		}
		
		// Reached only when no revive applies: the death status is set, effects and gauge are
		// hidden, and the scene is told.
		m_character.SetStatus(Character.Status.kPlayDie);
		SetEffectDisable();
		m_uiSkillGauge.gameObject.SetActive(false);
		GameGlobalManager.Instance.GameScene.PlayerDead();
	}
	
	/// <summary>
	/// エフェクトを無効にする
	/// </summary>
	public void SetEffectDisable()
	{
		// 一旦エフェクト解除
		ResetEffect();
	}
	
	/// <summary>
	/// エフェクト有効
	/// </summary>
	public void SetEffectEnable()
	{
		// Only the skill gauge is brought back; the effects hidden by SetEffectDisable stay off
		// until something turns them on again.
		if (GameGlobalManager.Instance.SkillManager.IsCharacterSkillGauge(SkillType))
		{
			m_uiSkillGauge.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// マグネット範囲をOFF
	/// </summary>
	public void OffMagnetRange()
	{
		// RefreshMagnetRange restores both radii from the stored range values.
		m_magnetRange.radius = 0;
		m_goldMagnet.radius = 0;
	}
	
	/// <summary>
	/// マグネット範囲を更新
	/// </summary>
	public void RefreshMagnetRange()
	{
		// Sums the three sources and caps the total at 400. Example: 60 + 180 (item) + 100
		// (friend) = 340; with the 400 boost plus an item, 580 is cut to 400. The gold radius has
		// no cap.
		m_magnetRange.radius = MagnetRangeDefault + MagnetRangeByItem + MagnetRangeByFriend;
		if (m_magnetRange.radius >= 400)
		{
			m_magnetRange.radius = 400;
		}
		m_goldMagnet.radius = GoldMagnetRange;
	}
	
	/// <summary>
	/// 吸引アイテム 取得
	/// </summary>
	/// <param name='time'>
	/// 設置時間
	/// </param>
	public void ApplyMagnetItem(float time)
	{
		// 消去
		if (time == 0)
		{
			// Clearing drops only the item's share of the range; the default and friend ranges are
			// kept.
			EatMagnetItem = false;
			EatMagnetEndTime = 0;
			
			// アイテムによる吸引範囲を解除
			MagnetRangeByItem = 0;
			
			m_uiMagnetEffect.SetActive(false);
		}
		// 吸引範囲設置
		else
		{
			GameGlobalManager.Instance.SoundManager.PlaySoundSpecialItem();
			
			EatMagnetItem = true;
			
			float duration = time;
			// 吸引強化時間追加
			float param = 0;
			bool isFriend = false;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseItemTime, out param, out isFriend)) {
				if (isFriend && GameGlobalManager.Instance.Pet) {
					GameGlobalManager.Instance.Pet.UseSkill();
				}
				// Example: time 6 with an ability param of 2 lasts 8 s. A new pickup replaces the
				// end time rather than adding to it, and the range stays a flat 180 rather than
				// stacking.
				duration += param;
			}
			EatMagnetEndTime = Time.time + duration;
			
			// 吸引範囲は、180pixel
			MagnetRangeByItem = 180;
			
			m_uiMagnetEffect.SetActive(true);
		}
		
		// マグネット範囲更新
		RefreshMagnetRange();
	}
	
	/// <summary>
	/// 吸引アイテムを取得しているかを返す
	/// </summary>
	public bool UsingMagnetItem()
	{
		return EatMagnetItem;
	}
	
	/// <summary>
	/// マグネットスキルを適用（発動）する
	/// </summary>
	/// <param name='range'>
	/// 吸引範囲
	/// </param>
	public void ApplyMagnetSkill(float range)
	{
		// Adds to the default each time it is called, unlike ApplyFriendMagnetSkill, which
		// replaces its own share.
		MagnetRangeDefault += (int)range;
		RefreshMagnetRange();
	}
	
	/// <summary>
	/// 友達のマグネット範囲を設置
	/// </summary>
	public void ApplyFriendMagnetSkill(float range)
	{
		MagnetRangeByFriend = (int)range;
		RefreshMagnetRange();
	}
	
	/// <summary>
	/// フレンドを迎える
	/// </summary>
	/// <param name='friend'>
	/// フレンド
	/// </param>
	public void SetFriend(Friend friend)
	{
		m_friend = friend;
		// Joining starts a blink, so the pair has kBlinkTime of immunity.
		SetBlink(kBlinkTime);
		GameGlobalManager.Instance.SoundManager.PlaySoundFriend();
	}
	
	/// <summary>
	/// フレンドとのお別れ
	/// </summary>
	public void PartWithFriend(bool effect)
	{
		if (HasFriend())
		{
			// The friend is told to die and the reference is dropped, so HasFriend is false
			// afterwards.
			m_friend.SetDie();
			GameGlobalManager.Instance.SoundManager.PlaySoundBye();
			m_friend = null;
		}
	}
	
	/// <summary>
	/// プレイヤー画像が、画面の外に出ないように位置を調整
	/// </summary>
	public void UpdatePositionAtScreenOut()
	{
		// The left edge is the player's own x; the right edge extends by the friend's distance,
		// because the friend sits to the player's right.
		float leftX = transform.position.x;
		float rightX = transform.position.x;
		if (HasFriend())
		{
			// フレンドは上記で調整済みのため、プレイヤーの画像が外からでないように
			// プレイヤーから見たフレンドとの距離分を取得し、位置を修正する
			rightX += m_friend.GetDistanceFromFriend();
		}
		
		Vector3 position = transform.position;
		
		// World-space x limits of ±230, widened to ±250 when a friend is present.
		int leftLimit = -230;
		int rightLimit = 230;
		if (HasFriend())
		{
			leftLimit -= 20;
			rightLimit += 20;
		}
		
		// フレンドが画面外の場合、プレイヤーを逆に倒して調整
		if (rightX > rightLimit)
		{
			// Shifts the player so the friend's edge lands on the limit. Example: player x 200
			// with distance 70 gives rightX 270 > 250, so x becomes 250 − 70 = 180.
			position.x = rightLimit - (rightX - transform.position.x);
			transform.position = position;
		}
		else if (leftX < leftLimit)
		{
			position.x = leftLimit;
			transform.position = position;
		}
	}

	/// <summary>
	/// HPダメージ減らない設定
	/// </summary>
	public void SetNoHpDamage(bool noHpDamage)
	{
		// Immunity is counted. Example: blink on (1), booster on (2), blink ends (1, still
		// immune), booster off (0, immunity ends). The count never stays below 0.
		if (noHpDamage)
		{
			NoHpDamage = true;
			NoHpDamageCount++;
		}
		else
		{
			NoHpDamageCount--;
			if (NoHpDamageCount <= 0)
			{
				NoHpDamage = false;
				NoHpDamageCount = 0;
			}
		}
		
		// 友達もHPダメージ減らない設定
		if (HasFriend())
		{
			// The friend receives only the resulting on/off state, not the count.
			m_friend.SetNoHpDamage(NoHpDamage);
		}
	}
	
	/// <summary>
	/// HPが減少しない設定
	/// </summary>
	public void SetNoHpConsumption(bool noHpConsumption)
	{
		NoHpConsumption = noHpConsumption;
	}
	
	/// <summary>
	/// ブースト
	/// </summary>
	public void StartBooster()
	{
		// ダメージを受けないように
		if (!m_booster)
		{
			// The m_booster flag stops a repeated start from adding a second immunity count that
			// StopBooster would never remove.
			SetNoHpDamage(true);
			m_booster = true;
		}
		// フィーバーエフェクト起動
		m_uiFeverEffect.SetActive(true);
		// 連鎖
		if (HasFriend())
		{
			m_friend.StartBooster();
		}
	}
	
	/// <summary>
	/// ブースト停止
	/// </summary>
	public void StopBooster()
	{
		// フィーバーエフェクト終了
		m_uiFeverEffect.SetActive(false);
		
		// HPが減少するように
		SetNoHpDamage(false);
		
		// フィーバー→ノーマルへのプチ点滅
		SetBlink(kBlinkTime);
		
		// Stop removes the booster's count and SetBlink adds one if not already blinking, so
		// immunity lasts another 2.5 s after a fever before ending.
		m_booster = false;
		
		// 連鎖
		if (HasFriend())
		{
			m_friend.StopBooster();
		}
	}
	
	/// <summary>
	/// フレンドがいるか
	/// </summary>
	public bool HasFriend()
	{
		if (m_friend == null)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// 点滅を設定
	/// </summary>
	public void SetBlink(float duration)
	{
		// A count is added only on entering blink; extending an active blink just moves the end
		// time, so SetBlinkDisable's single release balances it.
		if (!EnableBlink)
		{
			SetNoHpDamage(true);
		}
		
		EnableBlink = true;
		BlinkEndTime = Time.time + duration;
		
		m_character.SetBlink(true);
		
		if (HasFriend())
		{
			m_friend.SetBlink(true);
		}
	}
	
	/// <summary>
	/// 点滅を解除
	/// </summary>
	public void SetBlinkDisable()
	{
		EnableBlink = false;
		
		m_character.SetBlink(false);
		
		if (HasFriend())
		{
			m_friend.SetBlink(false);
		}
		// フィーバー中のHPダメージ無効は、ブーストの設定数で維持される
		SetNoHpDamage(false);
	}
	
	/// <summary>
	/// シールドON
	/// </summary>
	public void SetCounterShield(float time)
	{
		SetCounterShieldOn(time);
		// The player's shield also spends the skill gauge over the same time; the friend's shield
		// does not.
		SetSkillGaugeSpendTime(time);
		
		if (HasFriend())
		{
			m_friend.SetCounterShieldOn(time);
		}
	}
	
	/// <summary>
	/// シールドON
	/// </summary>
	public void SetCounterShieldOn(float duration)
	{
		m_uiShieldEffect.SetActive(true);
		m_uiShieldFinEffect.SetActive(false);
		// The blink start is reset on every call, but the end time only ever moves later. Example:
		// 3 s left with a new 2 s request keeps the 3 s.
		ShieldBlinkStartTime = Time.time;
		// すでにシールドが張られている時間が残っている時は、短くなると
		// 一瞬消えてしまうため、残っている時は長い方の時間に
		if (ShieldEndTime < Time.time + duration)
		{
			ShieldEndTime = Time.time + duration;
		}
	}
	
	/// <summary>
	/// シールドOFF
	/// </summary>
	public void SetCounterShieldOff()
	{
		m_uiShieldEffect.SetActive(false);
		m_uiShieldFinEffect.SetActive(true);
		// After the shield ends, the gauge is switched back to charging.
		m_uiSkillGauge.SetGaugeCharge();
	}
	
	/// <summary>
	/// シールドしているか
	/// </summary>
	public bool IsCounterShieldOn()
	{
		// The shield state is the active flag of its UI effect, so any code that hides the effect
		// also ends the shield.
		return m_uiShieldEffect.activeSelf;
	}
	
	//--------------------------------
	// 操作系
	//--------------------------------
	
	/// <summary>
	/// タッチ開始
	/// </summary>
	public void TouchBegin()
	{
	}
	
	/// <summary>
	/// タッチ終了
	/// </summary>
	public void TouchEnd()
	{
		SetMoveStatus(Const.MoveStatus.kStop);
	}
	
	/// <summary>
	/// 移動
	/// </summary>
	/// <param name="diff">移動量</param>
	public void Move(Vector3 diff)
	{
		// Translate moves in the transform's own local space, and each move counts as input for
		// IsNoInput.
		transform.Translate(diff.x, diff.y, diff.z);
		LastMoveTime = Time.time;
		
		if (m_character)
		{
			// Animation direction comes only from the sign of x; a zero x means stopped even if y
			// changed.
			if(diff.x < 0){
				SetMoveStatus(Const.MoveStatus.kMoveLeft);
			}else if(diff.x > 0){
				SetMoveStatus(Const.MoveStatus.kMoveRight);
			}else{
				SetMoveStatus(Const.MoveStatus.kStop);
			}
		}
	}
	
	/// <summary>
	/// 移動状態を設定した時に呼ばれます
	/// </summary>
	/// <param name="moveStatus">移動もーど</param>
	///
	public void SetMoveStatus(Const.MoveStatus moveStatus)
	{
		if (m_character)
		{
			// Each case mirrors the same status onto the friend's character when one exists.
			switch (moveStatus)
			{
				case Const.MoveStatus.kStop:
					m_character.SetStatus(Character.Status.kPlay);
					if (m_friend && m_friend.Character)
					{
						m_friend.Character.SetStatus(Character.Status.kPlay);
					}
					break;
					
				case Const.MoveStatus.kMoveLeft:
					m_character.SetStatus(Character.Status.kPlayLeft);
					if (m_friend && m_friend.Character)
					{
						m_friend.Character.SetStatus(Character.Status.kPlayLeft);
					}
					break;
					
				case Const.MoveStatus.kMoveRight:
					m_character.SetStatus(Character.Status.kPlayRight);
					if (m_friend && m_friend.Character)
					{
						m_friend.Character.SetStatus(Character.Status.kPlayRight);
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// ギンズ果実のスキルチェック
	/// </summary>
	public void CheckFruitSkill(Const.ItemFruitType type)
	{
		switch (type)
		{
		case Const.ItemFruitType.kFruit3:
			break;
		}
	}
	
	/// <summary>
	/// トリプルショット開始
	/// </summary>
	public void SetTripleOn(float time)
	{
		// Stores an end time; a repeat call replaces it rather than extending it, and spends the
		// gauge over the new time.
		m_tripleTime = Time.time + time;
		SetSkillGaugeSpendTime(time);
	}

	/// <summary>
	/// トリプルショット終了
	/// </summary>
	public void SetTripleOff()
	{
		m_tripleTime = 0;
	}

	/// <summary>
	/// スキル連打ショット開始
	/// </summary>
	public void SetSkillPunchOn(float time)
	{
		m_skillPunchTime = Time.time + time;
		SetSkillGaugeSpendTime(time);
	}

	/// <summary>
	/// スタン開始
	/// </summary>
	public void SetStunOn(float time)
	{
		// While stunned, FixedUpdate stops firing shots.
		m_stunTime = Time.time + time;
	}

	/// <summary>
	/// スタン終了
	/// </summary>
	public void SetStunOff()
	{
		// Restores the shot mode that matches the current punch state.
		ShotManager.Instance.SetShot(CharacterId, false, IsPunch);
		m_stunTime = 0;
	}

	/// <summary>
	/// パンチショット開始
	/// </summary>
	public void SetPunchOn(float time)
	{
		// The first activation switches to punch shots; a repeat while punching only plays the
		// bell.
		if (!IsPunch)
		{
			ShotManager.Instance.SetShot(CharacterId, false, true);
		}
		else
		{
			GameGlobalManager.Instance.SoundManager.PlaySoundPunchBell();
		}
		// The end time restarts from now and then gains both bonuses. Example: time 5 with a
		// punch-time param of 2 and an item-time param of 1 ends 8 s from now.
		m_punchTime = Time.time + time;
		// パンチ長延長
		float punchup = 0;
		float nouse = 0;
		bool isFriend = false;
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreasePunchTime, out punchup, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			m_punchTime += punchup;
		}
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseItemTime, out nouse, out isFriend)) {
			if (isFriend && GameGlobalManager.Instance.Pet) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			m_punchTime += nouse;
		}
	}

	/// <summary>
	/// パンチショット終了
	/// </summary>
	public void SetPunchOff()
	{
		ShotManager.Instance.SetShot(CharacterId, false, false);
		m_punchTime = 0;
	}
	
	/// <summary>
	/// 時間無操作か
	/// </summary>
	/// <param name='duration'>
	/// 経過時間
	/// </param>
	public bool IsNoInput(float duration)
	{
		// A strict comparison: exactly duration seconds without a move still counts as input.
		if (Time.time - LastMoveTime > duration)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// プレイヤーとフレンドのスキルをチェック
	/// </summary>
	/// <param name='type'>チェック対象のスキルタイプ</param>
	public bool CheckPlayerAndFriendSkill(Const.CharacterSkillType type)
	{
		// Reads the skill type from PlayerInfo, not the cached SkillType; the friend is checked
		// only when present.
		if (PlayerInfo.Instance.SkillType == type) {
			return true;
		}
		if (m_friend && m_friend.SkillType == type)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 特殊アイテムを食べた
	/// </summary>
	/// <param name='category'>種別</param>
	public void EatSpecialItem(Const.GameItemCategory category)
	{
		// コーラ中毒
		if (category == Const.GameItemCategory.kCoke)
		{
			if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kCokeMania)
			{
				// Each cola gives a fixed 17 points to the cola-mania skill.
				float delta = 17;
				IncreaseSkillPoint(delta);
			}
		}
		
		// 錬金術
		if (category == Const.GameItemCategory.kLiquid)
		{
			if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kAlchemy &&
			    m_uiSkillGauge.IsEnableCharge())
			{
				// Starts the coroutine by name, so the method name has to stay TryAlchemy.
				StartCoroutine("TryAlchemy");
			}
		}
	}

	/// <summary>
	/// BigStarを食べた
	/// </summary>
	public void EatBigStar()
	{
	}
	
	/// <summary>
	/// ジェムを食べた
	/// </summary>
	public void EatGem()
	{
		// シールド
		if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kShield)
		{
			// Each gem adds 10 points to the shield skill, so ten gems fill it.
			float delta = 10;
			IncreaseSkillPoint(delta);
		}
		
		// 錬金術
		if (PlayerInfo.Instance.SkillType == Const.CharacterSkillType.kAlchemy)
		{
			// For alchemy, the charge time acts as the number of gems needed to fill the gauge.
			// Example: 20 gives 5 points per gem.
			float delta = 100 / SkillChargeTime;
			IncreaseSkillPoint(delta);
		}
	}
	
	/// <summary>
	/// 錬金術挑戦
	/// </summary>
	IEnumerator TryAlchemy()
	{
		// ゲージを減らす処理
		SetSkillGaugeSpendTime(2.2f);	// エフェクトの時間
		
		// スキルスタート
		GameGlobalManager.Instance.SkillManager.UseSkill(SkillType, SkillParam, false);
		SoundManager.Instance.PlaySoundAlchemy();
		
		EffectInfo info = ResourceManager.Instance.GetEffectInfo("player_skill_alchemy");
		GameObject go = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);
		EffectPlayerSkill effect = go.GetComponent<EffectPlayerSkill>();
		
		if (effect)
		{
			effect.Init(false);
		}
		
		// 完了を待つ
		yield return new WaitForSeconds(2.2f);
		
		// The gauge level when the 2.2 s wait ends becomes the success percentage, and the gauge
		// then empties.
		int successProb = (int)SkillPoint;
		SkillPoint = 0;
		
		ProgressAlchemy(successProb, transform.position);
	}
	
	/// <summary>
	/// アイテム出現
	/// </summary>
	public void ProgressAlchemy(int successProb, Vector3 position)
	{
		if (!IsDie)
		{
			position.y += 150;
			
			GameItemInfo item;
			int param = (int)SkillChargeTime;
			// 出現確率の加算分
			int nousr = (int)SkillParam;
			// 増加スコアを考慮
			int addprob = 0;
			float param2 = 0;
			bool nouse2 = false;
			if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kMidas, out param2, out nouse2)) {
				addprob = (int)param2;
			}
			// A first roll below successProb plus the Midas bonus gives big gold; otherwise, if
			// any points were spent, a second roll below SkillParam plus the bonus gives gold;
			// otherwise a point item. Example: 60 points with Midas 10 gives big gold on 70 of 100
			// rolls.
			if (Random.Range(0, 100) < successProb + addprob)
			{
				// ゴールド（大）
				item = ResourceManager.Instance.GetGameItemInfo("goldbig");
			}
			else if (successProb > 0 && Random.Range(0, 100) < nousr + addprob)
			{
				// ゴールド
				item = ResourceManager.Instance.GetGameItemInfo("gold2");
			}
			else
			{
				// ポイント
				item = ResourceManager.Instance.GetGameItemInfo("point1");
			}
			
			GameGlobalManager.Instance.DropItemManager.CreateDropItem(item.ObjectName, position, new Vector2(0, 600));
			m_uiSkillGauge.SetGaugeCharge();
		}
	}
	
	/// <summary>
	/// HPが少ない時のWarning表示
	/// </summary>
	public void SetHPWarning(bool enable)
	{
		// 死亡している場合は、ワーニング出さない
		if (IsDie)
		{
			// A dead player never shows the warning, and the friend is told the same forced value.
			enable = false;
		}
		
		m_uiHPWarningEffect.SetActive(enable);
		
		if (m_friend)
		{
			m_friend.SetHPWarning(enable);
		}
	}
	
	/// <summary>
	/// スキルゲージの時間を減らす
	/// </summary>
	public void SetSkillGaugeSpendTime(float time)
	{
		m_uiSkillGauge.SpendInTime(time);
	}
	
	/// <summary>
	/// スキルポイント リセット
	/// </summary>
	public void ResetSkillGauge()
	{
		m_uiSkillGauge.SetGauge(0);
	}
	
	/// <summary>
	/// 復活エフェクトの設置
	/// </summary>
	/// <param name='enable'>エフェクト有効か</param>
	public void SetReviveEffect(bool enable)
	{
		m_uiReviveEffect.gameObject.SetActive(enable);
		if(enable){
			// Centers the effect on the character's m_uiCenter, so a character must exist when
			// enabling.
			m_uiReviveEffect.Init(this.Character.m_uiCenter);
		}
	}
	/// <summary>
	/// 復活エフェクトの設置
	/// </summary>
	/// <param name='enable'>エフェクト有効か</param>
	public void SetReviveEndEffect(bool enable)
	{
		m_uiReviveEndEffect.SetActive(enable);
	}
}
