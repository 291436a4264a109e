/*
 * Lets the player pick one hero from a list the caller supplies, look at its equipment for each
 * equipment set, lock or unlock it, and confirm the choice through callbacks the caller assigns.
 * OpenUI sorts that list in place and opens the window, which builds six recycled hero icons for
 * the wrap content and binds them to hInfoList. OpenUI then selects a hero through
 * OnCallbackSelectHero(HeroInfo). That method refreshes the name, set buttons, equipment icons,
 * complete button and lock icon, and the equipment, unequip and lock callbacks all run it again.
 * The chosen set number lives in the static UIHeroMngMain.iSelectedEquipSlotNum rather than in
 * this class. Confirming passes an expand-slot prompt, then OnCheckBetterHero and
 * OnCheckSelectCondition, before OnSelectCompleteHero runs and the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popup_UniqueHeroSelect : SingletonUiInterface
{
	public delegate bool CheckBetterHeroCallback(HeroInfo hInfo);

	public delegate bool CheckUsableHeroCallback(HeroInfo hInfo);

	public delegate void SelectCompleteCallback(HeroInfo hInfo);

	private const int WrapItemMax = 6;

	protected static Popup_UniqueHeroSelect s_Instance;

	public UILabel LbHeroName;

	public UIScrollView ScrollView;

	public UIWrapContent WrapContent;

	public UIEquipments[] uiEquipmentList;

	public UIButton[] BtEquipSlotNumList;

	public UISprite[] SpEquipSlotNumSelectLineList;

	public UIButton BtSelectComplete;

	public UILabel LbSelectComplete;

	public UIButton BtLockIcon;

	private List<HeroInfo> hInfoList;

	private HeroInfo selectedHeroInfo;

	/// <summary>
	/// Pool of recycled icons for the wrap content; created on the first opening and kept for later
	/// ones.
	/// </summary>
	private List<UIHeroInfo> uiHeroIconList = new List<UIHeroInfo>(6);

	private EquipmentInfo selectedEquipmentInfo;

	[HideInInspector]
	public Popup_UniqueHeroSelect.SelectCompleteCallback OnSelectCompleteHero;

	/// <summary>
	/// Decides whether the complete button is enabled; if unset, every hero counts as unusable and
	/// the button stays disabled.
	/// </summary>
	[HideInInspector]
	public Popup_UniqueHeroSelect.CheckUsableHeroCallback OnCheckUsableHero;

	/// <summary>
	/// Asked once the expand-slot prompt is passed; when unset the choice goes through.
	/// </summary>
	[HideInInspector]
	public Popup_UniqueHeroSelect.CheckBetterHeroCallback OnCheckBetterHero;

	/// <summary>
	/// Last gate before OnSelectCompleteHero; when unset the choice goes through.
	/// </summary>
	[HideInInspector]
	public Popup_UniqueHeroSelect.CheckUsableHeroCallback OnCheckSelectCondition;

	/// <summary>
	/// Finds a copy in the scene or loads one by the type's name; only a loaded copy is initialized
	/// here.
	/// </summary>
	public static Popup_UniqueHeroSelect instance
	{
		get
		{
			if (Popup_UniqueHeroSelect.s_Instance == null)
			{
				Popup_UniqueHeroSelect.s_Instance = (UnityEngine.Object.FindObjectOfType(typeof(Popup_UniqueHeroSelect)) as Popup_UniqueHeroSelect);
			}
			if (Popup_UniqueHeroSelect.s_Instance == null)
			{
				GameObject original = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroCombine, typeof(Popup_UniqueHeroSelect).Name, ResourceManager.StringKeys.ext, false);
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
				Popup_UniqueHeroSelect.s_Instance = (gameObject.GetComponent(typeof(Popup_UniqueHeroSelect)) as Popup_UniqueHeroSelect);
				Popup_UniqueHeroSelect.s_Instance.Init();
			}
			return Popup_UniqueHeroSelect.s_Instance;
		}
	}

	public void OnDestroy()
	{
		Popup_UniqueHeroSelect.s_Instance = null;
	}

	/// <summary>
	/// The first instance to wake becomes the shared one; a later duplicate removes only its own
	/// component.
	/// </summary>
	protected virtual void Awake()
	{
		if (Popup_UniqueHeroSelect.s_Instance == null)
		{
			Popup_UniqueHeroSelect.s_Instance = base.cachedGameObject.GetComponent<Popup_UniqueHeroSelect>();
		}
		else if (Popup_UniqueHeroSelect.s_Instance != this)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// hInfoList must already be set, since ResetUIOwnHeroList reads its count. The icons are built
	/// and parented before the wrap callback is hooked and child positions are reset.
	/// </summary>
	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		this.InitUIOwnHeroList();
		this.WrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.OnInitializeUIOwnHeroList);
		this.ResetUIOwnHeroList(true);
	}

	public void OpenUI(List<HeroInfo> InHeroInfoList, HeroInfo InSelectedHeroInfo, bool isReverseSort = false, ResultDelegate result = null)
	{
		this.hInfoList = InHeroInfoList;
		// The caller's own list is sorted in place, so the caller sees the new order as well;
		// isReverseSort flips the comparer's order.
		this.hInfoList.Sort(new Comparison<HeroInfo>(HeroInfo.CompareHeroCombineFunc));
		if (isReverseSort)
		{
			this.hInfoList.Reverse();
		}
		this.OpenWindow(result);
		// This overload is the one that allows confirming a choice, so the complete button is
		// shown, before the selection so that its usability check runs.
		if (!this.BtSelectComplete.cachedGameObject.activeSelf)
		{
			this.BtSelectComplete.cachedGameObject.SetActive(true);
		}
		if (InSelectedHeroInfo == null)
		{
			// Index 0 is the first hero after sorting, so the list must hold at least one hero.
			this.OnCallbackSelectHero(InHeroInfoList[0]);
		}
		else
		{
			this.OnCallbackSelectHero(InSelectedHeroInfo);
		}
		this.ScrollView.ResetPosition();
	}

	public void OpenUI(List<HeroInfo> InHeroInfoList, bool isReverseSort = false, ResultDelegate result = null)
	{
		this.hInfoList = InHeroInfoList;
		this.hInfoList.Sort(new Comparison<HeroInfo>(HeroInfo.CompareHeroCombineFunc));
		if (isReverseSort)
		{
			this.hInfoList.Reverse();
		}
		this.OpenWindow(result);
		// View-only variant: the first hero after sorting is selected and the complete button is
		// then hidden.
		this.OnCallbackSelectHero(InHeroInfoList[0]);
		if (this.BtSelectComplete.cachedGameObject.activeSelf)
		{
			this.BtSelectComplete.cachedGameObject.SetActive(false);
		}
		this.ScrollView.ResetPosition();
	}

	public void OnClick_Close()
	{
		// Undoes the FakeUpdatePropery(true) call made when an equipment detail popup opens, and
		// closes that popup if it is still up.
		if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
		{
			MainLobbyController.mc.TopInfo.FakeUpdatePropery(false);
		}
		base.CloseWindow(false, false, false);
		if (Popup_EquipmentsSlotInfo.IsOpen)
		{
			Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
		}
	}

	private void InitUIOwnHeroList()
	{
		// Icons are built only on the first opening. Their names, heroInfo_000 to heroInfo_005,
		// let SortAlphabetically put the children back in creation order.
		if (this.uiHeroIconList.Count == 0)
		{
			// sharedSB is a shared builder, so it is emptied before use and again after each name
			// is read.
			Utility.Game.sharedSB.Length = 0;
			Transform wrapParent = this.WrapContent.transform;
			UnityEngine.Object prefab_UIHeroInfo = UIHeroInfo.GetPrefab_UIHeroInfo();
			for (int i = 0; i < 6; i++)
			{
				GameObject heroIconObject = UnityEngine.Object.Instantiate(prefab_UIHeroInfo) as GameObject;
				Utility.Game.sharedSB.AppendFormat("heroInfo_{0:D3}", i);
				heroIconObject.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				Transform iconTransform = heroIconObject.transform;
				iconTransform.parent = wrapParent;
				iconTransform.localPosition = Vector3.zero;
				iconTransform.localRotation = Quaternion.identity;
				iconTransform.localScale = Vector3.one;
				UIHeroInfo heroIcon = heroIconObject.GetComponent<UIHeroInfo>();
				// Clicking an icon enters the same selection path that OpenUI uses.
				heroIcon.OnSelectedHero += new UIHeroInfo.SelectCallback(this.OnCallbackSelectHero);
				this.uiHeroIconList.Add(heroIcon);
			}
		}
		this.WrapContent.SortAlphabetically();
	}

	private void OnInitializeUIOwnHeroList(GameObject go, int wrapIndex, int realIndex)
	{
		// realIndex is made non-negative, so -3 shows hInfoList[3]. wrapIndex indexes
		// uiHeroIconList directly, which relies on the child order set up in InitUIOwnHeroList.
		realIndex = Mathf.Abs(realIndex);
		if (this.hInfoList.Count > realIndex)
		{
			if (!this.uiHeroIconList[wrapIndex].cachedGameObject.activeSelf)
			{
				this.uiHeroIconList[wrapIndex].cachedGameObject.SetActive(true);
			}
			this.uiHeroIconList[wrapIndex].SetData(this.hInfoList[realIndex], false, false);
			// The highlight goes by reference equality with the selected hero.
			if (this.selectedHeroInfo == this.hInfoList[realIndex])
			{
				this.uiHeroIconList[wrapIndex].SetSelect(true);
			}
			else
			{
				this.uiHeroIconList[wrapIndex].SetSelect(false);
			}
		}
		else if (this.uiHeroIconList[wrapIndex].cachedGameObject.activeSelf)
		{
			this.uiHeroIconList[wrapIndex].cachedGameObject.SetActive(false);
		}
	}

	private void ResetUIOwnHeroList(bool bUpdateData)
	{
		// For 4 heroes, maxIndex is 3, icons 0 to 3 are shown and 4 and 5 are hidden; an empty
		// list gives -1.
		this.WrapContent.maxIndex = this.hInfoList.Count - 1;
		for (int i = 0; i < this.uiHeroIconList.Count; i++)
		{
			this.uiHeroIconList[i].cachedGameObject.SetActive(i < this.hInfoList.Count);
		}
		if (!this.WrapContent.cachedGameObject.activeSelf)
		{
			this.WrapContent.cachedGameObject.SetActive(true);
		}
		if (bUpdateData)
		{
			this.WrapContent.ResetChildPositions();
		}
	}

	private void OnCallbackSelectHero(HeroInfo hInfo)
	{
		// Switching hero clears the picked equipment and jumps to that hero's own set number;
		// picking the same hero again keeps the set currently shown.
		if (this.selectedHeroInfo != hInfo)
		{
			this.selectedHeroInfo = hInfo;
			this.selectedEquipmentInfo = null;
			UIHeroMngMain.iSelectedEquipSlotNum = this.selectedHeroInfo.SlotNum;
		}
		// Asks the wrap content to rebind its children, which moves the highlight to the new
		// selection.
		this.WrapContent.UpdateDatas();
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(this.selectedHeroInfo.heroIndex);
		if (resCreature != null)
		{
			this.LbHeroName.text = resCreature.Name;
		}
		if (Popup_EquipmentsSlotInfo.IsOpen)
		{
			Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
		}
		// The second set button is shown only for heroes with an expanded slot. The button
		// matching the hero's SlotNum gets the selected sprite: SlotNum 2 marks
		// BtEquipSlotNumList[1].
		this.BtEquipSlotNumList[1].cachedGameObject.SetActive(this.selectedHeroInfo.IsExpandSlot);
		for (int i = 0; i < this.BtEquipSlotNumList.Length; i++)
		{
			if (this.selectedHeroInfo.SlotNum == i + 1)
			{
				this.BtEquipSlotNumList[i].normalSprite = UIHeroMngMain.ItemSlotSelected;
			}
			else
			{
				this.BtEquipSlotNumList[i].normalSprite = UIHeroMngMain.ItemSlotUnSelected;
			}
		}
		// The 1-based set number picks its button, so it must lie between 1 and the button count.
		this.OnClickEquipSlotNum(this.BtEquipSlotNumList[UIHeroMngMain.iSelectedEquipSlotNum - 1]);
		if (this.BtSelectComplete.cachedGameObject.activeSelf)
		{
			// The label and enabled state follow OnCheckUsableHero for the hero passed in.
			if (this.OnCheckUsableHero != null && this.OnCheckUsableHero(hInfo))
			{
				this.LbSelectComplete.text = Localization.Get(LocKeys.HeroCombine_SelectHero);
				this.BtSelectComplete.isEnabled = true;
			}
			else
			{
				this.LbSelectComplete.text = Localization.Get(LocKeys.HeroCombine_NoGrowHero);
				this.BtSelectComplete.isEnabled = false;
			}
		}
		this.RefreshHeroLockIcon();
	}

	private void UpdateEquipmentInfo()
	{
		// The eight slots map to eITEMSLOT values 1 to 8 and to uiEquipmentList positions 0 to 7,
		// so that array needs at least eight entries; an empty slot hides its icon.
		int equipSlotCount = 8;
		for (int i = 0; i < equipSlotCount; i++)
		{
			EquipmentInfo equipmentInfo = this.selectedHeroInfo.GetEquipmentInfo((eITEMSLOT)(i + 1), UIHeroMngMain.iSelectedEquipSlotNum);
			if (equipmentInfo != null)
			{
				if (!this.uiEquipmentList[i].cachedGameObject.activeSelf)
				{
					this.uiEquipmentList[i].cachedGameObject.SetActive(true);
				}
				this.uiEquipmentList[i].SetData(equipmentInfo);
			}
			else if (this.uiEquipmentList[i].cachedGameObject.activeSelf)
			{
				this.uiEquipmentList[i].cachedGameObject.SetActive(false);
			}
		}
	}

	public void OnClickEquipmentSlot(UIEquipments InEquipSlot)
	{
		this.selectedEquipmentInfo = null;
		for (int i = 0; i < this.uiEquipmentList.Length; i++)
		{
			if (this.uiEquipmentList[i] == InEquipSlot)
			{
				// The icon's position gives the slot: position 2 is eITEMSLOT 3 in the current
				// set. An empty slot leaves selectedEquipmentInfo null and opens nothing.
				this.selectedEquipmentInfo = this.selectedHeroInfo.GetEquipmentInfo((eITEMSLOT)(i + 1), UIHeroMngMain.iSelectedEquipSlotNum);
				if (this.selectedEquipmentInfo != null)
				{
					if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
					{
						MainLobbyController.mc.TopInfo.FakeUpdatePropery(true);
					}
					Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OpenPopup(this.selectedEquipmentInfo, new IntDelegate(this.OnCallbackEquipmentInfo));
					if (Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.BtEnchant != null)
					{
						// Enchant and seal buttons are hidden on the detail popup while it is
						// opened from here.
						Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.BtEnchant.cachedGameObject.SetActive(false);
					}
					if (Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.BtSeal != null)
					{
						Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.BtSeal.cachedGameObject.SetActive(false);
					}
				}
				break;
			}
		}
	}

	public void OnClickEquipSlotNum(UIButton target)
	{
		for (int i = 0; i < this.BtEquipSlotNumList.Length; i++)
		{
			if (this.BtEquipSlotNumList[i] == target)
			{
				// Stores the set number as 1-based and redraws the equipment for it. A target not
				// in the list changes no set but hides every select line.
				UIHeroMngMain.iSelectedEquipSlotNum = i + 1;
				this.UpdateEquipmentInfo();
				if (!this.SpEquipSlotNumSelectLineList[i].cachedGameObject.activeSelf)
				{
					this.SpEquipSlotNumSelectLineList[i].cachedGameObject.SetActive(true);
				}
				if (Popup_EquipmentsSlotInfo.IsOpen)
				{
					Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
				}
			}
			else if (this.SpEquipSlotNumSelectLineList[i].cachedGameObject.activeSelf)
			{
				this.SpEquipSlotNumSelectLineList[i].cachedGameObject.SetActive(false);
			}
		}
	}

	private void OnCallbackEquipmentInfo(int iEventCode)
	{
		if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
		{
			MainLobbyController.mc.TopInfo.FakeUpdatePropery(false);
		}
		// UnEquip sends a request for the current hero, slot and set that finishes in
		// NetItemUnEquipCallback. Enchant and Hold only redraw, and any other code only restores
		// the top info bar.
		Popup_EquipmentsInfo.EPopupEquip iEvt = (Popup_EquipmentsInfo.EPopupEquip)iEventCode;
		switch (iEvt)
		{
		case Popup_EquipmentsInfo.EPopupEquip.UnEquip:
		{
			NetWork_HeroItemUnEquip netWork_HeroItemUnEquip = (NetWork_HeroItemUnEquip)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP, new NetworkDelegate(this.NetItemUnEquipCallback), 0f);
			netWork_HeroItemUnEquip.Send(this.selectedHeroInfo.uid, (int)this.selectedEquipmentInfo.slot, UIHeroMngMain.iSelectedEquipSlotNum);
			break;
		}
		case Popup_EquipmentsInfo.EPopupEquip.Enchant:
		case Popup_EquipmentsInfo.EPopupEquip.Hold:
			this.OnCallbackSelectHero(this.selectedHeroInfo);
			break;
		}
	}

	private void NetItemUnEquipCallback(ErrorCode Code)
	{
		// Only success redraws; on failure the view is left unchanged.
		if (Code == ErrorCode.ERROR_SUCCESS)
		{
			this.OnCallbackSelectHero(this.selectedHeroInfo);
			if (Popup_EquipmentsSlotInfo.IsOpen)
			{
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
			}
		}
	}

	public void OnClickSelectComplete()
	{
		// Heroes with an expanded slot need a yes from a message box first; others go on as if
		// confirmed.
		if (this.selectedHeroInfo.IsExpandSlot)
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, new ResultDelegate(this.OnCallbackCheckExpandSlot), null, Localization.Get(LocKeys.HeroCombine_HeroHasExpandItemSlot), null, null, false);
		}
		else
		{
			this.OnCallbackCheckExpandSlot(true);
		}
	}

	public void OnClickHeroLock()
	{
		if (this.selectedHeroInfo == null)
		{
			return;
		}
		// The account's shared hero and any hero in the arena defence party are blocked with a
		// tooltip, whatever their lock state.
		if (Singleton<AccountInfo>.instance.account.SharedHeroUID == this.selectedHeroInfo.uid)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.Msg_HeroNotUnlock), 0, 4f);
			return;
		}
		if (Singleton<AccountInfo>.instance.Arena.IsHeroInDefParty(this.selectedHeroInfo.uid))
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Hero_UnHold_Not_def_party), 0, 4f);
			return;
		}
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(this.selectedHeroInfo.heroIndex);
		// The prompt is worded for locking or unlocking from the hero's current state.
		Utility.Game.sharedSB.AppendFormat((!this.selectedHeroInfo.IsHoldHero) ? Localization.Get(LocKeys.Msg_HeroLock) : Localization.Get(LocKeys.Msg_HeroUnlock), Utility.Game.GetHeroNameColor(resCreature.Name, this.selectedHeroInfo.awakening));
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, new ResultDelegate(this.Callback_HeroLock), Localization.Get(LocKeys.HeroLock), Utility.Game.sharedSB.ToString(), null, null, false);
		Utility.Game.sharedSB.Length = 0;
	}

	private void Callback_HeroLock(bool bResult)
	{
		if (bResult)
		{
			NetWork_HeroHold netWork_HeroHold = (NetWork_HeroHold)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HEROHODL, new NetworkDelegate(this.NetHoldCallback), 0f);
			// Sends 1 to lock a hero that is not held and 0 to unlock a held one.
			netWork_HeroHold.Send(this.selectedHeroInfo.uid, (!this.selectedHeroInfo.IsHoldHero) ? 1 : 0);
		}
	}

	private void NetHoldCallback(ErrorCode Code)
	{
		if (Code == ErrorCode.ERROR_SUCCESS)
		{
			ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(this.selectedHeroInfo.heroIndex);
			// The message is chosen from IsHoldHero as it stands when the response arrives; the
			// redraw that follows updates the lock icon.
			Utility.Game.sharedSB.AppendFormat(this.selectedHeroInfo.IsHoldHero ? Localization.Get(LocKeys.Msg_HeroLockOk) : Localization.Get(LocKeys.Msg_HeroUnlockOk), Utility.Game.GetHeroNameColor(resCreature.Name, this.selectedHeroInfo.awakening));
			Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 1.3f, false);
			Utility.Game.sharedSB.Length = 0;
			this.OnCallbackSelectHero(this.selectedHeroInfo);
		}
	}

	private void RefreshHeroLockIcon()
	{
		string normalSprite = (!this.selectedHeroInfo.IsHoldHero) ? UIHeroMngMain.HeroHoldOff : UIHeroMngMain.HeroHoldOn;
		this.BtLockIcon.normalSprite = normalSprite;
	}

	public void OnCallbackCheckExpandSlot(bool bResult)
	{
		// Also serves as the message box callback, so a declined prompt stops here.
		if (bResult && (this.OnCheckBetterHero == null || this.OnCheckBetterHero(this.selectedHeroInfo)))
		{
			this.OnCallbackSelectHero(true);
		}
	}

	/// <summary>
	/// Unlike the HeroInfo overload, this one confirms: it hands the selected hero to
	/// OnSelectCompleteHero and closes with true.
	/// </summary>
	public void OnCallbackSelectHero(bool bResult)
	{
		if (bResult && (this.OnCheckSelectCondition == null || this.OnCheckSelectCondition(this.selectedHeroInfo)))
		{
			if (this.OnSelectCompleteHero != null)
			{
				this.OnSelectCompleteHero(this.selectedHeroInfo);
			}
			// The window is let go at this close, so the next step's pick, opened from the close's
			// callback, gets a fresh window rather than this one.
			Popup_UniqueHeroSelect.s_Instance = null;
			base.CloseWindow(true, false, false);
			if (Popup_EquipmentsSlotInfo.IsOpen)
			{
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
			}
		}
	}
}
