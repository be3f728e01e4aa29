using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class EffectInfo
{
	private const string kObjectName = "EffectInfo";

	private string m_name;
	
	private int m_category;

	private GameObject m_prefab;
	private int m_prefabCount;

	private string m_param;

	private string m_objectName = string.Empty;
	public string ObjectName
	{
		get 
		{
			if(m_objectName == string.Empty)
			{
				m_objectName = kObjectName + "_" + m_name;
			}
			return m_objectName; 
		}
	}

	public string Name
	{
		get { return m_name; }
	}

	public Const.EffectCategory Category
	{
		get { return (Const.EffectCategory)m_category; }
	}

	public Object Prefab
	{
		get { return m_prefab; }
	}

	public int PrefabCount
	{
		get { return m_prefabCount; }
	}

	public string Param
	{
		get { return m_param; }
	}

	public void Init(XmlNode node)
	{
		if(HelpXml.GetValue(node, "name", out m_name) == false)
		{
#if LOAD_LOG
			Debug.LogError("EffectInfo Init HelpXml.GetValue() is false name");
#endif
		}
		
		string categoryStr;
		if(HelpXml.GetValue(node, "category", out categoryStr) == false)
		{
#if LOAD_LOG
			Debug.LogError("EffectInfo Init HelpXml.GetValue() is false categoryStr");
#endif
		}
		m_category = (int)Const.GetEffectCategory(categoryStr);

		int prefabCount = 0;
		if(HelpXml.GetValue(node, "prefabcount", out prefabCount) == false)
		{
#if LOAD_LOG
			Debug.LogError("EffectInfo Init HelpXml.GetValue() is false prefabCount");
#endif
		}
		m_prefabCount = prefabCount;
		
		if(HelpXml.GetValue(node, "param", out m_param) == false)
		{
#if LOAD_LOG
			Debug.LogError("EffectInfo Init HelpXml.GetValue() is false param");
#endif
		}

		string prefabPaht = null;
		if(HelpXml.GetValue(node, "prefab", out prefabPaht) == false)
		{
#if LOAD_LOG
			Debug.LogError("EffectInfo Init HelpXml.GetValue() is false prefabPaht");
#endif
		}
		m_prefab = ResourceManager.Instance.LoadResource(prefabPaht, typeof(GameObject)) as GameObject;
		EffectObject effectObject = m_prefab.GetComponent<EffectObject>();
		effectObject.Name = m_name;
		effectObject.Param = m_param;
	}
}

public class ResourceEffectInfo 
{
	private bool							m_isLoad = false;

	private Dictionary<string, EffectInfo>	m_data = new Dictionary<string, EffectInfo>();
	public Dictionary<string, EffectInfo> Data
	{
		get { return m_data; }
	}
	
	private Dictionary<Const.EffectCategory, List<EffectInfo>> m_dataByCategory = new Dictionary<Const.EffectCategory, List<EffectInfo>>();

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}
		
		XmlDocument xml = HelpXml.LoadInResource("Xml/EffectInfo");
		
		XmlNodeList xmlNodeList = xml.SelectNodes("effectinfo/effect");
		foreach(XmlNode node in xmlNodeList)
		{
			EffectInfo info = new EffectInfo();
			info.Init(node);
			
			if(m_data.ContainsKey(info.Name) == true)
			{
#if LOAD_LOG
				Debug.LogError("ResourceEffectInfo Load IsContains Key Info.Name is " + info.Name);
#endif
				continue;
			}
			m_data[info.Name] = info;
			
			if(m_dataByCategory.ContainsKey(info.Category) == true)
			{
				m_dataByCategory[info.Category].Add(info);
			}
			else
			{
				List<EffectInfo> list = new List<EffectInfo>();
				m_dataByCategory[info.Category] = list;
				m_dataByCategory[info.Category].Add(info);
			}
			
			ObjectPoolManager.Instance.AddObjectPool(info.ObjectName, info.Prefab, info.PrefabCount, false);
		}
		
		m_isLoad = true;
	}
	
	public List<EffectInfo> GetByCategory(Const.EffectCategory category)
	{
		if(m_dataByCategory.ContainsKey(category) == false)
		{
#if LOAD_LOG
			Debug.LogError("ResourceFruitInfo GetByCategory IsContains Key " + category);
#endif
			return null;
		}
		
		return m_dataByCategory[category]; 
	}

}
