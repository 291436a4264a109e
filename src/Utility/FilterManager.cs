using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
	/// <summary>
	/// Checks player text against the banned words of Resources/FilterWords (one word a line).
	/// </summary>
	public static class FilterManager
	{
		static List<string> words;

		static List<string> Words
		{
			get
			{
				if (words == null)
				{
					words = new List<string>();
					TextAsset asset = Resources.Load<TextAsset>("FilterWords");
					if (asset != null)
						foreach (string line in asset.text.Split('\n'))
							if (line.Trim().Length > 0) words.Add(line.Trim().ToLowerInvariant());
				}
				return words;
			}
		}

		/// <summary>False when the text holds a banned word, a control character, or (bAllowSpace false) a space.</summary>
		public static bool Check_Filter(string text, UIFont font, bool bAllowSpace = true)
		{
			if (text == null) return false;
			foreach (char c in text)
				if (char.IsControl(c) || (!bAllowSpace && char.IsWhiteSpace(c))) return false;
			string lower = text.ToLowerInvariant();
			foreach (string w in Words)
				if (lower.Contains(w)) return false;
			return true;
		}

		/// <summary>A nickname holds letters and digits only.</summary>
		public static bool Check_FilterNick(string nick)
		{
			if (string.IsNullOrEmpty(nick)) return false;
			foreach (char c in nick)
				if (!char.IsLetterOrDigit(c)) return false;
			return true;
		}

		/// <summary>The text with each banned word masked by '*'.</summary>
		public static string Replace_Filter(string text)
		{
			if (string.IsNullOrEmpty(text)) return text;
			char[] chars = text.ToCharArray();
			string lower = text.ToLowerInvariant();
			foreach (string w in Words)
				for (int i = lower.IndexOf(w); i >= 0; i = lower.IndexOf(w, i + w.Length))
					for (int j = i; j < i + w.Length; ++j) chars[j] = '*';
			return new string(chars);
		}
	}
}
