/*
 * Builds a lookup of owned death knights from resource data and account hero data. InitData lists
 * every death knight resource, then matches each owned hero against that list by GroupID and by
 * UpgradeID, and finally sorts the matched lists with HeroInfo.CompareDKLevelFunc. The properties
 * return the live collections themselves, so callers see whatever InitData and ClearData later do
 * to them. CanEvolution is a separate check on one hero's grade, level and awakening.
 */
using System.Collections.Generic;

public class DeathKnightCtrl
{	
	List<ResCreature> ResDeathKnightHeroItems		= new List<ResCreature>();
	/// <summary>
	/// Holds one resource per distinct UpgradeID, the first met in ResDeathKnightHeroItems order.
	/// It is filled only while owned heroes are being matched, so with no owned heroes it stays
	/// empty.
	/// </summary>
	List<ResCreature> ResDeathKnightGroupItems		= new List<ResCreature>();
	/// <summary>
	/// A null list marks an UpgradeID seen in the resources that has no owned hero matched yet.
	/// </summary>
	Dictionary<int, List<HeroInfo>> DicOwnDeathKnight_UpgradeID	= new Dictionary<int, List<HeroInfo>>(); // 보유한 DeathKnight
	Dictionary<int, List<HeroInfo>> DicOwnDeathKnight_GroupID	= new Dictionary<int, List<HeroInfo>>(); // 보유한 DeathKnight 그룹
	
	public DeathKnightCtrl()
	{	
	}

	public List<ResCreature> resDKItems
	{
		get
		{
			return ResDeathKnightHeroItems;
		}
	}
	public List<ResCreature> resDKGroupItems
	{
		get
		{
			return ResDeathKnightGroupItems;
		}
	}
	public Dictionary<int, List<HeroInfo>> dicOwnDeathKnight_UpgradeID
	{
		get
		{
			return DicOwnDeathKnight_UpgradeID;
		}
	}
	public Dictionary<int, List<HeroInfo>> dicOwnDeathKnight_GroupID
	{
		get
		{
			return DicOwnDeathKnight_GroupID;
		}
	}

	public void InitData()
	{
		// 데이터 초기화
		ResDeathKnightHeroItems.Clear();
		ResDeathKnightGroupItems.Clear();
		
		foreach( var Data in Singleton<ResourceManager>.instance.dicDeathKnightList)
		{
			ResDeathKnightHeroItems.Add( Data.Value );
		}
		
		DicOwnDeathKnight_GroupID.Clear();
		DicOwnDeathKnight_UpgradeID.Clear();
		
		// The second dictionary is matched into the same collections without clearing them.
		// Outside the tutorial, both sets of heroes end up merged.
		InitDeathKnightItems( Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial());
		if (TutorialManager.isTutorial == false)
			InitDeathKnightItems( Singleton<AccountInfo>.instance.DeathKnightHeroes);
		
		UpdateDeathKnightHeroItems();
	}
	
	void InitDeathKnightItems( Dictionary<long, HeroInfo> InDicItems )
	{
		Dictionary<long, HeroInfo>.Enumerator	Enumerator;
		Enumerator = InDicItems.GetEnumerator();
		
		while( Enumerator.MoveNext() )
		{
			for( int i=0; i<ResDeathKnightHeroItems.Count; ++i )
			{
				ResCreature resChar	= Singleton<ResourceManager>.instance.GetResCreature( Enumerator.Current.Value.index );
				int Key;
				
				Key				 = ResDeathKnightHeroItems[ i ].GroupID;
				if( Key == resChar.GroupID )
				{	
					if( DicOwnDeathKnight_GroupID.ContainsKey( Key ) == false )
					{
						DicOwnDeathKnight_GroupID.Add( Key, new List<HeroInfo>() );
					}
					
					DicOwnDeathKnight_GroupID[ Key ].Add( Enumerator.Current.Value );
				}
				
				Key				 = ResDeathKnightHeroItems[ i ].UpgradeID;
				if(  DicOwnDeathKnight_UpgradeID.ContainsKey( Key ) == false )
				{
					DicOwnDeathKnight_UpgradeID.Add( Key, null );
					ResDeathKnightGroupItems.Add( ResDeathKnightHeroItems[ i ] );
				}
				
				if( Key == resChar.UpgradeID )
				{
					if( DicOwnDeathKnight_UpgradeID[ Key ] == null )
					{
						DicOwnDeathKnight_UpgradeID[ Key ] = new List<HeroInfo>();
					}
					DicOwnDeathKnight_UpgradeID[ Key ].Add( Enumerator.Current.Value );
				}
			}
		}
	}
	
	public void ClearData()
	{
		ResDeathKnightHeroItems.Clear();
		ResDeathKnightGroupItems.Clear();
		DicOwnDeathKnight_UpgradeID.Clear();
		DicOwnDeathKnight_GroupID.Clear();
	}
	
	public void UpdateDeathKnightHeroItems()
	{
		foreach (var Item in DicOwnDeathKnight_GroupID)
		{
			Item.Value.Sort(HeroInfo.CompareDKLevelFunc);
		}
		
		foreach (var Item in DicOwnDeathKnight_UpgradeID)
		{
			// Skips UpgradeIDs that only hold the null placeholder.
			if ( null == Item.Value )
				continue;
			
			if ( Item.Value.Count > 1)
			{
				Item.Value.Sort(HeroInfo.CompareDKLevelFunc);	
			}
		}
	}
	
	public bool CanEvolution( HeroInfo InInfo )
	{
		// Needs grade 6 or more, a level of at least the HeroMaxLevel entry at index 5, and
		// awakening 3 or more. For example, grade 6 with awakening 2 fails.
		if ( InInfo.grade >= 6 && 
			InInfo.level >= Utility.Game.HeroMaxLevel[5] &&
			InInfo.awakening >= 3 )
			return true;

		return false;
	}
}
