/*
 * Loads every mission from Xml/MissionInfo into a table keyed by mission id, and serves missions
 * and their content steps by id and position.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class ResourceMissionInfo {
    private bool m_isLoad = false;

	// MissiooInfoを保持する
    private Dictionary<int, MissionInfo> m_data = new Dictionary<int, MissionInfo>();

	public ResourceMissionInfo() {
	}

    public void Load() {
        if(m_isLoad == true) 
            return;

        XmlDocument doc = HelpXml.LoadInResource("Xml/MissionInfo");
        XmlNodeList nodeList = doc.SelectNodes("missioninfo/mission");

        foreach(XmlNode node in nodeList) {
            MissionInfo info = new MissionInfo();
            info.Init(node);
            // Add throws on a repeated id, so each mission id must be unique in the resource.
            m_data.Add(info.Id, info);
        }
        m_isLoad = true;
    }

    public MissionInfo GetInfo(int id) {
        if(m_data.ContainsKey(id) == false) {
            return null;
        }
        return m_data[id];
    }

	/// <summary>
	/// Returns null for an unknown id or for an index outside the mission's content list.
	/// </summary>
	public MissionContent GetContent(int id, int index) {
		if(m_data.ContainsKey(id) == false) {
			return null;
		}

		if(index < 0 || index >= m_data[id].Content.Count) {
			return null;
		}
		return m_data[id].Content[index];
	}


}
