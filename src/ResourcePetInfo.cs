/*
 * Loads pet definitions from Xml/PetInfo into a table keyed by item id, keeping the first entry
 * for each id. Pet prefabs are not loaded here; each PetInfo loads its own on first use of Prefab.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
public class ResourcePetInfo {
    private bool m_isLoad = false;
    private Dictionary<int, PetInfo> m_data = new Dictionary<int, PetInfo>();

    public ResourcePetInfo() {
    }

    public Dictionary<int, PetInfo> Data {
        get {
            return m_data;
        }
    }

    public void Load() {
        if (m_isLoad == true) {
            return;
        }

        XmlDocument doc = HelpXml.LoadInResource("Xml/PetInfo");
        XmlNodeList nodeList = doc.SelectNodes("petinfo/pet");

        foreach (XmlNode node in nodeList) {
            PetInfo info = new PetInfo();
            // Init runs before the id check, so a repeated id is parsed and then dropped.
            info.Init(node);

            //已经存在相同的ID，不能再注册了
            if (m_data.ContainsKey(info.ItemId) == true) {
                continue;
            }

            m_data[info.ItemId] = info;
        }

        m_isLoad = true;
    }
}
