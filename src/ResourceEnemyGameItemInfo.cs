/*
 * Holds the enemy-to-item drop rules from Xml/EnemyGameItemInfo and rolls whether a defeated enemy
 * drops its item. GetRandomGameItem looks up the rule by enemy name and scales its chance. It
 * returns the pool name of the matching GameItemInfo, or an empty string.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
public class ResourceEnemyGameItemInfo {
    private bool m_isLoad = false;
    private Dictionary<string, EnemyGameItemInfo> m_data = new Dictionary<string, EnemyGameItemInfo>();

    public ResourceEnemyGameItemInfo() {
    }

    public void Load() {
        if (m_isLoad == true)
            return;

        XmlDocument doc = HelpXml.LoadInResource("Xml/EnemyGameItemInfo");
        XmlNodeList nodeList = doc.SelectNodes("enemygameiteminfo/enemygameitem");

        foreach (XmlNode node in nodeList) {
            EnemyGameItemInfo info = new EnemyGameItemInfo();
            info.Init(node);
            // Add throws on a repeated enemy name, so each enemy may have only one rule.
            m_data.Add(info.EnemyName, info);
        }

        m_isLoad = true;
    }

    public bool HasEnemyGameItemInfo(string enemyName) {
        return m_data.ContainsKey(enemyName);
    }

    public string GetRandomGameItem(string enemyName, int distance, int addProbPercent) {
        if (HasEnemyGameItemInfo(enemyName) == false)
            return string.Empty;

        EnemyGameItemInfo info = m_data[enemyName];
        int probComp = Random.Range(0,100);
        // Example: chance 20 with addProbPercent 50 gives 30, and a roll of 0 to 99 drops when it
        // is below that, 30 times in 100; a result of 100 or more always drops.
        int currentProb = (int)(info.GetDropProb(distance) * (1.0f+addProbPercent / 100.0f));
        if(probComp < currentProb){
            GameItemInfo gameItemInfo  = ResourceManager.Instance.GetGameItemInfo(info.ItemName);
            if(gameItemInfo != null)
                return gameItemInfo.ObjectName;
        }

        return string.Empty;
    }
}
