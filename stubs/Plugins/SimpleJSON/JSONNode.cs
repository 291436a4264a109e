// Stand-in for the SimpleJSON plug-in's JSONNode: a parsed JSON tree read by key or index as text or numbers.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();
		readonly List<string> keys = new List<string>();
		string value = string.Empty;
		string raw = "null";

		/// <summary>Null when the text holds no value; malformed JSON throws.</summary>
		public static JSONNode Parse(string json)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;
			using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e)
		{
			var node = new JSONNode { raw = e.GetRawText() };
			if (e.ValueKind == JsonValueKind.Object)
				foreach (var p in e.EnumerateObject()) { node.keys.Add(p.Name); node.items.Add(From(p.Value)); }
			else if (e.ValueKind == JsonValueKind.Array)
				foreach (var v in e.EnumerateArray()) node.items.Add(From(v));
			else
				node.value = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			return node;
		}

		/// <summary>A missing key or index gives an empty node (Value "", AsInt 0).</summary>
		public JSONNode this[string key] { get { int k = keys.IndexOf(key); return k < 0 ? new JSONNode() : items[k]; } }
		public JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONNode();
		public int Count => items.Count;
		public string Value => value;
		public int AsInt => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : (int)AsDouble;
		public long AsLong => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : (long)AsDouble;
		public float AsFloat => (float)AsDouble;
		public double AsDouble => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;
		public bool AsBool => bool.TryParse(value, out bool v) ? v : AsDouble != 0;
		public override string ToString() => raw;
	}
}
