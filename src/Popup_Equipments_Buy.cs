/*
 * Shows an equipment item offered for purchase: Buy closes with confirmation and Cancel without,
 * and the result delegate passed to OpenPopup receives that outcome through the base window.
 */
using UnityEngine;

public class Popup_Equipments_Buy : Singleton_AssetUI<Popup_Equipments_Buy> 
{
    public UILabel LbEnchant;
    public UILabel LbItemName;
    public UILabel LbMainOption;
    public UILabel LbSetName;
    public UIEquipments item;//장비 이미지 세팅
    public UIEquipBonusOptions uiBonusOption;

    public void OpenPopup(EquipmentInfo eInfo, ResultDelegate result = null)
    {
        UIEquipmentInfoSetter.Set(eInfo, LbEnchant, LbItemName, LbMainOption, uiBonusOption, LbSetName, item);
        OpenWindow(result);
    }

    public void OnClick_Buy()
    {
        CloseWindow(true);
    }

    public void OnClick_Cancel()
    {
        CloseWindow();
    }
}
