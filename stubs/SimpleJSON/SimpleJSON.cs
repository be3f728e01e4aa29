// Replacement of SimpleJSON: JSON.Parse and JSONNode with the members the scripts call (indexer by key,
// AsInt, conversion to string). Parsing is handed on to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		private JsonNode m_node;	// null for a key the parent does not hold

		internal JSONNode(JsonNode node)
		{
			m_node = node;
		}

		public JSONNode this[string key]
		{
			get { return new JSONNode(m_node is JsonObject ? m_node[key] : null); }
		}

		// The value's text: a string as it is, a number or bool as written, null when there is none.
		public string Value
		{
			get {
				JsonValue v = m_node as JsonValue;
				if (v == null) return null;
				string s;
				return v.TryGetValue(out s) ? s : v.ToJsonString();
			}
		}

		public int AsInt
		{
			get {
				int i;
				return int.TryParse(Value, out i) ? i : 0;
			}
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(JsonNode.Parse(aJSON));
		}
	}
}
