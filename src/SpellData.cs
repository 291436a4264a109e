/*
 * Defines spell options with an encrypted index, a graded stat option and a value range. Their
 * names and ranges are formatted through the shared Game.sharedSB builder, and the file also holds
 * a sort comparer and a count holder with a new flag. Each formatter clears the builder first and
 * returns a string copy, so calls must not interleave on it.
 */
using UnityEngine;
using System.Collections;
using System;
using Utility;
using System.Security.Cryptography;

[Serializable]
public class ResSpellOption
{
	public enum eSpellGrade : byte
	{
		None = 0,
		D,
		C,
		B,
		A,
		S,
		SS,
		MAX
	}

	public static readonly string Key = "SPELL_OPTION_KEY_PLACEHOLDER";

	public string encryptedIndex;

	public static byte[] keyBytes;
	public static byte[] key
	{
		get
		{
			if (keyBytes == null)
			{
				keyBytes = System.Text.Encoding.UTF8.GetBytes(Key);
			}
			return keyBytes;
		}
	}

	public int Index
	{
		// Decrypts and parses on every read with the shared static key; this table has no
		// per-instance key.
		get { return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key)); }
	}

	public string NameKey;

	public string Name
	{
		get { return Localization.Get(NameKey); }
	}

	public eITEMOPTION				Option;
	public eSpellGrade				Grade;
	public string NameWithGrade
	{
		get
		{
			Game.sharedSB.Length = 0;
			Game.sharedSB.Append(Localization.Get(NameKey));
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append('(');
			// Appends the grade enum's name, giving the localized name followed by text such as "
			// (S)".
			Game.sharedSB.Append(Grade);
			Game.sharedSB.Append(')');

			return Game.sharedSB.ToString();
		}
	}

	public float					ValueMin;
	public float					ValueMax;

	public string GetOptionString()
	{
		Game.sharedSB.Length = 0;

		Game.sharedSB.Append(Localization.Get(Option.ToString()));

		// These options are flat values and get "+"; every other option gets "%".
		if (Option == eITEMOPTION.ATK
			|| Option == eITEMOPTION.DEF
			|| Option == eITEMOPTION.HP
			|| Option == eITEMOPTION.FIGHTBACK
			|| Option == eITEMOPTION.MP_REGEN
			|| Option == eITEMOPTION.ATK_SPEED
			|| Option == eITEMOPTION.HP_REGEN
			)
		{
			Game.sharedSB.Append("+");
		}
		else
		{
			Game.sharedSB.Append("%");
		}

		Game.sharedSB.Append(Game.stringSpace);
		Game.sharedSB.Append('(');
		Game.sharedSB.Append(Grade);
		Game.sharedSB.Append(')');

		return Game.sharedSB.ToString();
	}

	public string GetOptionRangeString()
	{
		Game.sharedSB.Length = 0;

		if (Option == eITEMOPTION.ATK
			|| Option == eITEMOPTION.DEF
			|| Option == eITEMOPTION.HP
			|| Option == eITEMOPTION.FIGHTBACK
			|| Option == eITEMOPTION.MP_REGEN
			|| Option == eITEMOPTION.ATK_SPEED
			|| Option == eITEMOPTION.HP_REGEN
			)
		{
			Game.sharedSB.Append(ValueMin);
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append('~');
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(ValueMax);
		}
		else
		{
			// The percent format multiplies by 100, so ValueMin 0.05 shows as 5.0%.
			Game.sharedSB.Append(ValueMin.ToString("0.0%"));
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append('~');
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(ValueMax.ToString("0.0%"));
		}
		return Game.sharedSB.ToString();
	}

	public static int Comparer(ResSpellOption s1, ResSpellOption s2)
	{
		// Orders by Option ascending, then by Grade descending, so for one Option an S grade sorts
		// before an A grade.
		if (s1.Option < s2.Option)
			return -1;

		if (s1.Option > s2.Option)
			return 1;

		if (s1.Grade > s2.Grade)
			return -1;

		if (s1.Grade < s2.Grade)
			return 1;

		return 0;
	}
}

public class SpellInfo
{
	public int count;
	public bool isNew;

	public SpellInfo(int inCount, bool inIsNew = false)
	{
		count = inCount;
		isNew = inIsNew;
	}
	/// <summary>
	/// Adding marks the entry as new; the constructor leaves it unset unless told otherwise.
	/// </summary>
	public void AddSpell(int inCount)
	{
		count += inCount;
		isNew = true;
	}
}

public class SpellDataStorage : MonoBehaviour
{
	public ResSpellOption[]		SpellOptions;
	public ResSpellCost[]		SpellCosts;
}
