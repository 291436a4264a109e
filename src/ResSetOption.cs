/*
 * Item-set row. Index is decrypted with a static key, and SetCount with a per-row key built from
 * encryptedIndex and Key. StatOptions holds the set's bonuses. The description methods build text
 * in the shared Game.sharedSB and clear it before and after, so calling them while another caller
 * is still building there wipes that caller's text.
 */
using UnityEngine;
using System;
using System.Text;
using Utility;

[Serializable]
public class ResSetOption
{
	public static byte[] keyBytes;

	[SerializeField]
	public String encryptedIndex;

	// No encryption for these variables
	public string SetNameKey;

	[NonSerialized]
    private byte[] CurrentKeyBytes = null;
	[SerializeField]
	public String encryptedSetCount;

	public ResItemOptionInfo[] StatOptions;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "ldDIlI14|";
	public static readonly string OptionKey = "OptionKey";
	public static readonly string ValueKey = "Value";
	public static byte[] key
	{
		get {
			if (keyBytes == null)
			{
				keyBytes = Encoding.UTF8.GetBytes(Key);
			}

			return keyBytes;
		}
	}
	
	public int Index { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key));
		} 
	}

	public string SetName
	{
		get { return Localization.Get(SetNameKey); }
	}
	
	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		get
		{
			// Throws when there is no index, so SetCount and GetFullOptionDesc fail on such rows.
			if (string.IsNullOrEmpty(encryptedIndex))
				throw new System.NullReferenceException ();
			
			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));
			
			return CurrentKeyBytes;
		}
	}
	public int SetCount { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedSetCount, currentKeyBytes));
		} 
	}

	public static readonly string colon = ":";
	public string GetFullOptionDesc()
	{
		// Appends SetName, then SetCount between MathEvaluator's bracket strings, then colon
		// between two Game.stringSpace. After that comes option 0, and each later option follows
		// Game.stringComma and Game.stringSpace.
		Game.sharedSB.Length = 0;
		Game.sharedSB.Append(SetName);
		Game.sharedSB.Append(MathEvaluator.str_bracket_start);
		Game.sharedSB.Append(SetCount.ToString());	// SetCount
		Game.sharedSB.Append(MathEvaluator.str_bracket_end);
		Game.sharedSB.Append(Game.stringSpace);
		Game.sharedSB.Append(colon);
		Game.sharedSB.Append(Game.stringSpace);
		// StatOptions must have at least one entry, because option 0 is appended unconditionally.
		Game.sharedSB.Append(GetDisplayOptionValue(0));

		for(int i = 1; i < StatOptions.Length; i++)
		{
			Game.sharedSB.Append(Game.stringComma);
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(GetDisplayOptionValue(i));
		}

		string temp = Game.sharedSB.ToString();
		// Cleared after copying out, so the next user starts from an empty builder.
		Game.sharedSB.Length = 0;
		return temp;
	}
	
	/// <summary>
	/// Gives the same option list as GetFullOptionDesc, without the name and count prefix.
	/// </summary>
	public string GetSetOptionDesc()
	{
		Game.sharedSB.Length = 0;
		Game.sharedSB.Append(GetDisplayOptionValue(0));
		
		for(int i = 1; i < StatOptions.Length; i++)
		{
			Game.sharedSB.Append(Game.stringComma);
			Game.sharedSB.Append(Game.stringSpace);
			Game.sharedSB.Append(GetDisplayOptionValue(i));
		}

		string temp = Game.sharedSB.ToString();
		Game.sharedSB.Length = 0;
		return temp;
	}

	public string GetDisplayOptionValue(int index = 0)
	{
		// Reads option and Value of the entry, and each of them decrypts. index must be within
		// StatOptions.
		return Utility.Game.GetDisplayItemOptionValue(StatOptions[index].option, StatOptions[index].Value, false);
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
