/*
 * Describes one in-game pickup item parsed from XML: name, category, pool size, prefab and two
 * drop chances, one for normal play and one for RUSH mode. Init loads the prefab and writes the
 * name and category onto its Item component. ResourceGameItemInfo owns these records and uses the
 * drop chances as weights.
 */
using System.Collections.Generic;//字典/列表
using System.Xml;

using UnityEngine;//Unity引擎
public class GameItemInfo {
    private const string kObjectName = "GameItemInfo";
    [HideInInspector]
    private string m_name;
    private GameObject m_prefab;
    private int m_prefabCount;

    [HideInInspector]
    private string m_objectName = string.Empty;

    private Const.GameItemCategory m_category = Const.GameItemCategory.kNone;
    private SecInt m_dropProb = new SecInt();//掉落确率（满分100）
    private SecInt m_dropProbRushMode = new SecInt();//RUSHMode下掉落确率（满分100）
    public GameItemInfo() {
    }

    /// <summary>
    /// Same lazy caching as the other ObjectName getters: a read before Init keeps "GameItemInfo_"
    /// for good.
    /// </summary>
    public string ObjectName {
        get {
            if (m_objectName == string.Empty)
                m_objectName = kObjectName + "_" + m_name;

            return m_objectName;
        }
    }

    public string Name {
        get {
            return m_name;
        }
    }

    public Const.GameItemCategory Category {
        get {
            return m_category;
        }
    }

    public Object Prefab {
        get {
            return m_prefab;
        }
    }

    public int PrefabCount {
        get {
            return m_prefabCount;
        }
    }

    /// <summary>
    /// Writable so ResourceGameItemInfo can replace chances after load without rebuilding the
    /// record.
    /// </summary>
    public int DropProb {
        get {
            return m_dropProb.Data;
        }
        set {
            m_dropProb.Data = value;
        }
    }

    public int DropProbRushMode  {
        get {
            return m_dropProbRushMode.Data;
        }
        set {
            m_dropProbRushMode.Data = value;
        }
    }

    public void Init(XmlNode node) {
        if (!HelpXml.GetValue(node, "name", out m_name)) {
        }

        string category;
        if (!HelpXml.GetValue(node, "category", out category)) {
        }
        m_category = GetItemCategory(category);

        int prefabCount = 0;
        if (!HelpXml.GetValue(node, "prefabcount", out prefabCount)) {
        }
        m_prefabCount = prefabCount;

        int prob = 0;
        if(!HelpXml.GetValue(node, "dropprob", out prob))
        {
        }
        m_dropProb.Data = prob;

        int probRushMode = 0;
        if(!HelpXml.GetValue(node, "dropprob_rushmode", out probRushMode))
        {
        }
        m_dropProbRushMode.Data = probRushMode;

        string prefab;
        if (!HelpXml.GetValue(node, "prefab", out prefab)) {
        }

        // Category must be resolved before this point, since it is copied onto the prefab's Item
        // component.
        m_prefab = ResourceManager.Instance.LoadResource(prefab, typeof(GameObject)) as GameObject;
        Item item = m_prefab.GetComponent<Item>();
        item.Name = m_name;
        item.Category = m_category;
    }

    /// <summary>
    /// Linear search of Const.GameItemCategoryName: the matching index becomes the enum value, so
    /// that name array must follow enum order; text with no match yields kNone.
    /// </summary>
    private Const.GameItemCategory GetItemCategory(string category) {
        int length = Const.GameItemCategoryName.Length;
        for (int index = 0; index < length; ++index) {
            if (Const.GameItemCategoryName[index] == category)
                return (Const.GameItemCategory)index;
        }

        return Const.GameItemCategory.kNone;
    }
}
