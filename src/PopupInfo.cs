/*
 * Maps popup names to prefab paths read from the Xml/PopupInfo resource. ResourcePopupInfo.Load
 * builds one PopupInfo per "popup" node and keeps the first entry for each name. The prefab itself
 * is not loaded here; only its path is stored.
 */
using System.Collections.Generic;//字典/列表
using System.Xml;

using UnityEngine;//Unity引擎
public class PopupInfo {
    private string m_name;
    private string m_path;

    public PopupInfo() {
    }

    public string Name {
        get {
            return m_name;
        }
    }

    public string Path {
        get {
            return m_path;
        }
    }

    public void Init(XmlNode node) {
        if (!HelpXml.GetValue(node, "name", out m_name)) {
        }

        // The path comes from the "prefab" attribute.
        if (!HelpXml.GetValue(node, "prefab", out m_path)) {
        }
    }
}

public class ResourcePopupInfo {
    private bool m_isLoad = false;
    private Dictionary<string, PopupInfo> m_data = new Dictionary<string, PopupInfo>();

    public ResourcePopupInfo() {
    }

    public Dictionary<string, PopupInfo> Data {
        get {
            return m_data;
        }
    }

    /// <summary>
    /// Runs at most once per instance; the resulting table is exposed through Data.
    /// </summary>
    public void Load() {
        if (m_isLoad == true)
            return;

        XmlDocument doc = HelpXml.LoadInResource("Xml/PopupInfo");
        XmlNodeList nodeList = doc.SelectNodes("popupinfo/popup");

        foreach (XmlNode node in nodeList) {
            PopupInfo info = new PopupInfo();
            info.Init(node);

            //已经存在相同的名称，不能再注册了
            if (m_data.ContainsKey(info.Name) == true) {
                continue;
            }

            m_data[info.Name] = info;
        }

        m_isLoad = true;
    }

}
