using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class DailyRankReward
{
	private int m_rankId;
	public int RankId
	{
		get { return m_rankId; }
		set { m_rankId = value; }
	}

	private int m_category;
	public int Category
	{
		get { return m_category; }
		set { m_category = value; }
	}

	private int m_itemId;
	public int ItemId
	{
		get { return m_itemId; }
		set { m_itemId = value; }
	}

	private int m_amount;
	public int Amount
	{
		get { return m_amount; }
		set { m_amount = value; }
	}

	public void Init(XmlNode node)
	{
		if(HelpXml.GetValue(node, "rankid", out m_rankId) == false)
		{
#if LOAD_LOG
			Debug.LogError("DailyRankReward Init HelpXml.GetAttrValue() is false rankid");
#endif
		}

		if(HelpXml.GetValue(node, "category", out m_category) == false)
		{
#if LOAD_LOG
			Debug.LogError("DailyRankReward Init HelpXml.GetAttrValue() is false category");
#endif
		}

		if(HelpXml.GetValue(node, "itemid", out m_itemId) == false)
		{
#if LOAD_LOG
			Debug.LogError("DailyRankReward Init HelpXml.GetAttrValue() is false itemid");
#endif
		}

		if(HelpXml.GetValue(node, "amount", out m_amount) == false)
		{
#if LOAD_LOG
			Debug.LogError("DailyRankReward Init HelpXml.GetAttrValue() is false amount");
#endif
		}
	}
}

public class ResourceDailyRankRewardInfo 
{
	private bool								m_isLoad = false;
	private Dictionary<int, DailyRankReward>	m_data = new Dictionary<int, DailyRankReward>();
	public Dictionary<int, DailyRankReward> Data
	{
		get { return m_data; }
	}

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}

		XmlDocument xml = HelpXml.LoadInResource("Xml/DailyRankRewardInfo");

		XmlNodeList xmlNodeList = xml.SelectNodes("dailyrankrewardinfo/reward");
		foreach(XmlNode node in xmlNodeList)
		{
			DailyRankReward info = new DailyRankReward();
			info.Init(node);
			m_data.Add(info.RankId, info);
		}

		m_isLoad = true;
	}

	public DailyRankReward GetInfo(int rank)
	{
		if(m_data.ContainsKey(rank) == false)
		{
#if LOAD_LOG
			Debug.LogError("ResourceOpenGachaInfo GetInfo IsContains Key " + rank);
#endif
			return null;
		}
		return m_data[rank];
	}
}
