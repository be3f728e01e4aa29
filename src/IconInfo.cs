/*
 * Reads icon data for one item from the "info" child of an item node, and ResourceIconInfo
 * collects these into a table keyed first by category and then by item id. Init always loads the
 * main icon prefab, but loads the head and shop-view prefabs only when their attributes are
 * present. Init is virtual so ItemInfo and PetInfo can read more child nodes from the same item
 * node after calling it.
 */
using System.Collections.Generic;//字典/列表
using System.Xml;

using UnityEngine;//Unity引擎
public class IconInfo {
    private int m_category;
    private int m_itemId;

    private GameObject m_iconPrefab;
    private GameObject m_iconHeadPrefab;
    private GameObject m_iconShopViewPrefab;

    public IconInfo() {
    }

    public int ItemId {
        get {
            return m_itemId;
        }
    }

    public int Category {
        get {
            return m_category;
        }
    }

    public GameObject IconPrefab {
        get {
            return m_iconPrefab;
        }
    }

    public GameObject IconHeadPrefab {
        get {
            return m_iconHeadPrefab;
        }
    }

    public GameObject IconShopViewPrefab {
        get {
            return m_iconShopViewPrefab;
        }
    }

    public virtual void Init(XmlNode node) {
        // Every field is read from this child, not from node itself; callers pass the outer item
        // element.
        XmlNode target = node.SelectSingleNode("info");

        int category = 0;
        if (!HelpXml.GetValue(target, "category", out category)) {
        }
        m_category = category;

        int itemId = 0;
        // The item id is read from the "sn" attribute.
        if (!HelpXml.GetValue(target, "sn", out itemId)) {
        }
        m_itemId = itemId;

        string iconPrefab;
        if (!HelpXml.GetValue(target, "iconprefab", out iconPrefab)) {
        }

        m_iconPrefab = ResourceManager.Instance.LoadResource(iconPrefab, typeof(GameObject)) as GameObject;

        // Optional prefab: when the attribute is empty the matching property stays null, so
        // callers must check it.
        string iconHeadPrefab = target.GetAttrValue("iconprefab_head");
        if (iconHeadPrefab != string.Empty) {
            m_iconHeadPrefab = ResourceManager.Instance.LoadResource(iconHeadPrefab, typeof(GameObject)) as GameObject;
        }

        string iconShopViewPrefab = target.GetAttrValue("iconprefab_shopview");
        if (iconShopViewPrefab != string.Empty) {
            m_iconShopViewPrefab = ResourceManager.Instance.LoadResource(iconShopViewPrefab, typeof(GameObject)) as GameObject;
        }
    }
}

public class ResourceIconInfo {
    private bool m_isLoad = false;
    /// <summary>
    /// Outer key is the category int, inner key is the item id.
    /// </summary>
    private Dictionary<int, Dictionary<int, IconInfo>> m_data = new Dictionary<int, Dictionary<int, IconInfo>>();

    public ResourceIconInfo() {
    }

    public void Load() {
        if (m_isLoad == true)
            return;

        XmlDocument doc = HelpXml.LoadInResource("Xml/IconInfo");
        XmlNodeList nodeList = doc.SelectNodes("iconinfo/icon");

        foreach (XmlNode node in nodeList) {
            IconInfo info = new IconInfo();
            info.Init(node);

            if (m_data.ContainsKey(info.Category)) {
                Dictionary<int, IconInfo> dic = m_data[info.Category];

                // The first entry wins for a repeated category and id pair; later ones are
                // skipped.
                if (dic.ContainsKey(info.ItemId)) {
                    continue;
                }
                dic.Add(info.ItemId, info);
            }
            else {
                Dictionary<int, IconInfo> dic = new Dictionary<int, IconInfo>();
                dic.Add(info.ItemId, info);
                m_data.Add(info.Category, dic);
            }
        }

        m_isLoad = true;
    }

    /// <summary>
    /// The enum is cast to int to match the stored category; returns null when either level of the
    /// table has no entry.
    /// </summary>
    public IconInfo GetIconInfo(Const.ItemCategory category, int itemId) {
        if (m_data.ContainsKey((int)category)) {
            Dictionary<int, IconInfo> dic = m_data[(int)category];
            if (dic.ContainsKey(itemId)) {
                return dic[itemId];
            }
        }
        return null;
    }
}
