/*
 * Parses one mission from a "mission" XML node: id, category, step-by-step flag, reward message,
 * an optional event and an ordered list of content steps. ResourceMissionInfo stores these by id
 * and reaches steps by their position in Content.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class MissionInfo {
    private int m_id;
    private bool m_stepByStep = false;
    /// <summary>
    /// Stays kInvalid until Init sets it from the category text.
    /// </summary>
    private Const.MissionCategory m_category = Const.MissionCategory.kInvalid;
    private string m_rewardMessage = string.Empty;
    private MissionEvent m_event = new MissionEvent();

    private List<MissionContent> m_content = new List<MissionContent>();

	public MissionInfo() {
	}

    public int Id {
        get {
            return m_id;
        }
    }

    public Const.MissionCategory Category {
        get {
            return m_category;
        }
    }

    public bool StepByStep {
        get {
            return m_stepByStep;
        }
    }

    public string RewardMessage {
        get {
            return m_rewardMessage;
        }
    }

    public MissionEvent MissionEvent{
        get {
            return m_event;
        }
    }

    public List<MissionContent> Content {
        get {
            return m_content;
        }
    }

    public void Init(XmlNode node) {
        if(!HelpXml.GetValue(node, "id", out m_id)) {
        }

        string category;
        if(!HelpXml.GetValue(node, "category", out category)) {
        }
        m_category = Const.GetMissionCategoryData(category);

        if(!HelpXml.GetValue(node, "stepbystep", out m_stepByStep)) {
        }

        if (!HelpXml.GetValue(node, "rewardmessage", out m_rewardMessage)) {
        }

		XmlNode eventNode = node.SelectSingleNode("event");
		// Without an event node m_event keeps its defaults, so IsLobbyEvent and IsURLEvent stay
		// false.
		if(eventNode != null) {
		    m_event.Init(eventNode);
		}

        XmlNodeList nodeList = node.SelectNodes("content");
        // Steps are appended in XML order without clearing the list, so a second Init would add a
        // second copy; the list position is the index used by GetContent.
        foreach(XmlNode eachNode in nodeList) {
            MissionContent temp = new MissionContent();
            temp.Init(eachNode);
            m_content.Add(temp);
        }
    }

    public override string ToString() {
		return string.Format("[MissioInfo: Id={0}, " + 
        "Category={1}, Content.Length={2}",
        m_id, m_category, m_content.Count);
    }

}
