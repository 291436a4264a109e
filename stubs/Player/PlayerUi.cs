// Stand-in for the player's screen and finger over NGUI: lists what the active widgets show, clicks buttons, types into inputs.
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
