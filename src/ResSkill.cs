/*
 * Holds one skill table row as loaded from the data storage. Index is decrypted with the shared
 * key bytes made from Key, while CoolTime and Mana use a per-row key made from the still-encrypted
 * index text followed by Key, so those two need encryptedIndex to be set. GetSkillDesc fills the
 * localized description with the first three level expressions, each evaluated and rounded.
 */
using System;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Skill table row. Index, CoolTime and Mana are encrypted strings, decrypted on every get; the
/// Param* and Property* values are expressions of the skill level (Utility.MathEvaluator).
/// </summary>
[Serializable]
public class ResSkill
{
	public enum eActionType { Active, Auto }
	public enum eBuffType { None, Buff, Debuff }
	public enum eAIType { None, ExistNotActive }
	public enum eShakeType { None, Action, Active, Over2Step }
	public enum eReiterationType { Ignore, Update, Overlap }
	public enum eStatType { None, Atk, Def, AtkSpd, HitRating, MaxHP }
	public enum eSummonAI { NONE, RANGE_TARGET_LOW_HP, RANGE_TARGET_LOW_DEF, RANGE_TARGET_ATTACK_POWER, RANGE_RANDOM_ZONE }

	/// <summary>
	/// Cache of the shared key bytes, filled on the first read of key.
	/// </summary>
	public static byte[] keyBytes;
	public static readonly string Key = "SKILL_KEY_PLACEHOLDER";
	/// <summary>
	/// UTF-8 bytes of Key, built once and then reused by every row.
	/// </summary>
	public static byte[] key { get { if (keyBytes == null) keyBytes = System.Text.Encoding.UTF8.GetBytes (Key); return keyBytes; } }
	/// <summary>
	/// Left out of serialization so each loaded row builds its own key from its encryptedIndex on
	/// first use.
	/// </summary>
	[NonSerialized]
	private byte[] CurrentKeyBytes;
	/// <summary>
	/// Per-row key: the encrypted index text followed by Key.
	/// </summary>
	public byte[] currentKeyBytes { get { if (string.IsNullOrEmpty (encryptedIndex)) throw new NullReferenceException (); if (CurrentKeyBytes == null) CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes (encryptedIndex + Key); return CurrentKeyBytes; } }

	public string encryptedIndex;
	public string encryptedCoolTime;
	public string encryptedMana;
	/// <summary>
	/// int.Parse throws when the decrypted text is not a whole number.
	/// </summary>
	public int Index { get { return int.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedIndex, key)); } }
	/// <summary>
	/// Parsed with the invariant culture so a value such as 1.5 reads the same on every device
	/// locale.
	/// </summary>
	public float CoolTime { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedCoolTime, currentKeyBytes), CultureInfo.InvariantCulture); } }
	public float Mana { get { return float.Parse (Utility.PacketCryptoServiceProvider.Decrypt (encryptedMana, currentKeyBytes), CultureInfo.InvariantCulture); } }

	public string NameKey;
	public string Name { get { return Localization.Get (NameKey); } }
	public string SpeechKey;
	/// <summary>
	/// An empty SpeechKey gives an empty line instead of a localization look-up.
	/// </summary>
	public string Speech { get { return string.IsNullOrEmpty (SpeechKey) ? string.Empty : Localization.Get (SpeechKey); } }
	public string DescKey;
	public string ClassName;
	public string IconName;
	public int GroupIndex;
	public int Priority;
	public eActionType Type;
	public eBuffType BuffType;
	public eAIType AIType;
	public Unit.ECrowdControl Property;
	public string PropertyRate;
	public string PropertyAfterTime;
	/// <summary>
	/// Two steps each; GetPropertyAddDamageRate indexes the array directly, so only 0 and 1 are
	/// valid steps.
	/// </summary>
	public string[] PropertyTime = new string[2];
	public string[] PropertyAddDamageRate = new string[2];
	public int ReiterationFlag;
	public int ShowBuffIcon;
	public int isEternallyBuff;
	public int usableDebuffHitRating;
	public bool usableMoving;
	public int BulletResID;
	public float momentum;
	public eShakeType ShakeType;
	public float ShakeTime;
	public float ShakeIntensity;
	public float ShakeCycle;
	public string Sound_Action;
	public string Sound_ActionVoice;
	public string Sound_Active;
	public string Sound_EnterBuffer;
	public string Param1, Param2, Param3, Param4, Param5, Param6, Param7, Param8, Param9;

	public string GetPropertyAddDamageRate (int iStep) { return PropertyAddDamageRate [iStep]; }

	/// <summary>
	/// The description text with {0}..{2} replaced by Param1..Param3 at the given level.
	/// </summary>
	public string GetSkillDesc (int level)
	{
		// Only Param1 to Param3 feed the text; a description with a placeholder past {2} makes
		// string.Format throw.
		return string.Format (Localization.Get (DescKey), Eval (Param1, level), Eval (Param2, level), Eval (Param3, level));
	}

	static string Eval (string expr, int level)
	{
		if (string.IsNullOrEmpty (expr)) return string.Empty;
		// The level-evaluated value is rounded to one decimal, so 12.36 shows as 12.4; an empty
		// expression gives an empty string for its placeholder.
		return Math.Round (Utility.MathEvaluator.Evaluate (expr, level), 1).ToString ();
	}
}
