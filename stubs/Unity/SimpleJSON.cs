// Stand-in for SimpleJSON: JSON.Parse, the string indexer and the string conversion, over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON {
	public class JSONNode {
		readonly JsonElement m_element;

		internal JSONNode(JsonElement element) {
			m_element = element;
		}

		// null when there is no such key
		public JSONNode this[string aKey] {
			get {
				JsonElement v;
				if (m_element.ValueKind == JsonValueKind.Object && m_element.TryGetProperty(aKey, out v))
					return new JSONNode(v);
				return null;
			}
		}

		// a string's value; other values as written (true, 12, ...)
		public static implicit operator string(JSONNode d) {
			if (d is null)
				return null;
			return d.m_element.ValueKind == JsonValueKind.String ? d.m_element.GetString() : d.m_element.GetRawText();
		}
	}

	public static class JSON {
		public static JSONNode Parse(string aJSON) {
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
				return new JSONNode(doc.RootElement.Clone());
		}
	}
}
