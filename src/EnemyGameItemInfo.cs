/*
 * Holds one enemy's drop rule for a single game item, parsed from an XML node by Init.
 * ResourceEnemyGameItemInfo keys these rules by enemy name, and GetDropProb combines the base
 * chance with a per-distance bonus.
 */
using UnityEngine;
using System.Xml;

public class EnemyGameItemInfo {
    [HideInInspector]
    private string m_enemyName;
    [HideInInspector]
    private string m_itemName;
    private SecInt m_dropProb = new SecInt();//掉落确率（满分100）
    private SecInt m_addByDistance = new SecInt();
    
    public EnemyGameItemInfo() {
    }

    public string EnemyName {
        get {
            return m_enemyName;
        }
    }

    public string ItemName {
        get {
            return m_itemName;
        }
    }

    /// <summary>
    /// Distance counts in whole steps of 1000 by integer division, then the sum is clamped to
    /// 0..100; e.g. base 10, bonus 5, distance 2500 gives 10 + 2*5 = 20.
    /// </summary>
    public int GetDropProb(int distance)
    {   
        int prob = m_dropProb.Data + (distance/1000)*m_addByDistance.Data;
        if(prob < 0)
            prob = 0;
        if(prob > 100)
            prob = 100;
        return prob;
    }

    public void Init(XmlNode node) {
        if(!HelpXml.GetValue(node,"enemyname",out m_enemyName)){
            }
        if(!HelpXml.GetValue(node,"itemname",out m_itemName)){
            }
        int prob = 0;
        if(!HelpXml.GetValue(node, "dropprob", out prob))
        {
        }
        m_dropProb.Data = prob;

        int addByDistance = 0;
        if(!HelpXml.GetValue(node, "addbydistance", out addByDistance))
        {
        }
        m_addByDistance.Data = addByDistance;
    }
}
