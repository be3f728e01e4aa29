using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BonusBoxInfo
{
	private const int kBonusBoxCount = 5;

	private string[] m_name = new string[kBonusBoxCount];

	public string[] Name
	{
		get { return m_name; }
	}

	public void Init(XmlNode node)
	{
		for(int i = 0; i < kBonusBoxCount; ++i)
		{
			string field = "name0" + (i + 1);
			if(HelpXml.GetValue(node, field, out m_name[i]) == false)
			{
#if LOAD_LOG
				Debug.LogError("BonusBoxInfo Init HelpXml.GetValue() is false " + field);
#endif
			}
		}
	}
}

public class ResourceBonusBoxInfo 
{
	private bool						m_isLoad = false;
	private List<BonusBoxInfo>			m_data = new List<BonusBoxInfo>();
	public List<BonusBoxInfo> Data
	{
		get { return m_data; }
	}
	
	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}
		
		XmlDocument xml = HelpXml.LoadInResource("Xml/BonusBoxInfo");
		
		XmlNodeList xmlNodeList = xml.SelectNodes("bonusboxinfo/bonusbox");
		foreach(XmlNode node in xmlNodeList)
		{
			BonusBoxInfo info = new BonusBoxInfo();
			info.Init(node);
			m_data.Add(info);
		}
		
		m_isLoad = true;
	}
}
