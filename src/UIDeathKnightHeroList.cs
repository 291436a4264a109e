/*
 * Shows the heroes of a death knight group in a wrapped scroll list that reuses a fixed pool of
 * nine UIHeroInfo items, and reports the chosen hero index through a callback. InitUI must run
 * first: it stores the callback, creates the pool and hooks the wrap content's item setup. OpenUI
 * then takes a DeathKnightCtrl, picks the starting hero, reports it and resets the list.
 * OnInitializeHeroItems fills each visible item from the control's group items and highlights the
 * one matching the selected UpgradeID.
 */
using UnityEngine;
using System;

using Facebook.Unity;

using ClientNet;

public class UIDeathKnightHeroList : MonoBehaviour {
	
	const int WrapItemMax = 9;	

	[SerializeField] private UIScrollView HeroScroll;						// Hero ScrollView

	[SerializeField] private UIWrapContent WrapContent;

	private IntDelegate	OnSelectedHeroIndex;
	
	private DeathKnightCtrl mRefDeathKnightCtrl;

	private UIHeroInfo[] uiHeroItems = new	UIHeroInfo[WrapItemMax];					// Hero items....

	private ResCreature selectedHeroInfo;
		
	
	// 초기화
	public void InitUI(IntDelegate CallbackSelectHeroIndex)
	{
		OnSelectedHeroIndex = CallbackSelectHeroIndex;

		mRefDeathKnightCtrl = null;

		selectedHeroInfo = null;
		
		InitHeroItems();
		WrapContent.onInitializeItem = OnInitializeHeroItems;
	}
	

	public void OpenUI(DeathKnightCtrl InRefCtrl)
	{
		mRefDeathKnightCtrl = InRefCtrl;

		// This is the fallback when no better match is found, so the group list must hold at least
		// one item.
		selectedHeroInfo = mRefDeathKnightCtrl.resDKGroupItems[0];

		// Outside the tutorial, the first group item whose UpgradeID the player owns is chosen. In
		// the tutorial, it is the item sharing the tutorial start hero's UpgradeID.
		if (!TutorialManager.isTutorial)
		{
			int iUpgradeID = 0;
			
			for (int i = 0; i < mRefDeathKnightCtrl.resDKGroupItems.Count; i++) {
				iUpgradeID = mRefDeathKnightCtrl.resDKGroupItems [i].UpgradeID;
				
				if (!mRefDeathKnightCtrl.dicOwnDeathKnight_UpgradeID.ContainsKey (iUpgradeID))
					continue;
				
				selectedHeroInfo = mRefDeathKnightCtrl.resDKGroupItems [i];
				break;
			}
		}
		else
		{
			HeroInfo InInfo = Singleton<TutorialManager>.instance.TutorialHeros[Singleton<TutorialManager>.instance.iStartHeroDummy_uid];
			ResCreature TargetResCreature = Singleton<ResourceManager>.instance.GetResCreature(InInfo.heroIndex);
			int iUpgradeID = TargetResCreature.UpgradeID;
			
			for (int i = 0; i < mRefDeathKnightCtrl.resDKGroupItems.Count; i++) {

				if(mRefDeathKnightCtrl.resDKGroupItems [i].UpgradeID != iUpgradeID)
					continue;
								
				selectedHeroInfo = mRefDeathKnightCtrl.resDKGroupItems [i];
				break;
			}							
		}
		
								
		OnSelectedHeroIndex(selectedHeroInfo.Index);
				
		ResetHeroItems(true);
	}
	
	public void CloseUI()
	{
		selectedHeroInfo = null;
		mRefDeathKnightCtrl = null;
	}
	
	
	public void DoSelectHeroIndex(int InGroupIndex)
	{
		// Looked up by group index; an unknown group leaves both the selection and the list
		// unchanged.
		ResCreature TargetResCreature = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(InGroupIndex);
				
		if (TargetResCreature != null)
		{
			selectedHeroInfo = TargetResCreature;			
			Refresh();
		}
	}		
	

	public void Refresh()
	{
		WrapContent.UpdateDatas();
	}
	
	
	
	/// <summary>
	/// UIHeroInfo를 통해 하단의 UIHeroOutline에서 선택된 인덱스를 강조해주기 위한 Delegate.
	/// </summary>
	/// <param name="iHeroIndex">I hero index.</param>
	private void OnCabllbackSelectedHeroIndex(int iHeroIndex)
	{		
		// Stored so the highlight follows the clicked item on the next redraw, then forwarded to
		// the owner if one was set.
		selectedHeroInfo = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);

