/*
 * Event-map row whose Index is decrypted with ResMap's key and parsed on every read. Non-numeric
 * text throws.
 */
using System;
using Utility;

[Serializable]
public class ResEventMap 
{
    public int eventID;
    
    public string encryptedIndex;

    public string imgPath;
    
    public int Index
    {
        get { return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, ResMap.key)); }
    }
}
