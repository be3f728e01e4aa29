/*
 * Loads skill missile definitions from the Xml/SkillMissileInfo resource into a dictionary keyed
 * by Name, and registers an object pool for each new entry's prefab.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ResourceSkillMissileInfo
{
    public Dictionary<string, SkillMissileInfo> Data { get { return m_data; } }

    public ResourceSkillMissileInfo()
    {
    }

    public void Load()
    {
        // Later calls return at once, so the XML is read and pools are added only once per
        // instance.
        if (m_isLoad == true)
        {
            return;
        }

        XmlDocument doc = HelpXml.LoadInResource("Xml/SkillMissileInfo");
        XmlNodeList nodeList = doc.SelectNodes("skillmissileinfo/skillmissile");
        foreach (XmlNode node in nodeList)
        {
            SkillMissileInfo info = new SkillMissileInfo();
            info.Init(node);

            // A repeated Name keeps the first entry; the later one is dropped and gets no pool.
            if (m_data.ContainsKey(info.Name) == true)
            {
                continue;
            }

            m_data.Add(info.Name, info);

            ObjectPoolManager.Instance.AddObjectPool(info.ObjectName, info.Prefab, 2, false);
        }

        m_isLoad = true;
    }

    private bool m_isLoad;
    private Dictionary<string, SkillMissileInfo> m_data = new Dictionary<string, SkillMissileInfo>();
}
