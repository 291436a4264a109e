/*
 * Serves five balance values as floats from encrypted strings: damage control, minimum attack
 * level, minimum defense level, minimum HP and minimum attack speed. Each getter returns 0 when
 * its string is empty. Otherwise the first read decrypts with the shared static key, parses with
 * invariant culture and stores the number in a CryptoFloat created under one of the name
 * constants. Later reads skip decryption, call ReassignValue and return that CryptoFloat's value.
 * The CryptoFloat fields are non-serialized, so a freshly loaded object decrypts again on first
 * access.
 */
using System;
using System.Text;
using Utility;
using System.Globalization;

[Serializable]
public class ResBalanceData
{
    /// <summary>
    /// Names passed to each CryptoFloat when it is created, one per balance value.
    /// </summary>
    public static readonly string DamageCtrlValKey = "DamageCtrlVal";
    public static readonly string MinAttackLevelKey = "MinAttackLevel";
    public static readonly string MinDefenceLevelKey = "MinDefenceLevel";
    public static readonly string MinHPKey = "MinHPLevel";
    public static readonly string MinAttackSpeedKey = "MinAttackSpeed";

	public static readonly string Key = "BALANCE_DATA_KEY_PLACEHOLDER";
	public static byte[] keyBytes = null;
	/// <summary>
	/// Built lazily from Key as UTF-8 bytes on first access and shared by every instance. All five
	/// getters decrypt with it.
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

    /// <summary>
    /// Non-serialized cache for fDamageCtrlVal; it is null until the first read with non-empty
    /// ciphertext.
    /// </summary>
    [NonSerialized] private CryptoFloat CryptoDamageCtrlVal;
    public string encryptedDamageCtrlVal;
    // 실제 aesc 암호화하고 복호화 해야하는 것들
    public float fDamageCtrlVal
    {
        get
        {
            // Missing ciphertext reads as 0 rather than reaching Decrypt or float.Parse.
            if (string.IsNullOrEmpty(encryptedDamageCtrlVal))
            {
                return 0.0f;
            }

            if (CryptoDamageCtrlVal == null)
            {
                // First read: decrypt, parse with invariant culture so a '.' decimal point works
                // under any device locale (text "1.25" becomes 1.25f), and hold the number in a
                // new CryptoFloat.
                CryptoDamageCtrlVal = new CryptoFloat(DamageCtrlValKey, 0.0f);
                // float.Parse throws if the decrypted text is not a number.
                CryptoDamageCtrlVal.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedDamageCtrlVal, key), CultureInfo.InvariantCulture);
            }
            else
            {
                // Later reads don't decrypt again, so changing encryptedDamageCtrlVal after the
                // first read doesn't change what this getter returns.
                CryptoDamageCtrlVal.ReassignValue();
            }
            return CryptoDamageCtrlVal.value;
        }
    }

    [NonSerialized] private CryptoFloat CryptoMinAttackLevel;
    public string encryptedMinAttackLevel;
    /// <summary>
    /// Same pattern as fDamageCtrlVal: 0 for empty text, a decrypt on the first read, and the held
    /// CryptoFloat on every read after.
    /// </summary>
    public float fMinAttackLevel
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedMinAttackLevel))
            {
                return 0.0f;
            }

            if (CryptoMinAttackLevel == null)
            {
                CryptoMinAttackLevel = new CryptoFloat(MinAttackLevelKey, 0.0f);
                CryptoMinAttackLevel.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMinAttackLevel, key), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoMinAttackLevel.ReassignValue();
            }
            return CryptoMinAttackLevel.value;
        }
    }

    [NonSerialized] private CryptoFloat CryptoMinDefenseLevel;
    public string encryptedMinDefenseLevel;
    public float fMinDefenseLevel
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedMinDefenseLevel))
            {
                return 0.0f;
            }

            if (CryptoMinDefenseLevel == null)
            {
                // This value's CryptoFloat is created under MinDefenceLevelKey.
                CryptoMinDefenseLevel = new CryptoFloat(MinDefenceLevelKey, 0.0f);
                CryptoMinDefenseLevel.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMinDefenseLevel, key), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoMinDefenseLevel.ReassignValue();
            }
            return CryptoMinDefenseLevel.value;
        }
    }

    [NonSerialized] private CryptoFloat CryptoMinHP;
    public string encryptedMinHP;
    /// <summary>
    /// Same pattern: 0 when encryptedMinHP is empty, otherwise decrypted once and then served from
    /// CryptoMinHP.
    /// </summary>
    public float fMinHP
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedMinHP))
            {
                return 0.0f;
            }

            if (CryptoMinHP == null)
            {
                CryptoMinHP = new CryptoFloat(MinHPKey, 0.0f);
                CryptoMinHP.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMinHP, key), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoMinHP.ReassignValue();
            }
            return CryptoMinHP.value;
        }
    }

    [NonSerialized]
    private CryptoFloat CryptoMinAttackSpeed;
    public string encryptedMinAttackSpeed;
    /// <summary>
    /// Same pattern: 0 when empty, one decrypt on first read, then ReassignValue on each later
    /// read.
    /// </summary>
    public float fMinAttackSpeed
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedMinAttackSpeed))
            {
                return 0.0f;
            }

            if (CryptoMinAttackSpeed == null)
            {
                CryptoMinAttackSpeed = new CryptoFloat(MinAttackSpeedKey, 0.0f);
                CryptoMinAttackSpeed.value = float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMinAttackSpeed, key), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoMinAttackSpeed.ReassignValue();
            }
            return CryptoMinAttackSpeed.value;
        }
    }
}
