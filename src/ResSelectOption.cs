/*
 * Select-option row. OptionID and Index are both decrypted with ResItem.key, the static key the
 * item table uses, and parsed again on every access. InventoryCheckType is plain.
 */
#region USING
using UnityEngine;
using System;
using Utility;
#endregion // USING

[Serializable]
public class ResSelectOption
{
    [SerializeField]
    public String encryptOptionID;
    [SerializeField]
    public String encryptedIndex;

    public int InventoryCheckType;

    public int OptionID
    {
        get
        {
            return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptOptionID, ResItem.key));
        }
    }

    public int Index 
    { 
        get 
        { 
            return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, ResItem.key)); 
        } 
    }
}
