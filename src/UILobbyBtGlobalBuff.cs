/*
 * Shows one active global buff as an icon with a countdown label. SetBuffData stores the buff and
 * sets its icon, and OnEnable restarts a coroutine that rewrites the label from the server clock
 * until the object is disabled. The label refreshes every 60 seconds, or every second once less
 * than an hour remains. A click opens a tooltip with the buff's name and description.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UILobbyBtGlobalBuff : MonoBehaviour 
{

    protected GameObject mGo;
	public UISprite SpIcon;
	public UILabel LbTime;
	BuffInfo Buff;
	IEnumerator CorTime;

	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	public void SetBuffData(BuffInfo InBuff)
	{
		Buff = InBuff;
		SpIcon.spriteName = InBuff.ResBuff.strIconName;
		
		// OnEnable only runs on activation, so an item that is already visible is restarted here
		// by hand to show the new buff's time.
		if (cachedGameObject.activeInHierarchy == true)
			OnEnable();
	}
	
	void OnEnable()
	{
		if (Buff == null)
			return;
		if (CorTime != null)
			StopCoroutine(CorTime);
		StartCoroutine(CorTime = CorTimeFunc());
	}
	
	IEnumerator CorTimeFunc()
	{
		for(;;)
		{
			TimeSpan Remain = Buff.DtEndTime.Subtract(AccountInfo.ServerTime);
			LbTime.text = GetTimeFormat(Remain);
			
			float fNextTime = 60;
			if (Remain.TotalHours < 1)
				fNextTime = 1;
			
			yield return new WaitForSeconds(fNextTime);
		}
		
	}
	
	/// <summary>
	/// Shows the two largest units: under an hour gives minutes and seconds, under a day gives
	/// hours and minutes, under 100 days gives whole days and hours, and anything longer gives days
	/// only. For example, 1 day 3 h 20 min gives day 1 and hour 3. The shared builder is cleared
	/// before and after use.
	/// </summary>
	public static string GetTimeFormat(TimeSpan Remain)
	{
		Utility.Game.sharedSB.Length = 0;
		if (Remain.TotalHours < 1)
		{
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.MinuteFormat), Remain.Minutes);
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SecondsFormat), Remain.Seconds);
		}
		else if (Remain.TotalDays < 1)
		{
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HourFormat), Remain.Hours);
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.MinuteFormat), Remain.Minutes);
		}
		else if (Remain.TotalDays < 100)
		{
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayFormat), ((int)Remain.TotalDays));
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HourFormat), Remain.Hours);
		}
		else
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayFormat), ((int)Remain.TotalDays));

		string strReturn = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		return strReturn;

	}
	
	void OnClick()
	{
		Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Buff.ResBuff.strName, Buff.ResBuff.strDesc, 0, 4.0f);
	}
}
