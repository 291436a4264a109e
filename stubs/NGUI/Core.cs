// Stand-in for NGUI's core helpers: BetterList, EventDelegate, RealTime, NGUIMath, NGUITools, Localization.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, buffer == null ? 32 : buffer.Length * 2);
		buffer[size++] = item;
	}
	/// <summary>
	/// An index below 0 or above size makes Array.Copy throw here. NGUI's BetterList.Insert adds
	/// such an item at the end instead.
	/// </summary>
	public void Insert(int index, T item) { Add(item); Array.Copy(buffer, index, buffer, index + 1, size - 1 - index); buffer[index] = item; }
	public bool Contains(T item) { return IndexOf(item) >= 0; }
	public int IndexOf(T item) { return buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size); }
	public bool Remove(T item) { int i = IndexOf(item); if (i < 0) return false; RemoveAt(i); return true; }
	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}
	public void Clear() { size = 0; }
	public void Release() { size = 0; buffer = null; }
	public T[] ToArray() { var a = new T[size]; if (size > 0) Array.Copy(buffer, a, size); return a; }
	/// <summary>
	/// Array.Sort is not stable, so items the comparer calls equal may swap places. NGUI's
	/// BetterList.Sort uses its own swapping pass, which keeps their order.
	/// </summary>
	public void Sort(Comparison<T> comparer) { if (size > 1) Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer)); }
	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

/// A call to run later: a delegate, or a method named on a target behaviour.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	// The arguments the editor set for the method (e.g. the item a button stands for).
	[SerializeField] Parameter[] mParameters;
	[Serializable] public class Parameter { public Object obj; }
	Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCallback = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mCallback = null; } }
	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }
	public bool isEnabled { get { return mCallback != null || (mTarget != null && mTarget.enabled); } }

	void Set(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		int n = mParameters == null ? 0 : mParameters.Length;
		var m = Array.Find(mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), x => x.Name == mMethodName && x.GetParameters().Length == n);
		if (m == null) return false;
		m.Invoke(mTarget, n == 0 ? null : Array.ConvertAll(mParameters, p => (object)p.obj));
		return true;
	}

	bool Matches(Callback call)
	{
		if (call == null) return false;
		if (mCallback != null) return mCallback.Equals(call);
		return mTarget == (call.Target as MonoBehaviour) && mMethodName == call.Method.Name;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return Matches(cb);
		if (obj is EventDelegate ed)
			return ed.mCallback != null ? Matches(ed.mCallback) : (mTarget == ed.mTarget && mMethodName == ed.mMethodName);
		return false;
	}
	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }
	public override string ToString() { return mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : mMethodName ?? "[delegate]"; }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			var del = list[i];
			if (del == null) { list.RemoveAt(i); continue; }
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot) { list.RemoveAt(i); continue; }
			i++;
		}
	}
	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (var d in list) if (d != null && d.isValid) return true;
		return false;
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}
	public static void Set(List<EventDelegate> list, EventDelegate del) { if (list == null) return; list.Clear(); list.Add(del); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var d in list) if (d != null && d.Equals(callback)) return d;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}
	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (var d in list) if (d != null && d.Equals(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		return false;
	}
	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
		return false;
	}
}

/// Time that ignores the time scale.
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public static class NGUIMath
{
	static float SpringFactor(float strength, float deltaTime) { return 1f - Mathf.Exp(-strength * deltaTime); }
	public static float SpringLerp(float from, float to, float strength, float deltaTime) { return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime)); }
	public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime) { return Vector2.Lerp(from, to, SpringFactor(strength, deltaTime)); }
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime)); }
	public static Quaternion SpringLerp(Quaternion from, Quaternion to, float strength, float deltaTime) { return Quaternion.Slerp(from, to, SpringFactor(strength, deltaTime)); }

	/// Slows the velocity down and returns the distance it covers this frame.
	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		Vector3 v = velocity;
		Vector3 off = SpringDampen(ref v, strength, deltaTime);
		velocity = v;
		return off;
	}
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		float keep = Mathf.Exp(-strength * deltaTime);
		Vector3 offset = velocity * (1f - keep);
		velocity *= keep;
		if (velocity.sqrMagnitude < 0.0001f) velocity = Vector3.zero;
		return offset;
	}

	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		float x = (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) ? 0.5f :
			(pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) ? 1f : 0f;
		float y = (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) ? 0.5f :
			(pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) ? 1f : 0f;
		return new Vector2(x, y);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

	/// Bounds of the active widgets under content, in relativeTo's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (var w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (var c in w.localCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.cachedTransform.TransformPoint(c));
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// Bounds of the active widgets under trans, in world space.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		bool any = false;
		Bounds b = new Bounds(trans != null ? trans.position : Vector3.zero, Vector3.zero);
		if (trans == null) return b;
		foreach (var w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (var c in w.localCorners)
			{
				Vector3 p = w.cachedTransform.TransformPoint(c);
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }
	/// <summary>
	/// The undo flag is ignored here. In the editor, NGUI registers the new object with Unity's
	/// undo when the flag is true.
	/// </summary>
	public static GameObject AddChild(GameObject parent, bool undo)
	{
		var go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		if (go == null) return null;
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		var go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}
	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		var t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// Depth used to order hits: the highest widget depth on the object, else on its children.
	public static int CalculateRaycastDepth(GameObject go)
	{
		var w = go.GetComponent<UIWidget>();
		if (w != null) return w.depth;
		var ws = go.GetComponentsInChildren<UIWidget>();
		if (ws.Length == 0) return 0;
		int depth = int.MinValue;
		foreach (var x in ws) depth = Mathf.Max(depth, x.depth);
		return depth;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			var c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
	public static T FindInParents<T>(Transform trans) where T : Component { return trans == null ? null : FindInParents<T>(trans.gameObject); }


	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		var t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }

	/// Fits a BoxCollider (or BoxCollider2D) on the object to its widget's rectangle.
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		var box = go.GetComponent<BoxCollider>();
		var box2 = go.GetComponent<BoxCollider2D>();
		var w = go.GetComponent<UIWidget>();
		// Without a UIWidget this leaves the collider untouched. NGUI instead sizes it to the
		// bounds of the child widgets.
		if (box == null && box2 == null || w == null) return;
		Vector3[] c = w.localCorners;
		if (box != null) { box.center = (c[0] + c[2]) * 0.5f; box.size = new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, 0f); }
		if (box2 != null) { box2.offset = (c[0] + c[2]) * 0.5f; box2.size = new Vector2(c[2].x - c[0].x, c[2].y - c[0].y); }
	}

	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null) return "";
		var sb = new StringBuilder(obj.name);
		for (Transform t = obj.transform.parent; t != null; t = t.parent) sb.Insert(0, t.name + "/");
		return sb.ToString();
	}
}

