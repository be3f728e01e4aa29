/*
 * Builds a character from its prefab with an optional cape attached, and drives both Animators
 * together by state name. CreateCharacter falls back to character id 1 when the id is unknown, and
 * adds the Character component if the prefab lacks it before it attaches the cape. SetStatus
 * starts the same named state on the character and the cape. SetBlink makes Update switch the
 * sprites' alpha every 0.1 s until blinking is turned off.
 */
using UnityEngine;

/// <summary>
/// キャラクター(とケープ)の表示とアニメーション
/// </summary>
public class Character : MonoBehaviour
{
	public enum Status
	{
		kPlay,
		kPlayLeft,
		kPlayRight,
		kPlayBoosterIn,
		kPlayBoosterOut,
		kPlayTired,
		kPlayEatBigFruit,
		kPlayDie,
		kPlayRevive,
		kHelp,
	}

	/// <summary>
	/// These names must stay in Status order, because SetStatus indexes this array by the enum
	/// value; the cape's Animator needs states with the same names.
	/// </summary>
	string[] kStatusString = new string[] {
		"character_play",			// kPlay
		"character_playleft",		// kPlayLeft
		"character_playright",		// kPlayRight
		"character_boosterin",		// kPlayBoosterIn
		"character_boosterout",		// kPlayBoosterOut
		"character_tired",			// kPlayTired
		"character_eatbigfruit",	// kPlayEatBigFruit
		"character_die",			// kPlayDie
		"character_revive",			// kPlayRevive
		"character_help",			// kHelp
	};

	const float kBlinkInterval = 0.1f;	//!< 点滅の間隔

	public Animator		m_anim;				//!< キャラクターのアニメーション
	public GameObject[]	m_uiCapeParent;		//!< ケープの位置 (CapeInfo.PosIndex)
	public GameObject	m_uiCenter;			//!< キャラクターの中心

	Animator			m_animCape;			//!< ケープのアニメーション
	bool				m_blink;

	/// <summary>
	/// キャラクターを作って parent に付ける
	/// </summary>
	public static Character CreateCharacter(GameObject parent, int characterId, int capeId)
	{
		CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo(characterId);
		if (charInfo == null)
		{
			charInfo = ResourceManager.Instance.GetCharacterInfo(1);
		}

		GameObject go = NGUITools.AddChild(parent, charInfo.Prefab);
		Character character = go.GetComponent<Character>();
		if (character == null)
		{
			character = go.AddComponent<Character>();
		}

		CapeInfo capeInfo = ResourceManager.Instance.GetCapeInfo(capeId);
		if (capeInfo != null)
		{
			character.SetCape(capeInfo);
		}

		return character;
	}

	void SetCape(CapeInfo capeInfo)
	{
		GameObject capeParent = gameObject;
		// With no array, or with a PosIndex outside it, the cape goes on the character's root
		// object.
		if (m_uiCapeParent != null && capeInfo.PosIndex >= 0 && capeInfo.PosIndex < m_uiCapeParent.Length)
		{
			capeParent = m_uiCapeParent[capeInfo.PosIndex];
		}

		GameObject cape = NGUITools.AddChild(capeParent, capeInfo.Prefab);
		m_animCape = cape.GetComponentInChildren<Animator>();
	}

	public void SetStatus(Status status)
	{
		if (m_anim)
		{
			// Layer -1 takes the first layer holding a state of that name, and time 0 starts it
			// from its beginning, even if it is already playing.
			m_anim.Play(kStatusString[(int)status], -1, 0f);
		}
		if (m_animCape)
		{
			m_animCape.Play(kStatusString[(int)status], -1, 0f);
		}
	}

	public void ResetStatus()
	{
		SetStatus(Status.kPlay);
	}

	public void SetSpeed(float speed)
	{
		// This changes only the character's speed; SetSpeedCape sets the cape's separately.
		if (m_anim)
		{
			m_anim.speed = speed;
		}
	}

	public void SetSpeedCape(float speed)
	{
		if (m_animCape)
		{
			m_animCape.speed = speed;
		}
	}

	public void SetBlink(bool enable)
	{
		m_blink = enable;
		if (m_blink == false)
		{
			// Turning blinking off restores full opacity, since Update may have left the sprites
			// at 0.3.
			SetAlpha(1f);
		}
	}

	void Update()
	{
		if (m_blink)
		{
			// For example, Time.time 0.25 gives 2, which is even, so the sprites are shown at full
			// alpha; 0.35 gives 3, which is odd, so they are dimmed to 0.3.
			bool show = ((int)(Time.time / kBlinkInterval) % 2) == 0;
			SetAlpha(show ? 1f : 0.3f);
		}
	}

	void SetAlpha(float alpha)
	{
		// The search runs on every call, so renderers added later, such as the cape's, are
		// included.
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].SetAlpha(alpha);
		}
	}
}
