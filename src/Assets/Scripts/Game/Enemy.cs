/*
 * Drives one pooled enemy. Awake caches transforms and attaches optional rainbow and meteor
 * children, Start places the enemy on a cycling depth layer, and Reset restores HP and clears
 * fruit, damage and knock-out state. OnTriggerEnter2D routes collisions by tag: players and
 * friends get CollideEnemy, punches and the booster knock the enemy out, and other shots and
 * missiles go through UpdateHP. When HP reaches zero, UpdateHP calls SetDie, which may stun the
 * player for bombs, then awards points and drops, counts the kill and runs CheckAllKill for group
 * bonuses. Knocked-out enemies fly upward, and Update returns them to the object pool past a
 * height limit.
 */
using UnityEngine;

public class Enemy : MovingObject
{
	public enum AnimStatus
	{
		kNormal = 0,
		kDamage,

		kMax
	};

	[SerializeField]
	private Const.EnemyCategory m_category = Const.EnemyCategory.kNone;
	[SerializeField]
	private int m_gamePoint = 0;
	[SerializeField]
	private float m_defaultHpMax;
	[SerializeField]
	private int m_armor = 0;
	[SerializeField]
	private bool m_showHpBar = true;

	/// <summary>
	/// Used as the depth-cycle limit in Start and as the exclusive upper bound of the percent rolls
	/// Random.Range(0, kPositionMax), so a value p passes with a p percent chance.
	/// </summary>
	private const int kPositionMax = 100;
	/// <summary>
	/// Minimum gap between HP losses for bomb enemies hit by shots: at most one point of damage
	/// every 0.08 seconds.
	/// </summary>
	private const float kNoDamageDelay = 0.08f;

	/// <summary>
	/// Knock-out launch speeds. The X minimum also acts as the 100 that turns ability params into
	/// fractions in SetDie, and the X maximum is the upward speed of all-kill fruit.
	/// </summary>
	private const float m_knockOutSpeedY = 1100f;
	private const float m_knockOutSpeedXMin = 100f;
	private const float m_knockOutSpeedXMax = 300f;
	private const float kCloudTweenScale = 3f;

	private const int kDropItemPercentFruit4 = 8;

	/// <summary>
	/// Shared by every enemy instance, so successive Starts place enemies at different depths.
	/// </summary>
	private static int m_positionZ = 0;

	public GameObject m_hpBar;
	public GameObject m_hpYellow;
	private Transform m_hpBarTransform;
	private Transform m_hpYellowTransform;

	/// <summary>
	/// Fruit icons indexed by fruit id minus one; Reset calls SetActive on every entry, so each
	/// slot must be assigned.
	/// </summary>
	public GameObject[] m_uiFruit = null;
	private int m_fruitId = 1;

	[SerializeField]
	private string m_name;

	private Vector3 m_hpBarScale;

	private float m_hp;
	private float m_hpMax;

	private bool m_noDamage = false;
	private float m_noDamageTime = 0f;

	private bool m_isKnockOut = false;

	private int m_groupIndex = -1;
	private bool m_moveAttack = false;

	/// <summary>
	/// Animator state names indexed by AnimStatus; kMax has no entry, so SetStatus plays only
	/// kNormal and kDamage.
	/// </summary>
	private string[] kAnimStatusString = { "enemy_idle", "enemy_att" };
	public TweenController m_tweenCreate;
	public TweenController m_tweenDamage;
	public AnimStatus m_animStatus;
	public Animator m_anim;
  
  public GameObject m_prefabRainbow;
  
  
  public GameObject m_prefabMeteor;
  
  public GameObject m_parent;
  
  protected Transform myTransform;
  
  
  public Const.EnemyCategory Category
  {
    get
    {
      return m_category;
    }
  }
  
  
  public int FruitId
	{
		get
		{
			return m_fruitId;
		}
		set
		{
			m_fruitId = value;
		}
    }
  
