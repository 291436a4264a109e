/*
 * Holds one death knight growth row entirely as encrypted strings, apart from iRefResoureIndex.
 * These cover hero index, pre and replacement skill indices, attack, defense and HP increases,
 * level, and the unit values. Every property decrypts its string with one static key shared by all
 * rows and parses the result on each call, with no caching beyond the key bytes. Integer
 * properties use int.Parse with the current culture; float properties use invariant culture.
 */
using UnityEngine;
using System.Text;
using System.Globalization;
using Utility;

[System.Serializable]
public class ResDeathKnightGrowth
{
    public string encryptedIndex;
    public int iHeroIndex
    {
        get
        {
            // Decrypted on each read; int.Parse throws if the text isn't an integer.
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key));
        }
    }

    public string encryptedPreSkillIndex1;
    public int iPreSkillIndex1
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedPreSkillIndex1, key));
        }
    }

    public string encryptedReplaceSkillIndex1;
    public int iReplaceSkillIndex1
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedReplaceSkillIndex1, key));
        }
    }

    public string encryptedPreSkillIndex2;
    public int iPreSkillIndex2
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedPreSkillIndex2, key));
        }
    }

    public string encryptedReplaceSkillIndex2;
    public int iReplaceSkillIndex2
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedReplaceSkillIndex2, key));
        }
    }

    public string encryptedAtkUP;
    public float fAtkUP
    {
        get
        {
            // Invariant culture makes text "0.5" parse as 0.5 whatever the device locale.
            return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedAtkUP, key), CultureInfo.InvariantCulture);
        }
    }

    public string encryptedDefUP;
    public float fDefUP
    {
        get
        {
            return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedDefUP, key), CultureInfo.InvariantCulture);
        }
    }

    public string encryptedHPUP;
    public float fHPUP
    {
        get
        {
            return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedHPUP, key), CultureInfo.InvariantCulture);
        }
    }

    public string encryptedLevel;
    /// <summary>
    /// Returns a float parsed with invariant culture, unlike the integer getters around it; text
    /// "10" gives 10f.
    /// </summary>
    public float iLevel
    {
        get
        {
            return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedLevel, key), CultureInfo.InvariantCulture);
        }
    }

    public string encryptedAtkUnit;
    public int iAtkUnit
    {
        get
        {
            // Like every other getter here, this decrypts and parses on each call, so repeated
            // reads in a loop repeat the decryption.
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedAtkUnit, key));
        }
    }

    public string encryptedDefUnit;
    public int iDefUnit
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedDefUnit, key));
        }
    }

    public string encryptedHPUnit;
    public int iHPUnit
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedHPUnit, key));
        }
    }

    /// <summary>
    /// Stored in plain form, not encrypted, and limited to 0 through 255 as a byte.
    /// </summary>
    public byte     iRefResoureIndex;

    public static readonly string Key = "DEATH_KNIGHT_GROWTH_KEY_PLACEHOLDER";
    /// <summary>
    /// Bytes are built from Key on the first read of any property and then shared. keyBytes being
    /// declared below doesn't matter, because static initialization finishes before any getter
    /// runs.
    /// </summary>
    public static byte[] key
    {
        get
        {
            if( keyBytes == null )
            {
                keyBytes = Encoding.UTF8.GetBytes(Key);
            }

            return keyBytes;
        }
    }

    public static byte[] keyBytes = null;
}
