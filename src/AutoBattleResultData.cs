/*
 * Collects the outcome of a run of automatic battles. It holds one item record per battle, one
 * snapshot of hero state taken before the run, running totals for six currencies, and two mode
 * flags. Callers feed it through the Add and Set methods after each battle and reset it with Clear
 * before the next run.
 */
using System.Collections.Generic;

public class AutoBattleResultData
{
	public class BattleInfo
	{
		public ItemInfo GetItem;

		public int iGetItemMail;

		public float fPlayTime;

		public bool bNewRecord;

		public BattleInfo(ItemInfo InGetItem, int InGetItemMail, float fTime = 0f, bool bNew = false)
		{
			GetItem = InGetItem;
			iGetItemMail = InGetItemMail;
			fPlayTime = fTime;
			bNewRecord = bNew;
		}
	}

	public List<BattleInfo> ListBattleInfo;

	public Dictionary<long, BattleGainInfo.HeroInfoBackup> DicBeforeHeroInfo;

	public int iGold;

	public int iKey;

	public int iCrystal;

	public int iTrophy;

	public int iWinnersPoint;

	public int iExpDrug;

	public bool bBigBoss;

	public bool bPersonalRaid;

	/// <summary>
	/// The list is created lazily, so ListBattleInfo stays null until the first item record is
	/// added, and readers must allow for null.
	/// </summary>
	public void AddGetItemData(ItemInfo GetItem, int iGetItemMail, float fTime = 0f, bool bNew = false)
	{
		if (ListBattleInfo == null)
		{
			ListBattleInfo = new List<BattleInfo>();
		}
		ListBattleInfo.Add(new BattleInfo(GetItem, iGetItemMail, fTime, bNew));
	}

	/// <summary>
	/// Only the first snapshot is kept: later calls return early while DicBeforeHeroInfo is
	/// non-null. The entries go into a new dictionary, so adding to or removing from DicPreHero
	/// afterwards does not change it.
	/// </summary>
	public void SetBeforeHeroData(Dictionary<long, BattleGainInfo.HeroInfoBackup> DicPreHero)
	{
		if (DicBeforeHeroInfo != null)
		{
			return;
		}
		DicBeforeHeroInfo = new Dictionary<long, BattleGainInfo.HeroInfoBackup>(DicPreHero);
	}

	/// <summary>
	/// Values are added rather than assigned, so totals sum over battles; gold of 100 and then 250
	/// leaves iGold at 350.
	/// </summary>
	public void AddGoodsData(int InGold, int InKey, int InCrystal, int InTrophy = 0, int InWinnersPoint = 0, int InExpDrug = 0)
	{
		iGold += InGold;
		iKey += InKey;
		iCrystal += InCrystal;
		iTrophy += InTrophy;
		iWinnersPoint += InWinnersPoint;
		iExpDrug += InExpDrug;
	}

	public void SetBigBoss()
	{
		bBigBoss = true;
	}

	public void SetPersonalRaid()
	{
		bPersonalRaid = true;
	}

	public void Clear()
	{
		ListBattleInfo = null;
		DicBeforeHeroInfo = null;
		iGold = 0;
		iKey = 0;
		iCrystal = 0;
		iExpDrug = 0;
		iTrophy = 0;
		iWinnersPoint = 0;
		bBigBoss = false;
		bPersonalRaid = false;
	}
}
