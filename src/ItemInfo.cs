/*
 * Extends IconInfo with an item's skill and per-level data. After the base icon fields, Init reads
 * an optional "skill" child and every "levelinfo" child into a level-keyed table. The getters turn
 * a level into cost, skill values and a display name, with fallbacks for levels not in the table.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
public class ItemInfo : IconInfo {
    protected SkillInfo m_skillInfo = new SkillInfo();

    private Dictionary<int, ItemLevelInfo> m_levelInfo = new Dictionary<int, ItemLevelInfo>();

    public ItemInfo() {
    }

    public Const.AbilitySkillType SkillType {
        get { return (Const.AbilitySkillType)m_skillInfo.Type; }
    }

    public override void Init(XmlNode node) {
        base.Init(node);

        XmlNode skill = node.SelectSingleNode("skill");
        // The skill category passed here is always kDeco; a missing "skill" node is handled by
        // SkillInfo with a default type.
        m_skillInfo.Load(Const.ItemCategory.kDeco, skill);
        m_levelInfo.Clear();

        XmlNodeList nodeList = node.SelectNodes("levelinfo");

        foreach (XmlNode each in nodeList) {
            ItemLevelInfo temp = new ItemLevelInfo();
            temp.Load(each);
            // Add throws on a repeated level number, so each level may appear once per item.
            m_levelInfo.Add(temp.Level, temp);
        }
    }

    public int GetLevelUpCost(int level) {
        if (m_levelInfo.ContainsKey(level)) {
            return m_levelInfo[level].Cost;
        }
        // -1 marks a level with no entry in the table.
        return -1;
    }

    public float GetSkillParam(int level) {
        if (m_levelInfo.ContainsKey(level)) {
            return m_levelInfo[level].SkillParam;
        }
        return 0.0f;
    }

    public float GetSkillGauge(int level) {
        if (m_levelInfo.ContainsKey(level)) {
            return m_levelInfo[level].SkillGauge;
        }
        return 0.0f;
    }

    public string GetSkillName(int level) {
        if (!m_levelInfo.ContainsKey(level))
            return "--";

        string original = ItemCategoryInfo.Instance.GetSkillName((Const.ItemCategory)Category, ItemId);
        // The template takes the level as {0} and the skill value as {1}; e.g. a template "Lv{0}:
        // +{1}" at level 3 with value 1.5 gives "Lv3: +1.5".
        string currentLevelSkillName = string.Format(original, level, m_levelInfo[level].SkillParam);

        return currentLevelSkillName;
    }

    public string GetSkillShortName() {
        return ItemCategoryInfo.Instance.GetSkillShortName((Const.ItemCategory)Category, ItemId);
    }
}
