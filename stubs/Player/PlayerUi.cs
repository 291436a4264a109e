// Stand-in for the player's screen and finger over NGUI: lists what the active widgets show, clicks buttons, drags, types into inputs.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

static class PlayerUi
{
	/// Texts of the active labels and names of the active sprites, one per line with the object's path.
	public static string Screen()
	{
		var lines = new List<string>();
		foreach (var lbl in Object.FindObjectsOfType<UILabel>())
			if (lbl.enabled && lbl.gameObject.activeInHierarchy && !string.IsNullOrEmpty(lbl.text))
				lines.Add(NGUITools.GetHierarchy(lbl.gameObject) + ": \"" + lbl.text.Replace("\n", "\\n") + "\"");
		foreach (var sp in Object.FindObjectsOfType<UISprite>())
			if (sp.enabled && sp.gameObject.activeInHierarchy && !string.IsNullOrEmpty(sp.spriteName))
				lines.Add(NGUITools.GetHierarchy(sp.gameObject) + ": [" + sp.spriteName + "]");
		lines.Sort(string.CompareOrdinal);
		var sb = new StringBuilder();
		foreach (var l in lines) sb.AppendLine(l);
		return sb.ToString();
	}

	/// A click as a touch sends it: the OnClick message, which runs the UIButton's onClick delegates,
	/// the UIEventListener's onClick and any other OnClick handler on the object; a disabled button takes no touch.
	public static void Click(GameObject go)
	{
		if (go == null) return;
		var button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) { System.Console.WriteLine("button disabled: " + NGUITools.GetHierarchy(go)); return; }
		var touch = UICamera.GetTouch(-1, true);
		touch.current = touch.pressed = touch.last = go;
		touch.delta = touch.totalDelta = Vector2.zero;
		touch.clickNotification = UICamera.ClickNotification.Always;
		UICamera.currentTouchID = -1;
		UICamera.currentTouch = touch;
		UICamera.hoveredObject = go;
		if (UICamera.current == null) UICamera.current = UICamera.first;
		try
		{
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			touch.pressed = null;
			UICamera.currentTouch = null;
			UICamera.currentTouchID = -100;
		}
	}

	/// A drag as a finger makes it, one step a frame (`frame` runs one): press on the object, move by `delta` screen pixels
	/// in `steps` steps, lift. NGUI's messages go where a touch sends them: OnPress to the pressed object, OnDragStart,
	/// OnDrag(step) and OnDragEnd to the dragged one, OnDragOut(dragged) to it once the finger leaves it. A switched-off
	/// collider or button takes no touch.
	public static void Drag(GameObject go, Vector2 delta, int steps, System.Action frame)
	{
		if (go == null) return;
		var c2 = go.GetComponent<Collider2D>(); var c3 = go.GetComponent<Collider>(); var button = go.GetComponent<UIButton>();
		if (c2 != null && !c2.enabled || c3 != null && !c3.enabled || button != null && !button.isEnabled) { System.Console.WriteLine("takes no touch: " + NGUITools.GetHierarchy(go)); return; }
		const int finger = 0;
		var touch = UICamera.GetTouch(finger, true);
		touch.pos = touch.lastPos = RootPoint(go, Vector3.zero) + new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) * 0.5f;
		touch.current = touch.pressed = touch.dragged = touch.last = go;
		touch.delta = touch.totalDelta = Vector2.zero;
		touch.dragStarted = false;
		touch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		void Deliver(System.Action send)
		{
			UICamera.currentTouchID = finger;
			UICamera.currentTouch = touch;
			if (UICamera.current == null) UICamera.current = UICamera.first;
			try { send(); } finally { UICamera.currentTouch = null; UICamera.currentTouchID = -100; }
		}
		Deliver(() => UICamera.Notify(go, "OnPress", true));
		frame();
		for (int i = 0; i < steps; i++)
		{
			Vector2 step = delta / Mathf.Max(1, steps);
			touch.lastPos = touch.pos;
			touch.pos += step;
			touch.delta = step;
			touch.totalDelta += step;
			Deliver(() =>
			{
				if (!touch.dragStarted) { touch.dragStarted = UICamera.isDragging = true; UICamera.Notify(go, "OnDragStart", null); }
				UICamera.Notify(go, "OnDrag", step);
				GameObject over = Over(go, touch.pos) ? go : null;
				if (over != touch.current) { UICamera.Notify(touch.current, "OnDragOut", go); touch.current = touch.last = over; }
			});
			frame();
		}
		Deliver(() =>
		{
			if (touch.dragStarted) UICamera.Notify(go, "OnDragEnd", null);
			UICamera.Notify(go, "OnPress", false);
		});
		UICamera.isDragging = false;
		UICamera.RemoveTouch(finger);
	}

	// A point of the object (its own space) on the screen as NGUI's root lays it out: the root's centre is the screen's centre,
	// one root unit one pixel (screen pixels from the centre).
	static Vector2 RootPoint(GameObject go, Vector3 local)
	{
		var root = go.transform.root;
		return root.InverseTransformPoint(go.transform.TransformPoint(local));
	}

	// Whether the finger is over the object: inside its collider's box, or its widget's, on the screen.
	static bool Over(GameObject go, Vector2 screen)
	{
		Vector3 center = Vector3.zero, size = Vector3.zero;
		var w = go.GetComponent<UIWidget>();
		if (go.GetComponent<BoxCollider2D>() is BoxCollider2D b2) { center = b2.offset; size = b2.size; }
		else if (go.GetComponent<BoxCollider>() is BoxCollider b3) { center = b3.center; size = b3.size; }
		else if (w != null) { var c = w.localCorners; center = (c[0] + c[2]) * 0.5f; size = c[2] - c[0]; }
		Vector2 p = screen - new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) * 0.5f;
		Vector2 lo = RootPoint(go, center - size * 0.5f), hi = RootPoint(go, center + size * 0.5f);
		return p.x >= Mathf.Min(lo.x, hi.x) && p.x <= Mathf.Max(lo.x, hi.x) && p.y >= Mathf.Min(lo.y, hi.y) && p.y <= Mathf.Max(lo.y, hi.y);
	}

	/// Types text into the UIInput on the object (or under it) and submits it.
	public static void Input(GameObject go, string text)
	{
		var input = go == null ? null : go.GetComponent<UIInput>() ?? go.GetComponentInChildren<UIInput>();
		if (input == null) { System.Console.WriteLine("no UIInput at " + (go == null ? "(none)" : NGUITools.GetHierarchy(go))); return; }
		input.isSelected = true;
		input.value = text;
		input.Submit();
		input.isSelected = false;
	}
}
