/*
 * A ring-buffer pool of effect objects. Init must run first: it adds m_max hidden copies of the
 * prefab under the parent. SetEnable activates the next slot in turn and reuses the oldest slot
 * once all are in use. SetDisable hides every slot and rewinds the index.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEffectUI
{
	public GameObject m_prefab;
	public GameObject m_uiParent;
	
	public int m_max;

	private int m_index = 0;

	private EffectBase[] m_gameEffect;

	public void Init()
	{
		m_gameEffect = new EffectBase[m_max];
		for (int i = 0; i < m_max; ++i)
		{
			GameObject obj = NGUITools.AddChild(m_uiParent, m_prefab);
			obj.SetActive(false);
			
			m_gameEffect[i] = obj.GetComponent<EffectBase>();
		}

		m_index = 0;
	}

	public void SetEnable(string param, Vector3 pos)
	{
		m_gameEffect[m_index].gameObject.SetActive(true);
		m_gameEffect[m_index].Init(param, pos);

		m_index++;
		// Wraps back to slot 0, so with m_max 3 the fourth call reuses the first effect.
		if (m_index >= m_max)
		{
			m_index = 0;
		}
	}

	public void SetDisable()
	{
		for (int i = 0; i < m_max; ++i)
		{
			m_gameEffect[i].gameObject.SetActive(false);
		}

		m_index = 0;
	}
}
