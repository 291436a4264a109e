/*
 * Runs the treasure house screen. Awake builds one gate per treasure map. OpenUI either jumps
 * straight to the world map when UIWorldMap.iAutoOpen is between 200 and 210, or shows the gate
 * title. In both paths it may send a TREASUREDUNGEON_ENTER request, and the reply in
 * NetLoadTreasure fills the gates and the lock. Gate clicks and the hell enter button store
 * SelectedRaceIndex and fade into the world map through ActiveWorldUI. The static
 * SelectedDifficulty is restored on each open and reset to Normal in CloseUI.
 */
using UnityEngine;

public class UITreasureHouse : MonoBehaviour, IManagerUI
{
	public enum eTreasureDifficulty
	{
		Normal,
		Hell,
	}
	
	/// <summary>
	/// Local scale given to each instantiated gate.
	/// </summary>
	private Vector3 scale_90 = new Vector3(0.9f, 0.9f, 0.9f);
	
	private GameObject cachedGameObject;
	
	public GameObject TreasureTitle;
	public UIScrollView GateScroll;
	public UIGrid GateGrid;
	public UITreasure_WorldMap WorldMap;
	
	public UILabel	LbHellLevel;
	public GameObject TreasureHell;
	public GameObject TreasureNormal;

	public GameObject Lock;

	public UIButton BtNormalMode;
	public UIButton BtHellMode;

	private UITreasureGate[] gateList;
	
	[HideInInspector]
	public static eTreasureDifficulty SelectedDifficulty = eTreasureDifficulty.Normal;
	/// <summary>
	/// Race passed to WorldMap.OpenUI: a gate index, 10 from the hell enter button, or the value
	/// derived from iAutoOpen.
	/// </summary>
	private int SelectedRaceIndex = 0;
	
	static readonly Vector3 vPos = new Vector3(0.0f, 0.0f, 200.0f);
	
	//----------------------------------------------------------------------------------------------------
	private void Awake()
	{
		cachedGameObject = gameObject;
		
		// Gates are built once per component; SetGateData later indexes gateList with the same
		// treasureMaps array, so their lengths must match.
		InitGates();
	}
	
	public void OnOffDifficultyUI(eTreasureDifficulty InDifficulty)
	{
		// Ignored while the title is hidden, such as when the world map is open, and then
		// SelectedDifficulty is not changed.
		if(!TreasureTitle.activeSelf)
			return;
		
		switch(InDifficulty)
		{
		case eTreasureDifficulty.Normal:
			TreasureNormal.SetActive(true);
			TreasureHell.SetActive(false);
			
			SelectedDifficulty = eTreasureDifficulty.Normal;
		break;
		case eTreasureDifficulty.Hell:
			TreasureNormal.SetActive(false);
			TreasureHell.SetActive(true);
			
			// Hell progress sits in the last slot of treasureStage; progress at or above the hell
			// map count shows all-clear, otherwise the next level, so progress 4 shows level 5.
			int iRaceIndex = Singleton<AccountInfo>.instance.stage.treasureStage.Length - 1;
			if( Singleton<AccountInfo>.instance.stage.treasureStage[iRaceIndex] >= Singleton<ResourceManager>.instance.treasureMapsHell.Datas.Length )
			{
				LbHellLevel.text = Localization.Get(LocKeys.AllClear);
			}
			else
			{
				LbHellLevel.text = Utility.Game.GetLvNameFormat( Singleton<AccountInfo>.instance.stage.treasureStage[iRaceIndex] + 1, Localization.Get( LocKeys.LocArenaCupRoundStatus_2 ));
			}
	
			SelectedDifficulty = eTreasureDifficulty.Hell;
		break;
		}
	}
	
	public void OnClick_NormalMode()
	{
		OnOffDifficultyUI(eTreasureDifficulty.Normal);
	}
	