/// Strings by key for the current language, read from the CSV TextAsset "Localization".
public static class Localization
{
	public static bool localizationHasBeenSet = false;
	static string[] mLanguages;
	static readonly Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string mLanguage;
	static int mColumn;

	public static string language
	{
		get { EnsureLoaded(); return mLanguage; }
		set
		{
			EnsureLoaded();
			int col = mLanguages == null ? -1 : Array.IndexOf(mLanguages, value);
			mColumn = col < 0 ? 0 : col;
			mLanguage = value;
			localizationHasBeenSet = true;
			foreach (var loc in Object.FindObjectsOfType<UILocalize>()) loc.OnLocalize();
		}
	}

	static void EnsureLoaded()
	{
		if (mLanguages != null) return;
		mLanguages = new string[0];
		var asset = Resources.Load<TextAsset>("Localization");
		if (asset != null) LoadCSV(Encoding.UTF8.GetBytes(asset.text), false);
		if (mLanguage == null) mLanguage = mLanguages.Length > 0 ? mLanguages[0] : "English";
	}

	/// Reads a CSV whose first line is KEY,Language1,Language2...; merge keeps the keys already loaded.
	public static bool LoadCSV(byte[] bytes, bool merge)
	{
		if (bytes == null) return false;
		if (mLanguages == null) EnsureLoaded();
		string text = Encoding.UTF8.GetString(bytes);
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		var rows = ParseCSV(text);
		if (rows.Count == 0 || rows[0].Count < 2) return false;
		var header = rows[0];
		var langs = new string[header.Count - 1];
		for (int i = 1; i < header.Count; i++) langs[i - 1] = header[i].Trim();
		if (!merge) { mDictionary.Clear(); mLanguages = langs; }
		for (int r = 1; r < rows.Count; r++)
		{
			var row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			mDictionary.TryGetValue(row[0], out var values);
			if (values == null || values.Length != mLanguages.Length) values = new string[mLanguages.Length];
			for (int i = 1; i < row.Count && i - 1 < langs.Length; i++)
			{
				int col = Array.IndexOf(mLanguages, langs[i - 1]);
				if (col >= 0) values[col] = row[i];
			}
			mDictionary[row[0]] = values;
		}
		if (mLanguage != null) { int c = Array.IndexOf(mLanguages, mLanguage); mColumn = c < 0 ? 0 : c; }
		return true;
	}

	static List<List<string>> ParseCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"') { if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; } else quoted = false; }
				else cell.Append(ch);
				continue;
			}
			if (ch == '"') { quoted = true; any = true; }
			else if (ch == ',') { row.Add(cell.ToString()); cell.Length = 0; any = true; }
			else if (ch == '\r') { }
			else if (ch == '\n')
			{
				if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
				row = new List<string>(); cell.Length = 0; any = false;
			}
			else { cell.Append(ch); any = true; }
		}
		if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
		return rows;
	}

	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		EnsureLoaded();
		if (mDictionary.TryGetValue(key, out var vals))
		{
			if (mColumn < vals.Length && !string.IsNullOrEmpty(vals[mColumn])) return vals[mColumn].Replace("\\n", "\n");
			if (vals.Length > 0 && !string.IsNullOrEmpty(vals[0])) return vals[0].Replace("\\n", "\n");
		}
		return key;
	}

	public static bool Exists(string key) { EnsureLoaded(); return key != null && mDictionary.ContainsKey(key); }
}
