// Replacement of LitJson: JsonData (a parsed JSON value: object, array or scalar) and JsonMapper.ToObject,
// with the members the scripts call. Parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace LitJson
{
	public class JsonData
	{
		private Dictionary<string, JsonData> m_object;
		private List<JsonData> m_array;
		private string m_text;	// a scalar's text as LitJson's ToString gives it

		public JsonData() {}

		internal JsonData(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				m_object = new Dictionary<string, JsonData>();
				foreach (JsonProperty p in e.EnumerateObject())
					m_object[p.Name] = p.Value.ValueKind == JsonValueKind.Null ? null : new JsonData(p.Value);
				break;
			case JsonValueKind.Array:
				m_array = new List<JsonData>();
				foreach (JsonElement item in e.EnumerateArray())
					m_array.Add(item.ValueKind == JsonValueKind.Null ? null : new JsonData(item));
				break;
			case JsonValueKind.String: m_text = e.GetString(); break;
			case JsonValueKind.True: m_text = bool.TrueString; break;
			case JsonValueKind.False: m_text = bool.FalseString; break;
			default:
				long l;
				m_text = e.TryGetInt64(out l) ? l.ToString(CultureInfo.InvariantCulture) : e.GetDouble().ToString(CultureInfo.InvariantCulture);
				break;
			}
		}

		// A key the object does not hold, or a JSON null, reads as null.
		public JsonData this[string key]
		{
			get {
				JsonData value;
				if (m_object == null || !m_object.TryGetValue(key, out value)) return null;
				return value;
			}
		}

		public JsonData this[int index]
		{
			get { return m_array != null ? m_array[index] : null; }
		}

		public int Count
		{
			get { return m_object != null ? m_object.Count : (m_array != null ? m_array.Count : 0); }
		}

		public void Clear()
		{
			if (m_object != null) m_object.Clear();
			if (m_array != null) m_array.Clear();
		}

		public override string ToString()
		{
			if (m_object != null) return "JsonData object";
			if (m_array != null) return "JsonData array";
			return m_text ?? "Uninitialized JsonData";
		}
	}

	public class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				return new JsonData(doc.RootElement);
			}
		}
	}
}
