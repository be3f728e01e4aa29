/*
 * Damageable target taken from the object pool. Init restores HP from m_defaultHpMax and clears
 * the damage state. Each hit by a Shot or Missile collider costs one HP through UpdateHP, and hits
 * are throttled by a kNoDamageDelay window that also sets the length of the damage tween. When HP
 * reaches zero, SetDestroy plays the boom sound, adds m_gamePoint to the score, takes an explosion
 * from the pool and returns this object to the pool.
 */
using UnityEngine;
using System.Collections;

public class Box : MovingObject
{
	protected const float kNoDamageDelay = 0.1f;

	protected static int m_positionZ = 0;

	[SerializeField]
	protected int m_gamePoint = 0;
	[SerializeField]
	private float m_defaultHpMax = 1f;
	[SerializeField]
	private bool m_defaultShowHpBar = true;

	public GameObject m_hpBar;
	public GameObject m_hpYellow;
	public TweenController m_tweenDamage;

	private Vector3 m_hpBarScale = Vector3.one;

	private string m_name;
	private float m_hp;
	private float m_hpMax;
	private bool m_noDamage = false;
	private float m_noDamageTime = 0f;
	private bool m_showHpBar;

	protected Transform myTransform;

	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}

	protected float HP
	{
		get { return m_hp; }
		set { m_hp = value; }
	}

	protected float HPMax
	{
		get { return m_hpMax; }
		set { m_hpMax = value; }
	}

	protected bool NoDamage
	{
		get { return m_noDamage; }
	}

	protected float NoDamageTime
	{
		get { return m_noDamageTime; }
		set { m_noDamageTime = value; }
	}

	public virtual void Awake()
	{
		myTransform = transform;
		m_loadOnObjectPool = true;
		if (m_hpYellow != null)
		{
			// The yellow bar's prefab scale is taken as the full-HP length that SetShowHPBar
			// scales down.
			m_hpBarScale = m_hpYellow.transform.localScale;
		}
	}

	public virtual void Init()
	{
		HPMax = m_defaultHpMax;
		HP = m_defaultHpMax;
		m_noDamage = false;
		m_noDamageTime = 0f;
		// SetShowHPBar(false) hides the bars but also clears m_showHpBar, so the default is
		// restored after it. Swapping these two lines would keep the bar hidden on every hit.
		SetShowHPBar(false);
		m_showHpBar = m_defaultShowHpBar;
		if (m_tweenDamage)
		{
			m_tweenDamage.ResetTween();
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		if (other)
		{
			if (other.tag == "Shot" || other.tag == "Missile")
			{
				if (Time.time > NoDamageTime)
				{
					// The window is used up before the NoDamage check, so hits on an invulnerable
					// box open it too. A counted hit at 2.00 s blocks every hit up to 2.10 s.
					NoDamageTime = Time.time + kNoDamageDelay;
					if (NoDamage)
					{
						return;
					}
					StartCoroutine("SetEffectDamage");

					if (other.tag == "Shot")
					{
						Shot shot = other.gameObject.GetComponent<Shot>();
						// Non-pass shots are used up by deactivating them; pass shots and missiles
						// keep flying.
						if (shot.ShotType != Const.ShotType.kPass)
						{
							other.gameObject.SetActive(false);
						}
					}
					GameGlobalManager.Instance.SoundManager.PlaySoundHit();
					UpdateHP(-1f);
				}
			}
		}
	}

	public virtual void SetDestroy(bool force)
	{
		GameGlobalManager.Instance.SoundManager.PlaySoundBoom();
		GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_gamePoint);

		EffectInfo effectInfo = ResourceManager.Instance.GetEffectInfo("enemy_explosion");
		GameObject obj = ObjectPoolManager.Instance.GetPoolObject(effectInfo.ObjectName);
		obj.transform.localPosition = myTransform.localPosition;

		ObjectPoolManager.Instance.ReturnPoolObject(gameObject);
	}

	public void UpdateHP(float deltaHP)
	{
		// Clamped at zero, so HP 1 minus 1 reaches exactly 0 and triggers SetDestroy. Positive
		// deltas are not capped at HPMax.
		HP = Mathf.Max(HP + deltaHP, 0f);
		if (m_showHpBar)
		{
			SetShowHPBar(true);
		}
		if (HP == 0f)
		{
			SetDestroy(false);
		}
	}

	public void SetNoDamage(bool enable)
	{
		m_noDamage = enable;
	}

	public void SetShowHPBar(bool enable)
	{
		m_showHpBar = enable;
		if (m_hpBar != null)
		{
			m_hpBar.SetActive(enable);
		}
		if (m_hpYellow != null && HPMax > 0f)
		{
			m_hpYellow.SetActive(enable);
			// The width is proportional to HP: a prefab width of 2 with HP 1 of 4 gives 0.5. The
			// HPMax > 0 test avoids a division by zero.
			m_hpYellow.transform.localScale = new Vector3(m_hpBarScale.x * HP / HPMax, m_hpBarScale.y, m_hpBarScale.z);
		}
	}

	protected IEnumerator SetEffectDamage()
	{
		if (m_tweenDamage)
		{
			m_tweenDamage.PlayTweenOpenAnim();
			// The flash lasts as long as the no-damage window.
			yield return new WaitForSeconds(kNoDamageDelay);
			m_tweenDamage.PlayTweenCloseAnim();
		}
	}
}
