/*
 * Describes one arena instructor opponent. Crystal rewards, league and name key are plain fields;
 * the level, leader slot, formation and per-slot hero values are encrypted strings. The level is
 * decrypted with a key shared by every instructor. The other encrypted values use a per-instance
 * key derived from this row's encryptedLevel text, so they can only be read when encryptedLevel is
 * present. Every getter decrypts and parses on each call; only the key bytes are cached.
 */
using UnityEngine;
using Utility;

[System.Serializable]
public class ResArenaInstructor
{
    public int iFirstCrystal;
    public int iWinCrystal;
    public string encryptedLevel;
    public ResArenaLeague.eLeague League;
    public string NameKey;
    public int            iSharedHeroSlot;
    public string encryptedLeaderHeroSlot;
    public string encryptedFormation;
    /// <summary>
    /// Five slots per array as initialized, so the GetHero methods accept iSlot 0 to 4 and throw
    /// IndexOutOfRangeException outside that.
    /// </summary>
    public string[] encryptedHeroIndex = new string[5];
    public string[] encryptedHeroLevel = new string[5];
    public string[] encryptedHeroGrade = new string[5];
    public string[] encryptedSkillLevel = new string[5];

    static readonly string Key = "ARENA_INSTRUCTOR_KEY_PLACEHOLDER";
    static byte[] keyBytes = null;
    /// <summary>
    /// Built once from Key as UTF-8 bytes and shared by all instructors. Of the getters, only
    /// iLevel uses it.
    /// </summary>
    public static byte[] key 
    {
        get
        {
            if( keyBytes == null )
            {
                keyBytes = System.Text.Encoding.UTF8.GetBytes(Key);
            }
            return keyBytes;
        }
    }

    /// <summary>
    /// Not serialized, so it starts null after load and is rebuilt on first use.
    /// </summary>
    [System.NonSerialized] byte[] CurrentKeyBytes;
    /// <summary>
    /// Derived from this row's encryptedLevel combined with Key through Game.AppendString, then
    /// UTF-8 encoded and cached. Once cached, later changes to encryptedLevel don't change it.
    /// Throws NullReferenceException when encryptedLevel is null or empty, so iLeaderHeroSlot,
    /// iFormation and every per-slot getter fail for such a row.
    /// </summary>
    public byte[] currentKeyBytes 
    {
        get
        {
            if( string.IsNullOrEmpty(encryptedLevel) )
            {
                throw new System.NullReferenceException();
            }

            if( CurrentKeyBytes == null )
            {
                CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes(Game.AppendString(encryptedLevel, Key));
            }
            return CurrentKeyBytes;
        }
    }

    public int iLevel
    {
        get
        {
            // Decrypted on each read; int.Parse throws if the decrypted text isn't an integer in
            // the current culture.
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedLevel, key));
        }
    }

    public string strName
    {
        get
        {
            return Localization.Get(NameKey);
        }
    }

    public int iLeaderHeroSlot
    {
        get
        {
            // Same decrypt-and-parse path as the slot getters below, keyed per instance rather
            // than with the shared key.
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedLeaderHeroSlot, currentKeyBytes));
        }
    }

    public int iFormation
    {
        get
        {
            return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedFormation, currentKeyBytes));
        }
    }


    public int GetHeroIndex(int iSlot)
    {
        return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedHeroIndex[iSlot], currentKeyBytes));
    }

    public int GetHeroLevel(int iSlot)
    {
        return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedHeroLevel[iSlot], currentKeyBytes));
    }

    public int GetHeroGrade(int iSlot)
    {
        return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedHeroGrade[iSlot], currentKeyBytes));
    }

    public int GetHeroSkillLevel(int iSlot)
    {
        return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedSkillLevel[iSlot], currentKeyBytes));
    }
}
