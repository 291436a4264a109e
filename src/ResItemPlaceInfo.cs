/*
 * Item row with an encrypted Index, which is decrypted with a lazily built static key, and a plain
 * byte of placement flags.
 */
#region USING
using UnityEngine;
using System;
using Utility;
using System.Text;
#endregion // USING

[Serializable]
public class ResItemPlaceInfo
{
	public static byte[] keyBytes;
	[SerializeField]
	public String encryptedIndex;

	// Non-encrypted
	public byte PlaceFlag;

	/// <summary>
	/// Flags start at bit 1, so bit 0 is unused. Combine them with |, for example Lab | Story is 6,
	/// and test PlaceFlag with &amp;. The highest value, 16, fits in the byte.
	/// </summary>
	public enum EPlaceFlag
	{
		None = 0,
		Lab = 1 << 1,
		Story = 1 << 2,
		ShopEvent = 1 << 3,
		EssenceConversion = 1 << 4,
	}

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "dsfsVEE|4";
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
	#endregion // ENCRYPTION KEY AND FUNCTIONS
	
}