	public string Name
  {
    get
    {
		return m_name;
		}
		set
		{
			m_name = value;
		}
	}
	protected float HP
	{
		get
		{
			return m_hp;
		}
		set
		{
			m_hp = value;
		}
	}
	private float HPMax
	{
		get
		{
			return m_hpMax;
		}
		set
		{
			m_hpMax = value;
		}
	}
	private bool NoDamage
	{
		get
		{
			return m_noDamage;
		}
		set
		{
			m_noDamage = value;
		}
	}
	private float NoDamageTime
	{
		get
		{
			return m_noDamageTime;
		}
		set
		{
			m_noDamageTime = value;
		}
	}
	public int GroupIndex
	{
		get
		{
			return m_groupIndex;
    }
    set
    {
      m_groupIndex = value;
    }
  }
  
  public bool MoveAttack
  {
    get
    {
      return m_moveAttack;
    }
    set
    {
      m_moveAttack = value;
    }
  }
  
  protected virtual void Awake()
  {
    // ї№ЅГėЛµФf[
    if(m_uiFruit.Length != 7 && m_uiFruit.Length != 0)
    {
    }
    // GNXXŲ
    myTransform = transform;

    // HPoĢe
    if (m_hpBar != null)
    {
      // The starting scale is kept as the full-HP width that UpdateHPBar scales from.
      m_hpBarScale = m_hpBar.transform.localScale;
      m_hpBarTransform = m_hpBar.transform;
    }

    // HPoĢfć»¢ęŖĒ
    if (m_hpYellow != null)
    {
      m_hpYellow.SetActive(false);
      m_hpYellowTransform = m_hpYellow.transform;
    }
    
    // VC[Ņš¬
    if (m_prefabRainbow != null)
    {
      
      // The rainbow effect is parented under m_parent rather than this enemy and learns which
      // enemy it belongs to through Init.
      GameObject obj = NGUITools.AddChild(m_parent, m_prefabRainbow);
      EffectRainbow effect = obj.GetComponent<EffectRainbow>();
      if (effect != null)
      {
        effect.Init(this);
      }
    }
    
		// P[]
		if (m_prefabMeteor != null)
		{
		  NGUITools.AddChild(m_parent, m_prefabMeteor);
		}
  }
  
  public void Start()
  {
		Vector3 pos = myTransform.localPosition;
		// Each enemy gets z = -100 minus the shared counter, which steps by 3 and wraps: 0, 3,
		// ..., 99, then 102 resets to 0, so depths run from -100 down to -199.
		pos.z = -100f - m_positionZ;
		myTransform.localPosition = pos;
		m_positionZ += 3;
		if(m_positionZ >= kPositionMax)
		{
			m_positionZ = 0;
		}
		m_loadOnObjectPool = true;	// gŠLXg
  }
  
