/*
 * Holds one level row of an item: level, upgrade cost, skill gauge and skill value, each kept in a
 * SecInt or SecFloat wrapper. Load fills the row from a "levelinfo" node for ItemInfo.
 */
using System.Xml;
using UnityEngine;

public class ItemLevelInfo {
	private SecInt m_level = new SecInt();
	private SecInt m_cost = new SecInt();
	private SecFloat m_skillGauge = new SecFloat();
    private SecFloat m_skillParam = new SecFloat();

	public ItemLevelInfo() {
	}

	public int Level {
		get {
			return m_level.Data;
		}
		set {
			m_level.Data = value;
		}
	}

	public int Cost {
		get {
			return m_cost.Data;
		}
		set {
			m_cost.Data = value;
		}
	}

	public float SkillGauge {
		get {
			return m_skillGauge.Data;
		}
		set {
			m_skillGauge.Data = value;
		}
	}

	public float SkillParam {
		get {
			return m_skillParam.Data;
		}
		set {
			m_skillParam.Data = value;
		}
	}

	public void Load(XmlNode node) {
        int level = 0;
        if (!HelpXml.GetValue(node, "level", out level)) {
        }
        m_level.Data = level;

        int cost = 0;
        if (!HelpXml.GetValue(node, "cost", out cost)) {
        }
        m_cost.Data = cost;

		float skillParam = 0.0f;
		if (!HelpXml.GetValue(node, "skillparam", out skillParam)) {
		}
		m_skillParam.Data = skillParam;

        // Unlike the other values, this one bypasses HelpXml and converts the raw attribute text
        // with ToFloat.
        m_skillGauge.Data = node.GetAttrValue("skillgauge").ToFloat();
	}
}
