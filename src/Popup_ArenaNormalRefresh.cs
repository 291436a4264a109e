/*
 * Confirmation popup for refreshing the arena opponent list: a free refresh once the cooldown has
 * run out, or a crystal-paid one while it is still running. OpenWindow reloads the cost from the
 * player's current league, shows it against the crystal total and starts a once-a-second loop that
 * swaps which button is enabled. Free and paid both close with true and cancel closes with false;
 * the popup itself only checks the crystal balance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Popup_ArenaNormalRefresh : SingletonUiInterface
{
	protected static Popup_ArenaNormalRefresh s_Instance;
	public static Popup_ArenaNormalRefresh instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = GameObject.FindObjectOfType(typeof(Popup_ArenaNormalRefresh)) as Popup_ArenaNormalRefresh;
			}
			if (s_Instance == null)
			{
				GameObject GoWin = MonoBehaviour.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArena, typeof(Popup_ArenaNormalRefresh).Name)) as GameObject;
				s_Instance = GoWin.GetComponent(typeof(Popup_ArenaNormalRefresh)) as Popup_ArenaNormalRefresh;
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
			s_Instance = cachedGameObject.GetComponent<Popup_ArenaNormalRefresh> ();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}
	
	public UIButton BtFree;
	public UIButton BtPaid;
	public UILabel LbCoolTime;
	public UILabel LbCost;

	private int iPaidCost;
	
	public override void Init ()
	{
		base.Init();

		ResArenaLeague ResLeague = Singleton<ResourceManager>.instance.GetArenaLeague(Singleton<AccountInfo>.instance.Arena.CurMyInfo.eLeague);
		// The cost is read in Init and read again from the current league each time the window opens.
		iPaidCost = ResLeague.iRefreshCost;
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		// The handler is subscribed only while the popup is enabled, so closing the shop refreshes
		// the crystal label. OnDisable removes it so that reopening does not add it twice.
		Popup_Shop.callbackClosed += this.UpdateCrystal; 
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		
		Popup_Shop.callbackClosed -= this.UpdateCrystal; 
	}


	public override void OpenWindow (ResultDelegate resultDele = null)
	{
		base.OpenWindow (resultDele);

		iPaidCost = Singleton<ResourceManager>.instance.GetArenaLeague(Singleton<AccountInfo>.instance.Arena.CurMyInfo.eLeague).iRefreshCost;
		UpdateCrystal();
		StartCoroutine(CorCooltimeFunc());
	}

	
	/// <summary>
	/// 새로고침 - 무료
	/// </summary>
	public void OnClick_Free()
	{		
		CloseWindow(true);
	}	
	
	/// <summary>
	/// 새로고침 - 유료
	/// </summary>
	public void OnClick_Paid()
	{
		// With too few crystals the window stays open.
		if(!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Crystal, iPaidCost))
			return;
		
		CloseWindow(true);
	}	
	
	/// <summary>
	/// 새로고침 - 취소
	/// </summary>
	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}
	
	
	private void UpdateCrystal()
	{
		LbCost.text = Utility.Game.GetCurSlashMaxFormat(iPaidCost, Singleton<AccountInfo>.instance.account.Crystal_Total);
	}

	IEnumerator CorCooltimeFunc()
	{
		while(true)
		{
			TimeSpan Remain = Singleton<AccountInfo>.instance.Arena.TsRemainRefreshTime;
			// Less than one second left counts as expired: free is enabled, paid is disabled, the
			// label shows zero and the loop ends. Example: 0.4 s remaining takes this branch.
			if(Remain.TotalSeconds < 1)
			{
				BtFree.isEnabled = true;
				BtPaid.isEnabled = false;
				LbCoolTime.text = Utility.Game.GetTimeFormat(0,0);
				yield break;
			}
			else
			{
				BtFree.isEnabled = false;
				BtPaid.isEnabled = true;
				LbCoolTime.text = Utility.Game.GetTimeFormat(Remain.Minutes, Remain.Seconds);
			}

			yield return Utility.Game.WaitSeconds_1;
		}
	}	
}
