using UnityEngine;
using System;

/// <summary>
/// One gate button per normal-mode race. It shows the title, poster, race icon, the time until the
/// monthly reset and the next stage.
/// </summary>
public class UITreasureGate : MonoBehaviour 
{
	private static readonly string TreasurePosterName = "ui_tr_pot_";
	
	public static readonly string prefab_UITreasureGate = "UITreasureGate";
	
	[HideInInspector]
	public IntDelegate clickDele;
	
	private int RaceIndex;
	
	public UIButton BtEnter;
	public UILabel LbTitle;
	public UISprite SpMainPoster;
	public UILabel LbTimer;
	public UISprite RaceIcon;
	
	public void SetData(int index, ResTreasureMap map, int ReleaseDays)
	{
		RaceIndex = index;
		
		// Title
		Utility.Game.sharedSB.Length = 0;
		// The localization key is the race prefix followed by the map's DGType; the result is
		// prefixed with "[i]".
		Utility.Game.sharedSB.Append(ButtonRace.KeyRace);
		Utility.Game.sharedSB.Append(map.DGType);
		string DGTypeloc = Localization.Get ( Utility.Game.sharedSB.ToString () );
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append("[i]") ;
		Utility.Game.sharedSB.Append(DGTypeloc) ; 
		LbTitle.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		// MainPoster
		Utility.Game.sharedSB.Append(TreasurePosterName);
		Utility.Game.sharedSB.Append(map.DGType);
		SpMainPoster.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		// RaceIcon
		RaceIcon.spriteName = ButtonRace.GetRaceIconName(map.DGType);
	
		// Timer
		DateTime releaseDate;
		// The reset falls on day ReleaseDays of each month at 00:00:01. On or after that day it
		// counts to next month's date. For example, with reset day 5: on the 5th it counts to the
		// 5th of next month, and on the 3rd to the 5th of this month. A day past the target
		// month's length is clamped to that month's last day.
		int thisMonthDay = Mathf.Min(ReleaseDays, DateTime.DaysInMonth(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month));
		if( AccountInfo.ServerTime.Day >= thisMonthDay )
		{
			DateTime NextMonth = AccountInfo.ServerTime.AddMonths(1);
			releaseDate = new DateTime(NextMonth.Year, NextMonth.Month, Mathf.Min(ReleaseDays, DateTime.DaysInMonth(NextMonth.Year, NextMonth.Month)), 0, 0, 1);
		}
		else
			releaseDate = new DateTime(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month, thisMonthDay, 0, 0, 1);
		
		TimeSpan ts = releaseDate.Subtract( AccountInfo.ServerTime );
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append( Utility.Game.GetTimeFormatEx(ts, true, Localization.Get(LocKeys.AfterInit)) );
		Utility.Game.sharedSB.Append( Utility.Game.stringReturn );
		// If progress has reached the number of maps the gate shows all-clear; otherwise it shows
		// progress+1, the next stage to play.
		if(Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex] >= map.Datas.Length)
		{
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.AllClear));
		}
		else
		{
			Utility.Game.sharedSB.Append(Utility.Game.GetLvNameFormat( Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex]+1, Localization.Get(LocKeys.LocArenaCupRoundStatus_2) ));
		}
		LbTimer.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}
	
	public void OnClick_Enter()
	{
		if(clickDele != null)
		{
			clickDele (RaceIndex);
		}
	}
	
	public static UnityEngine.Object GetPrefab_UITreasureGate()
	{
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UITreasure, prefab_UITreasureGate, ResourceManager.StringKeys.ext );
	}
}
