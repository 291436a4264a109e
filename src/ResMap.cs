/*
 * Map table row whose fields are mostly encrypted strings. Index is decrypted with the static key,
 * while every other encrypted field uses currentKeyBytes, a per-instance key derived from
 * encryptedIndex and Key, so encryptedIndex must be set before any of them is read. Monster slots,
 * the reward item and reward heroes are decrypted once and cached in non-serialized fields that
 * hold -1 until filled. The remaining properties decrypt and parse on every access.
 */
using UnityEngine;
using System;
using Utility;
using System.Text;

[Serializable]
public class ResMap
{
	// Hardcoded because this only affects client
	public const int MaxNumMonsters = 3;
	/// <summary>
	/// Matches the five reward-hero slots, in the same way that MaxNumMonsters matches the three
	/// slots of each monster array.
	/// </summary>
	public const int MaxNumRewardHeroes = 5;

	/// <summary>
	/// Static cache for key, filled on first read and shared by all rows.
	/// </summary>
	public static byte[] keyBytes;

	/// <summary>
	/// Not serialized; currentKeyBytes builds it lazily on first use.
	/// </summary>
	[NonSerialized]
	private byte[] CurrentKeyBytes = null;
	[SerializeField]
	public string encryptedIndex;
    [SerializeField]
    public string encryptedDifficulty;
	[SerializeField]
	public string encryptedContinent;
	[SerializeField]
	public string encryptedStage;
	[SerializeField]
	public string encryptedStageEnd;

	// Non-encrypted.  One instance of the enum type.  Shouldn't cost too much memory for each instance
	public eBattleMode Mode;

	// Localized rather than server variables
	public string NameKey;
    [SerializeField]
	public string encryptedSceneName;
	[SerializeField]
	public string encryptedCamp;
	[SerializeField]
	public string encryptedSpawnIndex;

	public bool bIncludedBoss;

	/// <summary>
	/// Three slots, one per monster. An empty string marks an empty slot, which the getter reports
	/// as 0.
	/// </summary>
	[SerializeField]
	public string[] encryptedMonsters = { string.Empty, string.Empty, string.Empty };
	/// <summary>
	/// A value of -1 means the slot has not been decrypted yet.
	/// </summary>
	[NonSerialized]
	private int[] cachedMonsters = { -1, -1, -1};
	[SerializeField]
	public string[] encryptedMonsterLevels = { string.Empty, string.Empty, string.Empty };
	[NonSerialized]
	private int[] cachedMonsterLevels = { -1, -1, -1};
	[SerializeField]
	public string[] encryptedMonsterSkillLevels = { string.Empty, string.Empty, string.Empty };
	[NonSerialized]
	private int[] cachedMonsterSkillLevels = { -1, -1, -1};
	[SerializeField]
	public string[] encryptedMonsterGrades = { string.Empty, string.Empty, string.Empty };
	[NonSerialized]
	private int[] cachedMonsterGrades = { -1, -1, -1};
	[SerializeField]
	public string encryptedLinkMap;
	[SerializeField]
	public string encryptedAdmissionKey;
	[SerializeField]
	public string encryptedFirstRewardItem;
    /// <summary>
    /// A value of -1 means RewardItem has not been decrypted yet.
    /// </summary>
    [NonSerialized]
    private int cachedRewardItem = -1;
	[SerializeField]
	public string encryptedRewardItem;
	/// <summary>
	/// Five slots to match MaxNumRewardHeroes; empty slots read as 0.
	/// </summary>
	[SerializeField]
	public string[] encryptedRewardHeroes = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
	[NonSerialized]
	private int[] cachedRewardHeroes = { -1, -1, -1, -1, -1};

	public string MusicName;
	public string StoryTextKey;

    [SerializeField]
    public string encryptedExpDrugCount;

    public bool isCanUseClearTicket;

	public int IntroLoadingImgIndex;
	public int OutroLoadingImgIndex;

	public int TipID;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "#1Il63";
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
	
