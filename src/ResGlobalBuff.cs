/*
 * Describes one global buff. Its index, type, class and three values are stored as encrypted
 * strings, while the name, description and icon name are plain. The index is decrypted with a
 * static key; all other encrypted fields use a per-buff key built from the encryptedIndex text.
 * For that reason, Type, Class and the value getters only work when encryptedIndex is present.
 * Type and Class decrypt once into a cached CryptoFloat and then reuse it. The index and the three
 * values decrypt on every read. The two static helpers classify an eClass for how its value is
 * applied.
 */
using UnityEngine;

using System;
using System.Text;
using Utility;
using System.Globalization;


[System.Serializable]
public class ResGlobalBuff
{
    public enum eType
    {
        Event = 0,
        shop,       //bm 9/14 상점 광고보기 버프 부분
        guildbuff,  //guildbuff
    }

    /// <summary>
    /// Members after Spellget_up = 3 take implicit numbers, so inserting one shifts every later
    /// value and changes which buff a decrypted number maps to. For example, Giganticboss_up is 4
    /// and AliAtk_Up is 37.
    /// </summary>
    public enum eClass
    {
        None = 0,
        Heroexp_up = 1,
        Goldget_up = 2,
        Spellget_up = 3,
        Giganticboss_up,
        Storykey_Dec,
        Signkey_Dec,
        Heroticket_Dec,
        Treasurekey_Dec,
        Gigantickey_Dec,
        Secretkey_Dec,
        Shopcrystal_sale,
        Shopgold_sale,
        Shopheart_sale,
        Shoparena_sale,
        Shopraid_sale,
        Shopcheck_sale,
        Heroencprice_Dec,
        Heroencpoint_up,
        Randomevol_Dec,
        Itemencprob_Up,
        Itemclear_Dec,
        Itemencgold_Dec,
        Spellprice_Dec,
        Summongold_Dec,
        Atk_Up,
        Def_Up,
        MaxHP_Up,
        Attackspeed_Up,
        HitRD_Up,
        HitR_Up,
        CriticalR_Up,
        CriticalD_Up,
        Piercing_Up,
        ConstellationDungeon_AllOpen,
        WinnersPoint_Up,
        Constellation_initialization_sale,
        //2018 02 21 캐릭터 클래스 관련
        AliAtk_Up, AliDef_Up, AliHP_Up, AliAS_Up, AliHPR_Up, AliMPR_Up,
        NatAtk_Up, NatDef_Up, NatHP_Up, NatAS_Up, NatHPR_Up, NatMPR_Up,
        EmpAtk_Up, EmpDef_Up, EmpHP_Up, EmpAS_Up, EmpHPR_Up, EmpMPR_Up,
        DevAtk_Up, DevDef_Up, DevHP_Up, DevAS_Up, DevHPR_Up, DevMPR_Up,
        AngAtk_Up, AngDef_Up, AngHP_Up, AngAS_Up, AngHPR_Up, AngMPR_Up,
        AllAtk_Up, AllDef_Up, AllHP_Up, AllAS_Up, AllHPR_Up, AllMPR_Up,
        Keymax_Up,
        Keycool_Down,
        Heartmax_Up,

        LuckygoldProb_Up,
        CrystalProb_Up,
        KeyProb_Up,
        GoldPrice, Dia, GoldGain, ExpGain, StoryDropPlus, BossFindRatePlus,
    }

