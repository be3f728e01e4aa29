/*
 * Loads a key-to-string table from an XML resource under Xml/, by default from the file named by
 * ExLocalization. Load runs once; Reset clears both the table and the flag, which allows a reload,
 * for example from another language file.
 */
using System.Collections.Generic;
using System.Xml;

public class ResourceStringInfo
{
    public Dictionary<string, string> Data { get { return m_data; } }

    public ResourceStringInfo()
    {
    }

    public void Reset()
    {
        m_data.Clear();
        m_isLoad = false;
    }

    public void Load(string fileName)
    {
        if (m_isLoad == true)
        {
            return;
        }

        XmlDocument doc = HelpXml.LoadInResource("Xml/" + fileName);

        XmlNodeList nodeList = doc.SelectNodes("stringinfo/string");
        foreach (XmlNode node in nodeList)
        {
            string key;
            if (HelpXml.GetValue(node, "key", out key) == false)
            {
            }

            string str;
            if (HelpXml.GetValue(node, "string", out str) == false)
            {
            }

            // A repeated key keeps its first string.
            if (m_data.ContainsKey(key) == true)
            {
                continue;
            }

            m_data.Add(key, str);
        }

        m_isLoad = true;
    }

    public void Load()
    {
        // The file name is read at call time, so a load after Reset follows the current
        // localization.
        string fileName = ExLocalization.Instance.CurrentStringInfoFileName;

        Load(fileName);
    }

    private bool m_isLoad;
    private Dictionary<string, string> m_data = new Dictionary<string, string>();
}
