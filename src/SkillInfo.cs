/*
 * Holds an item's skill category and skill type; both start at -1 until Load sets them.
 */
using System.Xml;

using UnityEngine;
public class SkillInfo {
    private SecInt m_category = new SecInt(-1);
    private SecInt m_skillType = new SecInt(-1);

    public SkillInfo() {
    }

    public Const.ItemCategory Category {
        get { return (Const.ItemCategory)m_category.Data; }
    }

    /// <summary>
    /// Gets the type of the skill.
    /// </summary>
    /// <value>技能的类型，比如重力</value>
    public int Type {
        get { return m_skillType.Data; }
    }

    public void Load(Const.ItemCategory category , XmlNode node) {
        // Category is stored first because the default lookup below reads it.
        m_category.Data = (int)category;
        // With no skill node, or no readable "type" attribute, the type falls back to
        // ItemCategoryInfo's default for the category.
        if (node == null){
            m_skillType.Data = ItemCategoryInfo.Instance.GetDefaultSkillType(Category);
        }else{
            int type = 0;
            if (!HelpXml.GetValue(node, "type", out type)) {
                m_skillType.Data = ItemCategoryInfo.Instance.GetDefaultSkillType(Category);
            }else{
                m_skillType.Data = type;
            }
        }

    }

}
