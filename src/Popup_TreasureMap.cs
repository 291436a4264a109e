/*
 * Popup for one treasure map. OpenPopup stores the chosen race and map positions in
 * UITreasure_WorldMap's static fields, loads the map resource, and shows the map's name, reward,
 * key cost, reward marker, entry button and the friends currently on that map. Entering opens
 * party setup with the loaded map and closes with a confirm result, which keeps the stored
 * selection; any other close resets both fields to -1. mapData is assigned only in OpenPopup, so
 * OnClick_EnterMap relies on OpenPopup having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_TreasureMap : SingletonUiInterface
{
    protected static Popup_TreasureMap s_Instance;

    private ResMap mapData;

    public UILabel LbMapName;
    public RewardIcon rewardIcon;
    public GameObject hasReward;

    public UIHeroInfo[] heroFriends;
    public UILabel LbMoreFriendCount;

    private List<FriendInfo_Simple> friendLists = new List<FriendInfo_Simple>();

    public UILabel LbKeyCost;
    public GlobalBuffMark Buff_NeedKey;

    public UIButton EnterButton;
    public UILabel LbButton;

    #region SINGLETON

    public static bool IsInstantiate()
    {
        return (s_Instance != null);
    }

	/// <summary>
	/// Same lookup order as the other popups: cached instance, then a scene search, then a spawn
	/// from the UITreasure bundle followed by Init.
	/// </summary>
	public static Popup_TreasureMap instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_TreasureMap)) as Popup_TreasureMap;
            }

            // Object not found, let's create it
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UITreasure, typeof(Popup_TreasureMap).Name, ResourceManager.StringKeys.ext)) as GameObject;

                s_Instance = go.GetComponent(typeof(Popup_TreasureMap)) as Popup_TreasureMap;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_TreasureMap>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    #endregion SINGLETON

    public override void Init()
    {
        base.Init();
    }

    public void OpenPopup(int RaceIndex, int DataIndex, ResultDelegate resultDele = null)
    {
        OpenWindow(resultDele);

        UITreasure_WorldMap.SelectedMapDataIndex = DataIndex;
        UITreasure_WorldMap.SelectedRaceDataIndex = RaceIndex;

        // The race and position pair resolves through treasureMaps to a map index, which GetResMap
        // turns into the map resource.
        int MapIndex = Singleton<ResourceManager>.instance.treasureMaps[RaceIndex].Datas[DataIndex].Index; 
        mapData = Singleton<ResourceManager>.instance.GetResMap(MapIndex);
        LbMapName.text = mapData.Name;
        
        rewardIcon.SetData(mapData.RewardItem, true);

        Buff_NeedKey.SetOriginalValue(ResGlobalBuff.eClass.Treasurekey_Dec, mapData.AdmissionKey, 1);

        // Compares the map position with the player's progress in this race. With a progress of 3,
        // maps 0 to 2 show the marker and can be entered, map 3 can be entered without the marker,
        // and map 4 and later are locked.
        hasReward.SetActive(DataIndex < Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex]);

        bool bCanEnter = DataIndex <= Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex];
        EnterButton.isEnabled = bCanEnter;
        LbButton.text = bCanEnter ? Localization.Get(LocKeys.Enter) : Localization.Get(LocKeys.NotEnter);

        UpdateCurrentMapFriends(RaceIndex, DataIndex);
    }

    /// <summary>
    /// Only a non-confirm close forgets the selected race and map; OnClick_EnterMap closes with
    /// true and keeps them.
    /// </summary>
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        if (!bConfirm)
        {
            UITreasure_WorldMap.SelectedMapDataIndex = -1;
            UITreasure_WorldMap.SelectedRaceDataIndex = -1;
        }

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    void UpdateCurrentMapFriends( int RaceIndex, int DataIndex )
    {
        friendLists.Clear();

        // FriendStageList and FriendList are read with the same index i, so entry i of each must
        // describe the same friend. Each FriendStageList entry is then indexed by race.
        if (NetDataManager.FriendStageList != null && NetDataManager.FriendList != null)
        {
            for( int i = 0; i < NetDataManager.FriendStageList.Count; i++ )
            {
                if( NetDataManager.FriendStageList[i][RaceIndex] == DataIndex )
                    friendLists.Add( NetDataManager.FriendList[i] );
            }
        }

        // Counts the friends beyond the visible slots; for example, 7 friends and 4 slots show 3.
        // Mathf.Max keeps the count from going below 0.
        LbMoreFriendCount.text = Mathf.Max(0,friendLists.Count - heroFriends.Length).ToString();

        for( int i = 0; i < heroFriends.Length; i++ )
        {
            if( friendLists.Count > i )
            {
                heroFriends[i].SetData(friendLists[i].heroIndex,
                    friendLists[i].heroLevel,
                    friendLists[i].heroDeathKnightLevel,
                    friendLists[i].heroGrade, false, false);
            }
            else
            {
                // Slots without a matching friend are cleared.
                heroFriends[i].SetData(null, false, false);
            }
        }
    }

    public void OnClick_EnterMap()
    {
        MainLobbyController.mc.OpenBattlePartyMng(mapData, eBattleMode.TREASURE, eUI.UI_PARTY);
        CloseWindow(true);
    }

    public void OnClick_MoreFriend()
    {
        // Passes the whole friend list for this map, including the friends already shown in the
        // slots.
        Popup_SimpleFriends.instance.OpenPopup(Localization.Get(LocKeys.StayFriends), friendLists);
    }
}
