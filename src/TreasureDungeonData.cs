/*
 * Groups treasure map entries by dungeon type. Each entry holds an encrypted index, decrypted with
 * a static key on every read, plus a race and a localized name.
 */
using UnityEngine;
using System;
using Utility;
using System.Security.Cryptography;

[Serializable]
public class ResTreasureMap
{
    public enum eTreasureDungeonType
    {
        Alliance        = 0,
        Nature          = 1,
        Emperor         = 2,
        /// <summary>
        /// Values 0 to 2 come before MaxNormalRace at 3, and Hard sits apart at 10, outside that
        /// range.
        /// </summary>
        MaxNormalRace   = 3,
        Hard            = 10,
    }

    public eTreasureDungeonType DGType;
    public STreasureMapData[]   Datas;
}

[Serializable]
public class STreasureMapData
{
    public static readonly string Key = "TREASURE_MAP_KEY_PLACEHOLDER";
    public static byte[] keyBytes;
    public static byte[] key
    {
        get
        {
            if (keyBytes == null)
            {
                keyBytes = System.Text.Encoding.UTF8.GetBytes(Key);
            }
            return keyBytes;
        }
    }

    public string encryptedIndex;
    public int Index
    {
        get { return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key)); }
    }
    public ResCreature.eRace	Race;
	public string NameKey;
    public string	Name
	{
		get { return Localization.Get(NameKey); }
	}
}
