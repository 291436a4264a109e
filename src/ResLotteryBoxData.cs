/*
 * Lottery box row. boxID and groupId are decrypted with ResItem.key on every read, which is the
 * same key ResLotteryGroupData uses for its groupId. DisplayCount stays plain.
 */
#region USING
using UnityEngine;
using System;
using Utility;
#endregion // USING

[Serializable]
public class ResLotteryBoxData
{
	[SerializeField]
	public String encryptedBoxID;
	[SerializeField]
	public String encryptedGroupID;

    public int DisplayCount;

	public int boxID { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedBoxID, ResItem.key));
		} 
	}	
	public int groupId { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedGroupID, ResItem.key));
		} 
	}	
}
