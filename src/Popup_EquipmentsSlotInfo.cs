/*
 * Info popup for an equipped item, offering unequip, enchant, hold and seal actions; the button
 * group is hidden when UIHeroMngMain.IsVisit is true. Like Popup_EquipmentsInfo, it reports
 * EPopupEquip codes through eventCallback and reports Closed on every close. When no callback is
 * set, it refreshes its own hold and seal state instead. The seal buttons depend on a content
 * unlock, the item's seal flag and the account's unseal count, and sealing an item plays an effect
 * and a sound.
 */
using UnityEngine;

public class Popup_EquipmentsSlotInfo : Singleton_AssetUI<Popup_EquipmentsSlotInfo>
{
    // 외부 접근
    public static bool              IsOpen = false;
    
    [HideInInspector]
    public IntDelegate      eventCallback = null;

    // 해당 아이템
    [HideInInspector]
    public EquipmentInfo    SelectedItem; 


    // EquipInfo
    public UILabel          LbItemName;             // 아이템 이름
    public UILabel          LbEnchant;              // 인챈트
    public UILabel          LbMainOption;           // 메인 옵션
    public UILabel          LbSetName;              // 세트명

    public UILabel          LbItemStatus;           // 장착 상태
    public UIButton         BtHold = null;          // 잠금 버튼

    public UIButton         BtEnchant;              // 강화버튼
    public UIButton         BtUnequip;              // 장착 해제 버튼

    public UIButton         BtSeal;                 // 무기만 봉인/해제
    public UILabel          LbBtnSeal;              // 버튼 상태에 따른 봉인/해제

    public UIEquipments     item;                   // 장비 이미지 세팅
    public UIEquipBonusOptions uiBonusOption;       // 보너스 옵션

    public GameObject       Buttons;                // 그룹

    public GlobalBuffMark   Buff_UnEquip;           // 장착 해제 공헌도

    public GameObject       GoRedDot;


    [SerializeField]
    GameObject              FXSeal;                   // 봉인 이펙트

    // 장비 정보 호출( 열기 )    

    // 장비 정보 보기
    // EquipmentInfo eInfo : 장비 정보
    // InCallback : 장착 해제, 보석 합성에서 호출하는 콜백
    public void OpenPopup(EquipmentInfo eInfo, IntDelegate InCallback = null )
    {
        SelectedItem = eInfo;

        eventCallback = InCallback;

        // The window opens before IsOpen is set and before the labels are filled.
        OpenWindow();

        IsOpen = true;

        // Passes null for the image view; RefreshHoldState sets the image later through
        // item.SetData.
        UIEquipmentInfoSetter.Set(eInfo, LbEnchant, LbItemName, LbMainOption, uiBonusOption, LbSetName, null, true);

        // Resets the unequip buff mark to an original value of 0 for the Itemclear_Dec class.
        Buff_UnEquip.SetOriginalValue(ResGlobalBuff.eClass.Itemclear_Dec, 0f);

        Buttons.SetActive(!UIHeroMngMain.IsVisit);
        
        RefreshHoldState();

        GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());

        RefreshSealState();

