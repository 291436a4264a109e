/*
 * Lottery group entry that links an encrypted group ID to an encrypted item index. Both are
 * decrypted with ResItem.key and parsed on each access.
 */
#region USING
using UnityEngine;
using System;
using Utility;
#endregion // USING

[Serializable]
public class ResLotteryGroupData
{
	[SerializeField]
	public String encryptedGroupID;
	[SerializeField]
	public String encryptedItemIndex;

    /// <summary>
    /// Stored unencrypted, unlike the two IDs.
    /// </summary>
    public int DisplayProbability;

	#region ENCRYPTION KEY AND FUNCTIONS

	public int groupId { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedGroupID, ResItem.key));
		} 
	}	
	public int itemIndex { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedItemIndex, ResItem.key));
		} 
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
