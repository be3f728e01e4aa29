using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class DecoInfo : ItemInfo
{
	public DecoInfo()
	{
	}
}

public class ResourceDecoInfo 
{
	private bool						m_isLoad = false;

	private Dictionary<int, DecoInfo>	m_data = new Dictionary<int, DecoInfo>();
	public Dictionary<int, DecoInfo> Data
	{
		get { return m_data; }
	}

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}

		XmlDocument xml = HelpXml.LoadInResource("Xml/DecoInfo");

		XmlNodeList xmlNodeList = xml.SelectNodes("decoinfo/deco");
		foreach(XmlNode node in xmlNodeList)
		{
			DecoInfo info = new DecoInfo();
			info.Init(node);

			if(m_data.ContainsKey(info.ItemId) == true)
			{
#if LOAD_LOG
				Debug.LogError("ResourceDecoInfo Load IsContains Key " + info.ItemId);
#endif
				continue;
			}
			m_data[info.ItemId] = info;
		}

		m_isLoad = true;
	}
}
