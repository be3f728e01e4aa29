/*
 * Cloud variant of Box with three types. Normal clouds set NoDamage and so ignore hits, while item
 * and gold clouds can be shot. Each SetType call re-runs Init, so HP and the HP bar start over. A
 * destroyed item or gold cloud drops kDropCount points or golds and turns back into a normal cloud
 * instead of leaving. OnEnable resets the type and sprite alpha on every enable.
 */
using UnityEngine;

public class Cloud : Box
{
	enum CloudType
	{
		kNormal = 0,
		kItem,
		kGold,
	};

	const int kDropCount = 5;

	public SpriteRenderer[] m_uiSprite;
	public GameObject m_uiItem;
	public GameObject m_uiGold;

	CloudType m_type = CloudType.kNormal;
	float[] m_defaultAlpha;

	public override void Awake()
	{
		base.Awake();
		m_defaultAlpha = new float[m_uiSprite.Length];
		for (int i = 0; i < m_uiSprite.Length; i++)
		{
			// Prefab alphas are kept so ReturnToDefaultAlpha can undo SetAlpha.
			m_defaultAlpha[i] = m_uiSprite[i].color.a;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		SetType(CloudType.kNormal);
		ReturnToDefaultAlpha();
	}

	public void SetItemCloud()
	{
		SetType(CloudType.kItem);
	}

	public void SetGoldCloud()
	{
		SetType(CloudType.kGold);
	}

	void SetType(CloudType type)
	{
		m_type = type;
		Init();
		SetNoDamage(type == CloudType.kNormal);
		m_uiItem.SetActive(type == CloudType.kItem);
		m_uiGold.SetActive(type == CloudType.kGold);
	}

	public void SetAlpha(float a)
	{
		for (int i = 0; i < m_uiSprite.Length; i++)
		{
			m_uiSprite[i].SetAlpha(a);
		}
	}

	public void ReturnToDefaultAlpha()
	{
		for (int i = 0; i < m_uiSprite.Length; i++)
		{
			m_uiSprite[i].SetAlpha(m_defaultAlpha[i]);
		}
	}

	public override void SetDestroy(bool force)
	{
		GameGlobalManager.Instance.SoundManager.PlaySoundCloud();
		if (m_type == CloudType.kGold)
		{
			GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(kDropCount, myTransform.position);
		}
		else if (m_type == CloudType.kItem)
		{
			GameGlobalManager.Instance.DropItemManager.CreateRandomPoints(kDropCount, myTransform.position);
		}
		SetType(CloudType.kNormal);
	}
}
