/*
 * Describes the lobby or URL event tied to a mission, read from a mission's "event" node. It holds
 * a popup name, lobby button and game UI prefab paths, and an optional URL key.
 */
using System.Xml;

using UnityEngine;

public class MissionEvent {
	private bool m_isLobbyEvent = false;
	private string m_popupName;
	private string m_lobbyButtonPrefab;
	private string m_gameUIPrefab;
	private bool m_isURLEvent = false;
	private string m_urlKey;

	public MissionEvent() {
	}

	public bool IsLobbyEvent {
		get {
			return m_isLobbyEvent;
		}
	}

	public string PopupName {
		get {
			return m_popupName;
		}
	}

	public string LobbyButtonPrefab {
		get {
			return m_lobbyButtonPrefab;
		}
	}

	public string GameUIPrefab {
		get {
			return m_gameUIPrefab;
		}
	}

	public bool IsURLEvent {
		get {
			return m_isURLEvent;
		}
	}

	public void Init(XmlNode node) {
		// Set on every Init, so any mission with an event node counts as a lobby event; without
		// Init it stays false.
		m_isLobbyEvent = true;
        if (!HelpXml.GetValue(node, "popup", out m_popupName)) {
        }
        if (!HelpXml.GetValue(node, "lobbybuttonprefab", out m_lobbyButtonPrefab)) {
        }
        if (!HelpXml.GetValue(node, "gameuiprefab", out m_gameUIPrefab)) {
        }

        m_urlKey = node.GetAttrValue("url");
		// A non-empty url attribute is what marks this as a URL event.
		if (m_urlKey != string.Empty) {
			m_isURLEvent = true;
		}
	}

	/// <summary>
	/// URLEventを配信した時に送り先を返却する
	/// </summary>
	public string GetURL() {
		return m_urlKey;
	}
}