  public virtual void Reset()
  {
    // p[^ŅŠ¾E»č
    HPMax = m_defaultHpMax;
    // Both max and current HP restart from the inspector default on every reset.
    HP = m_defaultHpMax;

    // KXp
    if (m_category == Const.EnemyCategory.kBomb)
    {
      // XLģHP+{ŖÆ·©ē·Ē½
      float param = 0f;
      bool petSkill = false;
      if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIncreaseBombHP, out param, out petSkill))
      {
        if (petSkill && GameGlobalManager.Instance.Pet)
        {
          GameGlobalManager.Instance.Pet.UseSkill();
        }
        
        // The ability bonus is truncated to whole points, e.g. 2.7 adds 2 to both HP and max.
        HPMax += (int)param;
        HP += (int)param;
      }
    }

		// HPGM
		if (m_hpBar != null)
		{
			m_hpBar.SetActive(false);
		}
		if (m_hpYellow != null)
		{
			m_hpYellow.SetActive(false);
		}

		// t öÆdĶÉē·t
		m_isKnockOut = false;

		if (m_tweenCreate)
		{
			m_tweenCreate.PlayTweenOpenAnim();
		}

		// tEFCgĢŚLoÕÉēu
		for (int i = 0; i < m_uiFruit.Length; ++i)
		{
			m_uiFruit[i].SetActive(false);
		}

		// Fruit id 0 means no fruit; UpdateHP plays the other death sound only when it is above 0.
		FruitId = 0;
		// Group -1 means no group, which makes CheckAllKill do nothing.
		m_groupIndex = -1;
		m_moveAttack = false;

		// Źńµx
		SetStatus(AnimStatus.kNormal);
	}

	public void SetHasFruit(int fruitId)
	{
		// Fruit ids are 1-based: id 3 shows m_uiFruit[2], and ids outside 1..Length are ignored
		// without changing FruitId.
		if (fruitId <= 0 || fruitId > m_uiFruit.Length)
    {
      return;
    }

    // tŚŚ¹­Č¢Źēź½
    if (m_uiFruit.Length == 0)
    {
      return;
    }
    
    FruitId = fruitId;

		// tEFCgĢŚLoÕÉēu
		m_uiFruit[fruitId - 1].SetActive(true);
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		// ±É³čźä
		if (!enabled)
		{
			return;
		}

		// tÖ·č
		if (other)
		{
			// t” ŚČē½ēļgķń
			if (m_isKnockOut)
			{
				// A knocked-out enemy is flying away and ignores every further collision.
				return;
			}

			// æŹĆäč¬“Čē½ēļgķń
			if (myTransform.position.y > 400f)
			{
				// Above world y 400 the enemy is out of play and collisions are ignored.
				return;
			}
 
			// vC[ŲÌZÜč
			if (other && other.tag == "Player")
			{
			  // vC[ŖLĢńĖ ©çPlayerÉÆéÆ
        Player player = other.GetComponent<Player>();
        // Player and friend share the Player tag; both components are fetched and each enabled one
        // is told of the hit.
        Friend friend = other.GetComponent<Friend>();

        if (player.enabled)
        {
          player.CollideEnemy(this);
        }
        
        if (friend.enabled)
        {
          friend.CollideEnemy(this);
        }
      }
			else if (other.tag == "BoosterCollider")
			{
				// Klü
				SetKnockOut(myTransform.localPosition);
				// Booster contact scores a knock-out with the punch sound but without the camera
				// shake punches get.
				GameGlobalManager.Instance.SoundManager.PlaySoundPunch();
			}
			// VŲÌZÜč
			else if (other.tag == "Shot")
			{
				Shot shot = other.gameObject.GetComponent<Shot> ();
				// Punches knock out any enemy; skill punches knock out only bombs and otherwise
				// fall through to normal damage.
				if (shot.ShotType == Const.ShotType.kPunch || 
				    (shot.ShotType == Const.ShotType.kSkillPunch && Category == Const.EnemyCategory.kBomb))
				{
					// Klü
					SetKnockOut (other.transform.position);
					GameGlobalManager.Instance.SoundManager.PlaySoundPunch ();
					GameGlobalManager.Instance.GameScene.SetCameraTweenAtPunch ();
				}
				else
				{
					// _[Ž»čŽń
					if (NoDamage)
					{
						return;
					}

					// _[W
					SetStatus (AnimStatus.kDamage);
					
					if(Category == Const.EnemyCategory.kBomb)
					{
						// Xs[hȘåńĶńHPśÆšĆķÆ³čźä
						if (Time.time < NoDamageTime)
						{
							return;
						}
						// Bomb hits are throttled: a hit within 0.08 s of the last counted one
						// returns before touching HP or the shot.
						NoDamageTime = Time.time + kNoDamageDelay;
						
					  // Xs[hĘ»Šēdėļ
						UpdateHP (-1f);
					}
					else
					{
					  // æĀśÆvfšĆķȘ
					  if (m_category == Const.EnemyCategory.kMissile)
					  {
					    // Missiles take no HP from shots, and the shot is not removed.
					    return;
					  }
					  // UFOĻ½ē1
					  else if (m_category == Const.EnemyCategory.kUfo)
					  {
					    // UFOs lose exactly one HP per shot, whatever the shot damage or armor.
					    UpdateHP(-1f);
					  }
					  // VĢUµ½_[µāĆķÆȘ·―Āķ
					  else if (shot.Damage < m_armor)
					  {
						  // Shots weaker than the armor deal half damage, e.g. damage 4 against
						  // armor 5 removes 2 HP.
						  UpdateHP (-shot.Damage/2);
					  }
					  else
					  {
					    UpdateHP (-shot.Damage);
						}
					}

					// Pass-type shots keep flying after a hit; all other shots are deactivated.
					if (shot.ShotType != Const.ShotType.kPass)
					{
					  // VšÁ·
  					other.gameObject.SetActive (false);
					}
  				
					// öäŖķÁ½ēGtFNg

					SetDamage();
				}
			}
			// ~TCüČěēĘąŖč
			else if (other.tag == "Missile")
			{
        // Missile contact spawns an explosion at the enemy, then removes all HP with byShot false,
        // so SetDie runs forced and a bomb cannot stun the player.
        EffectInfo effect = ResourceManager.Instance.GetEffectInfo("enemy_explosion");
        GameObject obj = ObjectPoolManager.Instance.GetPoolObject(effect.ObjectName);
        obj.transform.localPosition = myTransform.localPosition;

        // dÄė¤
				UpdateHP (-HP, false);

				// öäŖķÁ½ēGtFNg

				// dėąŁ
				SetDamage();
			}
		}
	}

	// AjáņŻč
	public void SetStatus(AnimStatus status)
	{
		// Each status restarts its animator state from time 0 and opens or closes the damage
		// tween; m_animStatus changes only when an Animator is assigned.
		switch (status)
		{
		case AnimStatus.kNormal:
		  // _[AjŲEFCgődMRĮśńē
		  if (m_tweenDamage)
		  {
		    m_tweenDamage.PlayTweenCloseAnim();
      }

      // AjE
			if (m_anim)
			{
				m_anim.Play(kAnimStatusString[(int)AnimStatus.kNormal], -1, 0.0f);
				m_animStatus = AnimStatus.kNormal;
			}
			break;
		case AnimStatus.kDamage:
      // _[AjŲEFCgČĀ
		  if (m_tweenDamage)
		  {
		    m_tweenDamage.PlayTweenOpenAnim();
		  }
		  
		  // AjE
			if (m_anim)
			{
				m_anim.Play(kAnimStatusString[(int)AnimStatus.kDamage], -1, 0.0f);
				m_animStatus = AnimStatus.kDamage;
			}
			break;
		default:
			break;
    }
  }
  
  /// <summary>
  /// Hook for subclasses, called after a shot or missile hit has been applied; it does nothing
  /// here.
  /// </summary>
  protected virtual void SetDamage()
  {
  }
  
  public void UpdateHP(float deltaHP, bool byShot = true)
  {
    // A negative delta deals damage; the bar refresh and the hit sound happen on every call, even
    // for a zero change.
    HP += deltaHP;
    if(m_showHpBar)
    {
      UpdateHPBar();
    }

		// ódKč
		GameGlobalManager.Instance.SoundManager.PlaySoundHit();

		// HPŖ0É·é
    if (HP <= 0)
    {
			// nH
			if (FruitId > 0)
			{
				GameGlobalManager.Instance.SoundManager.PlaySoundBoom2();
			}
			else
			{
				GameGlobalManager.Instance.SoundManager.PlaySoundBoom();
			}
			
      // HP is clamped at zero. Shot deaths call SetDie(false), which lets a bomb stun the player,
      // while other deaths force it.
      HP = 0;
      // jü”ė¤©½
      if (byShot)
      {
        SetDie(false); // ęźÅ·É­ź
      }
      else
      {
        SetDie(true);
      }
    }
  }
  
  public void UpdateHPBar()
  {
    // pŹ§äŖ..
		if ((m_hpBar != null) && (!m_hpBar.activeSelf))
		{
			m_hpBar.SetActive (true);
		}

		if (m_hpYellow != null)
		{
			// pŹ§äŖ..
			if (!m_hpYellow.activeSelf)
			{
				m_hpYellow.SetActive(true);
			}
      
      if (HPMax > 0)
      {
        // The yellow width follows the HP ratio from the stored full width, e.g. a full x of 100
        // with HP 3 of 10 gives 30; the HPMax check avoids dividing by zero.
        m_hpYellowTransform.localScale = new Vector3(m_hpBarScale.x * HP / HPMax, 1f, 1f);
      }
    }
  }
  
  /// <summary>
  /// A knock-out awards points, drops, a kill count and the group check at once; the enemy stays
  /// active until Update sees it above 560.
  /// </summary>
  public void SetKnockOut(Vector3 colliderPos)
  {
    // Nę¤ö»č
    m_isKnockOut = true;
    
    // Nę¤üū
    float speedX = Random.Range(m_knockOutSpeedXMin, m_knockOutSpeedXMax);
    // The enemy is pushed away from the contact point: if it is left of the contact, it flies left
    // with a negative X speed between 100 and 300.
    if (myTransform.position.x < colliderPos.x)
    {
      speedX = -speedX;
    }
    
    // Nę¤©
    float speedY = m_knockOutSpeedY;
    
    // Nę¤©Xs[hĻŻ
    SetSpeed(speedX, speedY);
    
    // XRAč¬col2l
    GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_gamePoint);

    // tü]
    GameGlobalManager.Instance.DropItemManager.CreateDropItemFromEnemy(this,
      (int)GameGlobalManager.Instance.GameScene.Distance); 

    // LĖŹ|bv
    GameResultInfo.Instance.EnemyKillCount++;

		// Klü`FbN
		CheckAllKill();

	  // NēAjņģÆ·é
		EffectInfo effect = ResourceManager.Instance.GetEffectInfo ("enemy_struck");
		GameObject obj = ObjectPoolManager.Instance.GetPoolObject (effect.ObjectName);
		obj.transform.localPosition = myTransform.localPosition;
 	}
 	
 	public void SetDie(bool force)
 	{
	  // Forced deaths, knocked-out bombs and booster mode skip the stun, but the gold roll still
	  // runs for every bomb death.
	  if (m_category == Const.EnemyCategory.kBomb)
	  {
	    // Xŗš¬ķńĒĆńø    // ³šl
	    if (!force && !m_isKnockOut && !GameGlobalManager.Instance.GameScene.IsBoosterMode())
	    {
	      // łņłæé
	      bool ignoreBomb = false;
	      
	      // ybgŖtbgĢźÉńĪē
				if (PlayerInfo.Instance.IsBoost(Const.BoostItemType.kIgnoreBomb))
	      {
	        ignoreBomb = true;
	      }
      
        // Xď­©ē·h~pX
			  float param = 0f;
	      bool petSkill = false;
				// The ability param is a percent chance: param 30 passes when Random.Range(0, 100)
				// returns 0 to 29.
				if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kIgnoreBomb, out param, out petSkill)
	            && (Random.Range(0, kPositionMax) < (int)param))
	      {
	        ignoreBomb = true;
	        if (petSkill && GameGlobalManager.Instance.Pet)
	        {
	          GameGlobalManager.Instance.Pet.UseSkill();
	        }
      	}
	      
	      // VšAĖ gpśĆķÉęŖø_[śĀ·éagps·é
  			if (GameGlobalManager.Instance.Player.NoHpDamage)
  			{
  				// With no HP damage, the shields are left untouched; otherwise the player's and
  				// the friend's counter shields are each consumed if on, and either one blocks the
  				// stun.
  				ignoreBomb = true;
  			}
				else
				{
				  // óDæxć»¢ė¤
	      	if (GameGlobalManager.Instance.Player.IsCounterShieldOn())
	      	{
	      		GameGlobalManager.Instance.Player.SetCounterShieldOff();
	      		ignoreBomb = true;
	      	}
	      	if (GameGlobalManager.Instance.Friend.IsCounterShieldOn())
	      	{
  					GameGlobalManager.Instance.Friend.SetCounterShieldOff();
	      		ignoreBomb = true;
				  }
				}
	      
	      if (!ignoreBomb)
	      {
	        // Stun
        	float stopTime = 1.5f;
	        param = 0f;
	        if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kReduceBombShock, out param, out petSkill))
	        {
		        if (petSkill && GameGlobalManager.Instance.Pet)
		        {
		          GameGlobalManager.Instance.Pet.UseSkill();
		        }
		        
        		// The param is a percent cut of the 1.5 s stun, e.g. 40 gives 0.9 s; 100 or more
        		// leaves no stun, sound or camera shake.
        		stopTime *= (1.0f - param/m_knockOutSpeedXMin);
    			}
					if (stopTime > 0)
					{
	          // L
	          GameGlobalManager.Instance.SoundManager.PlaySoundBomb();
  	        GameGlobalManager.Instance.GameScene.SetStunOn(stopTime);
  	        GameGlobalManager.Instance.GameScene.SetCameraTweenAtExplode();
					}
	      }
	    }
	    
      // Kāźæü©čŗķń©
      float gold = 0f;
      bool addSkill = false;
      // The gold param is likewise a percent chance of dropping a gold3 item at the enemy.
      if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kBombGold, out gold, out addSkill)
        && (Random.Range(0, kPositionMax) < (int)gold))
      {
      	if (addSkill && GameGlobalManager.Instance.Pet)
      	{
      		GameGlobalManager.Instance.Pet.UseSkill();
      	}
      	GameItemInfo goldItem = ResourceManager.Instance.GetGameItemInfo("gold3");
        GameGlobalManager.Instance.DropItemManager.CreateDropItem(
          goldItem.ObjectName, myTransform.localPosition, 0);
      }
	  }

    // Zbg..
		ObjectPoolManager.Instance.ReturnPoolObject(gameObject);

    // XRAč¬col2l
    int point = m_gamePoint;
    
    // UFOXRAæü©čŗđHłįź½šLųū
    float ufoPoint = 0f;
    bool ufoSkill = false;
		if (PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kUFOPointUp, out ufoPoint, out ufoSkill))
		{
      if (ufoSkill && GameGlobalManager.Instance.Pet)
      {
        GameGlobalManager.Instance.Pet.UseSkill();
      }
      
			// This ability raises points for every category by a percent, e.g. 50 points with
			// param 20 gives 60, truncated to int.
			point = (int)(point * (1.0f + ufoPoint/m_knockOutSpeedXMin));
		}
      
    GameGlobalManager.Instance.GameScene.UpdateGamePoint(point);

    // tü]
    GameGlobalManager.Instance.DropItemManager.CreateDropItemFromEnemy(this,
      (int)GameGlobalManager.Instance.GameScene.Distance); 

    // LĖŹ|bv
    GameResultInfo.Instance.EnemyKillCount++;

	  // Klü`FbN
	 CheckAllKill();

    // võvfŖķÁ½ēŌĖjühfśČĒęé»ó
	  if (m_category == Const.EnemyCategory.kBomb)
	  {
    	// Bombs get their own explosion effect; every other category gets the common one.
    	EffectInfo effect = ResourceManager.Instance.GetEffectInfo("enemy_explosion_enemybomb");
    	GameObject obj = ObjectPoolManager.Instance.GetPoolObject(effect.ObjectName);
    	obj.transform.localPosition = myTransform.localPosition;
  	}
    else
    {
    	EffectInfo effect = ResourceManager.Instance.GetEffectInfo("enemy_explosion");
    	GameObject obj = ObjectPoolManager.Instance.GetPoolObject(effect.ObjectName);
    	obj.transform.localPosition = myTransform.localPosition;
    }
  }
  
  public void CheckAllKill()
  {
    // Only grouped enemies count toward the all-kill bonus; GameScene decides whether this kill
    // cleared the group.
    if (m_groupIndex >= 0)
    {
      bool allKill = GameGlobalManager.Instance.GameScene.CheckAllKillBonus(m_groupIndex);
      
      // Klü`FbN
      if (allKill)
      {
        // ßķą“n³Ę[XĢ§cūHPatÆnH
        int allKillCreateFruit = 10;
        int hp = (int)GameGlobalManager.Instance.Player.HP;
        if (hp < 400)
        {
          // The fruit chance rises as player HP falls below 400, adding a tenth of the shortfall
          // to 10 percent: HP 200 gives 10 + 20 = 30 percent; otherwise a pointclear item drops.
          allKillCreateFruit += (400-hp)/10;
        }

        // tÉēŹĖĢę·ė¤æüÖT¢
        if (Random.Range(0, kPositionMax) < allKillCreateFruit)
        {
          Vector2 speed;
          // The fruit pops up with an integer X speed from -40 to 39 and an upward speed of 300
          // taken from m_knockOutSpeedXMax.
          speed.x = Random.Range(-40, 40);
          speed.y = m_knockOutSpeedXMax;
          GameGlobalManager.Instance.DropItemManager.CreateFruit(-1, myTransform.localPosition, speed);
        }
        else
        {
          GameItemInfo clear = ResourceManager.Instance.GetGameItemInfo("pointclear");
          GameGlobalManager.Instance.DropItemManager.CreateDropItem(clear.ObjectName, myTransform.localPosition, 3); 
        }
			
        Vector3 pos = myTransform.localPosition;
        pos.y += 20;
        string str = ResourceManager.Instance.GetString ("sp_game_createitem_groupkill");
				GameGlobalManager.Instance.GameScene.SetClearBonusEffect (str, pos);
        
        // LĖŹ|bv
        GameResultInfo.Instance.EnemyAllClear++;
      }
    }
  }
  
  /// <summary>
  /// NoDamage blocks only normal shot damage; punches, the booster and missiles still knock out or
  /// destroy the enemy.
  /// </summary>
  public void SetNoDamage(bool enable)
  {
    NoDamage = enable;
   }
   
   public void SetShowHPBar(bool enable)
   {
     m_showHpBar = enable;
   }
   
   /// <summary>
   /// Overrides the default for this spawn only; Reset restores m_defaultHpMax.
   /// </summary>
   public void SetMaxHP(float hp)
   {
     HPMax = hp;
     HP = hp;
   }
   
   public override void Update()
   {
     base.Update();
     
     // Simulate®BXg[
		if (GameGlobalManager.Instance.SimulatePlay)
		{
			// In simulated play, enemies below local y 360 are force-killed, so bombs never stun
			// but points and drops are still awarded.
			if (myTransform.localPosition.y < 360f)
			{
				SetDie(true);
			}
		}
		
     // Nę¤ČĖ 560 šĘé®įič
     if (m_isKnockOut)
     {
       // Knocked-out enemies go back to the pool once above local y 560, and they keep the
       // knock-out flag until Reset.
       if (myTransform.localPosition.y > 560f)
       {
			 	ObjectPoolManager.Instance.ReturnPoolObject(gameObject);
       }
     }
   }
   
   public bool IsKnockOut()
   {
     return m_isKnockOut;
   }
}
