/*
 * Shows one product's name, icon, description and price in a confirm popup and closes it with a
 * confirm result when Buy is pressed. The singleton is found in the scene or loaded from the
 * UIShop bundle on first access, and the result delegate passed to OpenUI receives the answer.
 */
using System;
using UnityEngine;

public class Popup_ShopBuyConfirm : SingletonUiInterface
{
    public UILabel Lb_Name;
    public UISprite Sp_Icon;
    public UILabel Lb_Desc;
    public UISprite Sp_PriceIcon;
    public UILabel Lb_Price;
    public UILabel Lb_Refund;

#region 싱글톤 코드
    protected static Popup_ShopBuyConfirm s_Instance = null;
    public static Popup_ShopBuyConfirm instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ShopBuyConfirm)) as Popup_ShopBuyConfirm;
            }

            if (s_Instance == null)
            {
                GameObject go = GameObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(
                    AssetBundleNames.UIShop,
                    typeof(Popup_ShopBuyConfirm).Name,
                    ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ShopBuyConfirm)) as Popup_ShopBuyConfirm;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }
#endregion
    public void OnDestroy()
    {
        s_Instance = null;
    }
    protected virtual void Awake()
    {
        if (s_Instance == null) s_Instance = this.cachedGameObject.GetComponent<Popup_ShopBuyConfirm>();
        else if (s_Instance != this) UnityEngine.Object.Destroy(this);
    }

    public void OpenUI(SProductInfo ProductInfo,ResultDelegate resultDele = null)
    {
        ResShop resShop = ProductInfo.resShop;
        
        Lb_Name.text = resShop.ProductName;
        Sp_Icon.spriteName = resShop.ShopIcon;
        Sp_Icon.AdjustBaseSize();
        Lb_Desc.text = resShop.Item_Description;
        Sp_PriceIcon.spriteName = Utility.Game.GetConsumeTypeOfSprite(resShop.ConsumeType);
        // A buy price of 0 shows the localized free text instead of a number.
        if (ProductInfo.GetBuyPrice() == 0)
        {
            Lb_Price.text = Localization.Get(LocKeys.Shop_FreePrice);
        }
        else
        {
            Lb_Price.text = Utility.Game.GetMoneyFormatString(ProductInfo.GetBuyPrice());
        }

        // The refund label's scale depends on whether the product costs cash, but the label is
        // hidden in every case right after.
        Lb_Refund.cachedTransform.localScale = (resShop.ConsumeType == eConsumeType.Cash) ? Vector3.one : Popup_MessageImage.DescDisableScale;
        Lb_Refund.cachedGameObject.SetActive(false);

        OpenWindow(resultDele);
    }

    /// <summary>
    /// Closes with a confirm result, which reaches the delegate given to OpenUI.
    /// </summary>
    public void OnClickBuy()
    {
        CloseWindow(true);
    }
}
