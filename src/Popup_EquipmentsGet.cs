/*
 * Shows an equipment item the player has just obtained and switches between three child panels
 * depending on the message type. The item is either an owned EquipmentInfo that was passed in, or
 * a new EquipmentInfo built from an item index. The popup closes through the base window either
 * with or without confirmation, and the result delegate given to OpenPopup receives that outcome.
 * Selling goes through a confirmation message box and then a sale packet for SelectedItem, and the
 * window closes only when the server answers with success.
 */
using UnityEngine;

public class Popup_EquipmentsGet : Singleton_AssetUI<Popup_EquipmentsGet> 
{
    // 정보 표시하는 아이템
    EquipmentInfo       SelectedItem;

    // EquipInfo
    public UILabel      LbItemName;                     // 아이템 이름
    public UILabel      LbEnchant;                      // 인챈트
    public UILabel      LbMainOption;                   // 메인 옵션
    public UILabel      LbSetName;                      // 세트명
    public UIEquipments item;                           // 장비 이미지 세팅
    public UIEquipBonusOptions uiBonusOption;           // 보너스 옵션
    public UILabel      LbSellCost;                     // 판매 가격
    public GameObject   EquipInfo;                   // 장비

    public GameObject EquipFullInfo;                // 장비 가득
    public UILabel EquipFullDesc;

    public GameObject SelectOptionGet;

    public UILabel LbSetOptionDesc;

    public static bool IsInstantiate()
    {
        // True while the shared instance field is set. Popup_GroupSellCheck uses another popup's
        // IsInstantiate in the same way to decide whether to add text.
        return (s_Instance != null);
    }

    // 열기
    // int iItemIndex : 장비 인덱스
    // eInfo : null일 경우 새 아이템, 아닐 경우 보유중인 아이템
    public void OpenPopup(int iItemIndex, Popup_BattleGet.MesssageType msgType, EquipmentInfo eInfo, ResultDelegate result = null)
    {
        // Kept for the sell path: OnClickSell and the sale packet both read this field, so selling
        // expects an owned item to have been passed.
        SelectedItem = eInfo;
        
        // 보유중인지 별도로 판단
        if( SelectedItem != null ) {
            UIEquipmentInfoSetter.Set(SelectedItem, LbEnchant, LbItemName, LbMainOption, uiBonusOption, LbSetName, item);

            // The price is looked up from the item's grade together with its bonus grade, then
            // shown formatted as money.
            ResItemSellingPrice sellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectedItem.grade, SelectedItem.GetBonusGrade());
            LbSellCost.text = Utility.Game.GetMoneyFormatString(sellingPrice.iSellingPrice);
        }
        else {
            // This temporary object only supplies the set number and enchant for the labels below;
            // it is not stored in SelectedItem.
            EquipmentInfo newItem = new EquipmentInfo(1, iItemIndex);
            // 인챈트
            UIEquipmentInfoSetter.SetEquippingSetOption(LbSetName, newItem.setNumber);

            UIEquipmentInfoSetter.SetEnchant( LbEnchant, newItem.enchant);

            // 아이템 이름
            ResItem item = Singleton<ResourceManager>.instance.GetResItem( iItemIndex );
            // The local variable named item hides the item field here, which is why the image call
            // below goes through this.item.
            LbItemName.text = item.Name;

            // 이미지 세팅
            this.item.SetData(iItemIndex, eITEMOPTION.NONE, 0);
        }
        
        // Each known message type leaves exactly one panel active. Both mailbox cases show the
        // notice panel, each with its own localized text; None shows the equipment details;
        // SelectOption shows the option panel. Any other value leaves the panels as they were.
        switch( msgType )
        {
            case Popup_BattleGet.MesssageType.MailBox_Full:
                EquipInfo.SetActive(false);
                SelectOptionGet.SetActive(false);

                EquipFullInfo.SetActive( true );

                EquipFullDesc.text = Localization.Get( LocKeys.Msg_Take_EquipFull );
                break;

            case Popup_BattleGet.MesssageType.MailBox_NoFull:
                EquipInfo.SetActive(false);
                SelectOptionGet.SetActive(false);

                EquipFullInfo.SetActive( true );

                EquipFullDesc.text = Localization.Get( LocKeys.Msg_Take_NoFull );
                break;

            case Popup_BattleGet.MesssageType.None:
                EquipInfo.SetActive(true);
                SelectOptionGet.SetActive(false);

                EquipFullInfo.SetActive( false );
                break;

            case Popup_BattleGet.MesssageType.SelectOption:
                SelectOptionGet.SetActive( true );

                EquipFullInfo.SetActive( false );
                EquipInfo.SetActive(false);
                break;
        }

        // The result delegate is handed to the base window. OnClickTake closes with bConfirm left
        // false and OnClickSelect passes true, so the two buttons close the window differently.
        OpenWindow(result);
    }

    public void OnClickTake()
    {
        CloseWindow();
    }

    public void OnClickSelect()
    {
        CloseWindow(true);
    }

    // 넘기기        
    public void OnClickSell()
    {
        ResItemSellingPrice sellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectedItem.grade, SelectedItem.GetBonusGrade());


        // The localized sell message takes the price as its format argument. The shared builder is
        // emptied afterwards so the next user of it starts from an empty buffer.
        Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SellItems ), sellingPrice.iSellingPrice );
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, PopupCallbackSell, string.Empty, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void PopupCallbackSell(bool bResult)
    {
        // Only a confirmed message box sends the sale; a cancel leaves this popup open.
        if ( bResult )
        {
            // 패킷
            NetWork_HeroItemSale Packet = (NetWork_HeroItemSale) Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE, NetItemSellCallback);

            // Sends only the one selected item; the server's answer arrives in
            // NetItemSellCallback.
            Packet.Send(SelectedItem);
        }
    }

    void NetItemSellCallback(ErrorCode Code)
    {
        // On any other error code the popup stays open.
        if (Code == ErrorCode.Success)
        {
            CloseWindow();
        }
    }
}
