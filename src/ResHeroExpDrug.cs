/*
 * Holds one encrypted item index. itemIndex decrypts it with ResItem.key and parses an int on each
 * access, and non-numeric text throws FormatException.
 */
#region USING
using UnityEngine;
using System;
using Utility;
#endregion // USING

[Serializable]
public class ResHeroExpDrug
{
	[SerializeField]
	public String encryptedItemIndex;

	#region ENCRYPTION KEY AND FUNCTIONS
	
	public int itemIndex { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedItemIndex, ResItem.key));
		} 
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
