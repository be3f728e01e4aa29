/*
 * For m_time seconds after each enable, the effect follows the player's local position and then
 * calls EndEffect. IsCollect checks whether a comma-separated list names a category.
 */
using UnityEngine;

public class EffectEatItem : EffectObject
{
	public float m_time = 0.5f;

	float m_endTime;

	public static bool IsCollect(string param, string itemCategoryName)
	{
		if (string.IsNullOrEmpty(param))
		{
			return false;
		}

		string[] names = param.Split(',');
		for (int i = 0; i < names.Length; ++i)
		{
			// Entries are trimmed and compared case-sensitively: "fruit, gold" matches "gold" but
			// not "Gold".
			if (names[i].Trim() == itemCategoryName)
			{
				return true;
			}
		}
		return false;
	}

	void OnEnable()
	{
		m_endTime = Time.time + m_time;
		UpdatePosition();
	}

	void Update()
	{
		if (Time.time > m_endTime)
		{
			EndEffect();
			return;
		}

		UpdatePosition();
	}

	void UpdatePosition()
	{
		Player player = GameGlobalManager.Instance.Player;
		if (player)
		{
			transform.localPosition = player.transform.localPosition;
		}
	}
}
