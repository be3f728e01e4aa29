/*
 * Cycles a set of icon objects so only one is active at a time. OnEnable shows the default entry.
 * SetAnimation activates the chosen icon, plays its tweens, then schedules that entry's next index
 * after a random delay between its min and max duration. Update performs the switch once that time
 * passes, unless PlayAnim was set to false.
 */
using UnityEngine;

[System.Serializable]
public class IconAnimationParam
{
	public GameObject m_uiIcon;
	public TweenController[] m_uiTween;

	public int m_nextIndex;
	public float m_durationTimeMin = 2.0f;
	public float m_durationTimeMax = 2.0f;
}

public class IconAnimation : MonoBehaviour 
{
	public int m_defaultAnimationIndex;
	public IconAnimationParam[] m_iconAnimation;

	private float m_nextTime;
	public int m_nextIndex = -1;
	private bool m_playAnim = true;

   	public bool PlayAnim
	{
		set { m_playAnim = value; }
	}

	void Awake()
	{
		if(m_iconAnimation == null) 
		{
			return;
		}
			
		for(int i = 0; i < m_iconAnimation.Length; ++i)
		{
			if(m_iconAnimation[i].m_nextIndex >= 0 && m_iconAnimation[i].m_nextIndex >= m_iconAnimation.Length)
			{
			}
		}
	}

	void OnEnable()
	{
		SetAnimation(m_defaultAnimationIndex);
	}

	void Update()
	{
		if(m_playAnim && m_nextIndex != -1 && Time.time > m_nextTime)
		{
			SetAnimation(m_nextIndex);
		}
	}

	public void SetAnimation(int index)
	{
		if(m_iconAnimation == null) 
		{
			return;
		}

		if(m_iconAnimation.Length == 0)
		{
			return;
		}

		if(index < 0 || index >= m_iconAnimation.Length)
		{
			return;
		}

		for(int i = 0; i < m_iconAnimation.Length; ++i)
		{
			if(i == index)
			{
				m_iconAnimation[i].m_uiIcon.SetActive(true);
			}
			else
			{
				m_iconAnimation[i].m_uiIcon.SetActive(false);			
			}
		}
		
		for(int i = 0; i < m_iconAnimation[index].m_uiTween.Length; ++i)
		{
			m_iconAnimation[index].m_uiTween[i].PlayTweenOpenAnim();
		}
		
		float dT = Random.Range(m_iconAnimation[index].m_durationTimeMin, 
				m_iconAnimation[index].m_durationTimeMax);
		m_nextTime = Time.time + dT;	
		m_nextIndex = m_iconAnimation[index].m_nextIndex;
		// Example: with three entries, a next index of 3 or -1 becomes -1, so Update stops
		// switching and the current icon stays shown.
		if(m_nextIndex < 0 || m_nextIndex >= m_iconAnimation.Length)
		{
			m_nextIndex = -1;
		}
	}
}
