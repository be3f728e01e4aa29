/*
 * Parses enemy definitions from the Xml/EnemyInfo resource into EnemyInfo records and indexes them
 * by name and by category. ResourceEnemyInfo.Load creates one EnemyInfo per node and lets Init
 * load its prefab. It keeps the first entry for each name, appends that entry to its category list
 * in file order and registers an object pool under its ObjectName. Lookups go through Data or
 * GetByCategory once Load has run.
 */
using System.Collections.Generic;//字典/列表
using System.Xml;

using UnityEngine;//Unity引擎
public class EnemyInfo {
    private const string kObjectName = "EnemyInfo";
    private string m_name;
    private GameObject m_prefab;
    private int m_prefabCount;

    private string m_objectName = string.Empty;
    private SecInt m_category = new SecInt(0);

    public EnemyInfo() {
    }

    /// <summary>
    /// Built on first read and then cached, so read it only after Init; a read before Init caches
    /// "EnemyInfo_" with no name and keeps it.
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

    public Const.EnemyCategory Category {
        get {
            return (Const.EnemyCategory)m_category.Data;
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

    public void Init(XmlNode node) {
        if (!HelpXml.GetValue(node, "name", out m_name)) {
        }

        string category;
        if (!HelpXml.GetValue(node, "category", out category)) {
        }
        // The category text is turned into an enum by Const.GetEnemyCategory and stored as its int
        // value.
        m_category.Data = (int)Const.GetEnemyCategory(category);

        int prefabCount = 0;
        if (!HelpXml.GetValue(node, "prefabcount", out prefabCount)) {
        }
        m_prefabCount = prefabCount;

        string prefab;
        if (!HelpXml.GetValue(node, "prefab", out prefab)) {
        }

        // The name is written onto the loaded prefab's Enemy component, so it must be parsed
        // before this step; copies made from the prefab carry it.
        m_prefab = ResourceManager.Instance.LoadResource(prefab, typeof(GameObject)) as GameObject;
        Enemy enemy = m_prefab.GetComponent<Enemy>();
        enemy.Name = m_name;
    }
}

public class ResourceEnemyInfo {
    private bool m_isLoad = false;
    private Dictionary<string, EnemyInfo> m_data = new Dictionary<string, EnemyInfo>();
    private Dictionary<Const.EnemyCategory, List<EnemyInfo>> m_dataByCategory
        = new Dictionary<Const.EnemyCategory, List<EnemyInfo>>();

    public ResourceEnemyInfo() {
    }

    public Dictionary<string, EnemyInfo> Data {
        get {
            return m_data;
        }
    }

    public void Load() {
        // Runs at most once per instance; later calls return at once.
        if (m_isLoad == true)
            return;

        XmlDocument doc = HelpXml.LoadInResource("Xml/EnemyInfo");
        XmlNodeList nodeList = doc.SelectNodes("enemyinfo/enemy");

        foreach (XmlNode node in nodeList) {
            EnemyInfo info = new EnemyInfo();
            // Init runs before the duplicate check, so a repeated name still loads its prefab
            // before the entry is dropped.
            info.Init(node);

            //已经存在相同的名称，不能再注册了
            if (m_data.ContainsKey(info.Name) == true) {
                continue;
            }

            m_data[info.Name] = info;

            //按照 category 注册
            if (m_dataByCategory.ContainsKey(info.Category)) {
                m_dataByCategory[info.Category].Add(info);
            }
            else {
                List<EnemyInfo> list = new List<EnemyInfo>();
                m_dataByCategory[info.Category] = list;
                m_dataByCategory[info.Category].Add(info);
            }

            // Pools are keyed by ObjectName, so each kept enemy gets its own pool sized by
            // PrefabCount.
            ObjectPoolManager.Instance.AddObjectPool(info.ObjectName, info.Prefab, info.PrefabCount, false);
        }

        m_isLoad = true;
    }

    /// <summary>
    /// Index is the position within the category in XML order among kept entries; returns null for
    /// an unregistered category or an index outside the list.
    /// </summary>
    public EnemyInfo GetByCategory(Const.EnemyCategory category, int index) {
        if (m_dataByCategory.ContainsKey(category) == false) {
            return null;
        }

        List<EnemyInfo> list = m_dataByCategory[category];

        if (index < 0 || index >= list.Count) {
            return null;
        }

        return list[index];
    }
}
