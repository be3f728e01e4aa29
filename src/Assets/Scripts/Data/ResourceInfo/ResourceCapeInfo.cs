using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class CapeInfo : ItemInfo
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

	private int m_posIndex;
	public int PosIndex
	{
		get { return m_posIndex; }
	}

	public override void Init (XmlNode node)
	{
		base.Init (node);

		XmlNode gameNode = node.SelectSingleNode("game");
		if(HelpXml.GetValue(gameNode, "prefab", out m_prefabPath) == false)
		{
#if LOAD_LOG
			Debug.LogError("CapeInfo Init HelpXml.GetValue() is false m_prefab");
#endif
		}

		if(HelpXml.GetValue(gameNode, "pos_index", out m_posIndex) == false)
		{
#if LOAD_LOG
			Debug.LogError("CapeInfo Init HelpXml.GetValue() is false m_posIndex");
#endif
		}
	}
}

public class ResourceCapeInfo 
{
	private bool							m_isLoad = false;

	private Dictionary<int, CapeInfo>	m_data = new Dictionary<int, CapeInfo>();
	public Dictionary<int, CapeInfo> Data
	{
		get { return m_data; }
	}

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}

		XmlDocument xml = HelpXml.LoadInResource("Xml/CapeInfo");

		XmlNodeList xmlNodeList = xml.SelectNodes("capeinfo/cape");
		foreach(XmlNode node in xmlNodeList)
		{
			CapeInfo info = new CapeInfo();
			info.Init(node);

			if(m_data.ContainsKey(info.ItemId) == true)
			{
#if LOAD_LOG
				Debug.LogError("ResourceToyInfo Load IsContains Key " + info.ItemId);
#endif
				continue;
			}
			m_data[info.ItemId] = info;
		}

		m_isLoad = true;
	}
}
