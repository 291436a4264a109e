/*
 * Describes a skill-tree entry whose index, class and per-level values are stored encrypted and
 * decrypted on read. A static key decrypts the index. A per-instance key, built from
 * encryptedIndex and the static key, decrypts the class and the level values, so encryptedIndex
 * must be set first. Level-based methods take 1-based levels over LevelData.
 */
using UnityEngine;
using System;
using Utility;
using System.Security.Cryptography;
using System.Globalization;

[Serializable]
public class ResKabbalah
{
    [Serializable]
    public class LevelInfo
    {
        public string encryptedValue;
        public int iLevelUpCost;
    }

    static byte[] keyBytes;

    static readonly string Key = "KABBALAH_KEY_PLACEHOLDER";
    static readonly string ClassKey = "ClassKey";

    public static byte[] key
    {
        get
        {
            // Built once and shared by every instance.
            if (keyBytes == null)
            {
                keyBytes = System.Text.Encoding.UTF8.GetBytes(Key);
            }
            return keyBytes;
        }
    }

    [NonSerialized]
    private byte[] CurrentKeyBytes;
    public byte[] currentKeyBytes
    {
        get
        {
            // Without an encrypted index the per-instance key cannot be built, so reading it, and
            // with it Class or GetValue, throws.
            if (string.IsNullOrEmpty(encryptedIndex))
                throw new NullReferenceException();

            if (CurrentKeyBytes == null)
            {
                CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));
            }

            return CurrentKeyBytes;
        }
    }

    public string encryptedIndex;
    public int iIndex
    {
        get { return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key)); }
    }
    public int iCategory;
    public string NameKey;
    public string strName
    {
        get { return Localization.Get(NameKey); }
    }
    public string strIconName;
    public string DescKey;

    [NonSerialized]
    private CryptoFloat CryptoClass;
    public string encryptedClass;
    public ResGlobalBuff.eClass Class
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedClass))
                return ResGlobalBuff.eClass.None;

            // The first read decrypts the class, parses it with the invariant culture and stores
            // it in a CryptoFloat. Later reads reuse that object, and the float is truncated to
            // int before the enum cast.
            if (CryptoClass == null)
            {
                CryptoClass = new CryptoFloat(ClassKey, 0f);
                CryptoClass.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedClass, currentKeyBytes), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoClass.ReassignValue();
            }
            return (ResGlobalBuff.eClass)(int)CryptoClass.value;
        }
    }

    public LevelInfo[] LevelData = new LevelInfo[20];

    string strDesc
    {
        get { return Localization.Get(DescKey); }
    }

    public string GetDesc(int iLevel)
    {
        --iLevel;
        if (iLevel >= LevelData.Length)
            return string.Empty;
        else if(iLevel < 0)
            return Game.AppendForamtString(strDesc, 0);
        // Restores the 1-based level for GetValue: GetDesc(3) checks index 2 and formats
        // GetValue(3). Levels below 1 format 0, and levels past LevelData.Length return an empty
        // string.
        return Game.AppendForamtString(strDesc, GetValue(++iLevel));
    }

    public float GetValue(int iLevel)
    {
        --iLevel;
        if (iLevel < 0 || iLevel >= LevelData.Length)
            return 0f;
        return float.Parse(PacketCryptoServiceProvider.Decrypt(LevelData[iLevel].encryptedValue, currentKeyBytes), CultureInfo.InvariantCulture);
    }

    public int GetLevelUpCost(int iLevel)
    {
        --iLevel;
        if (iLevel < 0 || iLevel >= LevelData.Length)
            return 0;

        return LevelData[iLevel].iLevelUpCost;
    }

    public static int ResetCrystal;

    public int GetReSetCost(int iLevel)
    {
        int iCost = 0;
        // Sums upgrade costs for levels 1 to iLevel, so iLevel 3 adds the costs of levels 1, 2 and
        // 3. Zero or less gives 0, and levels past the array add 0.
        for (int i = 1; i <= iLevel; ++i)
        {
            iCost += GetLevelUpCost(i); 
        }

        return iCost;
    }
}
