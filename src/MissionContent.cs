/*
 * Plain data record for one step of a mission: its index, type, four integer parameters, the
 * reward given and two external ids. Init fills every field from one "content" XML node, and
 * MissionInfo keeps the records in file order. ToString lists all fields for logging.
 */
using System;
using System.Xml;

using UnityEngine;

public class MissionContent {
	private int m_index;
	private Const.MissionType m_type;
	private int m_param01;
	private int m_param02;
	private int m_param03;
	private int m_param04;
	private int m_rewardCategory;
	private int m_rewardItemId;
	private int m_rewardAmount;
    private string m_gamecenterId;
    private string m_questId;

	public MissionContent() {
	}

	public int Index {
		get { return m_index; }
		set { m_index = value; }
	}

	public Const.MissionType MissionType {
		get { return m_type; }
		set { m_type = value; }
	}

	public int Param01 {
		get { return m_param01; }
		set { m_param01 = value; }
	}

	public int Param02 {
		get { return m_param02; }
		set { m_param02 = value; }
	}

	public int Param03 {
		get { return m_param03; }
		set { m_param03 = value; }
	}

	public int Param04 {
		get { return m_param04; }
		set { m_param04 = value; }
	}

	public int RewardCategory {
        get { return m_rewardCategory; }
		set { m_rewardCategory = value; }
	}

	public int RewardItemId {
		get { return m_rewardItemId; }
		set { m_rewardItemId = value; }
	}

	public int RewardAmount {
		get { return m_rewardAmount; }
		set { m_rewardAmount = value; }
	}

    public string GamecenterId {
        get { return m_gamecenterId; }
        set { m_gamecenterId = value; }
    }

    public string QuestId {
        get { return m_questId; }
        set { m_questId = value; }
    }

    public void Init(XmlNode node) {
        if (!HelpXml.GetValue(node, "index", out m_index)) {
        }

        int type = 0;
        if (!HelpXml.GetValue(node, "type", out type)) {
        }
        // The number is cast straight to MissionType with no range check, so an unlisted value
        // passes through as an unnamed enum value.
        m_type = (Const.MissionType)type;

        if (!HelpXml.GetValue(node, "param01", out m_param01)) {
        }

        if (!HelpXml.GetValue(node, "param02", out m_param02)) {
        }

        if (!HelpXml.GetValue(node, "param03", out m_param03)) {
        }

        if (!HelpXml.GetValue(node, "param04", out m_param04)) {
        }

        // The reward fields come from attributes named category, itemid and amount, not from
        // reward-prefixed names.
        if (!HelpXml.GetValue(node, "category", out m_rewardCategory)) {
        }

        if (!HelpXml.GetValue(node, "itemid", out m_rewardItemId)) {
        }

        if (!HelpXml.GetValue(node, "amount", out m_rewardAmount)) {
        }

        // These two are read with GetAttrValue directly rather than HelpXml, and the game center
        // id comes from the "gamecenter" attribute.
        m_gamecenterId = node.GetAttrValue("gamecenter");
        m_questId = node.GetAttrValue("questId");
	}

	/// <summary>
	/// Values follow the order of the format placeholders; keep the argument list and the indices
	/// {0} to {10} in step when adding a field.
	/// </summary>
	public override string ToString() {
		return string.Format("[MissionContent: Index={0}, MissionType={1}, " + 
        "Param01={2}, Param02={3}, Param03={4}, " + 
        "Param04={5}, RewardCategory={6}, RewardItemId={7}, " + 
        "RewardAmount={8}, gamecenterId={9}, questId={10}]",
        Index, MissionType, Param01, Param02, Param03, 
        Param04, RewardCategory, RewardItemId, RewardAmount, GamecenterId, QuestId);
	}
}