	public bool isInStoryUIMap{
		get{
			return Mode == eBattleMode.STORY || Mode == eBattleMode.BIGBOSS || Mode == eBattleMode.EVENTMAP;
		}
	}

	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		get
		{
			// Any property that decrypts with currentKeyBytes throws NullReferenceException on a
			// row whose encryptedIndex is null or empty.
			if (string.IsNullOrEmpty(encryptedIndex))
				throw new System.NullReferenceException ();

			// Cached after the first build, so changing encryptedIndex later leaves the old key in
			// use.
			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));

			return CurrentKeyBytes;
		}
	}
	
	public int Index { 
		get { 
			// Decrypted with the shared static key, not currentKeyBytes, and parsed again on every
			// read.
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key));
		} 
	}

    public int Difficulty
    {
        get
        {
            // ContinentInfo.AddMap reads this several times per call, and each read is a fresh
            // decrypt and parse.
            return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedDifficulty, currentKeyBytes));
        }
    }
	
	public int Continent
	{ 
		get 
		{ 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedContinent, currentKeyBytes));
		} 
	}
	
	public int Stage  { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedStage, currentKeyBytes));
		} 
	}
	
	public int StageEnd { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedStageEnd, currentKeyBytes));
		} 
	}
	
	// Localized
	public string Name { 
		get { 
			return Localization.Get(NameKey);
		} 
	}
	
	public string SceneName  { 
		get { 
			// Returned as decrypted text, with no Int32.Parse.
			return PacketCryptoServiceProvider.Decrypt(encryptedSceneName, currentKeyBytes);
		} 
	}
	
	public int Camp  { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedCamp, currentKeyBytes));
		} 
	}
	
	public int SpawnIndex
	{ 
		get 
		{ 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedSpawnIndex, currentKeyBytes));
		} 
	}

	public int GetMonsterIndex(int i)
	{
		// An index of 3 or higher reads as 0, while a negative index still throws
		// IndexOutOfRangeException.
		if (i >= MaxNumMonsters)
			return 0;
		
		if (string.IsNullOrEmpty(encryptedMonsters[i]))
			return 0;

		// The first call decrypts and stores the value, and later calls return the cached int. A
		// negative decrypted value is never kept, so it is decrypted again on each call.
		if (cachedMonsters[i] < 0)
			cachedMonsters[i] = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMonsters[i], currentKeyBytes));

		return cachedMonsters[i];
	}
	
	public int GetMonsterLevel(int i)
	{
		// i must be 0 to 2. These arrays have three slots, and any other value throws.
		if (string.IsNullOrEmpty(encryptedMonsterLevels[i]))
			return 0;
		
		if (cachedMonsterLevels[i] < 0)
			cachedMonsterLevels[i] = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMonsterLevels[i], currentKeyBytes));
		
		return cachedMonsterLevels[i];
	}

	public int GetMonsterSkillLevel(int i)
	{
		if (string.IsNullOrEmpty(encryptedMonsterSkillLevels[i]))
			return 0;
		
		if (cachedMonsterSkillLevels[i] < 0)
			cachedMonsterSkillLevels[i] = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMonsterSkillLevels[i], currentKeyBytes));
		
		return cachedMonsterSkillLevels[i];
	}
	
	public int GetMonsterGrade(int i)
	{
		if (string.IsNullOrEmpty(encryptedMonsterGrades[i]))
			return 0;
		
		if (cachedMonsterGrades[i] < 0)
			cachedMonsterGrades[i] = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMonsterGrades[i], currentKeyBytes));
		
		return cachedMonsterGrades[i];
	}
	
	
	public int LinkMap { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedLinkMap, currentKeyBytes));
		} 
	}	
	
	public int AdmissionKey { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedAdmissionKey, currentKeyBytes));
		} 
	}
	
	public int FirstRewardItem  { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedFirstRewardItem, currentKeyBytes));
		} 
	}
	
	public int RewardItem  { 
		get { 
			// An empty field reads as 0 and skips the cache. Otherwise the value is decrypted once
			// into cachedRewardItem.
			if (string.IsNullOrEmpty(encryptedRewardItem))
				return 0;
			if (cachedRewardItem < 0)
                cachedRewardItem = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedRewardItem, currentKeyBytes));
			return cachedRewardItem;
		} 
	}

	public bool isStoryText { get { return !string.IsNullOrEmpty(StoryTextKey); } }

	public int GetRewardHero(int iIndex)
	{
		// iIndex must be 0 to 4, matching the MaxNumRewardHeroes slots. Empty slots read as 0, and
		// filled ones are decrypted once and cached.
		if (string.IsNullOrEmpty(encryptedRewardHeroes[iIndex]))
			return 0;
		
		if (cachedRewardHeroes[iIndex] < 0)
			cachedRewardHeroes[iIndex] = Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedRewardHeroes[iIndex], currentKeyBytes));
		
		return cachedRewardHeroes[iIndex];
	}

	public int ExpDrugCount {
		get { 
			// Not cached, so each read decrypts again.
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedExpDrugCount, currentKeyBytes));
		} 
	}

	#endregion // ENCRYPTION KEY AND FUNCTIONS


}