		if(OnSelectedHeroIndex != null)
			OnSelectedHeroIndex(iHeroIndex);
	}
	
	
	
	
	private void InitHeroItems()
	{
		Transform ParentTransform = WrapContent.transform;
		
		// The shared StringBuilder is emptied before and after each name, so text left by other
		// users does not enter the names UIHeroInfo_000 to UIHeroInfo_008.
		Utility.Game.sharedSB.Length = 0;

		UnityEngine.Object obj = UIHeroInfo.GetPrefab_UIHeroInfo_Mng();
		
		for (int i = 0; i < uiHeroItems.Length; i++) {

			GameObject go = GameObject.Instantiate(obj) as GameObject;
			Utility.Game.sharedSB.AppendFormat("UIHeroInfo_{0:D3}", i);
			go.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			Transform tf = go.transform;
			// The transform is reset under the wrap content, leaving placement of each item to the
			// wrap content.
			tf.parent = ParentTransform;
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
			
			uiHeroItems[i] = go.GetComponent<UIHeroInfo>();			
			uiHeroItems[i].OnSelectedHeroIndex = OnCabllbackSelectedHeroIndex;
			uiHeroItems[i].bClickVoice = true;
		}
	}
	
	/// <summary>
	/// WrapContent[UIWrapContent] 의 OnInitializeItem 인터페이스로 사용됨.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="wrapIndex">Wrap index.</param>
	/// <param name="realIndex">Real index.</param>
	private void OnInitializeHeroItems(GameObject go, int wrapIndex, int realIndex)
	{
		// The list uses negative indices (see ResetHeroItems), so the absolute value is the
		// position in the group list. With four items, realIndex runs 0, -1, -2, -3 and maps to 0
		// through 3.
		realIndex = Mathf.Abs(realIndex);
				
		if(mRefDeathKnightCtrl.resDKGroupItems.Count > realIndex)
		{
			if (!uiHeroItems[wrapIndex].cachedGameObject.activeSelf)
				uiHeroItems[wrapIndex].cachedGameObject.SetActive(true);

			uiHeroItems[wrapIndex].SetMasterData(mRefDeathKnightCtrl.resDKGroupItems[realIndex].Index, Utility.Game.HeroMaxLevel[5], 1, 6);
			
			// Selection is compared by UpgradeID, not by Index, so every group item sharing the
			// selected UpgradeID is highlighted.
			if(selectedHeroInfo.UpgradeID == mRefDeathKnightCtrl.resDKGroupItems[realIndex].UpgradeID)
				uiHeroItems[wrapIndex].SetSelect(true);
			else
				uiHeroItems[wrapIndex].SetSelect(false);
			
		}
		else
		{
			// Pool slots past the end of the group list are hidden rather than filled.
			if (uiHeroItems[wrapIndex].cachedGameObject.activeSelf)
			uiHeroItems[wrapIndex].cachedGameObject.SetActive(false);
		}
	}	
	
	private void ResetHeroItems(bool bUpdateData)
	{
		// Limits scrolling to the group's items, counted downward from 0; four items give minIndex
		// -3.
		WrapContent.minIndex = -(mRefDeathKnightCtrl.resDKGroupItems.Count-1);

		for (int i = 0; i < WrapItemMax; i++)		
			uiHeroItems[i].cachedGameObject.SetActive(i < mRefDeathKnightCtrl.resDKItems.Count);
				
		if (!WrapContent.cachedGameObject.activeSelf)
			WrapContent.cachedGameObject.SetActive(true);

		// Child positions are reset only when asked, which moves the pooled items back to their
		// starting slots.
		if (bUpdateData)
			WrapContent.ResetChildPositions();

		HeroScroll.ResetPosition();
		HeroScroll.DisableSpring();
	}
}
/// <summary>
/// Wraps the first Count children of a GameObject, each expected to carry both a UIDeathKnightInfo
/// and a UIHeroInfo. The hero components receive the given select callbacks, and the death knight
/// components are kept for later filling.
/// </summary>
public struct SUIDKHeroInfos {
	public GameObject		cachedGameObject;
	public UIDeathKnightInfo[]	DeathKnightItems;
	
	public SUIDKHeroInfos(GameObject go, int Count, UIHeroInfo.SelectCallback selectCallback,
	                      IntDelegate selectedHeroIndex = null) {
		cachedGameObject = go;
		Transform tr = go.transform;
		UIHeroInfo[] uiHeros = new UIHeroInfo[Count];
		DeathKnightItems = new UIDeathKnightInfo[Count];
		
		for (int i=0; i<Count; i++) {
			DeathKnightItems[i] = tr.GetChild (i).GetComponent<UIDeathKnightInfo>();
			uiHeros[i] = tr.GetChild (i).GetComponent<UIHeroInfo>();
			uiHeros[i].OnSelectedHero = selectCallback;
			uiHeros[i].OnSelectedHeroIndex = selectedHeroIndex;
		}
	}
}
