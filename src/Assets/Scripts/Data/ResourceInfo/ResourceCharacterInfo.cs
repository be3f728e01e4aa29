using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class CombinationInfo
{
	private Const.ItemCategory m_category;
	public Const.ItemCategory Category
	{
		get { return m_category; }
		set { m_category = value; }
	}

	// pet id
	private int m_itemId;
	public int ItemId
	{
		get { return m_itemId; }
		set { m_itemId = value; }
	}
	
	private Const.AbilitySkillType m_skillType;
	public Const.AbilitySkillType SkillType
	{
		get { return m_skillType; }
		set { m_skillType = value; }
	}
	
	private float m_param;
	public float Param
	{
		get { return m_param; }
		set { m_param = value; }
	}
}

public class CharInfo : ItemInfo
{
	private string m_prefabPath = string.Empty;

	private GameObject m_prefab;
	public GameObject Prefab
	{
		get 
		{
			if(m_prefab == null)
			{
				m_prefab = ResourceManager.Instance.LoadResource(m_prefabPath, typeof(GameObject)) as GameObject;
			}
			
			return m_prefab; 
		}
	}

	public Const.CharacterSkillType CharacterSkillType
	{
		get { return (Const.CharacterSkillType)m_skillInfo.Type; }
	}

	private int m_hp;
	public int HP
	{
		get { return m_hp; }
	}

	private int m_hpIncrease;
	public int HPIncrease
	{
		get { return m_hpIncrease; }
	}

	private int m_attack;
	public int Attack
	{
		get { return m_attack; }
	}
	
	private int m_attackIncrease;
	public int AttackIncrease
	{
		get { return m_attackIncrease; }
	}
	public int GetHP(int level)
	{
		return HP + (HPIncrease * level);
	}
	public int GetAttack(int level)
	{
		return Attack + (AttackIncrease * (level - 1));
	}

	private string m_leaderboardId = string.Empty;
	public string LeaderboardId
	{
		get{ return m_leaderboardId; }
	}

	private Const.UnlockMissionType m_unlockMissionType;
	public Const.UnlockMissionType UnlockMissionType
	{
		get { return m_unlockMissionType; }
	}

	private int m_unlockMissionParam;
	public int UnlockMissionParam
	{
		get { return m_unlockMissionParam; }
	}

	private List<CombinationInfo> m_combinationList = new List<CombinationInfo>();
	public List<CombinationInfo> CombinationInfoList
	{
		get { return m_combinationList; }
	}

	public override void Init (XmlNode node)
	{
		base.Init (node);

		XmlNode gameNode = node.SelectSingleNode("game");
		if(HelpXml.GetValue(gameNode, "prefab", out m_prefabPath) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false prefab");
#endif
		}

		XmlNode gameInfoNode = node.SelectSingleNode("gameinfo");
		if(HelpXml.GetValue(gameInfoNode, "hp", out m_hp) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false hp");
#endif
		}
		if(HelpXml.GetValue(gameInfoNode, "hpincrease", out m_hpIncrease) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false hpincrease");
#endif
		}
		if(HelpXml.GetValue(gameInfoNode, "attack", out m_attack) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false attack");
#endif
		}
		if(HelpXml.GetValue(gameInfoNode, "attackincrease", out m_attackIncrease) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false attackincrease");
#endif
		}

		XmlNode unlockMissionNode = node.SelectSingleNode("unlockmission");
		int type = 0;
		if(HelpXml.GetValue(unlockMissionNode, "type", out type) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false type");
#endif
		}
		m_unlockMissionType = (Const.UnlockMissionType)type;

		if(HelpXml.GetValue(unlockMissionNode, "param", out m_unlockMissionParam) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false param");
#endif
		}

		XmlNodeList combinationNodeList = node.SelectNodes("combination");
		foreach(XmlNode combinationNode in combinationNodeList)
		{
			CombinationInfo combinationInfo = new CombinationInfo();
			combinationInfo.Category = Const.ItemCategory.kPet;

			int petId = 0;
			if(HelpXml.GetValue(combinationNode, "petid", out petId) == false)
			{
#if LOAD_LOG
				Debug.LogError("CharInfo Init HelpXml.GetValue() is false petId");
#endif
			}
			combinationInfo.ItemId = petId;

			int skillType = 0;
			if(HelpXml.GetValue(combinationNode, "type", out skillType) == false)
			{
#if LOAD_LOG
				Debug.LogError("CharInfo Init HelpXml.GetValue() is false skillType");
#endif
			}
			combinationInfo.SkillType = (Const.AbilitySkillType)skillType;

			float param = 0.0f;
			if(HelpXml.GetValue(combinationNode, "param", out param) == false)
			{
#if LOAD_LOG
				Debug.LogError("CharInfo Init HelpXml.GetValue() is false param");
#endif
			}
			combinationInfo.Param = param;

			m_combinationList.Add(combinationInfo);
		}

		XmlNode leaderboardNode = node.SelectSingleNode("leaderboard");
		if(HelpXml.GetValue(leaderboardNode, "id", out m_leaderboardId) == false)
		{
#if LOAD_LOG
			Debug.LogError("CharInfo Init HelpXml.GetValue() is false id");
#endif
		}
	}

}

public class ResourceCharacterInfo 
{
	private bool						m_isLoad = false;

	private Dictionary<int, CharInfo>	m_data = new Dictionary<int, CharInfo>();
	public Dictionary<int, CharInfo> Data
	{
		get { return m_data; }
	}

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}

		XmlDocument xml = HelpXml.LoadInResource("Xml/CharacterInfo");

		XmlNodeList xmlNodeList = xml.SelectNodes("characterinfo/character");
		foreach(XmlNode node in xmlNodeList)
		{
			CharInfo info = new CharInfo();
			info.Init(node);

			if(m_data.ContainsKey(info.ItemId) == true)
			{
#if LOAD_LOG
				Debug.LogError("ResourceCharacterInfo Load IsContains Key " + info.ItemId);
#endif
				continue;
			}
			m_data[info.ItemId] = info;
		}

		m_isLoad = true;
	}
}
