/*
 * Lists account heroes that can be picked as evolution targets or materials, in a wrapped scroll
 * view of five-hero rows. The mode picks which controller test, CanAddTargetHero or
 * CanAddMaterialHero, filters the list; once a target exists, the list keeps only the first
 * target's grade and passes its creature type to the test. A click adds or removes the hero
 * through the controller, updates the slot mark, refreshes prices and tells the parent the current
 * mode. The grade filter is saved in PlayerPrefs and restored on Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILab_ResearchHero_SelectList : MonoBehaviour {
	private delegate bool CheckCanAddDelegate(HeroInfo InHeroInfo, ResCreature.eType InTargetCharType);

	/// <summary>
	/// Five heroes per row; six pooled row objects are recycled by the UIWrapContent. At most 10
	/// targets can be chosen.
	/// </summary>
	private const int CountAtOpenSlot	= 5;
	private const int WrapItemMax	= CountAtOpenSlot+1;
	private const int MaxTargetHeroCount = 10;

	public ButtonSlider Slider_Grade;
	public UIButton BtFixedEvolution;
	public UIButton BtRandomEvolution;
	public GlobalBuffMark SaleBuff_RanEvoCost;

	/// <summary>
	/// True while clicks choose targets, false while they choose materials; the parent flips it
	/// when the target list is locked or unlocked.
	/// </summary>
	private bool isTargetHeroMode = false;

	public UIScrollView ScrollView;
	public UIWrapContent WrapContent;

	private UIHeroInfo uiSelectedHeroInfo;
	private HeroInfo selectedHeroInfo;

	List<SUIHeroInfos> sHeroInfoList = new List<SUIHeroInfos>();
	List<HeroInfo> mHeroInfoList = new List<HeroInfo>();
	public List<HeroInfo> heroInfoList
	{
		get { return mHeroInfoList; }
	}

	/// <summary>
	/// Set by SelectedHeroGrade and set to -1 by Reset and Clear; UpdateHeroList treats 0 or less
	/// as no grade filter.
	/// </summary>
	public int iFilterHeroGrade
	{
		get;
		private set;
	}

	public UILabel LbFixedEvolution_Exp;
	public UILabel LbRandomEvolution_Exp;
	public UILabel LbRandomEvolution_Gold;

	public BoolDelegate OnRunEvolution;

	public BoolDelegate OnUpdateHeroInfo;

	void Awake()
	{
		// The wrap content calls OnInitializeHeroList to fill a row as it scrolls into place.
		WrapContent.onInitializeItem = OnInitializeHeroList;

		Slider_Grade.eventDele = new IntDelegate(this.SelectedHeroGrade);

		InitMaterialHeroData();
		
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.SetRandSaleGlobalBuff(SaleBuff_RanEvoCost);
	}

	public void Reset()
	{
		if (TutorialManager.isTutorial)
		{
			// Uses the first pooled row, which InitMaterialHeroData built in Awake.
			TutorialManager.CreateTutorialObject<TutorialObject>(sHeroInfoList[0].HeroItems[0].cachedGameObject, 50404);
		}

		ChangeTargetMode(true);
		// 폴드를 닫는 함수가 안의 함수를 보장하지 않는 점을 이용해 저장 용으로 쓰자.
		iFilterHeroGrade = -1;

		int iBeforeGrade = 0;

		// The tutorial always starts at grade 0; otherwise the saved filter is used, stored as 0
		// on first use.
		if (TutorialManager.isTutorial == false)
		{
			if (PlayerPrefs.HasKey(Utility.PrefKeys.Laboratory_HeroGradeFilter) == false)
			{
				PlayerPrefs.SetInt(Utility.PrefKeys.Laboratory_HeroGradeFilter, 0);
			}

			iBeforeGrade = PlayerPrefs.GetInt(Utility.PrefKeys.Laboratory_HeroGradeFilter);
		}
		
		Slider_Grade.ForceClickButton(iBeforeGrade);

		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERO_EVOLUTION_RANDOM))
		{
			BtRandomEvolution.cachedGameObject.SetActive(false);
		}

		RefreshPrice();
		RefreshRandomBtn();
	}

	public void Clear()
	{
		ChangeTargetMode(true);
		// 폴드를 닫는 함수가 안의 함수를 보장하지 않는 점을 이용해 저장 용으로 쓰자.
		iFilterHeroGrade = -1;
	}

	public void ChangeTargetMode(bool InTargetHeroMode)
	{
		isTargetHeroMode = InTargetHeroMode;
	}

	/// <summary>
	/// The grade comes from the first target if there is one, otherwise from InHeroGrade. Heroes of
	/// grade 6 or higher are never listed. Example: no target and grade 0 lists every hero of grade
	/// 1 to 5 that passes the test; a grade 3 target lists only grade 3 heroes.
	/// </summary>
	private void UpdateHeroList(int InHeroGrade)
	{
		int iHeroGrade = 0;
		ResCreature.eType ereCharType = ResCreature.eType.None;
		if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count >= 1)
		{
			iHeroGrade = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.grade;
			ResCreature resChracterCheck = Singleton<ResourceManager>.instance.GetResCreature(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.heroIndex);
			if (resChracterCheck != null)
			{
				ereCharType = resChracterCheck.Type;
			}
		}
		else
		{
			iHeroGrade = InHeroGrade;
		}

		mHeroInfoList.Clear();

		CheckCanAddDelegate SelectedHero = null;

		if (isTargetHeroMode)
		{
			SelectedHero = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.CanAddTargetHero;
		}
		else
		{
			SelectedHero = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.CanAddMaterialHero;
		}

		foreach (KeyValuePair<long, HeroInfo> kp in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial())
		{
			if (kp.Value.grade >= 6)
			{
				continue;
			}
			else
			if (kp.Value.grade == iHeroGrade || iHeroGrade <= 0)
			{
 				if (SelectedHero(kp.Value, ereCharType))
				{
					mHeroInfoList.Add(kp.Value);
				}
			}
		}

		// After sorting, the row count is recomputed and the scroll is put back at its start.
		mHeroInfoList.Sort(HeroInfo.CompareGradeFunc);

		ResetMaterialHeroData(true);

		ScrollView.ResetPosition();
		ScrollView.DisableSpring();
	}

	void SelectedHeroGrade(int i)
	{
		// A repeat click on the same grade is ignored unless the list is empty.
		if (mHeroInfoList.Count != 0 && iFilterHeroGrade == i) return;

		PlayerPrefs.SetInt(Utility.PrefKeys.Laboratory_HeroGradeFilter, i);

		iFilterHeroGrade = i;
		UpdateHeroList(iFilterHeroGrade);
	}

	#region Material Hero List
	void InitMaterialHeroData()
	{
		Transform tr = WrapContent.transform;

		UnityEngine.Object baseObj = UILaboratory.GetPrefab_UIHeroInfo_Select_Small();

		for (int i = 0; i < WrapItemMax; i++)
		{
			GameObject actObj = UnityEngine.Object.Instantiate( baseObj ) as GameObject;

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat("UIHeroInfos_{0:D3}", i);
			actObj.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			Transform t = actObj.transform;
			t.parent = tr;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;

			var eachInfo = new SUIHeroInfos(actObj, CountAtOpenSlot, OnSelectedHeroInfo);
			sHeroInfoList.Add(eachInfo);
		}
	}

	void ResetMaterialHeroData(bool bUpdateData)
	{
		// Row math, e.g. 12 heroes: rest 12 % 5 = 2, rows 12 / 5 + 1 = 3, minIndex -2, because
		// rows are indexed 0, -1, -2 downward. Rows past the third are hidden and the last row
		// shows 2 of 5 items.
		int iRestCount = Mathf.Min(sHeroInfoList.Count, mHeroInfoList.Count % CountAtOpenSlot);
		int iVisibleWrapCount = mHeroInfoList.Count / CountAtOpenSlot + (iRestCount > 0 ? 1 : 0);

		WrapContent.minIndex = (-1) * (iVisibleWrapCount - 1);

		for (int i = 0; i < sHeroInfoList.Count; i++)
		{
			sHeroInfoList[i].cachedGameObject.SetActive(i < iVisibleWrapCount);
		}

		// The partial last row is trimmed here only while all rows fit in the pool; beyond that,
		// OnInitializeHeroList hides out-of-range items.
		if(iRestCount > 0 && iVisibleWrapCount < WrapItemMax)
		{
			for (int i = 0; i < CountAtOpenSlot; i++)
			{
				sHeroInfoList[iVisibleWrapCount - 1].HeroItems[i].cachedGameObject.SetActive(i < iRestCount);
			}
		}

		if(WrapContent.cachedGameObject.activeSelf == false)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		if(bUpdateData)
		{
			WrapContent.ResetChildPositions();
		}
	}

	private void OnInitializeHeroList(GameObject go, int wrapIndex, int realIndex)
	{
		// Wrap indices run negative, so the absolute value is the row number; item index = row × 5
		// + slot, e.g. row 2 slot 3 is 13.
		realIndex = Mathf.Abs(realIndex);

		for (int i = 0; i < CountAtOpenSlot; i++)
		{
			int iIndex = realIndex * CountAtOpenSlot + i;

			if (iIndex < mHeroInfoList.Count )
			{
				sHeroInfoList[wrapIndex].HeroItems[i].cachedGameObject.SetActive(true);
				sHeroInfoList[wrapIndex].HeroItems[i].SetData(mHeroInfoList[iIndex]);
				int iNumber = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.GetLinkedTargetIndex(mHeroInfoList[iIndex]);
				sHeroInfoList[wrapIndex].HeroItems[i].SetNumber(iNumber);

				// A target mark takes precedence over a material mark.
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.IsTargetHero(mHeroInfoList[iIndex]))
				{
					//사용될 예정..
					sHeroInfoList[wrapIndex].HeroItems[i].SetSelect_Lab(true, false);
				}
				else if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.IsMaterialHero(mHeroInfoList[iIndex]))
				{
					//체크 되어 있음..
					sHeroInfoList[wrapIndex].HeroItems[i].SetSelect_Lab(false, true);
				}
				else
				{
					sHeroInfoList[wrapIndex].HeroItems[i].SetSelect_Lab(false, false);
				}
			}
			else
			{
				sHeroInfoList[wrapIndex].HeroItems[i].cachedGameObject.SetActive(false);
			}
		}
	}
	#endregion

	#region Delegate Function.
	public void OnClickFixedEvolution()
	{
		if (OnRunEvolution != null) OnRunEvolution(false);

		Slider_Grade.FoldSlider(false);
	}

	public void OnClickRandomEvolution()
	{
		if (OnRunEvolution != null) OnRunEvolution(true);

		Slider_Grade.FoldSlider(false);
	}

	public void OnSelectedHeroInfo(HeroInfo hInfo)
	{
		// UIHeroInfo.current is the slot widget that was clicked.
		uiSelectedHeroInfo = UIHeroInfo.current;
		selectedHeroInfo = hInfo;

		if (isTargetHeroMode)
		{
			if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.IsTargetHero(hInfo))
			{
				SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.RemoveTargetHero(hInfo);

				// Removing the last target lifts the grade restriction, so the list is rebuilt
				// with the saved filter; otherwise only this slot's mark changes.
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count == 0)
				{
					UpdateHeroList(this.iFilterHeroGrade);
				}
				else
				{
					uiSelectedHeroInfo.SetSelect_Lab(false, false);
				}
			}
			else
			{
				// With 10 targets, further additions are ignored.
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count == MaxTargetHeroCount)
				{
					return;
				}

				//대상 넣기..
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.AddTargetHero(hInfo))
				{
					// The first target triggers a rebuild restricted to its grade and creature
					// type; later ones only mark the slot.
					if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count <= 1)
					{
						UpdateHeroList(hInfo.grade);
					}
					else
					{
						uiSelectedHeroInfo.SetSelect_Lab(true, false);
					}
				}
			}
		}
		else
		{
			if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.IsMaterialHero(hInfo))
			{
				SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.RemoveMaterialHero(hInfo);
				uiSelectedHeroInfo.SetSelect_Lab(false, false);
			}
			else
			{
				if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.AddMaterialHero(hInfo))
				{
					uiSelectedHeroInfo.SetSelect_Lab(false, true);
				}
			}

			int iNumber = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.GetLinkedTargetIndex(hInfo);
			
			uiSelectedHeroInfo.SetNumber(iNumber);
		}

		Slider_Grade.FoldSlider(false);

		RefreshPrice();

		// The parent uses the mode to refresh either the target list or the material page.
		if (OnUpdateHeroInfo != null) OnUpdateHeroInfo(isTargetHeroMode);
	}

	public void RefreshList(bool bResetData = false)
	{
		// With two or more targets the grade restriction already applies, so only the visible rows
		// are redrawn unless bResetData forces a rebuild.
		if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count > 1 && bResetData == false)
		{
			WrapContent.UpdateDatas();
		}
		else
		{
			UpdateHeroList(iFilterHeroGrade);
		}
	}

	public void RefreshPrice()
	{
		Utility.Game.sharedSB.Length = 0;
		// Both buttons show the same exp drug cost; the gold label is written only when no random
		// sale buff info is set.
		Utility.Game.sharedSB.AppendFormat("{0:N0}", SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iCostHeroExpDrug);
		LbFixedEvolution_Exp.text = Utility.Game.sharedSB.ToString();

		if (!Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERO_EVOLUTION_RANDOM))
		{
			LbRandomEvolution_Exp.text = Utility.Game.sharedSB.ToString();

			if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mRandGlobalBuffInfo == null)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat("{0:N0}", SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.iCostGold);
				LbRandomEvolution_Gold.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
		}
	}

	public void RefreshRandomBtn()
	{
		// With random evolution locked, only the fixed button is managed: enabled in material mode
		// with at least one target.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERO_EVOLUTION_RANDOM))
		{
			BtFixedEvolution.isEnabled = !isTargetHeroMode && SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count > 0;
			return;
		}

		// Both buttons stay off while targets are being chosen or when there is no target.
		if (isTargetHeroMode || SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count == 0)
		{
			BtRandomEvolution.isEnabled = false;
			BtFixedEvolution.isEnabled = false;
		}
		else
		{
			bool isEnabled = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.GetEnabledRandEvolution();
			BtRandomEvolution.isEnabled = isEnabled;

			BtFixedEvolution.isEnabled = true;
		}
	}
	
	#endregion

}
