/*
 * Loads the game item catalogue from Xml/GameItemInfo, indexes it by name and category, and
 * registers one object pool per item. It keeps the sum of drop chances as a total weight. Whether
 * the normal or RUSH chance is summed follows PlayerInfo.Instance.RushMode at the moment of
 * summing. ReloadDropProb re-reads both chances and recomputes the sum, and ResetGameItemProb
 * overrides one item's normal chance at run time.
 */
using System.Collections.Generic;//字典/列表
using System.Xml;

using UnityEngine;//Unity引擎

public class ResourceGameItemInfo {
    private bool m_isLoad = false;

    private Dictionary<string, GameItemInfo> m_data = new Dictionary<string, GameItemInfo>();
    private Dictionary<Const.GameItemCategory, List<GameItemInfo>> m_dataByCategory
        = new Dictionary<Const.GameItemCategory,List<GameItemInfo>>();
    /// <summary>
    /// Summed weight; e.g. two items with normal chances 30 and 20 and RUSH chances 10 and 60 give
    /// 50 in normal mode and 70 in RUSH mode.
    /// </summary>
    private int m_dropItemSum = 0;

    public ResourceGameItemInfo() {
    }

    public Dictionary<string, GameItemInfo> Data {
        get {
            return m_data;
        }
    }

    public int DropItemProbSum {
        get {
            return m_dropItemSum;
        }
    }
    public void Load() {
        if (m_isLoad == true)
            return;

        // Reset before summing so the total covers only the items kept by this pass.
        m_dropItemSum = 0;
        XmlDocument doc = HelpXml.LoadInResource("Xml/GameItemInfo");
        XmlNodeList nodeList = doc.SelectNodes("gameiteminfo/gameitem");

        foreach (XmlNode node in nodeList) {
            GameItemInfo info = new GameItemInfo();
            info.Init(node);

            //已经存在相同的名称，不能再注册了
            if (m_data.ContainsKey(info.Name) == true) {
                // A repeated name is skipped before the sum, so only the first entry counts toward
                // the weight.
                continue;
            }
            m_data[info.Name] = info;

            //按照 category 注册
            if (m_dataByCategory.ContainsKey(info.Category)) {
                m_dataByCategory[info.Category].Add(info);
            }
            else {
                List<GameItemInfo> list = new List<GameItemInfo>();
                m_dataByCategory[info.Category] = list;
                m_dataByCategory[info.Category].Add(info);
            }
            if(PlayerInfo.Instance.RushMode) {
                m_dropItemSum += info.DropProbRushMode;
            }
            else {
                m_dropItemSum += info.DropProb;
            }

            ObjectPoolManager.Instance.AddObjectPool(info.ObjectName, info.Prefab, info.PrefabCount, false);
        }
        m_isLoad = true;
    }
    /// <summary>
    /// Before the first Load this just runs Load; afterwards it refreshes the chances of known
    /// items in place, without touching pools or categories, and recomputes the sum for the current
    /// RushMode.
    /// </summary>
    public void ReloadDropProb(){
        if(m_isLoad == false) {
            Load();
            return;
        }

        m_dropItemSum = 0;
        XmlDocument doc = HelpXml.LoadInResource("Xml/GameItemInfo");
        XmlNodeList nodeList = doc.SelectNodes("gameiteminfo/gameitem");

        foreach (XmlNode node in nodeList) {
            string name ;
            if (!HelpXml.GetValue(node, "name", out name)) {
            }

            int prob = 0;
            if(!HelpXml.GetValue(node, "dropprob", out prob))
            {
            }

            int probRushMode = 0;
            if(!HelpXml.GetValue(node, "dropprob_rushmode", out probRushMode))
            {
            }

            // Names in the resource that are not already in Data are ignored and add nothing to
            // the sum.
            if(Data.ContainsKey(name)){
                Data[name].DropProb = prob;
                Data[name].DropProbRushMode = probRushMode;
                if(PlayerInfo.Instance.RushMode) {
                    m_dropItemSum += probRushMode;
                }
                else {
                    m_dropItemSum += prob;
                }
            }
        }        
    }
    public GameItemInfo GetByCategory(Const.GameItemCategory category, int index) {
        if (m_dataByCategory.ContainsKey(category) == false) {
            return null;
        }

        List<GameItemInfo> list = m_dataByCategory[category];

        if (index < 0 || index >= list.Count) {
            return null;
        }

        return list[index];
    }

    /// <summary>
    /// Returns 0 for a category with no items.
    /// </summary>
    public int GetCount(Const.GameItemCategory category) {
        if (m_dataByCategory.ContainsKey(category) == false)
            return 0;

        List<GameItemInfo> list = m_dataByCategory[category];
        if (list == null)
            return 0;

        return list.Count;
    }

    /// <summary>
    /// Does nothing for an unknown name; otherwise it recomputes the sum over all items from their
    /// normal DropProb, whatever the current mode.
    /// </summary>
    public void ResetGameItemProb(string itemName, int prob) {
        if(m_data.ContainsKey(itemName)) {
            m_data[itemName].DropProb = prob;
            m_dropItemSum = 0;
            foreach(KeyValuePair<string, GameItemInfo>info in m_data) {
                GameItemInfo gii = info.Value;
                m_dropItemSum += gii.DropProb;
            }
        }
    }
}
