// Stand-in for NGUI's text layout (NGUIText) and fonts: fixed-advance glyph metrics, BBCode symbols, wrapping.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// A bitmap font placeholder: holds a size; glyphs are laid out by NGUIText's fixed advances.
public class UIFont
{
	public static readonly UIFont placeholder = new UIFont { name = "Font" };
	public string name;
	public int defaultSize = 20;
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	public static UIFont bitmapFont;
	public static int fontSize = 16;
	public static float fontScale = 1f;
	public static float rectWidth = 1000000f;
	public static float rectHeight = 1000000f;
	public static float spacingX;
	public static float spacingY;
	public static int maxLines;
	public static bool encoding = true;
	public static Alignment alignment = Alignment.Left;

	public static float finalLineHeight { get { return fontSize * fontScale + spacingY; } }

	/// Advance of one character: full size for wide (CJK) characters, half size otherwise.
	public static float GetGlyphWidth(char ch)
	{
		if (ch == '\n') return 0f;
		// Real NGUI takes each glyph's advance from the font's own glyph data. This stub ignores
		// bitmapFont and the glyph shape: "a" at fontSize 16, fontScale 1 and spacingX 0 gives 8,
		// and any character from U+1100 up gives 16.
		float w = ch >= 0x1100 ? fontSize : fontSize * 0.5f;
		return w * fontScale + spacingX;
	}

	/// Reads an NGUI symbol ([RRGGBB], [-], [b], [url=...] ...) at index; returns its length, 0 when none.
	public static int ParseSymbol(string text, int index)
	{
		if (index >= text.Length || text[index] != '[') return 0;
		int close = text.IndexOf(']', index);
		if (close < 0) return 0;
		string tag = text.Substring(index + 1, close - index - 1);
		int len = close - index + 1;
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return len;
		}
		if (tag.StartsWith("url=")) return len;
		if ((tag.Length == 6 || tag.Length == 8) && IsHex(tag)) return len;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s) if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
		return true;
	}

	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int n = ParseSymbol(text, i);
			if (n > 0) { i += n; continue; }
			sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	static float LineWidth(string line)
	{
		float w = 0f;
		for (int i = 0; i < line.Length; )
		{
			int n = encoding ? ParseSymbol(line, i) : 0;
			if (n > 0) { i += n; continue; }
			w += GetGlyphWidth(line[i++]);
		}
		return w;
	}

	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		float w = 0f;
		foreach (var l in lines) w = Mathf.Max(w, LineWidth(l));
		return new Vector2(w, lines.Length * finalLineHeight - spacingY);
	}

	public static bool WrapText(string text, out string finalText) { return WrapText(text, out finalText, false); }

	/// Breaks text into lines that fit rectWidth (at spaces where possible); false when it overflows rectHeight or maxLines.
	public static bool WrapText(string text, out string finalText, bool keepCharCount)
	{
		if (string.IsNullOrEmpty(text)) { finalText = ""; return true; }
		var lines = new List<string>();
		foreach (var para in text.Split('\n'))
		{
			var line = new StringBuilder();
			float width = 0f;
			int lastSpace = -1;
			for (int i = 0; i < para.Length; )
			{
				int n = encoding ? ParseSymbol(para, i) : 0;
				if (n > 0) { line.Append(para, i, n); i += n; continue; }
				char ch = para[i++];
				float gw = GetGlyphWidth(ch);
				if (width + gw > rectWidth && line.Length > 0)
				{
					if (ch == ' ') { lines.Add(line.ToString()); line.Length = 0; width = 0f; lastSpace = -1; continue; }
					if (lastSpace > 0)
					{
						string head = line.ToString(0, lastSpace);
						string tail = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
						lines.Add(head);
						line.Length = 0; line.Append(tail);
						width = LineWidth(tail);
					}
					else { lines.Add(line.ToString()); line.Length = 0; width = 0f; }
					lastSpace = -1;
				}
				if (ch == ' ') lastSpace = line.Length;
				line.Append(ch);
				width += gw;
			}
			lines.Add(line.ToString());
		}
		int fit = lines.Count;
		if (finalLineHeight > 0f) fit = Mathf.Min(fit, Mathf.Max(1, Mathf.FloorToInt((rectHeight + spacingY) / finalLineHeight)));
		if (maxLines > 0) fit = Mathf.Min(fit, maxLines);
		finalText = string.Join("\n", lines.GetRange(0, fit));
		return fit == lines.Count;
	}
}
