/*
 * Describes one skill missile: its name, the prefab loaded in Init, and the object pool name
 * derived from the name.
 */
using System.Xml;

using UnityEngine;

public class SkillMissileInfo {
    private const string kObjectName = "SkillMissile";
    private string m_name;//名称
    private GameObject m_prefab;//对象池引用
    private int m_prefabCount;//对象池数量

    private string m_objectName = string.Empty;//对象池名称

    public SkillMissileInfo() {
    }

    /// <summary>
    /// Built as "SkillMissile_" plus the name on first read and then cached, so reading it before
    /// Init keeps "SkillMissile_" alone.
    /// </summary>
    public string ObjectName {
        get {
            if(m_objectName == string.Empty)
                m_objectName = kObjectName + "_" + m_name;

            return m_objectName;
        }
    }

    public string Name {
        get {
            return m_name;
        }
    }

    public Object Prefab {
        get {
            return m_prefab;
        }
    }

    public void Init(XmlNode node) {
        if(!HelpXml.GetValue(node, "name", out m_name)){
            }

        string prefab;
        if(!HelpXml.GetValue(node, "prefab", out prefab)){
            }

        // The as-cast leaves Prefab null if the loaded object is not a GameObject.
        m_prefab = ResourceManager.Instance.LoadResource(prefab, typeof(GameObject)) as GameObject;
    }
}
