/*
 * Detail popup for one piece of equipment, opened either for an owned item with equip, enchant,
 * sell and hold buttons, or from raw values for display only. The caller's IntDelegate receives an
 * EPopupEquip code for each action, including Closed from every CloseWindow call, and the static
 * IsOpen flag tracks visibility for other code. A sale runs from OnClickSell through either a
 * single-item confirmation or the group-sell popup into ItemSellList. Valuable items get a second
 * warning before the sale packet is sent, and a successful sale plays a sound, reports Sell and
 * closes. UpdateOpenType positions and sizes the panel for each open type and disables the action
 * buttons in sell mode.
 */
using System.Collections.Generic;

using UnityEngine;

public class Popup_EquipmentsInfo : Singleton_AssetUI<Popup_EquipmentsInfo>
{
    /// <summary>
    /// Codes passed to eventCallback, also used by Popup_EquipmentsSlotInfo. Equip is 0 and the
    /// rest count up in declaration order, so the int values depend on this order.
    /// </summary>
    public enum EPopupEquip
    {
        Equip = 0,
        UnEquip,
        Enchant,
        Sell,
        Hold,
        Seal,
        Closed,
    }

    /// <summary>
    /// Selects the layout in UpdateOpenType; EquipmentManage_Sell additionally greys out the four
    /// action buttons.
    /// </summary>
    public enum eOpenType
    {
        EquipmentManage,
        EquipmentManage_Sell,
        SpellHouse,
        ShowInfo,
    }

    /// <summary>
    /// Static so other code can read it without the instance. Both OpenPopup overloads set it to
    /// true and CloseWindow sets it to false.
    /// </summary>
    public static bool              IsOpen = false;

    [HideInInspector] public IntDelegate    eventCallback = null;
    [HideInInspector] public EquipmentInfo  SelectedItem = null;

    public UIAnchor     anchor = null;
    public Transform    PopupObj = null;
    public TweenScale   tweenScale = null;

    // EquipInfo
    public UILabel          LbItemName;                         // 아이템 이름
    public UILabel          LbEnchant;                          // 인챈트
    public UILabel          LbMainOption;                       // 메인 옵션
    public UILabel          LbSetName;                          // 세트명
    public UIButton         BtHold = null;                      // 잠금 버튼
    public UIEquipments     item = null;                        // 장비 이미지 세팅
    public UIEquipBonusOptions uiBonusOption = null;            // 보너스 옵션
    public UISprite         SpBG;                               // 배경 UI
    public GameObject       Buttons = null;                     // 버튼 부모

    // if EquipmentManage
    public UIButton         BtEquip;
    public UIButton         BtSell;
    public UIButton         BtEnchant;
    public UILabel          LbEquip;
    public GameObject       GoRedDot;

    // sell
    List<EquipmentInfo>     ItemSellList = new List<EquipmentInfo>();                               // 장비 판매용 아이템 리스트

