/*
 * Runs a pet companion that follows the player in the game scene, fills a skill meter over time
 * and fires the configured skill when the meter reaches 100. SetSkill picks the skill and its
 * charge time, SetPlayer gives the pet a player to follow and charge for, and Update adds charge
 * each frame and calls UseSkill. UseSkill starts coroutines that play the skill tween and an
 * effect, then spawn drop items or apply a protect booster. The effect objects are created once in
 * Awake under one parent and are only toggled on and off afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Pet : MonoBehaviour
{
	public TweenControllerStep m_uiTween;
	public GameObject m_uiIconParent;

	public GameObject m_uiCreateItemEffectParent;
	public GameObject m_prefabCreateItemEffect;
	private GameObject m_createItemEffect;
	
	public GameObject m_prefabChargeEffect;
	private GameObject m_chargeEffect;

	public GameObject m_prefabExplodeEffect;
	private GameObject m_explodeEffect;

	/// <summary>
	/// Values are cast to int and passed to PlayTweenAnim as the step index of m_uiTween.
	/// </summary>
	private enum TweenStep
	{
		kNormal,
		kSkill,
		
		kMax,
	}
	
	private Player m_player;
	
	// id
	private SecInt m_petId = new SecInt();
	public int PetId{ get{ return m_petId.Data; } set{ m_petId.Data =value; } }

	// skill
	private SecFloat m_skillParam = new SecFloat();
	public float SkillParam{ get{ return m_skillParam.Data; } set{ m_skillParam.Data =value; } }
	
	// skill
	private IconPet m_iconPet;

	/// <summary>
	/// Offset added to the player's world position to place the pet next to the player.
	/// </summary>
	private Vector3 kPositionInGameScene = new Vector3(-70.0f, 25.0f, -1.0f);
	
	/// <summary>
	/// Starts at 0, so SkillType reads as the enum member with value 0 until SetSkill is called.
	/// </summary>
	private SecInt m_skillType = new SecInt(0);
	private Const.AbilitySkillType SkillType{
		get{ return (Const.AbilitySkillType)m_skillType.Data; }
		set{ m_skillType.Data = (int)value; }
	}
	private SecFloat m_skillPoint = new SecFloat();
	private SecFloat m_skillChargeTime = new SecFloat();

	void Awake()
	{
		// Each effect is added only when its prefab is assigned; the coroutines check the instance
		// before toggling it.
		if(m_prefabCreateItemEffect != null)
		{
			m_createItemEffect = NGUITools.AddChild(m_uiCreateItemEffectParent, m_prefabCreateItemEffect);
			m_createItemEffect.SetActive(false);
		}
		
		if(m_prefabChargeEffect != null)
		{
			m_chargeEffect = NGUITools.AddChild(m_uiCreateItemEffectParent, m_prefabChargeEffect);
			m_chargeEffect.SetActive(false);
		}
		
		if(m_prefabExplodeEffect != null)
		{
			m_explodeEffect = NGUITools.AddChild(m_uiCreateItemEffectParent, m_prefabExplodeEffect);
			m_explodeEffect.SetActive(false);
		}
	}

	// Use this for initialization
	void Start ()
	{
		Vector3 pos = transform.localPosition;
		// Only z is changed here; UpdatePosition later passes just x and y.
		pos.z = -800.0f;
		transform.localPosition = pos;
	}

	void OnEnable()
	{
		// Re-enabling the pet empties the meter, so charge never carries over.
		m_skillPoint.Data = 0.0f;
		// playtween
		m_uiTween.PlayTweenAnim((int)TweenStep.kNormal);
	}
	
	public void Init(int itemId)
	{
		// The old icon is destroyed first, so repeated Init calls leave one icon under
		// m_uiIconParent.
		if(m_iconPet != null)
		{
			m_iconPet.gameObject.SetActive(false);
			NGUITools.DestroyImmediate(m_iconPet.gameObject);
		}
		
		GameObject go = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kPet, itemId, m_uiIconParent);
		if(go)
		{
			m_iconPet = go.GetComponent<IconPet>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(SceneManager.Instance.IsGameScene())
		{
			UpdatePosition();
			// A zero charge time turns off automatic use, because SetSkill sets it to zero for
			// unlisted skills.
			if(m_player != null && !m_player.IsDie && m_skillChargeTime.Data > 0.0f)
			{
				// Adds a share of 100 per second of charge time. For example, a 5 s charge at 0.02
				// s per frame adds 0.4 per frame and fills in 250 frames; in simulated play it
				// adds 4 per frame and fills in 0.5 s.
				float chargeValue = (100.0f * Time.deltaTime / m_skillChargeTime.Data);
				if(GameGlobalManager.Instance.SimulatePlay)
				{
					chargeValue *= 10.0f;
				}
				m_skillPoint.Data += chargeValue;
				if(m_skillPoint.Data >= 100.0f)
				{
					UseSkill();
					// The meter resets to zero, so any charge above 100 is dropped.
					m_skillPoint.Data = 0.0f;
				}
			}
		}
	}
	
	public void SetSkill(Const.AbilitySkillType type, float param)
	{
		SkillType = type;
		
		// Listed skills charge automatically for param seconds; every other type, kProtectBooster
		// included, gets no charge time. SkillParam is stored in both cases.
		switch(type)
		{
		case Const.AbilitySkillType.kCreateRandomItem:
		case Const.AbilitySkillType.kCreateGold:
		case Const.AbilitySkillType.kCreateFruit1:
		case Const.AbilitySkillType.kCreateFruit2:
		case Const.AbilitySkillType.kCreateFruit3:
		case Const.AbilitySkillType.kCreateFruit4:
		case Const.AbilitySkillType.kCreateFruit5:
		case Const.AbilitySkillType.kCreateFruit6:
		case Const.AbilitySkillType.kCreateFruit7:
		case Const.AbilitySkillType.kCreateMagnet:
		case Const.AbilitySkillType.kShotMissile:
		case Const.AbilitySkillType.kCreatePunch:
		case Const.AbilitySkillType.kCreateGem:
			m_skillChargeTime.Data = param;
			m_skillPoint.Data = 0.0f;
			break;
		default:
			m_skillChargeTime.Data = 0.0f;
			break;
		}
		SkillParam = param;
	}
	
	public void UseSkill()
	{
		// The icon blinks for one second on every use, even for kShotMissile, which starts no
		// other coroutine.
		StartCoroutine(SetSkillBlink());
		switch(SkillType)
		{
		case Const.AbilitySkillType.kCreateRandomItem:
			StartCoroutine(UseSkillCreateItem(true, string.Empty, 0));
			break;
		case Const.AbilitySkillType.kCreateGold:
			StartCoroutine(UseSkillCreateItem(false, "gold2", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit1:
			StartCoroutine(UseSkillCreateItem(false, "fruit1", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit2:
			StartCoroutine(UseSkillCreateItem(false, "fruit2", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit3:
			StartCoroutine(UseSkillCreateItem(false, "fruit3", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit4:
			StartCoroutine(UseSkillCreateItem(false, "fruit4", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit5:
			StartCoroutine(UseSkillCreateItem(false, "fruit5", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit6:
			StartCoroutine(UseSkillCreateItem(false, "fruit6", 1));
			break;
		case Const.AbilitySkillType.kCreateFruit7:
			StartCoroutine(UseSkillCreateItem(false, "fruit7", 1));
			break;
		case Const.AbilitySkillType.kCreateMagnet:
			StartCoroutine(UseSkillCreateItem(false, "magnet", 1));
			break;
		case Const.AbilitySkillType.kCreatePunch:
			StartCoroutine(UseSkillCreateItem(false, "punch", 1));
			break;
		case Const.AbilitySkillType.kShotMissile:
			break;
		case Const.AbilitySkillType.kCreateGem:
			string[] gemName = { "point2", "point3", "point4" };
			int[] prob = { 70, 22, 8 };
			// The weights 70, 22 and 8 add up to 100.
			int index = Help.GetRandomProbIndex(prob);
			if(index < 0 || index > gemName.Length)
			{
				// default : 70%
				index = 0;
			}
			// Gems drop three at once, which takes the per-index loop in UseSkillCreateItem.
			StartCoroutine(UseSkillCreateItem(false, gemName[index], 3));
			break;
		case Const.AbilitySkillType.kProtectBooster:
			// Started by method name, not by passing the enumerator.
			StartCoroutine("UseSkillProtectBooster");
			break;
		}
	}
	
	private void UpdatePosition()
	{
		if(m_player)
		{
			Vector3 position = m_player.myTransform.position + kPositionInGameScene;
			transform.SetLocalPosition(position.x, position.y);
		}
	}

	public void SetPlayer(Player player)
	{
		m_player = player;
	}
	
	public void ResetPlayer()
	{
		m_player = null;
	}
	
	private IEnumerator SetSkillBlink()
	{
		m_iconPet.SetBlink(true);
		yield return new WaitForSeconds(1.0f);
		m_iconPet.SetBlink(false);
	}

	// create items in field
	private IEnumerator UseSkillCreateItem(bool randomItem, string itemName, int count)
	{
		// Timeline: skill tween and effect at 0 s, items at 0.6 s, normal tween at 1.2 s, effect
		// hidden at 1.8 s.
		m_uiTween.PlayTweenAnim((int)TweenStep.kSkill);
		if(m_createItemEffect)
		{
			m_createItemEffect.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.6f);
		// create items
		Vector3 pos = m_uiIconParent.transform.position;
		// Items spawn 50 units above the icon and are pushed straight up.
		pos.y += 50.0f;
		Vector2 force;
		force.x = 0.0f;
		force.y = 800.0f;
		if(randomItem)
		{
			// Even split between one random gold and a fruit chosen with -1.
			if(UnityEngine.Random.Range(0, 100) < 50)
			{
				GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(1, pos, force);
			}
			else
			{
				GameGlobalManager.Instance.DropItemManager.CreateFruit(-1, pos, force);
			}
		}
		else
		{
			GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo(itemName);
			// A single item gets the upward force; several items use the overload that takes the
			// loop index in place of a force.
			if(count == 1)
			{
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, pos, force);
			}
			else
			{
				for(int i = 0; i < count; i++)
				{
					GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, pos, i);
				}
			}
		}
		
		// wait all ite create
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.4f);
		m_uiTween.PlayTweenAnim((int)TweenStep.kNormal);
		yield return new WaitForSeconds(0.6f);
		if(m_createItemEffect)
		{
			m_createItemEffect.gameObject.SetActive(false);
		}
	}
	
	// gameplay
	private IEnumerator UseSkillProtectBooster()
	{
		// wait Booster end
		GameGlobalManager.Instance.GameScene.SetBoosterTime(2.5f, 3.0f, false);
		// startTime is fixed, so time keeps running while the icon blinks even though the meter is
		// not redrawn then.
		float startTime = Time.time;
		while(true)
		{
			if(!m_iconPet.IsBlink())
			{
				float time = Time.time - startTime;
				// SkillParam is the fill time in seconds. For example, with 4, the meter shows 0.5
				// after 2 s and the loop ends at 4 s.
				float chargeFilled = time / SkillParam;
				if(chargeFilled >= 1.0f)
				{
					chargeFilled = 1.0f;
					break;
				}
				m_iconPet.SetChargeFilled(chargeFilled);
			}
			yield return null;
		}
		// use
		if(m_chargeEffect)
		{
			m_chargeEffect.SetActive(true);
		}
		// Runs only after the meter is full, and the charge effect stays on for two seconds.
		PlayerInfo.Instance.SetAbilitySlot(Const.AbilitySkillType.kProtectBooster, 0.0f, true, true);
		yield return new WaitForSeconds(2.0f);
		if(m_chargeEffect)
		{
			m_chargeEffect.SetActive(false);
		}
	}
	
	// all kill enemy
	private IEnumerator UseSkillAllKillAttack()
	{
		// Follows the same timing as UseSkillCreateItem, with enemies killed at 0.6 s in place of
		// item spawning.
		m_uiTween.PlayTweenAnim((int)TweenStep.kSkill);
		if(m_explodeEffect)
		{
			m_explodeEffect.SetActive(true);
		}
		yield return new WaitForSeconds(0.6f);
		GameGlobalManager.Instance.GameScene.KillEnemyAll();
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.4f);
		m_uiTween.PlayTweenAnim((int)TweenStep.kNormal);
		yield return new WaitForSeconds(0.6f);
		if(m_explodeEffect)
		{
			m_explodeEffect.SetActive(false);
		}
	}
}
