using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BoxInfo
{
	private const string kObjectName = "BoxInfo";

	private string m_name;

	private GameObject m_prefab;
	private int m_prefabCount;
	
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
	
	private SecInt m_category = new SecInt();

	public Const.BoxCategory Category
	{
		get { return (Const.BoxCategory)m_category.Data; }
	}

	public Object Prefab
	{
		get { return m_prefab; }
	}
	
	public int PrefabCount
	{
		get{ return m_prefabCount; }
	}

	public void Init(XmlNode node)
	{
		if(HelpXml.GetValue(node, "name", out m_name) == false)
		{
#if LOAD_LOG
			Debug.LogError("BoxInfo Init HelpXml.GetValue() is false name");
#endif
		}
		
		string categoryStr = null;
		if(HelpXml.GetValue(node, "category", out categoryStr) == false)
		{
#if LOAD_LOG
			Debug.LogError("BoxInfo Init HelpXml.GetValue() is false category");
#endif
		}
		m_category.Data = (int)Const.GetBoxCategory(categoryStr);

		int prefabCount = 0;
		if(HelpXml.GetValue(node, "prefabcount", out prefabCount) == false)
		{
#if LOAD_LOG
			Debug.LogError("BoxInfo Init HelpXml.GetValue() is false prefabCount");
#endif
		}
		m_prefabCount = prefabCount;

		string prefabPath = null;
		if(HelpXml.GetValue(node, "prefab", out prefabPath) == false)
		{
#if LOAD_LOG
			Debug.LogError("BoxInfo Init HelpXml.GetValue() is false prefabPath");
#endif
		}
		m_prefab = ResourceManager.Instance.LoadResource(prefabPath, typeof(GameObject)) as GameObject;
		Box box = m_prefab.GetComponent<Box>();
		box.Name = m_name;
	}
}

public class ResourceBoxInfo 
{
	private bool						m_isLoad = false;

	private Dictionary<string, BoxInfo>	m_data = new Dictionary<string, BoxInfo>();
	public Dictionary<string, BoxInfo> Data
	{
		get { return m_data; }
	}

	private Dictionary<Const.BoxCategory, List<BoxInfo>> m_dataByCategory = new Dictionary<Const.BoxCategory, List<BoxInfo>>();

	public void Load()
	{
		if(m_isLoad == true)
		{
			return;
		}
		
		XmlDocument xml = HelpXml.LoadInResource("Xml/BoxInfo");
		
		XmlNodeList xmlNodeList = xml.SelectNodes("boxinfo/box");
		foreach(XmlNode node in xmlNodeList)
		{
			BoxInfo info = new BoxInfo();
			info.Init(node);

			if(m_data.ContainsKey(info.Name) == true)
			{
#if LOAD_LOG
				Debug.LogError("ResourceBoxInfo Load IsContains Key Info.Name is " + info.Name);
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
				List<BoxInfo> list = new List<BoxInfo>();
				m_dataByCategory[info.Category] = list;
				m_dataByCategory[info.Category].Add(info);
			}
		
			ObjectPoolManager.Instance.AddObjectPool(info.ObjectName, info.Prefab, info.PrefabCount, false);
		}
		
		m_isLoad = true;
	}

	public BoxInfo GetByCategory(Const.BoxCategory category, int index)
	{
		if(m_dataByCategory.ContainsKey(category) == false)
		{
#if LOAD_LOG
			Debug.LogError("ResourceFruitInfo GetByCategory IsContains Key " + category);
#endif
			return null;
		}
		
		List<BoxInfo> list = m_dataByCategory[category];
		if(index < 0 || index >= list.Count)
		{
#if LOAD_LOG
			Debug.LogError("ResourceFruitInfo GetByCategory Index Range Error " + index);
#endif
			return null;
		}
		
		return list[index]; 
	}

}
