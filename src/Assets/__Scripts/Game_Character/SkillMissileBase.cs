/*
 * Follows the player, or the friend when isFriend is set, for skillParam seconds, then returns
 * itself to the object pool.
 */
using UnityEngine;

public class SkillMissileBase : MonoBehaviour
{
	bool m_isFriend;
	float m_endTime;

	public void Init(float skillParam, bool isFriend)
	{
		m_isFriend = isFriend;
		m_endTime = Time.time + skillParam;

		// Snaps to its owner at once, before the first Update.
		UpdatePosition();
	}

	void Update()
	{
		if (Time.time > m_endTime)
		{
			ObjectPoolManager.Instance.ReturnPoolObject(gameObject);
			return;
		}

		UpdatePosition();
	}

	void UpdatePosition()
	{
		if (m_isFriend)
		{
			transform.localPosition = GameGlobalManager.Instance.Friend.transform.localPosition;
		}
		else
		{
			transform.localPosition = GameGlobalManager.Instance.Player.transform.localPosition;
		}
	}
}