    /// <summary>
    /// When true, the buff value is treated as a fixed amount. The HPR/MPR classes of the five
    /// class groups and of the All group are listed.
    /// </summary>
    public static bool bIsFixValueClass( eClass eClass )
    {
        // Also true for the six key _Dec classes, Keymax_Up, Keycool_Down and Heartmax_Up; every
        // other class, including None and Atk_Up, falls through to false.
        switch( eClass )
        {
        case eClass.AliHPR_Up:
        case eClass.AliMPR_Up:
        case eClass.NatHPR_Up:
        case eClass.NatMPR_Up:
        case eClass.EmpHPR_Up:
        case eClass.EmpMPR_Up:
        case eClass.DevHPR_Up:
        case eClass.DevMPR_Up:
        case eClass.Storykey_Dec:
        case eClass.Signkey_Dec:
        case eClass.Heroticket_Dec:
        case eClass.Treasurekey_Dec:
        case eClass.Gigantickey_Dec:
        case eClass.Secretkey_Dec:
        case eClass.Keymax_Up:
        case eClass.Keycool_Down:
        case eClass.Heartmax_Up:
        case eClass.AngHPR_Up:
        case eClass.AngMPR_Up:
        case eClass.AllHPR_Up:
        case eClass.AllMPR_Up:
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for every _Dec and _sale class and for Keycool_Down. The key _Dec classes and
    /// Keycool_Down are both fixed-value and decreasing here, while the shop sales are decreasing
    /// only.
    /// </summary>
    public static bool bIsDecreaseClass( eClass eClass )
    {
        switch( eClass )
        {
        case eClass.Storykey_Dec:
        case eClass.Signkey_Dec:
        case eClass.Heroticket_Dec:
        case eClass.Treasurekey_Dec:
        case eClass.Gigantickey_Dec:
        case eClass.Secretkey_Dec:
        case eClass.Shopcrystal_sale:
        case eClass.Shopgold_sale:
        case eClass.Shopheart_sale:
        case eClass.Shoparena_sale:
        case eClass.Shopraid_sale:
        case eClass.Shopcheck_sale:
        case eClass.Heroencprice_Dec:
        case eClass.Randomevol_Dec:
        case eClass.Itemclear_Dec:
        case eClass.Itemencgold_Dec:
        case eClass.Spellprice_Dec:
        case eClass.Summongold_Dec:
        case eClass.Constellation_initialization_sale:
        case eClass.Keycool_Down:
            return true;
        }

        return false;
    }

    static readonly string Key = "GLOBAL_BUFF_KEY_PLACEHOLDER";
    static byte[] keyBytes = null;

    /// <summary>
    /// Built once from Key as UTF-8 bytes and shared by all buffs. Only iIndex uses it; every other
    /// encrypted field uses currentKeyBytes.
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
    /// Non-serialized, so it starts null after load and is rebuilt lazily.
    /// </summary>
    [System.NonSerialized] byte[] CurrentKeyBytes;
    /// <summary>
    /// Per-buff key: encryptedIndex combined with Key through Game.AppendString, UTF-8 encoded and
    /// cached. Throws NullReferenceException when encryptedIndex is null or empty. Type and Class
    /// still return their defaults first when their own ciphertext is empty.
    /// </summary>
    public byte[] currentKeyBytes 
    {
        get
        {
            if( string.IsNullOrEmpty(encryptedIndex) )
            {
                throw new System.NullReferenceException();
            }

            if( CurrentKeyBytes == null )
            {
                CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));
            }
            return CurrentKeyBytes;
        }
    }

    public string encryptedIndex;

    public int iIndex
    {
        get
        {
            // Decrypted on each read; int.Parse throws if the text isn't an integer.
            return int.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedIndex, key));
        }
    }

    public string       NameKey;

    public string strName
    {
        get
        {
            return Localization.Get(NameKey);
        }
    }

    /// <summary>
    /// Name given to the CryptoFloat that caches Type.
    /// </summary>
    static readonly string TypeKey = "TypeKey";

    [System.NonSerialized]
    private CryptoFloat CryptoType;
    public string encryptedType;
    public ResGlobalBuff.eType Type
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedType))
            {
                return ResGlobalBuff.eType.Event;
            }

            // The first read decrypts with the per-buff key and parses a float that is cast to
            // eType; text "1" gives 1f, which becomes shop. Later reads call ReassignValue and
            // reuse the held value.
            if (CryptoType == null)
            {
                CryptoType = new CryptoFloat(TypeKey, 0.0f);
                CryptoType.value = float.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedType, currentKeyBytes), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoType.ReassignValue();
            }

            return (ResGlobalBuff.eType)CryptoType.value;
        }
    }

    static readonly string ClassKey = "ClassKey";

    [System.NonSerialized]
    private CryptoFloat CryptoClass;
    public string encryptedClass;
    public ResGlobalBuff.eClass Class
    {
        get
        {
            if (string.IsNullOrEmpty(encryptedClass))
            {
                return ResGlobalBuff.eClass.None;
            }

            if (CryptoClass == null)
            {
                CryptoClass = new CryptoFloat(ClassKey, 0.0f);
                CryptoClass.value = float.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedClass, currentKeyBytes), CultureInfo.InvariantCulture);
            }
            else
            {
                CryptoClass.ReassignValue();
            }
            // The float is cast to the enum with truncation toward zero, so 5.9 gives Storykey_Dec
            // (5). A number with no member, such as 200, still casts to an unnamed eClass value.
            return (ResGlobalBuff.eClass)CryptoClass.value;
        }
    }

    public string encryptedValue1;
    public string encryptedValue2;
    public string encryptedValue3;

    /// <summary>
    /// Unlike Type and Class, these decrypt on every read and don't return a default for empty
    /// text.
    /// </summary>
    public float fValue1
    {
        get
        {
            return float.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedValue1, currentKeyBytes), CultureInfo.InvariantCulture);
        }
    }
    public float fValue2
    {
        get
        {
            return float.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedValue2, currentKeyBytes), CultureInfo.InvariantCulture);
        }
    }
    public float fValue3
    {
        get
        {
            return float.Parse(Utility.PacketCryptoServiceProvider.Decrypt(encryptedValue3, currentKeyBytes), CultureInfo.InvariantCulture);
        }
    }

    public string       strIconName;

    public string       DescKey;
    public string strDesc
    {
        get
        {
            return Localization.Get(DescKey);
        }
    }
}
