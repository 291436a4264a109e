/*
 * Shows the daily arena reward for every league in a scrolling list of eight recycled rows, with
 * two leagues per row, and counts down to the next daily payout. The instance property finds an
 * existing window, or instantiates its prefab from the arena bundle and runs Init. Init sets the
 * payout time, builds the rows and registers UpdateRewardItem as the list's fill callback.
 * OpenWindow resets the list and restarts the countdown. The fill callback turns a list index into
 * an even league number, and each row shows that league on the left and the next one on the right.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArenaDayRewardItem : MonoBehaviour
{
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}
	protected GameObject mGo;
		
	[System.Serializable]
	public class RewardListGroup
	{
		public UISprite SpRoot;
		public UISprite SpLeagueMark;
		public UILabel LbLeagueName;
		public UISprite SpRewardIcon;
		public UILabel LbRewardValue;
		
		public void SetData(ResArenaLeague.eLeague League)
		{
			// Leagues 0 to 18 are shown and any other value hides the whole group. Example: a row
			// given league 18 shows it on the left, while the right group receives 19 and is
			// hidden.
			if ((int)League < 0 || (int)League > 18)
			{
				if (SpRoot.cachedGameObject.activeSelf)
					SpRoot.cachedGameObject.SetActive(false);
				return;
			}
			
			if (!SpRoot.cachedGameObject.activeSelf)
				SpRoot.cachedGameObject.SetActive(true);
	
			SpLeagueMark.spriteName = Utility.Game.GetArenaLeagueMarkSprite(League);		
			LbLeagueName.text = Utility.Game.GetArenaLeagueName(League);
			
			ResItem RewardData = Utility.Game.GetArenaDayReward(League);
			SpRewardIcon.spriteName = RewardData.IconName;
			LbRewardValue.text = Utility.Game.GetMultiPlyValueFormat(RewardData.iCount);
		}
	}
	public RewardListGroup LeftGroup;
	public RewardListGroup RightGroup;
	

	public void SetData(ResArenaLeague.eLeague League)
	{
		LeftGroup.SetData(League);
		// The prefix increment changes the local copy before the call, so the right group gets
		// League + 1 after the left has already used League.
		RightGroup.SetData(++League);
	}
}


public class Popup_ArenaDayReward : SingletonUiInterface
{
	protected static Popup_ArenaDayReward s_Instance;
	public static Popup_ArenaDayReward instance
	{
		get
		{
			if (s_Instance == null)
			{
				// A window already in the scene is reused without calling Init; only a newly
				// instantiated one is initialised here.
				s_Instance = GameObject.FindObjectOfType(typeof(Popup_ArenaDayReward)) as Popup_ArenaDayReward;
			}
			if (s_Instance == null)
			{
				GameObject GoWin = MonoBehaviour.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArena, typeof(Popup_ArenaDayReward).Name)) as GameObject;
				s_Instance = GoWin.GetComponent(typeof(Popup_ArenaDayReward)) as Popup_ArenaDayReward;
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
			s_Instance = cachedGameObject.GetComponent<Popup_ArenaDayReward> ();
		}
		else if (s_Instance != this)
		{
			// Destroy(this) removes only the duplicate component, not its GameObject, so the first
			// registered instance stays the singleton.
			Destroy(this);
		}
	}
	
	// UI List
	public UIScrollView ScrollList;
	public UIWrapContent WrapList;
	private ArenaDayRewardItem[] RewardListItems;
	public UILabel LbRewardTime;

	private DateTime DtRewardTime;
	
	public override void Init ()
	{
		base.Init();

		// 매일 오후 9시(21시)에 보상지급
		DtRewardTime = new DateTime(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month, AccountInfo.ServerTime.Day);
		// The target is midnight of the server date plus 21 hours. Example: at server time 14:30
		// the target is 21:00 today; at 22:00 it has already passed, and the countdown moves it to
		// tomorrow.
		DtRewardTime = DtRewardTime.AddHours(21);

		PrecacheRewardListItem();
		WrapList.onInitializeItem = UpdateRewardItem;
}
	public override void OpenWindow (ResultDelegate resultDele = null)
	{
		base.OpenWindow (resultDele);

		UpdateRewardList(true);
		
		// Stopping first keeps a reopened window from running a second countdown next to the old
		// one.
		StopAllCoroutines();
		StartCoroutine(CorRemainTimeFunc());
	}

	IEnumerator CorRemainTimeFunc()
	{
		while(true)
		{
			// The target moves forward one day once the payout time passes. Example: at 21:00:05
			// it becomes 21:00 the next day and the label shows 23:59:55.
			if(DtRewardTime < AccountInfo.ServerTime)
				DtRewardTime = DtRewardTime.AddDays(1);

			TimeSpan Remain = DtRewardTime.Subtract(AccountInfo.ServerTime);
			LbRewardTime.text = Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds);
			yield return Utility.Game.WaitSeconds_1;
		}
	}
	
	
	private void UpdateRewardList(bool bInitScroll)
	{
		// Row indices run from 0 down to -9, which is ten rows; the fill callback maps them to
		// leagues 0, 2, ... 18.
		WrapList.minIndex = -9;
		for(int i=0; i<RewardListItems.Length; i++)
			RewardListItems[i].cachedGameObject.SetActive(false);
		
		if(bInitScroll)
		{
			WrapList.ResetChildPositions();
			ScrollList.ResetPosition();
		}
		else
			WrapList.UpdateDatas();
	}
	
	private void UpdateRewardItem(GameObject go, int wrapIndex, int realIndex)
	{
		// Negating and doubling gives the row's left league. Example: index -3 becomes 6, so the
		// row shows leagues 6 and 7; a positive index turns negative and the row stays hidden.
		realIndex = -realIndex;
		realIndex *= 2;
		
		if(realIndex < 0 || realIndex >= 19)
			return;
		
		if(!RewardListItems[wrapIndex].cachedGameObject.activeSelf)
			RewardListItems[wrapIndex].cachedGameObject.SetActive(true);
		
		RewardListItems[wrapIndex].SetData((ResArenaLeague.eLeague)realIndex);
	}
	
	
	private void PrecacheRewardListItem()
	{
		RewardListItems = new ArenaDayRewardItem[8];
		
		Transform tf = WrapList.transform;
		UnityEngine.Object PfRewardItem = GetPrefab_RewardListItem();
		for(int i=0; i<RewardListItems.Length; i++)
		{
			GameObject GoItem = MonoBehaviour.Instantiate(PfRewardItem) as GameObject;
			// The shared builder is emptied before use and again after the loop. Names end in the
			// single digits 0 to 7, so SortAlphabetically keeps creation order.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(typeof(ArenaDayRewardItem).Name);
			Utility.Game.sharedSB.Append(i);
			GoItem.name = Utility.Game.sharedSB.ToString();
			
			Transform tfItem = GoItem.transform;
			tfItem.parent = tf;
			tfItem.localPosition = Vector3.zero;
			tfItem.localRotation = Quaternion.identity;
			tfItem.localScale = Vector3.one;
			
			RewardListItems[i] = GoItem.GetComponent<ArenaDayRewardItem>();
		}
		Utility.Game.sharedSB.Length = 0;
		WrapList.SortAlphabetically();
	}
	
	private UnityEngine.Object GetPrefab_RewardListItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIArena, typeof(ArenaDayRewardItem).Name);
	}	
}
