#region USING
using UnityEngine;
using System;
using Utility;
using System.Text;
#endregion // USING

/// <summary>
/// Item row. Index and RefIndex are scrambled; the name, type, icon, time, count and category are
/// plain.
/// </summary>
[Serializable]
public class ResItem
{
	public static byte[] keyBytes;

	[NonSerialized]
	private byte[] CurrentKeyBytes = null;
	[SerializeField]
	public String encryptedIndex;

	// No encryption for these variables
    public string NameKey;

    [SerializeField]
	public String encryptedRefIndex;

	public eType Type;
	public string IconName;
	public int iTime;
	public int iCount;
	public int ItemCategory;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "ldfIlI32|";
	/// <summary>
	/// Shared by ResItem and also by ResSelectOption, ResLotteryBoxData, ResLotteryGroupData and
	/// ResHeroExpDrug, so changing Key changes how all of them decode.
	/// </summary>
	public static byte[] key
	{
		get {
			if (keyBytes == null)
			{
				keyBytes = Encoding.UTF8.GetBytes(Key);
			}
			
			return keyBytes;
		}
	}

	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		get
		{
			if (string.IsNullOrEmpty(encryptedIndex))
				throw new System.NullReferenceException ();
			
			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));
			
			return CurrentKeyBytes;
		}
	}
	/// <summary>
	/// Uses the shared key because the per-row key is derived from encryptedIndex.
	/// </summary>
	public int Index { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key));
		} 
	}

	public string Name { 
		get { 
			return Localization.Get(NameKey);
		} 
	}

	public int RefIndex { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedRefIndex, currentKeyBytes));
		} 
	}
	#endregion // ENCRYPTION KEY AND FUNCTIONS
	
	/// <summary>
	/// The spell-book categories step by ten, which leaves gaps; the values are stored as ints, so
	/// existing numbers must not be moved.
	/// </summary>
	public enum eItemCategory : int
	{
        Permanent = 0,
        Consume = 1,
        Period = 2,
		PermanentBuffer = 3,

        SpellsBook = 10,
        SpellsBook_Race = 20,
        SpellsBook_Star = 30,
        SpellsBook_Special = 40,
	}
	
	/// <summary>
	/// Stored as ints in table rows, so new types go before Max and existing numbers stay. Max is
	/// one past the last real type, so a loop to Max covers 0 to 42.
	/// </summary>
	/// <summary>Effect indices of the currency drops (gold, key, crystal), as HeroInfo.DROP_TYPE.</summary>
	public enum eJewelType { NONE = 0, GOLD = 10, KEY = 12, CRYSTAL = 13 }

	public enum eType : int
	{
        None = 0,
        Hero = 1,
        Item = 2,
        Crystal = 3,
        Gold = 4,
        Key = 5,
        Heart = 6,
        Spell = 7,
        Lottery = 8,
		Soulstone = 9,	// Obsolete
		SpellsBook = 10,
		AwakenStone = 11,
		Guildheart = 12,
		Guildname = 13,
		Nickname = 14,
		Skillreset = 15,
		Package = 16,
		Globalbuff = 17,
		BattleStone = 18,
		Itemskin = 19,
		Specialspells = 20,
		Key_Max = 21, 
		Battlestone_Max = 22,
		Crystal_paid = 23,
		Raidpoint = 24,
		Arenapoint = 25,
		Checkpoint = 26,
		Dice = 27,
		Clearticket = 28,	// MAP_STAGE launch consume item  
		GrowthPackage = 29,	// 성장패키지 개방키, 허브에서 사용 
		AttendPackage = 30, // 출석부 패키지 개방키, 허브에서 사용
		Enchantstone = 31,  // Enchant stone
		EventLottery = 32,	// EventLottery by eventID
		SelectOption = 33, // SelectOption

		HeroDungeonTicket = 34, // Hero 던전 입장권

		Personalraid = 35,

		EXPDrug = 36,	// Exp Drug
		UnSealItem = 37,

		ARCANUM = 38, // added arcanum stone
		LOW_ESSENCE = 39,	// added low essence
		MIDDLE_ESSENCE = 40,	// added middle essence
		HIGH_ESSENCE = 41,	// added high essence
		ASPOINT = 42,	// added arena score point

		Max = 43,
     }
}
