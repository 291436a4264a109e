// Stand-in for the JSONObject plug-in: a JSON tree (objects, arrays, strings, numbers, booleans) that
// parses text (through System.Text.Json) and writes itself back as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }
	public delegate void FieldNotFound(string name);

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public long i;
	public bool useInt;
	public bool b;

	public bool IsNull => type == Type.NULL;
	public int Count => list == null ? -1 : list.Count;
	public JSONObject this[int index] => list[index];
	public JSONObject this[string key] => GetField(key);

	public static JSONObject Create() => new JSONObject();

	/// <summary>maxDepth -2 means no limit; deeper levels are kept as raw text (BAKED) when
	/// storeExcessLevels, else dropped as null. Text that is not JSON gives a NULL object.</summary>
	public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		if (string.IsNullOrWhiteSpace(val)) return new JSONObject();
		var options = new JsonDocumentOptions { AllowTrailingCommas = !strict, CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip, MaxDepth = 1024 };
		try
		{
			using (var doc = JsonDocument.Parse(val, options))
				return From(doc.RootElement, 0, maxDepth, storeExcessLevels);
		}
		catch (JsonException)
		{
			return new JSONObject();
		}
	}

	static JSONObject From(JsonElement e, int depth, int maxDepth, bool storeExcess)
	{
		var o = new JSONObject();
		if (maxDepth >= 0 && depth > maxDepth && (e.ValueKind == JsonValueKind.Object || e.ValueKind == JsonValueKind.Array))
		{
			if (storeExcess) { o.type = Type.BAKED; o.str = e.GetRawText(); }
			return o;
		}
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				o.type = Type.OBJECT; o.list = new List<JSONObject>(); o.keys = new List<string>();
				foreach (var p in e.EnumerateObject()) { o.keys.Add(p.Name); o.list.Add(From(p.Value, depth + 1, maxDepth, storeExcess)); }
				break;
			case JsonValueKind.Array:
				o.type = Type.ARRAY; o.list = new List<JSONObject>();
				foreach (var v in e.EnumerateArray()) o.list.Add(From(v, depth + 1, maxDepth, storeExcess));
				break;
			case JsonValueKind.String: o.type = Type.STRING; o.str = e.GetString(); break;
			case JsonValueKind.Number:
				o.type = Type.NUMBER; o.n = e.GetDouble();
				o.useInt = e.TryGetInt64(out o.i);
				if (!o.useInt) o.i = (long)o.n;
				break;
			case JsonValueKind.True: case JsonValueKind.False: o.type = Type.BOOL; o.b = e.GetBoolean(); break;
		}
		return o;
	}

	static JSONObject Number(long v) => new JSONObject { type = Type.NUMBER, i = v, n = v, useInt = true };
	static JSONObject Number(double v) => new JSONObject { type = Type.NUMBER, n = v, i = (long)v };

	// Adding to a NULL object makes it an array.
	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY && type != Type.OBJECT) { type = Type.ARRAY; list = new List<JSONObject>(); }
		list.Add(obj ?? new JSONObject());
	}
	public void Add(string val) => Add(new JSONObject { type = Type.STRING, str = val });
	public void Add(long val) => Add(Number(val));
	public void Add(double val) => Add(Number(val));
	public void Add(bool val) => Add(new JSONObject { type = Type.BOOL, b = val });

	// Adding a field to a NULL (or array) object makes it an object.
	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
		{
			keys = new List<string>();
			if (type == Type.ARRAY) for (int k = 0; k < list.Count; k++) keys.Add(k.ToString(CultureInfo.InvariantCulture));
			else list = new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}
	public void AddField(string name, string val) => AddField(name, new JSONObject { type = Type.STRING, str = val });
	public void AddField(string name, long val) => AddField(name, Number(val));
	public void AddField(string name, double val) => AddField(name, Number(val));
	public void AddField(string name, bool val) => AddField(name, new JSONObject { type = Type.BOOL, b = val });

	public void SetField(string name, JSONObject obj)
	{
		RemoveField(name);
		AddField(name, obj);
	}
	public void SetField(string name, string val) => SetField(name, new JSONObject { type = Type.STRING, str = val });
	public void SetField(string name, long val) => SetField(name, Number(val));
	public void SetField(string name, double val) => SetField(name, Number(val));
	public void SetField(string name, bool val) => SetField(name, new JSONObject { type = Type.BOOL, b = val });

	public void RemoveField(string name)
	{
		int k = IndexOf(name);
		if (k < 0) return;
		keys.RemoveAt(k);
		list.RemoveAt(k);
	}

	int IndexOf(string name) => type == Type.OBJECT ? keys.IndexOf(name) : -1;
	public bool HasField(string name) => IndexOf(name) >= 0;

	/// <summary>The field's object, or null when this is no object or has no such field.</summary>
	public JSONObject GetField(string name)
	{
		int k = IndexOf(name);
		return k < 0 ? null : list[k];
	}

	// The typed readers leave the variable as it is (and call fail) when the field is missing or
	// holds no value of that kind. Numbers are also read from numeric strings and from booleans.
	bool Num(string name, FieldNotFound fail, out double d, out long l)
	{
		JSONObject o = GetField(name);
		d = 0; l = 0;
		if (o != null && o.type == Type.NUMBER) { d = o.n; l = o.useInt ? o.i : (long)o.n; return true; }
		if (o != null && o.type == Type.BOOL) { d = l = o.b ? 1 : 0; return true; }
		if (o != null && o.type == Type.STRING && double.TryParse(o.str, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
		{
			if (!long.TryParse(o.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) l = (long)d;
			return true;
		}
		fail?.Invoke(name);
		return false;
	}

	public bool GetField(ref int field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = (int)l; return true; } return false; }
	public bool GetField(ref long field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = l; return true; } return false; }
	public bool GetField(ref short field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = (short)l; return true; } return false; }
	public bool GetField(ref byte field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = (byte)l; return true; } return false; }
	public bool GetField(ref uint field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = (uint)l; return true; } return false; }
	public bool GetField(ref ulong field, string name, FieldNotFound fail = null) { if (Num(name, fail, out _, out long l)) { field = (ulong)l; return true; } return false; }
	public bool GetField(ref float field, string name, FieldNotFound fail = null) { if (Num(name, fail, out double d, out _)) { field = (float)d; return true; } return false; }
	public bool GetField(ref double field, string name, FieldNotFound fail = null) { if (Num(name, fail, out double d, out _)) { field = d; return true; } return false; }

	public bool GetField(ref bool field, string name, FieldNotFound fail = null)
	{
		JSONObject o = GetField(name);
		if (o != null && o.type == Type.BOOL) { field = o.b; return true; }
		if (o != null && o.type == Type.NUMBER) { field = o.n != 0; return true; }
		if (o != null && o.type == Type.STRING && bool.TryParse(o.str, out bool v)) { field = v; return true; }
		fail?.Invoke(name);
		return false;
	}

	/// <summary>A string field gives its text; a number or boolean its JSON text.</summary>
	public bool GetField(ref string field, string name, FieldNotFound fail = null)
	{
		JSONObject o = GetField(name);
		if (o != null && o.type == Type.STRING) { field = o.str; return true; }
		if (o != null && (o.type == Type.NUMBER || o.type == Type.BOOL)) { field = o.ToString(); return true; }
		fail?.Invoke(name);
		return false;
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: Quote(sb, str); break;
			case Type.NUMBER:
				// This stub writes a NaN or infinite number as null; the JSONObject plug-in writes
				// quoted markers for these values instead.
				if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
				else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.BAKED: sb.Append(str); break;
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					Quote(sb, keys[k]);
					sb.Append(':');
					list[k].Write(sb);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					list[k].Write(sb);
				}
				sb.Append(']');
				break;
			default: sb.Append("null"); break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? string.Empty)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
