/*
 * Lottery-chance row keyed by lottery type. LotteryType is decrypted with the static key, while
 * prob, ConsumeCount, AddCount and Multiple use currentKeyBytes, built from encryptedLotteryType
 * and Key, so every row needs its lottery type set. Nothing but the key bytes is cached, so each
 * property read decrypts and parses again.
 */
#region USING
using UnityEngine;
using System;
using System.Text;
using Utility;
#endregion // USING

[Serializable]
public class ResStatMasteryLotteryChance
{
	/// <summary>
	/// Static cache for key, filled on first read and reused by every row.
	/// </summary>
	public static byte[] keyBytes;

	[SerializeField]
	public String encryptedLotteryType;

	[NonSerialized]
	private byte[] CurrentKeyBytes = null;
	[SerializeField]
	public String encryptedProb;
	[SerializeField]
	public String encryptedConsumeCount;
	[SerializeField]
	public String encryptedAddCount;
	[SerializeField]
	public String encryptedMultiple;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "ldfIlI32|fd";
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
	
	public int LotteryType { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedLotteryType, key));
		} 
	}	
	
	
	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		get
		{
			// Throws NullReferenceException when the lottery type is missing, so none of the four
			// per-row fields can be read.
			if (string.IsNullOrEmpty(encryptedLotteryType))
				throw new System.NullReferenceException ();

			// Built once per instance and not serialized.
			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes (Game.AppendString(encryptedLotteryType, Key));

			return CurrentKeyBytes;
		}
	}

	public int prob { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedProb, currentKeyBytes));
		} 
	}

	public int ConsumeCount { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedConsumeCount, currentKeyBytes));
		} 
	}

	public int AddCount { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedAddCount, currentKeyBytes));
		} 
	}

	public int Multiple { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMultiple, currentKeyBytes));
		} 
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
