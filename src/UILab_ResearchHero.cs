/*
 * Runs the hero evolution screen. Awake connects callbacks from the select, material and target
 * panels and from the Lab_ResearchHeroCtrl singleton, and each event is turned into refresh calls
 * on the panels. An evolution button press runs several checks (material shortage, gold, hero
 * inventory) and confirmation popups. On final confirmation it sets isEvolutionRequesting, starts
 * the effect coroutine and asks the controller to run the evolution. The coroutine holds the
 * effect until OnEventEvolutionComplete clears the flag, then opens the result popup, whose
 * callback resets the controller and all three panels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UILab_ResearchHero : MonoBehaviour {

	#region Obj
	/// <summary>
	/// Filled on the first read of cachedGameObject and returned from then on.
	/// </summary>
	protected GameObject mGo = null;
	[HideInInspector]
	public GameObject cachedGameObject { get {
			if(mGo == null) mGo = gameObject;
			return mGo;	
		} }
	#endregion

	public UILab_ResearchHero_SelectList mSelectList;
	public UILab_ResearchHero_MtrlList mMtrlList;
	public UILab_ResearchHero_TargetList mTargetList;

	public Animator Anim_EvolutionRun;

	/// <summary>
	/// Set true when an evolution request is sent (CallbackRunEvolution, DelaySendEvolution) and
	/// cleared by OnEventEvolutionComplete; AnimEffect_EvolutionRun polls it to know when to freeze
	/// the effect and show the result.
	/// </summary>
	private bool isEvolutionRequesting = false;

	//이 UI 에서 사용할 외부 애니 참조 이름들
	private static readonly string strAnimHeroEvolutionName	= "FX_Ani_Lab_Evolution";

	#region MonoBehaviour MemberFunc
	void Awake()
	{
		// Two handlers share the name OnEventUpdateSelectList: the BoolDelegate binds the bool
		// overload, which refreshes the target or material side, and the EmptyDelegate ones bind
		// the parameterless one, which refreshes the select list and price.
		mSelectList.OnUpdateHeroInfo = new BoolDelegate(this.OnEventUpdateSelectList);
		mSelectList.OnRunEvolution = new BoolDelegate(OnEventRunEvolution);
		
		mTargetList.OnUpdateHeroInfo = new EmptyDelegate(this.OnEventUpdateSelectList);
		mTargetList.OnUpdateLock = new BoolDelegate(this.OnEventTargetHeroLock);

		mMtrlList.OnAutoEquipHero = new EmptyDelegate(this.OnEventAutoSelect);

		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.OnEvolutionComplete = new EmptyDelegate(OnEventEvolutionComplete);
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.OnEvolutionProcess = new EmptyDelegate(OnEventEvolutionProcess);
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.OnRefreshSelectHeroList = new EmptyDelegate(OnEventUpdateSelectList);

		// The screen starts hidden; OpenUI activates it.
		cachedGameObject.SetActive(false);
	}
	#endregion

	#region Cache Func
	public void OpenUI()
	{
		cachedGameObject.SetActive(true);

		// The controller is reset before the panels, so the panels rebuild from the cleared
		// selection.
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.Reset();

		mSelectList.Reset();
		mMtrlList.Reset();
		mTargetList.Reset();
	}

	public void CloseUI()
	{
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.Reset();

		mSelectList.Clear();
		mMtrlList.Clear();
		mTargetList.Clear();

		cachedGameObject.SetActive(false);
	}
	#endregion

	#region Animation Func
	/// <summary>
	/// Blocks every UIButton for the whole sequence: play the bounce, wait for the server result,
	/// freeze, open the result popup, then rewind and disable the effect.
	/// </summary>
	IEnumerator AnimEffect_EvolutionRun()
	{
		UIButton.DisableAll = true;
		Anim_EvolutionRun.enabled = true;

		float fTime = 0;
		float fFrameRate = 0;

		Anim_EvolutionRun.speed = 1;
		RuntimeAnimatorController ac = Anim_EvolutionRun.runtimeAnimatorController;
		for(int i = 0; i < ac.animationClips.Length; i++)
		{
			if(ac.animationClips[i].name == strAnimHeroEvolutionName)
			{
				fTime	= ac.animationClips[i].length;
				fFrameRate = ac.animationClips[i].frameRate;
				break;
			}
		}

		// 재료 영웅들이 튕기도록..
		mMtrlList.SetPage(1);
		// Frame at which the material bounce ends, indexed by material count minus one and capped
		// at the last entry. Example: 3 materials give index min(9, 2) = 2, frame 22; at 30 fps
		// that is 22/30 ≈ 0.73 s, and the wait adds 0.2 s.
		float[] fEndFrame = new float[] 
							{	
								6, 12, 22, 32, 42, 52, 62, 72, 82, 92
							};
		int iEndFrameIndex	= Mathf.Min(fEndFrame.Length-1, SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count-1);
		float fEndTime = (1.0f/fFrameRate) * fEndFrame[iEndFrameIndex];
		
		Anim_EvolutionRun.Play(strAnimHeroEvolutionName, 0, 0);
		
		yield return new WaitForSeconds(fEndTime + 0.2f);

		// Polls every 0.1 s until the completion event arrives, however long the request takes.
		while (isEvolutionRequesting)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Speed 0 freezes the effect on its current frame while the result popup opens.
		Anim_EvolutionRun.speed = 0.0f;
		yield return null;

		Popup_ResultResearchHero.instance.OpenPopup(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iTargetHeroGrade, CallbackResultResearchHero);
		
		yield return null;
		// Replaying from frame 0 with speed still 0 parks the effect on its first frame before the
		// Animator is disabled.
		Anim_EvolutionRun.Play(strAnimHeroEvolutionName, 0, 0);
		//완전 마지막까지 끝내고 이펙트 지움.
		yield return null;
		Anim_EvolutionRun.enabled = false;
		
		UIButton.DisableAll = false;
	}

	/// <summary>
	/// Puts the effect on frame 0 of the clip and holds it there with speed 0.
	/// </summary>
	void ResetAnimEvolution()
	{
		Anim_EvolutionRun.speed = 0.0f;
		Anim_EvolutionRun.Play(strAnimHeroEvolutionName, 0, 0);
	}
	#endregion

	#region Event Func
	void OnEventAutoSelect()
	{
		mSelectList.RefreshList();
		mSelectList.RefreshPrice();
	}

	void OnEventUpdateSelectList()
	{
		mSelectList.RefreshList();
		mSelectList.RefreshPrice();
	}

	/// <summary>
	/// isTargetMode true refreshes only the target list; false redraws the current material page
	/// and the random evolution button.
	/// </summary>
	void OnEventUpdateSelectList(bool isTargetMode)
	{
		if (isTargetMode)
		{
			mTargetList.RefreshList();
		}
		else
		{
			mMtrlList.RefreshPage();
			mSelectList.RefreshRandomBtn();
		}
	}

	/// <summary>
	/// Unlocking resets materials to page 1 and switches the select list back to target picking;
	/// locking keeps the material page and switches to material picking. RefreshList(true) forces a
	/// full rebuild for the new mode.
	/// </summary>
	void OnEventTargetHeroLock(bool isLock)
	{
		if (isLock == false) mMtrlList.Reset();
		else mMtrlList.RefreshPage();

		mSelectList.ChangeTargetMode(!isLock);
		mSelectList.RefreshRandomBtn();
		mSelectList.RefreshList(true);
	}

	void OnEventEvolutionComplete()
	{
		// Releases the wait loop in AnimEffect_EvolutionRun.
		isEvolutionRequesting = false;
	}

	void CallbackResultResearchHero(bool bResult)
	{
		// When the cost included exp drug, the first mail count entry is set to 1 and the lobby
		// mailbox is refreshed, if the lobby exists.
		if(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iCostHeroExpDrug > 0)
		{
			Singleton<AccountInfo>.instance.iMailMaxCount[0] = 1;
			if(MainLobbyController.mc != null) MainLobbyController.mc.UpdateHaveMailBox();
		}

		// Same reset order as OpenUI, so the screen shows an empty selection after the result.
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.Reset();

		mSelectList.Reset();
		mMtrlList.Reset();
		mTargetList.Reset();

		Singleton<AccountInfo>.instance.ShowPopupRewardable();
	}

	// Script 에서는 넘어왔지만 애니 끝나고 해야 되기 때문에 .. 
	void OnEventEvolutionProcess()
	{
		StartCoroutine(DelaySendEvolution());
	}

	/// <summary>
	/// Waits one frame, so RunEvolution(false) is called after the controller's OnEvolutionProcess
	/// invocation has returned; the flag then makes the running effect wait for the completion
	/// event.
	/// </summary>
	IEnumerator DelaySendEvolution()
	{
		yield return null;
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.RunEvolution(false);
		isEvolutionRequesting = true;
	}

	/// <summary>
	/// In the tutorial every check and confirmation is skipped and the evolution starts at once.
	/// </summary>
	void OnEventRunEvolution(bool isRandomEvolution)
	{
		if (TutorialManager.isTutorial)
		{
			CallbackRunEvolution(true);
			return;
		}

		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.bRandomEvolution = isRandomEvolution;
		// Reads the first target's grade; the evolution buttons are enabled only when at least one
		// target exists (see RefreshRandomBtn).
		int iTargetHeroGrade = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.grade;

		int iNoEnoughCount = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.NoEnoughMtrlCount;
		if (iNoEnoughCount > 0)
		{
			// The shared StringBuilder is emptied before and after use, because other code reuses
			// it.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Laboratory_EvolutionMsg5), iTargetHeroGrade, iNoEnoughCount);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString(), null, null);
			Utility.Game.sharedSB.Length = 0;
			return;
		}

		if (isRandomEvolution)
		{
			// Gold cost is recomputed before the check, so the check uses the current selection.
			SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.UpdateCostGold();
			if (Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iCostGold) == false)
			{
				return;
			}
		}

		if (Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count
																		, SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count) == false )
		{
			return;
		}

		int iTargetCount = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count;
		int iExpDrug = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iCostHeroExpDrug;
		string strType = string.Empty;

		Utility.Game.sharedSB.Length = 0;
		// In random mode one warning line is prepended if any target is held and eligible for
		// random evolution; the break keeps it to one line.
		if (isRandomEvolution)
		{
			for(int i = 0; i < SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count; i++)
			{
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[i].hInfo.IsHoldHero
					&& SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[i].hInfo.IsEnableRandomEvolution())
				{
					Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Laboratory_EvolutionMsg7));
					Utility.Game.sharedSB.AppendLine();
					break;
				}
			}
			strType = LocKeys.LOC_DoRandomEvolution;
		}
		else
		{
			strType = LocKeys.LOC_DoEvolution;
		}
		// Arguments: exp drug cost, target grade, target count, localized action name.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Laboratory_EvolutionMsg6), iExpDrug, iTargetHeroGrade, iTargetCount, Localization.Get(strType));

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackEvolutionStart, null, Utility.Game.sharedSB.ToString(), null, null);
		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// On Yes, CheckEvolution picks a further warning whose own Yes leads to CallbackRunEvolution;
	/// NoEnoughMtrlHero only informs and stops; any other result starts at once. No does nothing.
	/// </summary>
	void CallbackEvolutionStart(bool bResult)
	{
		if (bResult)
		{
			Lab_ResearchHeroCtrl.EReason eRes = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.CheckEvolution();

			switch (eRes)
			{
				case Lab_ResearchHeroCtrl.EReason.MaxTranscendLevel :
				{
					//승월 단계가 최대치에 도달 하였습니다.\n정말 진화 하시겠습니까?
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackRunEvolution, null, Localization.Get(LocKeys.Popup_heroenchant4), null, null);
					break;
				}
				case Lab_ResearchHeroCtrl.EReason.MaxLevel :
				{
					//레벨이 최대치에 도달 하였습니다.\n정말 진화 하시겠습니까?
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackRunEvolution, null, Localization.Get(LocKeys.Laboratory_EvolutionMsg1), null, null);
					break;
				}
				case Lab_ResearchHeroCtrl.EReason.AwakenLevel :
				{
					//각성 단계가 최대치에 도달 하였습니다.\n정말 진화 하시겠습니까?
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackRunEvolution, null, Localization.Get(LocKeys.Laboratory_EvolutionMsg2), null, null);
					break;
				}
				case Lab_ResearchHeroCtrl.EReason.TranscendLevel :
				{
					//승월 단계가 최대치에 도달 하였습니다.\n정말 진화 하시겠습니까?
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackRunEvolution, null, Localization.Get(LocKeys.Laboratory_EvolutionMsg4), null, null);
					break;
				}
				case Lab_ResearchHeroCtrl.EReason.EquipedItem :
				{
					//장착 아이템이 사라질 수 있습니다.\n정말 진화 하시겠습니까?
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackRunEvolution, null, Localization.Get(LocKeys.Laboratory_EvolutionMsg3), null, null);
					break;
				}
				case Lab_ResearchHeroCtrl.EReason.NoEnoughMtrlHero:
				{
					int iTargetHeroGrade = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.grade;
					int iNoEnoughCount = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.NoEnoughMtrlCount;
					
					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Laboratory_EvolutionMsg5), iTargetHeroGrade, iNoEnoughCount);
					Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString(), null, null);
					Utility.Game.sharedSB.Length = 0;
					break;
				}
				default:
				{
					CallbackRunEvolution(true);
					break;
				}
			}
		}
	}

	void CallbackRunEvolution(bool bResult)
	{
		if (bResult)
		{
			// The flag is set before the coroutine starts, so its poll loop cannot end before the
			// completion callback clears it.
			isEvolutionRequesting = true;
			StartCoroutine(AnimEffect_EvolutionRun());
			SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.RunEvolution(true);
		}
	}

	#endregion
}