	public void OnClick_HellMode()
	{
		// When hell mode is not allowed, only a tooltip appears and the difficulty stays the same.
		if(!Singleton<AccountInfo>.instance.stage.isCanEnterHellMode)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.TreasureHellMode), Localization.Get(LocKeys.TreasureHellModeDesc));
			return;
		}
		
		OnOffDifficultyUI(eTreasureDifficulty.Hell);
	}
	
	public void OnClick_EnterHellMode()
	{
		SelectedRaceIndex = 10;
		// ActiveWorldUI is handed to the fade as its callback.
		ScreenChanger.GetScreenChanger().FadeOutIn( ActiveWorldUI );
	}
	
	//----------------------------------------------------------------------------------------------------
	public void OpenUI()
	{
		// A tutorial starts only when none is already running and the treasure house check passes.
		if(!TutorialManager.isTutorial)
		{
			if(TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.TreasureHouse))
			{
				Singleton<TutorialManager>.instance.StartTutorial();
			}
		}
		
		if(MainLobbyController.mc != null)
		{
			MainLobbyController.mc.TopInfo.LbTopTitle.text = Localization.Get( eUI.UI_TREASURE_HOUSE.ToString() );
		}
		
		// With hell content locked, both mode buttons are hidden.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.TREASUREMAP_HELL))
		{
			BtNormalMode.cachedGameObject.SetActive(false);
			BtHellMode.cachedGameObject.SetActive(false);
		}

		//set UIWord with autoOpen
		int iRaceBaseIndex = 200;
		int iAutoOpenTreasureRace = UIWorldMap.iAutoOpen;
		
		// iAutoOpen from 200 to 210 inclusive maps to race 0 to 10, so 203 gives race 3; any other
		// value takes the normal path.
		if( iRaceBaseIndex <= iAutoOpenTreasureRace && iRaceBaseIndex + 10 >= iAutoOpenTreasureRace )
		{
			SelectedRaceIndex = UIWorldMap.iAutoOpen - iRaceBaseIndex;
			
			// Opens the map at once without a fade; gate data is requested only when the end
			// packet reports clear data.
			ActiveWorldUI(true);
			
			NetWork_TreasureDungeonEnd pEndPacket = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END) as NetWork_TreasureDungeonEnd;
			if( pEndPacket.IsClearData )
			{
				//조회 후 열도록
				NetWork_TreasureDungeon_Enter pEnterPacket = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_ENTER, NetLoadTreasure) as NetWork_TreasureDungeon_Enter;
				pEnterPacket.Send();					
			}		
		}
		else
		{
			// The normal path clears the world map selection, closes the map, shows the title and
			// always requests gate data.
			UITreasure_WorldMap.SelectedMapDataIndex = -1;
			UITreasure_WorldMap.SelectedRaceDataIndex = -1;
			
			WorldMap.CloseUI();
			
			TreasureTitle.SetActive(true);

			// 조회 후 열도록
			NetWork_TreasureDungeon_Enter pEnterPacket = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_ENTER, NetLoadTreasure) as NetWork_TreasureDungeon_Enter;
			pEnterPacket.Send();			
		}
		
		cachedGameObject.SetActive(true);
		transform.localPosition = vPos;
		
		// Runs after the title is set, so on the auto-open path, where ActiveWorldUI hid the
		// title, this call does nothing.
		OnOffDifficultyUI(SelectedDifficulty);
		
		Lock.SetActive( !Singleton<AccountInfo>.instance.stage.isCanEnterHellMode );
		Lock.SetActive(false);
		
		IW2_BloomOptimized.TurnOn(null);
	}
	
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	void SetGateData()
	{
		ResTreasureMap[] maps = Singleton<ResourceManager>.instance.treasureMaps;
		for(int i=0; i<maps.Length; i++)
		{
			// Gate i gets treasureInitTimer[i] as its reset day; only the first gate gets the
			// tutorial object.
			gateList[i].SetData(i, maps[i], Singleton<AccountInfo>.instance.stage.treasureInitTimer[i]);
			if( i == 0 )
				TutorialManager.CreateTutorialObject<TutorialObject>( gateList[i].BtEnter.gameObject, 50061);
		}
	}
	
	
	private void NetLoadTreasure(ErrorCode Code)
	{
		// On failure the gates keep their previous contents.
		if(Code != ErrorCode.Success)
			return;
		
		SetGateData();
		Lock.SetActive( !Singleton<AccountInfo>.instance.stage.isCanEnterHellMode );
	}
	
	
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	public void CloseUI(bool bDontDestroy)
	{
		// The treasure popups are closed with confirm, which for Popup_TreasureMapHell keeps the
		// world map selection.
		if( Popup_TreasureMap.IsInstantiate() )
			Popup_TreasureMap.instance.CloseWindow(true);
		
		if( Popup_TreasureMapHell.IsInstantiate() )
			Popup_TreasureMapHell.instance.CloseWindow(true);
		
		if( Popup_SimpleFriends.IsInstantiate() )
			Popup_SimpleFriends.instance.CloseWindow();
		
		if( Popup_VisitUser.IsInstantiate() )
			Popup_VisitUser.instance.CloseWindow();
		
		cachedGameObject.SetActive(false);

		// The next open starts in Normal mode.
		SelectedDifficulty = eTreasureDifficulty.Normal;
		IW2_BloomOptimized.TurnOff(null);
	}
	public void ReturnMenu()
	{
		if(MainLobbyController.mc != null)
		{
			MainLobbyController.mc.PopUIStack();
		}
	}
	
	//----------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------
	void InitGates()
	{
		ResTreasureMap[] maps = Singleton<ResourceManager>.instance.treasureMaps;

		gateList = new UITreasureGate[maps.Length];
		
		Transform gateGridT = GateGrid.transform;
		
		Object prefab = UITreasureGate.GetPrefab_UITreasureGate();		
		for(int i=0; i<maps.Length; i++)
		{
			GameObject gateObj = Instantiate(prefab) as GameObject;
			Transform gateT = gateObj.transform;
			gateT.parent = gateGridT;
			gateT.localPosition = Vector3.zero;
			gateT.localRotation = Quaternion.identity;
			gateT.localScale = scale_90;
			
			gateList[i] = gateObj.GetComponent<UITreasureGate>();
			// Every gate reports clicks to OnClick_EnterMap with its race index.
			gateList[i].clickDele = OnClick_EnterMap;
		}
				
		// Asks the grid to lay out the new gates.
		GateGrid.repositionNow = true;
	}

	public void OnClick_EnterMap(int RaceIndex)
	{
		SelectedRaceIndex = RaceIndex;
		ScreenChanger.GetScreenChanger().FadeOutIn( ActiveWorldUI );
	}
	void ActiveWorldUI(bool bResult)
	{
		// Hiding the title also makes OnOffDifficultyUI ignore calls while the map is open.
		TreasureTitle.SetActive(false);
		WorldMap.OpenUI(SelectedRaceIndex);
	}
}