        // The seal effect is switched off on open, so it shows only after a seal in
        // CallbackSealEquipment.
        if(FXSeal.activeSelf) FXSeal.SetActive(false);
    }
    
    // 장비 정보만 리셋
    public void ResetEquipmentInfo()
    {
        if( SelectedItem == null )
            return;
        
        // Unlike OpenPopup, this passes the image view, and the red dot is then re-read from that
        // view's eInfo.
        UIEquipmentInfoSetter.Set(SelectedItem, LbEnchant, LbItemName, LbMainOption, uiBonusOption, null, item, true);
        RefreshRedDot();
    }

    // 동작
    // 장착 해제
    public void OnClickUnEquip()
    {
        if( eventCallback != null )
        {
            eventCallback((int)Popup_EquipmentsInfo.EPopupEquip.UnEquip);
        }
    }

    // 강화 클릭
    public void OnClickEnchant()
    {
        Popup_EquipmentsEnchant.instance.OpenPopup( SelectedItem, eventCallback, RefreshRedDot );
    }

    void RefreshRedDot()
    {
        GoRedDot.SetActive(item.eInfo.IsCanEnchantBetterSpell());
    }

    // 잠금 클릭
    public void OnClickHold()
    {
        // The second argument to the hold confirmation is false only while the hero-combine UI is
        // the current UI.
        if(MainLobbyController.GetCurrentUI() == eUI.UI_HERO_COMBINE)
        {
            Singleton_AssetUI<Popup_HoldEquipment>.instance.OpenPopup(SelectedItem, false, CallbackHoldEquipment);
        }
        else
        {
            Singleton_AssetUI<Popup_HoldEquipment>.instance.OpenPopup(SelectedItem, true, CallbackHoldEquipment);
        }
    }

    void CallbackHoldEquipment( bool bResult )
    {
        if ( bResult )
        {
            // With a callback the owner handles Hold; without one the popup refreshes its own hold
            // icon.
            if( eventCallback != null )
            {
                eventCallback((int)Popup_EquipmentsInfo.EPopupEquip.Hold);
            }
            // fellow list
            else
            {
                RefreshHoldState();
            }
        }
    }

    // 이 함수 조심 할 것!!
    public void RefreshHoldState()
    {
        // Unlike Popup_EquipmentsInfo, this version leaves any sell button alone. It always
        // re-sets the item image from SelectedItem, even when the hold button is hidden.
        if ( BtHold != null && BtHold.cachedGameObject.activeSelf )
        {
            if (SelectedItem.isHold)
            {
                BtHold.normalSprite = UIHeroMngMain.ItemHoldOn;
            }
            else
            {
                BtHold.normalSprite = UIHeroMngMain.ItemHoldOff;
            }

            BtHold.cachedGameObject.SetActive(true);
        }
        item.SetData( SelectedItem );
    }


    // 봉인 버튼
    public void OnClickSeal()
    {
        Singleton_AssetUI<Popup_EquipmentSeal>.instance.OpenPopup( SelectedItem, CallbackSealEquipment );
    }

    void CallbackSealEquipment(bool bResult)
    {
        if (bResult)
        {
            // The effect and sound play only when the item ended up sealed, not on unseal. The
            // effect is switched off first so that activating it again restarts it.
            if(SelectedItem.isSeal)
            {
                if (FXSeal.activeSelf) FXSeal.SetActive(false);

                FXSeal.SetActive(true);

                Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_success_lock_item, eSoundType.SoundsUI);
            }

            // 봉인/해제
            if (eventCallback != null)
            {
                eventCallback((int)Popup_EquipmentsInfo.EPopupEquip.Seal);
            }
            // fellow list
            else
            {
                // Without a callback the popup refreshes its seal buttons and item info itself.
                RefreshSealState();

                // 아이템 정보 강제 리프레시
                ResetEquipmentInfo();
            }
        }
    }

    public void RefreshSealState()
    {
        // While item sealing is locked, the seal button is hidden and the status shows the mounted
        // text; the unequip button is left as it is.
        if (Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_ITEM_SEAL) == true)
        {
            // A sealed item hides unequip. The seal button, labelled as unseal, appears only when
            // unsealing is enabled and the account's unseal count is above 0.
            if ( SelectedItem.isSeal )
            {
                if (BtUnequip.cachedGameObject.activeSelf)
                {
                    BtUnequip.cachedGameObject.SetActive(false);
                }

                if (NetDataManager.isEnableUnseal && Singleton<AccountInfo>.instance.account.EquipmentUnsealCount > 0)
                {
                    if(!BtSeal.cachedGameObject.activeSelf)
                    {
                        BtSeal.cachedGameObject.SetActive(true);
                    }
                }
                else
                {
                    if (BtSeal.cachedGameObject.activeSelf)
                    {
                        BtSeal.cachedGameObject.SetActive(false);
                    }
                }
                
                LbBtnSeal.text = Localization.Get(LocKeys.EquipUnSeal);
                LbItemStatus.text = Localization.Get(LocKeys.EquipSeal);
            }
            else
            {
                // An unsealed item always shows both the unequip and seal buttons.
                if (!BtUnequip.cachedGameObject.activeSelf)
                {
                    BtUnequip.cachedGameObject.SetActive(true);
                }

                if (!BtSeal.cachedGameObject.activeSelf)
                {
                    BtSeal.cachedGameObject.SetActive(true);
                }

                LbBtnSeal.text = Localization.Get(LocKeys.EquipSeal);
                LbItemStatus.text = Localization.Get(LocKeys.EquipMounting);
            }
        }
        else
        {
            if (BtSeal.cachedGameObject.activeSelf)
            {
                BtSeal.cachedGameObject.SetActive(false);
            }

            LbItemStatus.text = Localization.Get(LocKeys.EquipMounting);
        }
    }

    // 팝업 닫기
    public void OnClickClose()
    {
        CloseWindow();
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Closed is reported on every close before IsOpen is cleared.
        if (eventCallback != null)
            eventCallback((int)Popup_EquipmentsInfo.EPopupEquip.Closed);

        IsOpen = false;

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    // 동작 끝
}
