/*
 * Adds to ItemInfo the path of a pet's game prefab, read from the "game" child, and loads that
 * prefab only when Prefab is first read.
 */
using System.Xml;

using UnityEngine;

public class PetInfo : ItemInfo {
    //预设引用
    private GameObject m_prefab;

    //字符串资源全名
    private string m_prefabPath = string.Empty;

    public PetInfo() {
    }

    public GameObject Prefab {
        get {
            // The first read loads the asset, strips any UIPanel component from the asset itself
            // and stamps the pet id onto its Pet component; the result is cached, so this runs
            // once per PetInfo.
            if (m_prefab == null) {
                m_prefab = ResourceManager.Instance.LoadResource(m_prefabPath, typeof(GameObject)) as GameObject;

                UIPanel panel = m_prefab.GetComponent<UIPanel>();
                if(panel != null) {
                    Object.DestroyImmediate(panel, true);
                }

                Pet pet = m_prefab.GetComponent<Pet>();
                pet.PetId = this.ItemId;
            }
            return m_prefab;
        }
    }

    public override void Init(XmlNode node) {
        base.Init(node);

        XmlNode game = node.SelectSingleNode("game");
        if (!HelpXml.GetValue(game, "prefab", out m_prefabPath)) {
        }
    }
}
