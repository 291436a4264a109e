/*
 * Shows the details of one hell-mode treasure map and lets the player enter it. OpenPopup looks up
 * the map resource through the treasureMapsHell data index and fills in the name, reward, key
 * cost, title sprite, enter-button state and the friends at that stage. It also stores the race
 * and data indices in UITreasure_WorldMap's static selection. CloseWindow resets that selection to
 * -1 unless the popup is closed with confirm. The instance is found in the scene or built from the
 * UITreasure bundle on first access, and OnDestroy clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Popup_TreasureMapHell : SingletonUiInterface
{
	/// <summary>
	/// Hides the base class's static field so this popup keeps its own instance, which
	/// IsInstantiate reads.
	/// </summary>
	protected static new Popup_TreasureMapHell s_Instance = null;

	/// <summary>
	/// Set by OpenPopup and handed to the battle party manager on enter; null until the first
	/// OpenPopup.
	/// </summary>
	private ResMap mapData = null;

	public UILabel			LbMapName;
	public RewardIcon		rewardIcon;
	public GameObject		hasReward;
	public UIHeroInfo[]		heroFriends;
	public UILabel			LbMoreFriendCount;
	public UILabel			LbKeyCost;
	public GlobalBuffMark	Buff_NeedKey;
	public UIButton			EnterButton;
	public UILabel			LbButton;

	public UISprite			SpTitle;

	static private readonly string FlagTitleBG	= "ui_tr_flag_";
	
	/// <summary>
	/// Rebuilt on every OpenPopup; the whole list goes to the friends popup, including friends
	/// beyond the visible slots.
	/// </summary>
	private List<FriendInfo_Simple> friendLists = new List<FriendInfo_Simple>();
	
	/// <summary>
	/// Supplied by the caller and may be null, which OnClick_EnterMap checks.
	/// </summary>
	private GameObject bossModel;
	
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	public static bool IsInstantiate()
	{
		return ( s_Instance!= null ) ? true : false;
	}
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	public static Popup_TreasureMapHell instance
	{
		get
		{
			// Lookup order is the cached field, then a scene search, then instantiating the
			// prefab; only the instantiated path calls Init.
			if(s_Instance==null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_TreasureMapHell)) as Popup_TreasureMapHell;
			}
			
			if(s_Instance==null)
			{
				GameObject go = Instantiate( ResourceManager.LoadData<GameObject>( AssetBundleNames.UITreasure, typeof(Popup_TreasureMapHell).Name, ResourceManager.StringKeys.ext ) ) as GameObject;
				s_Instance = go.GetComponent(typeof(Popup_TreasureMapHell)) as Popup_TreasureMapHell;
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	public void OnDestroy()
	{
		s_Instance = null;
	}	
	
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	protected virtual void Awake() 
	{ 
		if( s_Instance == null )
		{
			s_Instance = cachedGameObject.GetComponent<Popup_TreasureMapHell>();
		} 
		else if( s_Instance != this )
		{	
			// Destroys only this duplicate component, not its game object.
			Destroy( this );
		}
	}
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	public override void Init()
	{
		base.Init ();
	}
	
	public void OpenPopup(int RaceIndex, int DataIndex, GameObject model, ResultDelegate resultDele = null)
	{
		OpenWindow(resultDele);
		
		// The selection outlives the popup; CloseWindow clears it unless closed with confirm.
		UITreasure_WorldMap.SelectedMapDataIndex = DataIndex;
		UITreasure_WorldMap.SelectedRaceDataIndex = RaceIndex;
		
		
		// DataIndex indexes treasureMapsHell.Datas, but the map resource is fetched by that
		// entry's Index field, so the two numbers need not match.
		int iIndex = Singleton<ResourceManager>.instance.treasureMapsHell.Datas[DataIndex].Index;
		mapData = Singleton<ResourceManager>.instance.GetResMap(iIndex);
		
		LbMapName.text = mapData.Name;
		rewardIcon.SetData(mapData.RewardItem);
		bossModel = model;
		
		Buff_NeedKey.SetOriginalValue(ResGlobalBuff.eClass.Treasurekey_Dec, mapData.AdmissionKey);
		
		// With progress 3 in treasureStage[RaceIndex], DataIndex 2 shows the reward mark and can
		// be entered, DataIndex 3 can be entered without the mark, and DataIndex 4 allows neither.
		hasReward.SetActive(DataIndex < Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex]);
		
		bool IsEnterMap = DataIndex <= Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex];
		
		EnterButton.isEnabled = IsEnterMap;
		LbButton.text = IsEnterMap ? Localization.Get(LocKeys.Enter) : Localization.Get(LocKeys.NotEnter);
		
		SetRaceTitleColor(DataIndex);
		
		UpdateCurrentMapFriends(RaceIndex, DataIndex);
	}
	
	private void SetRaceTitleColor(int InDataIndex)
	{
		// The shared builder is emptied before and after use so other callers find it empty; the
		// sprite name is the prefix followed by the entry's Race value.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(FlagTitleBG);
		Utility.Game.sharedSB.Append(Singleton<ResourceManager>.instance.treasureMapsHell.Datas[InDataIndex].Race);
		SpTitle.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}
	
	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// A cancel clears the world map selection. Confirmed closes, as from OnClick_EnterMap or
		// UITreasureHouse.CloseUI, keep it.
		if(!bConfirm)
		{
			UITreasure_WorldMap.SelectedMapDataIndex = -1;
			UITreasure_WorldMap.SelectedRaceDataIndex = -1;
		}
		
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	private void UpdateCurrentMapFriends(int RaceIndex, int DataIndex)
	{
		friendLists.Clear();
		// If either list is null, no friends are collected and every slot is cleared;
		// FriendStageList[i] pairs with FriendList[i], and each row is indexed by race.
		if(NetDataManager.FriendStageList != null && NetDataManager.FriendList != null)
		{
			for(int i=0; i<NetDataManager.FriendStageList.Count; i++)
			{
				if(NetDataManager.FriendStageList[i][RaceIndex] == DataIndex)
				{
					friendLists.Add( NetDataManager.FriendList[i] );
				}
			}
		}
		
		// Counts the friends that don't fit in a slot: 7 friends with 4 slots shows 3, and 2
		// friends shows 0.
		LbMoreFriendCount.text = Mathf.Max(0, friendLists.Count - heroFriends.Length).ToString();
	
		for(int i=0; i<heroFriends.Length; i++)
		{
			if(friendLists.Count > i)
			{
				heroFriends[i].SetData(friendLists[i].heroIndex, friendLists[i].heroLevel, friendLists[i].heroDeathKnightLevel, friendLists[i].heroGrade);
			}
			else
			{
				// The cast selects the HeroInfo overload, which empties the slot.
				heroFriends[i].SetData((HeroInfo)null);
			}
		}
	}
	
	public void OnClick_EnterMap()
	{
		if(bossModel != null)
		{
			// Done before the party screen opens; skipped when no model was passed.
			NGUITools.SetLayer(bossModel, 10);
		}
		
		MainLobbyController.mc.OpenBattlePartyMng(mapData, eBattleMode.TREASURE);
		// Closes with confirm so the selected race and map indices stay set for the battle flow.
		CloseWindow(true);
	}
	
	public void OnClick_MoreFriend()
	{
		Popup_SimpleFriends.instance.OpenPopup(Localization.Get(LocKeys.StayFriends), friendLists);
	}
}