    public void OpenPopup(eOpenType openType, EquipmentInfo eInfo, IntDelegate InCallback = null)
    {
        SelectedItem = eInfo;
        // Replaced on every open, so a callback from an earlier opening stops receiving events.
        eventCallback = InCallback;

        IsOpen = true;

        UIEquipmentInfoSetter.Set(eInfo, LbEnchant, LbItemName, LbMainOption, uiBonusOption, LbSetName, item);

        UpdateOpenType( openType );

        OpenWindow();

        // 잠금 상태 갱신
        RefreshHoldState();

        // The red dot is shown exactly when IsCanEnchantBetterSpell is true for the item.
        GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());
    }

    public void OpenPopup( int spell_index, float spell_value, int item_index, int enchant,
                            eITEMOPTION mainOp,
                            eITEMOPTION bonusOption01, float bonusValue01,
                            eITEMOPTION bonusOption02, float bonusValue02,
                            eITEMOPTION bonusOption03, float bonusValue03, 
                            eITEMOPTION bonusOption04, float bonusValue04
                            )
    {
        // Display-only overload built from raw fields with no EquipmentInfo, so SelectedItem keeps
        // whatever an earlier opening stored.
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(item_index);

        if( resItem == null )
        {
            // An unknown item index closes the window immediately with the close sound muted, and
            // nothing is filled in.
            CloseWindow( false, true );
            return;
        }

        ResSpellOption resSpell = Singleton<ResourceManager>.instance.GetResSpellOption( spell_index );

        // Cleared so this display-only view sends no action codes, not even Closed.
        eventCallback = null;

        IsOpen = true;


        if( resSpell != null )
        {
            // With a spell, the name combines the item and spell names. The main option line
            // becomes the base stat value followed by the spell bonus in parentheses, for example
            // "... (+12.3)".
            LbItemName.text = Utility.Game.GetItemNameWithSpell( resItem.Name, resSpell.Name );

            // The shared builder is reset before use because other code appends to it too.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append( Utility.Game.GetDisplayItemOptionValue( mainOp, Singleton<ResourceManager>.instance.GetItemMainStatValue( EquipmentInfo.GetItemGrade(item_index) , enchant, mainOp ), false ));

            eITEMOPTION option = resSpell.Option;

            Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
            Utility.Game.sharedSB.Append( '(' );
            Utility.Game.sharedSB.Append( Utility.MathEvaluator.str_plus );

            // Flat stats are rounded to one decimal. For example, 12.34 becomes 123 and then 12.3,
            // printed with default formatting, so a whole value such as 12.0 prints as 12.
            if( option == eITEMOPTION.ATK || option == eITEMOPTION.DEF || option == eITEMOPTION.HP || option == eITEMOPTION.FIGHTBACK || option == eITEMOPTION.HP_REGEN )
            {
                int value = Mathf.RoundToInt( spell_value * 10 );
                Utility.Game.sharedSB.Append( (value * 0.1f).ToString() );
            }
            else if( option == eITEMOPTION.ATK_SPEED || option == eITEMOPTION.MP_REGEN )
            {
                // These two options use the same rounding but always show one decimal. For
                // example, 0.87 becomes 9 and prints as 0.9.
                int value = Mathf.RoundToInt( spell_value * 10 );
                Utility.Game.sharedSB.Append( (value * 0.1f).ToString( "f1" ) );
            }
            else
            {
                // Any other option is treated as a ratio, and the percent format multiplies by
                // 100: 0.153 prints as 15.3%.
                Utility.Game.sharedSB.Append( spell_value.ToString( "0.0%" ) );
            }

            Utility.Game.sharedSB.Append( ')' );

            LbMainOption.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            LbItemName.text = resItem.Name;
            LbMainOption.text = Utility.Game.GetDisplayItemOptionValue( mainOp, Singleton<ResourceManager>.instance.GetItemMainStatValue( EquipmentInfo.GetItemGrade( item_index ), enchant, mainOp ), false );

        }

        // Color
        LbItemName.color = Utility.ColorTable.GetItemEnchantColor(enchant);

        UIEquipmentInfoSetter.SetEnchant( LbEnchant, enchant );
        UIEquipmentInfoSetter.SetEquippingSetOption(LbSetName, EquipmentInfo.GetItemSetNumber(item_index));

        // On this path the image and the bonus options come straight from the raw arguments, not
        // from an EquipmentInfo.
        item.SetData( item_index, mainOp, enchant, spell_index );
        uiBonusOption.SetData( bonusOption01, bonusValue01, bonusOption02, bonusValue02, bonusOption03, bonusValue03, bonusOption04, bonusValue04 );

        // ShowInfo centres the popup and hides the button group.
        UpdateOpenType( eOpenType.ShowInfo );

        OpenWindow();
    }

    void UpdateOpenType( eOpenType openType ) 
    {
        // Both EquipmentManage layouts anchor left at (360, -115) with a background height of 260
        // and visible buttons. SpellHouse anchors left at (200, -200), scales to 0.85 and hides
        // the buttons. ShowInfo and any other value centre the popup at the origin.
        switch( openType )
        {
            case eOpenType.EquipmentManage:
            case eOpenType.EquipmentManage_Sell:
                anchor.side = UIAnchor.Side.Left;
                PopupObj.localPosition = new Vector3( 360, -115, 0 );
                // The popup's BoxCollider2D is enabled only in the centred layout.
                PopupObj.GetComponent<BoxCollider2D>().enabled = false;
                tweenScale.to = Vector3.one;
                SpBG.height = 260;
                Buttons.SetActive( true );
                break;

            // HeroFairy, 보석방
            case eOpenType.SpellHouse:
                anchor.side = UIAnchor.Side.Left;
                PopupObj.localPosition = new Vector3( 200, -200, 0 );
                PopupObj.GetComponent<BoxCollider2D>().enabled = false;
                tweenScale.to = new Vector3( 0.85f, 0.85f, 0.85f );
                SpBG.height = 220;
                Buttons.SetActive( false );
                break;

            case eOpenType.ShowInfo:
            default:
                anchor.side = UIAnchor.Side.Center;
                PopupObj.localPosition = Vector3.zero;
                PopupObj.GetComponent<BoxCollider2D>().enabled = true;
                tweenScale.to = Vector3.one;
                SpBG.height = 220;
                Buttons.SetActive( false );
                break;
        }

        // 판매모드
        BtEquip.isEnabled = !(openType == eOpenType.EquipmentManage_Sell);
        // The button flags are set on every call, so switching from sell mode to another type
        // enables the buttons again.
        BtEnchant.isEnabled = !(openType == eOpenType.EquipmentManage_Sell);
        BtSell.isEnabled = !(openType == eOpenType.EquipmentManage_Sell);
        BtHold.isEnabled = !(openType == eOpenType.EquipmentManage_Sell);
    }

    // 장비 정보만 리셋
    public void ResetEquipmentInfo()
    {
        // Refreshes the labels from SelectedItem but passes null instead of LbSetName, so the
        // set-name label is not passed in.
        if( SelectedItem == null )
            return;

        UIEquipmentInfoSetter.Set(SelectedItem, LbEnchant, LbItemName, LbMainOption, uiBonusOption, null, item);
    }

    void UpdateName()
    {
    }

    // 장착클릭
    public void OnClickEquip()
    {
        // Without a callback the Equip button does nothing.
        if( eventCallback != null )
        {
            eventCallback((int)EPopupEquip.Equip);
        }
    }

    // 강화 클릭
    public void OnClickEnchant()
    {
        // The enchant popup receives the same event callback, plus RefreshRedDot to update the red
        // dot afterwards.
        Popup_EquipmentsEnchant.instance.OpenPopup( SelectedItem, eventCallback, RefreshRedDot );
    }

    void RefreshRedDot()
    {
        // Reads eInfo from the UIEquipments image view rather than SelectedItem.
        GoRedDot.SetActive(item.eInfo.IsCanEnchantBetterSpell());
    }

    // 넘기기
    public void OnClickSell()
    {
        
        // Computed with the same grade and bonus-grade lookup that the group-sell popup uses for
        // its single price.
        ResItemSellingPrice sellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectedItem.grade, SelectedItem.GetBonusGrade());

        // 강화 아이템은 개별 판매로 넘어간다
        if( SelectedItem.enchant > 0 )
        {
            // The answer goes to CallbackNormalSell, which joins the group-sell path with only
            // SelectedItem in the list.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SellItem ), sellingPrice.iSellingPrice );
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackNormalSell, string.Empty, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            // 같은 등급, 세트의 장비들을 일괄 선택하는 팝업 띄움
            Singleton_AssetUI<Popup_GroupSellCheck>.instance.OpenPopup_Equip( SelectedItem, CallbackMultySell, Singleton<AccountInfo>.instance.GetEquipDatasCheckTutorial() );
        }
    }

    void CallbackNormalSell( bool bResult )
    {
        CallbackMultySell( bResult, false, null );
    }

    /// <summary>
    /// Rebuilds ItemSellList from scratch: the group list when the checkbox was on, otherwise just
    /// SelectedItem. A cancelled answer leaves the list untouched. A checked but empty group gives
    /// an empty list, so CheckSellItem returns false and nothing is sent.
    /// </summary>
    void CallbackMultySell( bool bResult, bool isCheck, List<EquipmentInfo> items )
    {
        if ( bResult )
        {
            ItemSellList.Clear();
            if( isCheck )
                ItemSellList.AddRange(items);
            else
                ItemSellList.Add(SelectedItem);

            // CheckSellItem may hand the decision to a second message box; in that case DoSell is
            // called from that box instead of here.
            if ( CheckSellItem() )
            {
                DoSell(true);
            }
        }
    }

    // 활용도 많은 아이템 물어보기
    bool CheckSellItem()
    {
        if ( ItemSellList.Count <= 0 )
        {
            return false;
        }

        // Only the first entry is checked: grade 5 or higher, or enchant 9 or higher, triggers a
        // warning. For example, grade 5 with enchant 0 asks again, while grade 4 with enchant 8
        // sells at once.
        if ( ItemSellList[0].grade >= 5 || ItemSellList[0].enchant >= 9 )
        {
            // The message box calls DoSell with its answer, and returning false stops the caller
            // from also selling immediately.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoSell, null, Localization.Get(LocKeys.Msg_SellItemAsk));
            return false;
        }

        return true;
    }

    // 실제 판매
    void DoSell( bool bResult )
    {
        // A "no" from the warning box discards the pending list.
        if ( bResult == false )
        {
            ItemSellList.Clear();
            return;
        }

        // 패킷
        NetWork_HeroItemSale Packet = (NetWork_HeroItemSale) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE, NetItemSellCallback);

        // The whole list goes in a single packet, and the reply arrives in NetItemSellCallback.
        Packet.Send(ItemSellList);
    }

    void NetItemSellCallback(ErrorCode Code)
    {
        if (Code == ErrorCode.Success)
        {
            // Cleared on success; after a failure the next sale starts the list afresh.
            ItemSellList.Clear();

            Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_sell, eSoundType.SoundsUI);

            // Sell is reported before CloseWindow, which then also reports Closed, so the owner
            // receives both codes in that order.
            if (eventCallback != null)
                eventCallback((int)EPopupEquip.Sell);

            CloseWindow();
        }
    }

    // 잠금 클릭함
    public void OnClickHold()
    {
        // 확인창 오픈
        Singleton_AssetUI<Popup_HoldEquipment>.instance.OpenPopup( SelectedItem, true, CallbackHoldEquipment );
    }

    /// <summary>
    /// When a callback exists the owner is told to handle Hold; only without one does the popup
    /// refresh its own hold icon.
    /// </summary>
    void CallbackHoldEquipment( bool bResult )
    {
        if ( bResult )
        {
            if( eventCallback != null )
            {
                eventCallback((int)EPopupEquip.Hold);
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
        // Runs only when the hold button exists and is active. Sell is turned off for held items,
        // but only while the hold button is enabled, so sell mode keeps both buttons disabled.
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

            // sell 제한
            if( BtHold.isEnabled )
                BtSell.isEnabled = !SelectedItem.isHold;
        }

        // The item labels are refreshed whether or not the hold button is shown.
        ResetEquipmentInfo();
    }

    // 닫기 클릭
    public void OnClickClose()
    {
        CloseWindow();
    }

    /// <summary>
    /// Every close, including confirmed closes and the muted close from the raw-value overload,
    /// reports Closed first. IsOpen is then cleared and the base window closes.
    /// </summary>
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        if (eventCallback != null)
            eventCallback((int)EPopupEquip.Closed);

        IsOpen = false;
        
        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }
}
