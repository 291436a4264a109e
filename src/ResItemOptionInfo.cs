/*
 * Holds one encrypted item stat: its option type, value and sealed value. All three are decrypted
 * with bytes of the fixed Key. The option type is kept in a CryptoFloat after its first
 * decryption, while both values are decrypted and parsed again on every read.
 */
#region USING
using UnityEngine;
using System;
using Utility;
using System.Text;
using System.Globalization;
#endregion // USING

[Serializable]
public class ResItemOptionInfo
{	
	[NonSerialized]
	private byte[] CurrentKeyBytes = null;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "lTHlI14|";
	
	[NonSerialized]
	private CryptoFloat CryptoOption;
	public static readonly string OptionKey = "OptionKey";
	public static readonly string ValueKey = "Value";
	public static readonly string ValueKey_Seal = "Value_Seal";
	
	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		// Unlike the per-row keys in other tables, this depends only on Key, so every instance
		// yields the same bytes.
		get
		{
			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Key);
			
			return CurrentKeyBytes;
		}
	}
	
	[SerializeField]
	public String encryptedOption;
	
	[SerializeField]
	public String encryptedValue;
	
	[SerializeField]
	public String encryptedValue_Seal;

	public eITEMOPTION option
	{
		get 
		{
			// An absent option reads as NONE instead of throwing.
			if (string.IsNullOrEmpty(encryptedOption))
				return eITEMOPTION.NONE;
			
			if (CryptoOption == null)
			{
				CryptoOption = new CryptoFloat (OptionKey, 0f);
				// Invariant culture makes a "." decimal parse the same way on any device locale.
				CryptoOption.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedOption, currentKeyBytes), CultureInfo.InvariantCulture);		
			}
			else
			{
				CryptoOption.ReassignValue();
			}
			
			// The float is truncated to int before the enum cast, so 3.0 gives option 3.
			return (eITEMOPTION)(int)CryptoOption.value;
		}
	}
	public float Value
	{
		get { return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedValue, currentKeyBytes), CultureInfo.InvariantCulture); }
	}
	
	public float Value_Seal {
		get { return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedValue_Seal, currentKeyBytes), CultureInfo.InvariantCulture); }
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
