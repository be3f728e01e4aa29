/*
 * Reads slot entries, each a name and a prefab path, from the Xml/SlotInfo resource into a
 * dictionary keyed by name; the load runs once per ResourceSlotInfo instance.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SlotInfo
{
    public string Name { get { return m_name; } }
    public string Path { get { return m_path; } }

    public SlotInfo()
    {
    }

    /// <summary>
    /// Each field takes whatever GetValue writes to its out argument; the returned bool is not
    /// acted on.
    /// </summary>
    public void Init(XmlNode node)
    {
        if (HelpXml.GetValue(node, "name", out m_name) == false)
        {
        }

        if (HelpXml.GetValue(node, "prefab", out m_path) == false)
        {
        }
    }

    private string m_name;
    private string m_path;
}

public class ResourceSlotInfo
{
    public Dictionary<string, SlotInfo> Data { get { return m_data; } }

    public ResourceSlotInfo()
    {
    }

    public void Load()
    {
        if (m_isLoad == true)
        {
            return;
        }

        XmlDocument doc = HelpXml.LoadInResource("Xml/SlotInfo");
        XmlNodeList nodeList = doc.SelectNodes("slotinfo/slot");
        foreach (XmlNode node in nodeList)
        {
            SlotInfo info = new SlotInfo();
            info.Init(node);

            // A repeated name keeps the first SlotInfo read.
            if (m_data.ContainsKey(info.Name) == true)
            {
                continue;
            }

            m_data.Add(info.Name, info);
        }

        m_isLoad = true;
    }

    private bool m_isLoad;
    private Dictionary<string, SlotInfo> m_data = new Dictionary<string, SlotInfo>();
}
