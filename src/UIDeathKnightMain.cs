/*
 * Runs a screen where owned heroes are evolved into death knights or enchanted. OpenUI loads the
 * controller data, sets up the side panels with selection callbacks and moves effect and
 * background objects under a 3D UI root; CloseUI reverses this. Picking a hero in any of three
 * lists sets the shared mTargetHeroInfo and iGroupIndex, updates the model view and reopens the
 * panel named by eLastOpenedUI. Evolution and enchant each run a callback chain: validate, choose
 * a target, a death hero and a material hero, confirm, send a packet, then refresh and play
 * effects on success.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class UIDeathKnightMain : MonoBehaviour, IManagerUI
{
	/// <summary>
	/// Names the side panel to restore after the pictorial book closes, after an evolution, or when
	/// the control panel is closed.
	/// </summary>
	enum EUIType
	{
		StatInfo,
		PictorialBookList,
		DeathKnightControl,
	}
	/// <summary>
	/// Left unassigned, it holds StatInfo, the enum's zero value.
	/// </summary>
	EUIType				eLastOpenedUI;

	protected GameObject 	mGo;
	protected Transform		mTrans;



	// 보유중인 영웅의 리스트
	[SerializeField] UIDeathKnightHeroList			uiOwnHeroList;

	// 죽음의 기사의 능력치 정보
	[SerializeField] UIDeathKnightStat				uiStatInfo;
	
	// 죽음의 기사들의 리스트
	[SerializeField] UIDeathKnightPictorialBookList	uiPictorialBookList;

	// 죽음의 기사 조정
	[SerializeField] UIDeathKnightControl			uiDeathKnightControl;
	[SerializeField] UIHeroConstellationIconList	uiHeroConstellationList;
	/// <summary>
	/// Both price panels gate their action through CheckEnoughPrice and report the material
	/// requirements through GetMaterialHeroInfo.
	/// </summary>
	[SerializeField] UIDeathKnight_LevelInfo		uiEvolutionPrice;
	[SerializeField] UIDeathKnight_LevelInfo 		uiEnchantPrice;
	[SerializeField] UISprite 						SpHeroConstellationIconBG;
	[SerializeField] ButtonGoods					GoodsInfo;

	[SerializeField] FX_DeathKnightEvolution		FX_DKEvolution;
	[SerializeField] Transform						FX_DKEnchantTrans;
	[SerializeField] GameObject						FX_DKEnchant;
	[SerializeField] Transform						FX_DKSmokeTrans;
	[SerializeField] GameObject						FX_DKSmoke;

	[SerializeField] UISprite						SpDeathKnightControlBG;
	[SerializeField] UISprite						SpOwnHeroListBG;
	[SerializeField] UISprite						SpTotalHeroListBG;

	
	/// <summary>
	/// Holds owned death-knight heroes keyed by UpgradeID and by GroupID. CloseUI sets it to null
	/// and OpenUI creates a new one.
	/// </summary>
	DeathKnightCtrl mDeathKnightCtrl = new DeathKnightCtrl();

	/// <summary>
	/// The hero being evolved or enchanted; null when the selected group has no owned hero.
	/// </summary>
	HeroInfo		mTargetHeroInfo;
	/// <summary>
	/// The death and material picks can stay null when no hero of that kind is required;
	/// DoEvolution and DoEnchant then send a uid of 0.
	/// </summary>
	HeroInfo		mDeathHeroInfo;
	HeroInfo		mMaterialHeroInfo;

	/// <summary>
	/// Group of the current selection, passed to the side panels and used by
	/// BeginEvolution_TargetHero to find candidates.
	/// </summary>
	int				iGroupIndex;

	/// <summary>
	/// Recorded once in Awake, so each OnEnable scales from the original height and does not
	/// compound earlier changes.
	/// </summary>
	float			fDeathKnightControlBGOldHeight;
	float			fOwnHeroListBGOldHeight;
	float			fTotalHeroListBGOldHeight;


	/// <summary>
	/// Set by GetMaterialHeroInfo before each pick step. A value above 0 means a hero must be
	/// picked; CheckDeathHero compares it with GroupID and CheckMaterialHero with UpgradeID.
	/// </summary>
	int				iMaterialHero_GroupIndex;
	int				iMaterialHero_Grade;
	int				iMaterialHero_Level;
	/// <summary>
	/// Reset to 0 at the start of each chain and passed by ref to both GetMaterialHeroInfo calls in
	/// it, so the second call gets whatever value the first left.
	/// </summary>
	int				iCheckMaterialHero_TryCount;
	
	/// <summary>
	/// Hero index before evolution, handed to the evolution effect; the tutorial path in
	/// DoEvolution overwrites heroIndex.
	/// </summary>
	int				iOldHeroIndex;

	/// <summary>
	/// Normal sits the background to the left; Evolution centres it while the evolution effect
	/// plays.
	/// </summary>
	Vector3			vHeroConstellationIconBG_Normal = new Vector3(-480, -125, 1700);
	Vector3			vHeroConstellationIconBG_Evolution = new Vector3(0, -125, 1700);

#region IManagerUI Member

/// <summary>
/// Lazily caches gameObject on first access.
/// </summary>
[HideInInspector]
public GameObject cachedGameObject
{
	get
	{
		if (mGo == null)	mGo = gameObject;
		return mGo;
	}
}

[HideInInspector]
public Transform cachedTransform
{
	get
	{
		if (mTrans == null)	mTrans = transform;
		return mTrans;
	}
}

/// <summary>
/// Starts with both effects hidden and the smoke shown, and saves the three background heights that
/// OnEnable scales from.
/// </summary>
void Awake()
{
	if (FX_DKEvolution.gameObject.activeSelf)
		FX_DKEvolution.gameObject.SetActive(false);
	
	if (FX_DKEnchant.activeSelf)
		FX_DKEnchant.SetActive(false);
	
	if (FX_DKSmoke != null && !FX_DKSmoke.activeSelf)
		FX_DKSmoke.SetActive(true);

	fDeathKnightControlBGOldHeight = SpDeathKnightControlBG.height;
	fOwnHeroListBGOldHeight = SpOwnHeroListBG.height;
	fTotalHeroListBGOldHeight = SpTotalHeroListBG.height;
}

void OnEnable()
{
	// Added here and removed in OnDisable, so closing the shop refreshes the goods only while this
	// screen is enabled.
	Popup_Shop.callbackClosed += UpdateGoodsValue;
	
	// The same factor stretches all three backgrounds. For a uiResolutionScale of 0.9 the factor
	// is 0.1 and sizeScale is 13; an old height of 500 gives calSize 50, then 55, so the height
	// becomes 500 + 55 + 13 = 568. A scale of 1 restores the original heights.
	float uiResolutionScale = 1f - Utility.Screen.uiResolutionScale;
	float sizeScale = 130f * uiResolutionScale;			// 해상도에 따른 조절값, 1080 기준 제작되어 있음.값은 사진 보고 맞춤.
	float calSize = fDeathKnightControlBGOldHeight * uiResolutionScale;
	calSize += (calSize * uiResolutionScale);
	SpDeathKnightControlBG.height = (int)(fDeathKnightControlBGOldHeight + calSize + sizeScale);
	
	calSize = fOwnHeroListBGOldHeight * uiResolutionScale;
	calSize += (calSize * uiResolutionScale);
	SpOwnHeroListBG.height = (int)(fOwnHeroListBGOldHeight + calSize + sizeScale);
	
	calSize = fTotalHeroListBGOldHeight * uiResolutionScale;
	calSize += (calSize * uiResolutionScale);
	SpTotalHeroListBG.height = (int)(fTotalHeroListBGOldHeight + calSize + sizeScale);
}

void OnDisable()
{
	Popup_Shop.callbackClosed -= UpdateGoodsValue;
}

/// <summary>
/// Only the control panel is refreshed, and only when it was the last opened.
/// </summary>
void UpdateGoodsValue()
{	
	if (eLastOpenedUI == EUIType.DeathKnightControl)
	{
		uiDeathKnightControl.Refresh();
	}
}

public void OpenUI()
{
	// CloseUI sets the controller to null, so it is created again here.
	if (mDeathKnightCtrl == null)
		mDeathKnightCtrl = new DeathKnightCtrl();

	// Hides the lobby top bar; CloseUI shows it again.
	if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
	{
		MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(false);
	}
	
	Singleton_AssetUI<ModelViewController>.instance.AttachFX_DeathKnight(FX_DKEnchantTrans, Vector3.zero);
	if (FX_DKSmokeTrans != null)
		Singleton_AssetUI<ModelViewController>.instance.AttachFX_DeathKnight(FX_DKSmokeTrans, Vector3.zero);


	// Runs only outside a tutorial and when the death-knight tutorial check passes. Every
	// TutorialObject under the stat panel, including inactive ones, is pushed before the tutorial
	// starts.
	if (!TutorialManager.isTutorial && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.DeathKnight))
	{
		TutorialObject []to = uiStatInfo.cachedGameObject.GetComponentsInChildren<TutorialObject>(true);
		for (int i = 0; i < to.Length; i++)
		{
			to[i].PushObject();
		}
		Singleton<TutorialManager>.instance.StartTutorial();
	}

	Transform rootTransform = null;

	// Takes the first UIRoot whose name contains the 3D root key. With none found, the background
	// is neither moved nor activated.
	for (int i = 0; i < UIRoot.list.Count; ++i)
	{
		if (UIRoot.list[i].gameObject.name.Contains(ResourceManager.StringKeys.UI_Root3D))
		{
			rootTransform = UIRoot.list[i].transform;
			break;
		}
	}

	if (rootTransform != null)
	{
		// Shown at double scale at the normal position; CloseUI moves it back under this object.
		SpHeroConstellationIconBG.cachedTransform.parent = rootTransform;
		SpHeroConstellationIconBG.cachedTransform.localPosition = vHeroConstellationIconBG_Normal;
		SpHeroConstellationIconBG.cachedTransform.localScale = new Vector3(2, 2, 2);
		SpHeroConstellationIconBG.cachedGameObject.SetActive(true);
	}


	// Controller data is loaded before any panel is set up or opened.
	mDeathKnightCtrl.InitData();
	
	uiOwnHeroList.InitUI(SelectHeroIndex_HeroList);	
	uiStatInfo.InitUI();
	uiPictorialBookList.InitUI(SelectHeroIndex_PictorialBook);
	uiHeroConstellationList.InitUI(SelectHeroIndex_ConstellationList);
	uiDeathKnightControl.InitUI();
	
	OpenModel();

	uiOwnHeroList.OpenUI(mDeathKnightCtrl);
	
	cachedGameObject.SetActive(true);
}

/// <summary>
/// The effect anchors and the background are moved back under this object first, so the final
/// SetActive(false) hides them along with it.
/// </summary>
public void CloseUI(bool bDontDestroy)
{
	Singleton<ResourceManager>.instance.ClearConstellationHeroGroup();
	Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
	Singleton_AssetUI<ModelViewController>.instance.CloseBackground();


	FX_DKEnchantTrans.parent = cachedTransform;
	
	if (FX_DKSmokeTrans != null)
		FX_DKSmokeTrans.parent = cachedTransform;

	SpHeroConstellationIconBG.cachedTransform.parent = cachedTransform;

	CloseModel();

	if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
	{
		MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(true);
	}

	uiOwnHeroList.CloseUI();
	uiStatInfo.CloseUI();
	uiPictorialBookList.CloseUI();
	uiHeroConstellationList.CloseUI();
	uiDeathKnightControl.CloseUI();

	// Dropped here and rebuilt by the next OpenUI.
	mDeathKnightCtrl = null;

	cachedGameObject.SetActive(false);

}

#endregion

/// <summary>
/// Closes whichever panel eLastOpenedUI names.
/// </summary>
void DoClosedLastSelectedUI()
{
	switch (eLastOpenedUI)
	{
		case EUIType.StatInfo:
			uiStatInfo.CloseUI();
			break;
		case EUIType.DeathKnightControl:
			uiDeathKnightControl.CloseUI();
			break;
		case EUIType.PictorialBookList:
			uiPictorialBookList.CloseUI();
			break;
	}
}
/// <summary>
/// Reopens that panel with the current target and group. The pictorial book gets
/// CallbackClosePictorialBookList, so closing it runs this method again.
/// </summary>
void DoOpenLastSelectedUI()
{
	switch (eLastOpenedUI)
	{
		case EUIType.StatInfo:
			uiStatInfo.OpenUI(mDeathKnightCtrl, mTargetHeroInfo, iGroupIndex);
			break;
		case EUIType.DeathKnightControl:
			uiDeathKnightControl.OpenUI(mDeathKnightCtrl, mTargetHeroInfo, iGroupIndex);
			break;
		case EUIType.PictorialBookList:
			uiPictorialBookList.OpenUI(mDeathKnightCtrl, CallbackClosePictorialBookList);
			break;
	}
}

/// <summary>
/// Looks up owned death knights by the clicked hero's UpgradeID and takes the first entry as
/// target, with its group. An already evolved target (level above 0) shows its own model; otherwise
/// the clicked index is shown. Without an owned entry the target is null and the group comes from
/// the clicked hero. The last panel is reopened unless the pictorial book is open.
/// </summary>
void SelectHeroIndex_HeroList(int InHeroIndex)
{
	ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(InHeroIndex);

	if (mDeathKnightCtrl.dicOwnDeathKnight_UpgradeID.ContainsKey(resCreature.UpgradeID) && mDeathKnightCtrl.dicOwnDeathKnight_UpgradeID[resCreature.UpgradeID] != null)
	{
		mTargetHeroInfo = mDeathKnightCtrl.dicOwnDeathKnight_UpgradeID[resCreature.UpgradeID][0];
		ResCreature resOwnCreature = Singleton<ResourceManager>.instance.GetResCreature(mTargetHeroInfo.heroIndex);
		iGroupIndex = resOwnCreature.GroupID;

		if (mTargetHeroInfo.DeathKnightLevel > 0)
			UpdateModel(resOwnCreature.Index);
		else
			UpdateModel(InHeroIndex);
	}
	else
	{
		mTargetHeroInfo = null;
		iGroupIndex = resCreature.GroupID;
		UpdateModel(InHeroIndex);
	}
	
	uiOwnHeroList.Refresh();

	if (!uiPictorialBookList.IsOpenedUI())
	{
		DoOpenLastSelectedUI();
	}
	uiHeroConstellationList.OpenUI(iGroupIndex, true);
}

/// <summary>
/// The target is the first owned hero in the group, or null. The model is always the group's
/// death-knight form, owned or not.
/// </summary>
void SelectHeroIndex_ConstellationList(int InGroupIndex)
{
	if (mDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(InGroupIndex) && mDeathKnightCtrl.dicOwnDeathKnight_GroupID[InGroupIndex].Count > 0)
	{
		mTargetHeroInfo = mDeathKnightCtrl.dicOwnDeathKnight_GroupID[InGroupIndex][0];
	}
	else
	{
		mTargetHeroInfo = null;
	}
	iGroupIndex = InGroupIndex;
	ResCreature resConstellationHeroInfo = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(iGroupIndex);
	UpdateModel(resConstellationHeroInfo.Index);

	uiHeroConstellationList.OpenUI(iGroupIndex, true);

	if (!uiPictorialBookList.IsOpenedUI())
	{
		DoOpenLastSelectedUI();
	}
}

/// <summary>
/// Sets target and group like the constellation list, then has the own-hero list select the group.
/// No side panel is reopened here; that waits for the book to close.
/// </summary>
void SelectHeroIndex_PictorialBook(int InHeroIndex)
{
	ResCreature resPicHeroInfo = Singleton<ResourceManager>.instance.GetResCreature(InHeroIndex);
	if (mDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(resPicHeroInfo.GroupID) && mDeathKnightCtrl.dicOwnDeathKnight_GroupID[resPicHeroInfo.GroupID].Count > 0)
	{
		mTargetHeroInfo = mDeathKnightCtrl.dicOwnDeathKnight_GroupID[resPicHeroInfo.GroupID][0];
	}
	else
	{
		mTargetHeroInfo = null;
	}

	iGroupIndex = resPicHeroInfo.GroupID;

	uiHeroConstellationList.OpenUI(iGroupIndex, false);

	UpdateModel(InHeroIndex);

	uiOwnHeroList.DoSelectHeroIndex(iGroupIndex);

}

/// <summary>
/// Returns to the previous lobby UI via the lobby controller's stack.
/// </summary>
public void ReturnMenu()
{
	if (MainLobbyController.mc != null)
		MainLobbyController.mc.PopUIStack(0.2f, 0.05f);
}

/// <summary>
/// Swaps the stat panel for the control panel and records it for later restores.
/// </summary>
public void OnClickDeathKnightControl()
{
	uiStatInfo.CloseUI();

	uiDeathKnightControl.OpenUI(mDeathKnightCtrl, mTargetHeroInfo, iGroupIndex);
	eLastOpenedUI = EUIType.DeathKnightControl;
}

/// <summary>
/// If both panels are active, the control panel wins because it is checked last; if neither is, the
/// earlier value is kept. That panel is closed before the book opens.
/// </summary>
public void OnClickPictorialBook()
{
	if (uiStatInfo.cachedGameObject.activeSelf)
	{
		eLastOpenedUI = EUIType.StatInfo;
	}
	if (uiDeathKnightControl.cachedGameObject.activeSelf)
	{
		eLastOpenedUI = EUIType.DeathKnightControl;
	}
	DoClosedLastSelectedUI();

	uiPictorialBookList.OpenUI(mDeathKnightCtrl, CallbackClosePictorialBookList);	
}

void CallbackClosePictorialBookList()
{
	DoOpenLastSelectedUI();
}

/// <summary>
/// Whatever was open, closing the control panel always falls back to the stat panel.
/// </summary>
public void OnClickCloseDeathKnightControl()
{
	DoClosedLastSelectedUI();

	eLastOpenedUI = EUIType.StatInfo;
	DoOpenLastSelectedUI();
}

/// <summary>
/// Checks run in order and the first failure shows its message; BeginEvolution_TargetHero runs only
/// when all four pass.
/// </summary>
public void OnClickDeathKnightEvolution()
{	
	if (mTargetHeroInfo == null)
	{
		// 죽음의 기사 미선택
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EvolutionErr1));
	}
	else if (mTargetHeroInfo.DeathKnightLevel > 0)
	{
		// 이미 승급되어 있음
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EvolutionErr2));
	}
	else if (!mDeathKnightCtrl.CanEvolution( mTargetHeroInfo ))
	{
		// 승급 불가능한 그룹 혹은 혈족
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EvolutionErr3));
	}
	else if (!uiEvolutionPrice.CheckEnoughPrice())
	{
		// 재화 부족
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EvolutionErr4));
	}
	else
	{	
		BeginEvolution_TargetHero();
	}
}

/// <summary>
/// Enchant does not check DeathKnightLevel or CanEvolution; only a selected target and enough goods
/// are needed.
/// </summary>
public void OnClickDeathKnightEnchant()
{
	if (mTargetHeroInfo == null)
	{
		// 죽음의 기사 미선택
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EvolutionErr1));
	}
	else if (!uiEnchantPrice.CheckEnoughPrice())
	{
		// 재화 부족
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.DK_EnchantErr1));
	}
	else
	{
		BeginEnchant_SelectDeathHero();
	}
}

/// <summary>
/// Opens the essence conversion popup with CallbackConversion.
/// </summary>
public void OnClickConversion()
{
	Popup_EssenceConversion.instance.OpenPopup(CallbackConversion);
}

void CallbackConversion(bool bResult)
{
	if (bResult)
	{
	}
}

#region Evolution & Enchant
/// <summary>
/// Popup predicate marking which target candidates are usable.
/// </summary>
bool CheckTargetHero(HeroInfo hInfo)
{
	return mDeathKnightCtrl.CanEvolution( hInfo );
}

/// <summary>
/// Accepts a hero that is not a death knight, is at least the required grade and belongs to the
/// required group. With grade 5 and group 12 required, a grade 6 hero of group 12 passes; a grade 4
/// one fails.
/// </summary>
bool CheckDeathHero(HeroInfo hInfo)
{
	if (hInfo.DeathKnightLevel > 0)
		return (false);

	ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

	if (hInfo.grade >= iMaterialHero_Grade && res.GroupID == iMaterialHero_GroupIndex)
		return true;

	return false;
}

/// <summary>
/// Same as CheckDeathHero, except the required index is compared with the hero's UpgradeID instead
/// of GroupID.
/// </summary>
bool CheckMaterialHero(HeroInfo hInfo)
{
	if (hInfo.DeathKnightLevel > 0)
		return (false);

	ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

	if (hInfo.grade >= iMaterialHero_Grade && res.UpgradeID == iMaterialHero_GroupIndex)
		return true;

	return false;
}

/// <summary>
/// Refuses held heroes with a message. A hero above the required grade is refused for now and a
/// yes/no box asks for confirmation; yes runs CallbackDKBetterSelectHero.
/// </summary>
bool CheckSelectHeroCondtion(HeroInfo hInfo)
{
	if (hInfo.IsHoldHero)
	{
		// 가문 연회에 등록된 영웅 선택 불가능 메세지
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null,null, Localization.Get(LocKeys.Laboratory_WishMsg8));
		return (false);
	}
	else if (hInfo.grade > iMaterialHero_Grade)
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackDKBetterSelectHero, null, Localization.Get(LocKeys.DK_BetterSelectHeroMsg));
		return (false);
	}

	return (true);
}

void CallbackDKBetterSelectHero(bool bResult)
{
	if (bResult)
	{
		// The condition hook is cleared before the popup's select callback is called with true.
		Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = null;
		Popup_UniqueHeroSelect.instance.OnCallbackSelectHero(true);
	}
}

/// <summary>
/// After a success, drops the death or material pick when its group is among the owned death-knight
/// groups. If either was dropped, the controller data is cleared and loaded again; otherwise it is
/// kept.
/// </summary>
void ClearMaterialHeroList()
{
	bool bClear = false;

	if (mMaterialHeroInfo != null)
	{
		ResCreature resMatInfo = Singleton<ResourceManager>.instance.GetResCreature(mMaterialHeroInfo.heroIndex);
		if (mDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(resMatInfo.GroupID))
		{
			mMaterialHeroInfo = null;
			bClear = true;
		}
	}
	
	if (mDeathHeroInfo != null)
	{
		ResCreature resDeathInfo = Singleton<ResourceManager>.instance.GetResCreature(mDeathHeroInfo.heroIndex);
		if (mDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(resDeathInfo.GroupID))
		{
			mDeathHeroInfo = null;
			bClear = true;
		}
	}
	
	if (bClear)
	{
		mDeathKnightCtrl.ClearData();
		mDeathKnightCtrl.InitData();
	}
}

#endregion
#region Evolution

/// <summary>
/// Candidates are the heroes in the selected group that CanEvolution accepts. Exactly one non-held
/// candidate is taken directly; any other count, zero included, opens the selection popup. If the
/// group has no entry, nothing happens.
/// </summary>
void BeginEvolution_TargetHero()
{
	List<HeroInfo>	pickList = new List<HeroInfo>();
	List<HeroInfo>	heroList = null;

	// Read by CheckSelectHeroCondtion in the target popup, so picking a target above grade 6 asks
	// for confirmation. GetMaterialHeroInfo overwrites it in the next step.
	iMaterialHero_Grade = 6;

	if (mDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(iGroupIndex))
	{
		heroList = mDeathKnightCtrl.dicOwnDeathKnight_GroupID[iGroupIndex];

		for (int i = 0; i < heroList.Count; i++)
		{
			if (mDeathKnightCtrl.CanEvolution( heroList[i] ))
			{
				pickList.Add( heroList[i] );
			}
		}

		if (pickList.Count == 1 && !(pickList[0].IsHoldHero))
		{
			SelectEvolution_TargetHero(pickList[0]);
			BeginEvolution_SelectDeathHero();
		}
		else
		{
			Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = CheckSelectHeroCondtion;
			Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = SelectEvolution_TargetHero;
			Popup_UniqueHeroSelect.instance.OnCheckUsableHero = CheckTargetHero;
			Popup_UniqueHeroSelect.instance.OpenUI(pickList, null, true, CallbackEvolutionSelectTargetHero);
		}
	}
}

void CallbackEvolutionSelectTargetHero(bool bResult)
{
	if (bResult)
	{
		BeginEvolution_SelectDeathHero();
	}
}

void SelectEvolution_TargetHero(HeroInfo hInfo)
{
	mTargetHeroInfo = hInfo;
}

/// <summary>
/// Clears earlier picks and the try count, then reads the first requirement from the evolution
/// price panel and scans all account heroes with CheckDeathHero. With no requirement the death pick
/// stays null and the chain moves straight to the material step.
/// </summary>
void BeginEvolution_SelectDeathHero()
{
	mDeathHeroInfo = null;
	mMaterialHeroInfo = null;
	iCheckMaterialHero_TryCount = 0;

	uiEvolutionPrice.GetMaterialHeroInfo( ref iCheckMaterialHero_TryCount ,out iMaterialHero_GroupIndex, out iMaterialHero_Grade, out iMaterialHero_Level );
	
	if (iMaterialHero_GroupIndex > 0)
	{
		List<HeroInfo>	heroList = new List<HeroInfo>();

		var heroDicEnum = Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().GetEnumerator();
		while (heroDicEnum.MoveNext())
		{
			if (CheckDeathHero(heroDicEnum.Current.Value))
			{
				heroList.Add(heroDicEnum.Current.Value);
			}
		}

		// As in every step, one non-held candidate is picked without a popup.
		if (heroList.Count == 1 && !(heroList[0].IsHoldHero))
		{
			EndEvolution_SelectDeathHero(heroList[0]);
			BeginEvolution_SelectMaterialHero();
		}
		else
		{
			Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = CheckSelectHeroCondtion;
			Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = EndEvolution_SelectDeathHero;
			Popup_UniqueHeroSelect.instance.OnCheckUsableHero = CheckDeathHero;
			Popup_UniqueHeroSelect.instance.OpenUI(heroList, null, true, CallbackEvolutionSelectDeathHero);
		}
	}
	else
	{
		EndEvolution_SelectDeathHero(null);
		BeginEvolution_SelectMaterialHero();
	}
}

void EndEvolution_SelectDeathHero(HeroInfo hInfo)
{
	mDeathHeroInfo = hInfo;
}

/// <summary>
/// Cancelling clears the death pick and ends the chain.
/// </summary>
void CallbackEvolutionSelectDeathHero(bool bResult)
{
	if (bResult)
	{
		BeginEvolution_SelectMaterialHero();
	}
	else
	{
		mDeathHeroInfo = null;
	}
}

/// <summary>
/// Reads the next requirement with the shared try count, overwriting the group and grade used by
/// the death step, and matches candidates by UpgradeID.
/// </summary>
void BeginEvolution_SelectMaterialHero()
{
	uiEvolutionPrice.GetMaterialHeroInfo( ref iCheckMaterialHero_TryCount, out iMaterialHero_GroupIndex, out iMaterialHero_Grade, out iMaterialHero_Level);
	
	if (iMaterialHero_GroupIndex > 0)
	{
		List<HeroInfo>	heroList = new List<HeroInfo>();

		var heroDicEnum = Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().GetEnumerator();
		while (heroDicEnum.MoveNext())
		{
			if (CheckMaterialHero(heroDicEnum.Current.Value))
			{
				heroList.Add(heroDicEnum.Current.Value);
			}
		}

		if (heroList.Count == 1 && !(heroList[0].IsHoldHero))
		{
			EndEvolution_SelectMaterialHero(heroList[0]);
		}
		else
		{
			Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = CheckSelectHeroCondtion;
			Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = EndEvolution_SelectMaterialHero;
			Popup_UniqueHeroSelect.instance.OnCheckUsableHero = CheckMaterialHero;
			Popup_UniqueHeroSelect.instance.OpenUI(heroList, null, true, CallbackEvolutionSelectMaterialHero);
		}
	}
	else
	{
		EndEvolution_SelectMaterialHero(null);
	}
}

/// <summary>
/// Each evolution path ends here and asks for confirmation before anything is sent.
/// </summary>
void EndEvolution_SelectMaterialHero(HeroInfo hInfo)
{
	mMaterialHeroInfo = hInfo;

	Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackDoEvolution, null, Localization.Get(LocKeys.DK_EvolutionConfirm));
}

/// <summary>
/// Cancelling clears the material pick; no confirmation is shown.
/// </summary>
void CallbackEvolutionSelectMaterialHero(bool bResult)
{
	if (!bResult)
	{
		mMaterialHeroInfo = null;
	}
}

void CallbackDoEvolution(bool bResult)
{
	if (bResult)
	{
		DoEvolution();
	}
}

/// <summary>
/// Outside the tutorial, sends the target, death and material uids, with 0 for a missing pick;
/// NetEvolution gets the result. In the tutorial the hero is upgraded locally to level 1 with its
/// group's death-knight index, and NetEvolution is called directly with success.
/// </summary>
void DoEvolution()
{
	iOldHeroIndex = mTargetHeroInfo.heroIndex;
	if (!TutorialManager.isTutorial)
	{
		NetWork_Contract_DeathKnight packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_CONTRACT_DEATHKNIGHT,
			NetEvolution) as NetWork_Contract_DeathKnight;

		long uidDK = 0;
		long uidMT = 0;

		if (mDeathHeroInfo != null)
			uidDK = mDeathHeroInfo.uid;

		if (mMaterialHeroInfo != null)
			uidMT = mMaterialHeroInfo.uid;

		packet.Send(mTargetHeroInfo.uid, uidDK, uidMT);
	}
	else
	{
		ResCreature resOwnInfo = Singleton<ResourceManager>.instance.GetResCreature (mTargetHeroInfo.heroIndex);
		ResCreature resUpgradeInfo = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo (resOwnInfo.GroupID);

		mTargetHeroInfo.DeathKnightLevel = 1;
		mTargetHeroInfo.heroIndex = resUpgradeInfo.Index;

		NetEvolution(ErrorCode.SUCCESS);
	}
}

/// <summary>
/// On success, refreshes the data, reopens the last panel and the hero list, then plays the
/// evolution effect from the old index to the new hero. Any other code does nothing here.
/// </summary>
void NetEvolution(ErrorCode Code)
{
	if (Code == ErrorCode.SUCCESS)
	{
		ClearMaterialHeroList();
		mDeathKnightCtrl.UpdateDeathKnightHeroItems();

		DoOpenLastSelectedUI();
		uiOwnHeroList.Refresh();

		FX_DKEvolution.OpenUI(mTargetHeroInfo, iOldHeroIndex, CallbackDeactiveMainUI, CallbackDeathKnightEvolutionCompleted);
	}
}

/// <summary>
/// Called by the evolution effect; centres the background and hides the smoke while it plays.
/// </summary>
void CallbackDeactiveMainUI(bool bActive)
{
	SpHeroConstellationIconBG.cachedTransform.localPosition = vHeroConstellationIconBG_Evolution;
	if (FX_DKSmoke != null && FX_DKSmoke.activeSelf)
		FX_DKSmoke.SetActive(false);
}

/// <summary>
/// Restores the background position and smoke, resets the backdrop, shows the evolved hero's model
/// and refreshes the goods display.
/// </summary>
void CallbackDeathKnightEvolutionCompleted()
{
	SpHeroConstellationIconBG.cachedTransform.localPosition = vHeroConstellationIconBG_Normal;
	if (FX_DKSmoke != null && !FX_DKSmoke.activeSelf)
		FX_DKSmoke.SetActive(true);

	ResetModel();
	UpdateModel(mTargetHeroInfo.heroIndex);
	GoodsInfo.UpdateGoodsValue();

}
#endregion

#region Enchant
/// <summary>
/// Same flow as the evolution death step, but requirements come from the enchant price panel.
/// </summary>
void BeginEnchant_SelectDeathHero()
{
	mDeathHeroInfo = null;
	mMaterialHeroInfo = null;
	iCheckMaterialHero_TryCount = 0;

	uiEnchantPrice.GetMaterialHeroInfo( ref iCheckMaterialHero_TryCount ,out iMaterialHero_GroupIndex, out iMaterialHero_Grade, out iMaterialHero_Level );
	
	if (iMaterialHero_GroupIndex > 0)
	{
		List<HeroInfo>	heroList = new List<HeroInfo>();

		var heroDicEnum = Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().GetEnumerator();
		while (heroDicEnum.MoveNext())
		{
			if (CheckDeathHero(heroDicEnum.Current.Value))
			{
				heroList.Add(heroDicEnum.Current.Value);
			}
		}

		if (heroList.Count == 1 && !(heroList[0].IsHoldHero))
		{
			EndEnchant_SelectDeathHero(heroList[0]);
			BeginEnchant_SelectMaterialHero();
		}
		else
		{
			Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = CheckSelectHeroCondtion;
			Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = EndEnchant_SelectDeathHero;
			Popup_UniqueHeroSelect.instance.OnCheckUsableHero = CheckDeathHero;
			Popup_UniqueHeroSelect.instance.OpenUI(heroList, null, true, CallbackEnchantSelectDeathHero);
		}
	}
	else
	{
		EndEnchant_SelectDeathHero(null);
		BeginEnchant_SelectMaterialHero();
	}
}

void CallbackEnchantSelectDeathHero(bool bResult)
{
	if (bResult)
	{
		BeginEnchant_SelectMaterialHero();
	}
	else
	{
		mDeathHeroInfo = null;
	}
}

void EndEnchant_SelectDeathHero(HeroInfo hInfo)
{
	mDeathHeroInfo = hInfo;
}

/// <summary>
/// Unlike the evolution material step, it iterates Values with foreach and opens the popup with no
/// close callback.
/// </summary>
void BeginEnchant_SelectMaterialHero()
{
	uiEnchantPrice.GetMaterialHeroInfo( ref iCheckMaterialHero_TryCount, out iMaterialHero_GroupIndex, out iMaterialHero_Grade, out iMaterialHero_Level);
	
	if (iMaterialHero_GroupIndex > 0)
	{
		List<HeroInfo>	heroList = new List<HeroInfo>();

		foreach( HeroInfo hInfo in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().Values )
		{
			if (CheckMaterialHero(hInfo))
			{
				heroList.Add(hInfo);
			}
		}
		
		if (heroList.Count == 1 && !(heroList[0].IsHoldHero))
		{
			EndEnchant_SelectMaterialHero(heroList[0]);
		}
		else
		{
			Popup_UniqueHeroSelect.instance.OnCheckSelectCondition = CheckSelectHeroCondtion;
			Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = EndEnchant_SelectMaterialHero;
			Popup_UniqueHeroSelect.instance.OnCheckUsableHero = CheckMaterialHero;
			Popup_UniqueHeroSelect.instance.OpenUI(heroList, null, true);
		}
	}
	else
	{
		EndEnchant_SelectMaterialHero(null);
	}
}

void EndEnchant_SelectMaterialHero(HeroInfo hInfo)
{
	mMaterialHeroInfo = hInfo;

	Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackDoEnchant, null, Localization.Get(LocKeys.DK_EnchantConfirm));
}

void CallbackDoEnchant(bool bResult)
{
	if (bResult)
	{
		DoEnchant();
	}
}

/// <summary>
/// Has no tutorial branch; the packet is always sent, and NetEnchant receives the result.
/// </summary>
void DoEnchant()
{
	NetWork_Enchant_DeathKnight packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ENCHANT_DEATHKNIGHT,
			NetEnchant) as NetWork_Enchant_DeathKnight;

	long uidDK = 0;
	long uidMT = 0;

	if (mDeathHeroInfo != null)
		uidDK = mDeathHeroInfo.uid;
	
	if (mMaterialHeroInfo != null)
		uidMT = mMaterialHeroInfo.uid;
	
	packet.Send(mTargetHeroInfo.uid, uidDK, uidMT);
}

/// <summary>
/// Success clears the used picks and starts the enchant effect; other codes are ignored.
/// </summary>
void NetEnchant(ErrorCode Code)
{
	if (Code == ErrorCode.SUCCESS)
	{
		ClearMaterialHeroList();
		StartCoroutine(CorDelayFXEnchant());
	}
}

/// <summary>
/// Blocks every UIButton for two seconds while the sound and effect play, then unblocks them, hides
/// the effect, advances the control panel to the next enchant and refreshes the list and goods.
/// </summary>
IEnumerator CorDelayFXEnchant()
{
	UIButton.DisableAll = true;

	Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_deathknihgt_rankup, eSoundType.SoundsUI);

	if (!FX_DKEnchant.activeSelf)
		FX_DKEnchant.SetActive(true);

	yield return new WaitForSeconds(2.0f);

	UIButton.DisableAll = false;

	if (FX_DKEnchant.activeSelf)
		FX_DKEnchant.SetActive(false);

	uiDeathKnightControl.NextEnchant();
	uiOwnHeroList.Refresh();

	GoodsInfo.UpdateGoodsValue();
}

#endregion

/// <summary>
/// Shows the hero's death-knight model and forces the "LobbyIdle" animation.
/// </summary>
void UpdateModel(int InHeroIndex)
{
	Singleton_AssetUI<ModelViewController>.instance.AttachModel_DeathKnight(InHeroIndex);
	Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation("LobbyIdle");
}

/// <summary>
/// Closes and reapplies the death-knight backdrop without closing the model view.
/// </summary>
void ResetModel()
{
	Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
	Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.DeathKnight);
}

/// <summary>
/// Clears any previous model and sets the death-knight backdrop before the first selection.
/// </summary>
void OpenModel()
{
	Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
	Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.DeathKnight);
}

/// <summary>
/// Closes both the model view and the backdrop.
/// </summary>
void CloseModel()
{
	Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
	Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
}

}
