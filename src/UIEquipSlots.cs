/*
 * Manages the views of a hero's eight equipment slots for the preset held in
 * UIHeroMngMain.iSelectedEquipSlotNum. Choosing a slot opens the slot-info popup. The popup's
 * result comes back to ResultEquipPopup, which sends a network request or refreshes these slots
 * and the uiEquipList screen. After slot changes, UpdateSetState recomputes the active set
 * options, the set button and each slot's sticker. Slot enum values 1 to 8 map to array indices 0
 * to 7.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIEquipSlots : MonoBehaviour
{
    private GameObject mGo;
	
	private HeroInfo SelectedHero;
	private EquipmentInfo SelectedItem;
	public UIEquipments[] EquipSlots;
	public UIEquipSlotSetSticker[] SetStickers;
	public UIButton BtShowSet;
	public GameObject GoSetApply;
	public UIHeroMngState_Equip uiEquipList;

	public GameObject FocusSlotLine;

    public UIButton BtEquipSlotNum1;
    public UIButton BtEquipSlotNum2;
    public UIButton BtEquipSlotPlus;
    public UIButton BtEquipSlotApply;
    public UIButton BtUnEquipAll;



    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }
	
    void Awake()
    {
        // Clicks on any slot view route to OnSelectedItem.
        for( int i=0; i<EquipSlots.Length; ++i )
            EquipSlots[i].eventDele = OnSelectedItem;
    }
	
	public void OpenUI(HeroInfo hInfo)
	{
		this.SelectedHero = hInfo;

  	 	ResetSlot();
 		// Passing NONE hides the focus line and opens no popup.
 		OnSelectedItem_EquipBag(eITEMSLOT.NONE);

        // Unequip-all is hidden when visiting or when that content is locked; nothing in this
        // class shows it again.
        if( UIHeroMngMain.IsVisit || 
            Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ALL_UNDRESS) )
            BtUnEquipAll.gameObject.SetActive(false);

		cachedGameObject.SetActive(true) ;
	}
	
	public void CloseUI()
	{
		SelectedHero = null ;
 		SelectedItem = null ;


		for(int i=0; i<EquipSlots.Length; ++i)
		{
			EquipSlots[i].SetColor(Color.white) ;
			EquipSlots[i].SetData(null) ;
		}
 		cachedGameObject.SetActive(false);
	}

	public void OnSelectedItem_EquipBag(eITEMSLOT slot)
	{

        FocusSlotLine.SetActive( slot != eITEMSLOT.NONE );
        if( FocusSlotLine.activeSelf )
        {
            // Converts the slot enum to a 0-based index, then moves the focus line under that
            // slot's parent at zero offset.
            int indx = (int)slot - 1;
            Transform t = FocusSlotLine.transform;
            t.parent = EquipSlots[ indx ].transform.parent;
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;
        }

		if(slot != eITEMSLOT.NONE && SelectedHero != null)
		{
			EquipmentInfo eInfo = SelectedHero.GetEquipmentInfo(slot, UIHeroMngMain.iSelectedEquipSlotNum) ;
			if(eInfo != null)
			{
				OnSelectedItem(eInfo) ;
			}else
			{
				// An empty slot closes any open slot-info popup, which would otherwise still show
				// a different item.
				if(Popup_EquipmentsSlotInfo.IsOpen)
					Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
			}
		}
	}


 	public void UnEquipAll()
    {
		bool bExist = false;
		// Scans slots 1 to 8 for any unsealed item. If every item is sealed or no item exists,
		// only an error message is shown.
		for(int i=1; i<9; ++i)
		{
			EquipmentInfo equip = SelectedHero.GetEquipmentInfo( (eITEMSLOT)i, UIHeroMngMain.iSelectedEquipSlotNum) ;
			if( equip != null && !equip.isSeal )
			{
			    bExist = true;
				break;
			}
		}
		
		if(!bExist)
		{
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, 
				null, NetWork_Base.GetNetErrorMessage( ErrorCode.ERROR_Not_Exist_UnEquip_Item ));
		}
		else
		{
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, Callback_MessageBoxUnequipAll,
				null, Localization.Get("WantUnequipAll"));
		}
	}
	void Callback_MessageBoxUnequipAll(bool b)
	{
		if(b)
		{
			NetWork_Hero_Item_UnEquip_All packet = (NetWork_Hero_Item_UnEquip_All)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP_ALL, Callback_NetItemUnEquipAll);
            packet.Send(SelectedHero.uid, UIHeroMngMain.iSelectedEquipSlotNum);
		}
	}
	void Callback_NetItemUnEquipAll(ErrorCode Code)
	{
		if(Code == ErrorCode.SUCCESS)
		{
			ResetSlot() ;
			uiEquipList.RefreshEquipUI() ;
            uiEquipList.UpdateItemSetOption();

			// The popup is closed only if its item is no longer equipped after the request.
			if(Popup_EquipmentsSlotInfo.IsOpen
               && !Singleton_AssetUI< Popup_EquipmentsSlotInfo >.instance.SelectedItem.isEquip )
                Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
		}
	}
	
	void OnSelectedItem(EquipmentInfo eInfo)
	{
		// Choosing the already selected item does nothing, so the popup is not reopened.
		if(SelectedItem == eInfo)	return;
		SelectedItem = eInfo ;
		UpdateSelectSlotColor() ;

        Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OpenPopup(SelectedItem, ResultEquipPopup);
	}
	
	
	void UpdateSelectSlotColor()
	{
		for(int i=0; i<EquipSlots.Length; ++i)
			EquipSlots[i].SetColor(EquipSlots[i].eInfo != null && EquipSlots[i].eInfo == SelectedItem ? Color.grey : Color.white) ;
	}
 	
	void ResultEquipPopup(int i)
	{
        switch ((Popup_EquipmentsInfo.EPopupEquip)i)
		{
		case Popup_EquipmentsInfo.EPopupEquip.UnEquip:			
			NetWork_HeroItemUnEquip packet = (NetWork_HeroItemUnEquip)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_ITEM_UNEQUIP, NetItemUnEquipCallback);
			packet.Send(SelectedHero.uid, (int)SelectedItem.slot, UIHeroMngMain.iSelectedEquipSlotNum);
			break ; 		
		case Popup_EquipmentsInfo.EPopupEquip.Sell:
            uiEquipList.ResetEquipUI(false);
			ResetSlot() ;
			break ;
		case Popup_EquipmentsInfo.EPopupEquip.Enchant:
			uiEquipList.RefreshEquipUI() ;
			ResetSlot() ;
			break ;		
		case Popup_EquipmentsInfo.EPopupEquip.Hold:
            if( Popup_EquipmentsInfo.IsOpen )
    			Singleton_AssetUI<Popup_EquipmentsInfo>.instance.RefreshHoldState() ;
			if(Popup_EquipmentsSlotInfo.IsOpen)
                Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.RefreshHoldState();

            uiEquipList.ResetEquipUI( true );
	
			ResetSlot() ;
			break ;

		case Popup_EquipmentsInfo.EPopupEquip.Seal:
			if(Popup_EquipmentsSlotInfo.IsOpen)
			{
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.ResetEquipmentInfo () ;
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.RefreshSealState();
			}
			ResetSlot() ;
			break ;
		case Popup_EquipmentsInfo.EPopupEquip.Closed:
			// Clearing the selection lets the next click on the same item open the popup again.
			SelectedItem = null ;
			UpdateSelectSlotColor() ;		
			break ;
		}
	}

	void NetItemUnEquipCallback(ErrorCode Code)
	{
		if(Code == ErrorCode.SUCCESS)
		{
			// RemoveSlot returns false for an already empty slot. In that case the list is not
			// refreshed, but the popup is still closed.
			if(RemoveSlot(SelectedItem.slot))
			{
				uiEquipList.ChangedEquipSlot(SelectedItem);
				uiEquipList.RefreshEquipUI();
			}
			if(Popup_EquipmentsSlotInfo.IsOpen)
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.OnClickClose();
			
		}
    }

	public bool CheckEmptySlot(eITEMSLOT slot)
	{
		int index = (int)slot - 1;

		// Indices past the end of the slot array report false.
		if(EquipSlots.Length <= index)	return false;
		return EquipSlots[index].IsEmpty();
	}
	public bool CheckSealItemEquiped(eITEMSLOT slot)
	{
		int index = (int)slot - 1;
		if(EquipSlots.Length <= index)	return false;
		return EquipSlots[index].IsSeal();
 	}
	
	public bool AddSlot(EquipmentInfo eInfo)
	{
		// Makes the slot visible, fills it, refreshes set stickers and returns true.
		int index = (int)eInfo.slot - 1 ;

		if(!EquipSlots[index].cachedGameObject.activeSelf)
			EquipSlots[index].cachedGameObject.SetActive(true);

		EquipSlots[index].SetData(eInfo);
		UpdateSetState();
		return true;
	}

    bool RemoveSlot(eITEMSLOT slot)
	{
		int index = (int)slot - 1 ;
		
        if( CheckEmptySlot(slot) )
            return false;

        EquipSlots[index].SetData( null );
		if(EquipSlots[index].cachedGameObject.activeSelf)
			EquipSlots[index].cachedGameObject.SetActive(false);

        UpdateSetState();
		return true;
	}
	
	public void ResetSlot( int ActiveEquipSlotNum = -1)
	{
        for( int i=1; i<9; ++i )
        {
            eITEMSLOT eSlot = (eITEMSLOT)i ;
            EquipmentInfo eInfo = null;
            // The default of -1 reads the selected preset, and a non-negative value reads that
            // preset instead. UpdateSetState afterwards still reads the selected preset.
            if(ActiveEquipSlotNum <= -1)
                eInfo = SelectedHero.GetEquipmentInfo( eSlot, UIHeroMngMain.iSelectedEquipSlotNum );
            else
                eInfo = SelectedHero.GetEquipmentInfo( eSlot, ActiveEquipSlotNum );

			EquipSlots[i-1].cachedGameObject.SetActive( eInfo != null );
			EquipSlots[i-1].SetData( eInfo );
        }

		UpdateSetState() ;
	}

	void UpdateSetState()
	{
		// During the tutorial, dummy set options replace the hero's real ones.
		List< ResSetOption > setApplyOption = TutorialManager.isTutorial ? Singleton<TutorialManager>.instance.GetDummySetOption() : SelectedHero.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, false);

		bool bCanShowSetInfo = setApplyOption.Count > 0;
		BtShowSet.isEnabled = bCanShowSetInfo ;
		GoSetApply.SetActive(bCanShowSetInfo) ;

		// An already open set popup is refreshed with the new state.
		if(Popup_SetItemApplying.IsOpen)
		{
            ShowSetValue();
		}
		
 		for(int i=1; i<9; ++i)
		{
			// Each sticker is reset first, so a slot matching no active set shows none.
			SetStickers[i-1].SetStickerKind(UIEquipSlotSetSticker.eSetSticker.None) ;
			
			eITEMSLOT eSlot = (eITEMSLOT)i ;
			EquipmentInfo eInfo = SelectedHero.GetEquipmentInfo( eSlot, UIHeroMngMain.iSelectedEquipSlotNum );
			if(eInfo == null) continue ;

			for(int j=0; j<setApplyOption.Count; ++j)
			{
				if(eInfo.setNumber != setApplyOption[j].Index)   continue ;

				// The sticker color follows the set's position in the list. Example: a match at j
				// = 1 gives kind 2, Purple.
				SetStickers[i-1].SetStickerKind((UIEquipSlotSetSticker.eSetSticker)(j+1)) ;
				break ;
			}
		}
	}

	public void ShowSetValue()
	{
		Popup_SetItemApplying.instance.OpenUI(SelectedHero);
	}
}
