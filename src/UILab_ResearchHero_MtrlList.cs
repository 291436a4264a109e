/*
 * Pages the controller's material hero list across the fixed uiHeroInfoList slots, showing "page /
 * pages" and toggling the prev and next arrows. RefreshPage recomputes the page count on each
 * call, steps back a page when the current one has become empty, and enables auto-equip only while
 * a target hero exists. The parent screen calls Reset on open and after a result, and Clear on
 * close.
 */
using UnityEngine;
using System;

public class UILab_ResearchHero_MtrlList : MonoBehaviour {

	public UIHeroInfo[] uiHeroInfoList;

	public UIButton BtPrevPage;				// 좌 버튼
	public UIButton BtNextPage;				// 우 버튼
	public UILabel LbPageNum;				// 페이지 갯수 출력

	public UIButton BtAutoEquipHero;

	public ButtonSlider Slider_Grade;

	/// <summary>
	/// iCurPageNum is 1-based; iMaxPageNum is recomputed by each RefreshPage.
	/// </summary>
	private int iCurPageNum = 0;
	private int iMaxPageNum = 0;

	public EmptyDelegate OnAutoEquipHero;

	public void Reset()
	{
		iCurPageNum		= 1;
		RefreshPage();
		BtAutoEquipHero.isEnabled = false;
	}

	public void Clear()
	{
		iCurPageNum		= 1;
	}

	public void SetPage(int InPageNum)
	{
		// The range test uses the current page; InPageNum itself is taken as given.
		if (iCurPageNum <= 0 || iCurPageNum > iMaxPageNum) return;
		iCurPageNum = InPageNum;
		RefreshPage();
	}

	public void RefreshPage()
	{
		if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count > 0)
		{
			BtAutoEquipHero.isEnabled = true;
		}
		else
		{
			BtAutoEquipHero.isEnabled = false;
		}

		// 이렇게 했는데 iCurPageNum의 최대치를 넘어가는 거 같아 보이면 이전 페이지로.
		int iRestCount = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count - (uiHeroInfoList.Length*(iCurPageNum-1));

		// iRestCount counts materials at or after this page's first slot. Example: 6 slots, 6
		// materials, page 2 gives 6 - 6 = 0, so it steps back to page 1 through SetPage, which
		// calls RefreshPage again.
		if (iCurPageNum > 1 && iRestCount <= 0)
		{
			//지울려는게 있으면
			SetPage(iCurPageNum - 1);
			return;
		}

		int iStartIndex		= (iCurPageNum-1)*uiHeroInfoList.Length;
		int iEndIndex			= Mathf.Min(iStartIndex+uiHeroInfoList.Length, SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count);

		int j = 0;

		// Page numbers display..
		if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count == 0)
		{
			iMaxPageNum = 1;
		}
		else
		{
			// Ceiling division: 13 materials in 6 slots give 2 + 1 = 3 pages; an empty list still
			// shows one page.
			iMaxPageNum = (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count/uiHeroInfoList.Length);
			if ((SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList.Count%uiHeroInfoList.Length) > 0)
			{
				++iMaxPageNum;
			}
		}

		for (int i = iStartIndex; i < iEndIndex; ++i)
		{
			if (uiHeroInfoList[j].cachedGameObject.activeSelf == false)
				uiHeroInfoList[j].cachedGameObject.SetActive(true);
			
			uiHeroInfoList[j].SetData(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mMaterialHeroList[i]);

			++j;
		}

		// Slots past the last material on this page are hidden.
		for ( ; j < uiHeroInfoList.Length; ++j)
		{
			if (uiHeroInfoList[j].cachedGameObject.activeSelf == true)
				uiHeroInfoList[j].cachedGameObject.SetActive(false);
		}

		if (iCurPageNum <= 1)
		{
			if (BtPrevPage.cachedGameObject.activeSelf) BtPrevPage.cachedGameObject.SetActive(false);
		}
		else
		{
			if (BtPrevPage.cachedGameObject.activeSelf == false) BtPrevPage.cachedGameObject.SetActive(true);
		}

		if (iCurPageNum != iMaxPageNum)
		{
			if (BtNextPage.cachedGameObject.activeSelf == false) BtNextPage.cachedGameObject.SetActive(true);
		}
		else
		{
			if (BtNextPage.cachedGameObject.activeSelf) BtNextPage.cachedGameObject.SetActive(false);
		}

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat("{0} / {1}", iCurPageNum, iMaxPageNum);
		LbPageNum.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	#region Delegate Function.

	public void OnClickPrevPage()
	{
		int iPrev = iCurPageNum;

		iCurPageNum -= 1;
		// Clamped at page 1; redraws only when the page actually changed.
		iCurPageNum = Mathf.Max(1, iCurPageNum);
			
		if (iPrev != iCurPageNum)
		{
			RefreshPage();
		}

		Slider_Grade.FoldSlider(false);
	}

	public void OnClickNextPage()
	{
		int iNext = iCurPageNum;

		iCurPageNum += 1;
		iCurPageNum = Mathf.Min(iMaxPageNum, iCurPageNum);

		if (iNext != iCurPageNum)
		{
			RefreshPage();
		}

		Slider_Grade.FoldSlider(false);
	}

	public void OnClickAutoSort()
	{
		// After auto-adding materials the page is redrawn, then the parent is told so the select
		// list and price follow.
		SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.AutoAddMaterialHero();
		RefreshPage();

		if (OnAutoEquipHero != null) OnAutoEquipHero();

		Slider_Grade.FoldSlider(false);
	}

	public void PlayFXSound()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_slotmachine_hit, eSoundType.SoundsUI);
	}
	#endregion
}
