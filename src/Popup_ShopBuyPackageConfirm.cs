/*
 * Shows a package product in one of two layouts before purchase and closes with a confirm result
 * when Buy is pressed. Big reuses the text layout of the plain confirm popup, while Image shows
 * only a package picture with the price on the buy button. Each layout switches the other's parts
 * off, so the same popup instance can be reused for either type. The singleton is found in the
 * scene or loaded from the UIShop bundle on first access.
 */
using System;
using UnityEngine;

public class Popup_ShopBuyPackageConfirm : SingletonUiInterface
{
    public UILabel Lb_Name;
    public UISprite Sp_Icon;
    public UILabel Lb_Desc;
    public UISprite Sp_PriceIcon;
    public UILabel Lb_Price;
    public UILabel Lb_Refund;
    /// <summary>
    /// Buy button label shown only in the Big layout.
    /// </summary>
    public UILabel Lb_BuyBtn;

    #region Image

    public UISprite SpPackageImage;
    public UISprite SpPackageEdge;
    public UISprite SpPackageBG;
    /// <summary>
    /// Root of the text layout parts, shown for Big and hidden for Image.
    /// </summary>
    public GameObject GoActive;
    public UISprite Sp_PriceIconBtn;
    public UILabel Lb_PriceBtn;
    /// <summary>
    /// Target size for the package image; the background and edge are set 10 wider, so a value of
    /// 400 gives them a width of 410.
    /// </summary>
    [SerializeField]
    private int imageSize;

    #endregion

    #region 싱글톤 코드
    protected static Popup_ShopBuyPackageConfirm s_Instance = null;
    public static Popup_ShopBuyPackageConfirm instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ShopBuyPackageConfirm)) as Popup_ShopBuyPackageConfirm;
            }

            if (s_Instance == null)
            {
                GameObject go = GameObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(
                    AssetBundleNames.UIShop,
                    typeof(Popup_ShopBuyPackageConfirm).Name,
                    ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ShopBuyPackageConfirm)) as Popup_ShopBuyPackageConfirm;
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
        if (s_Instance == null) s_Instance = this.cachedGameObject.GetComponent<Popup_ShopBuyPackageConfirm>();
        else if (s_Instance != this) UnityEngine.Object.Destroy(this);
    }

    /// <summary>
    /// Fills the layout chosen by the product's popup type; any other type changes no content and
    /// the window still opens with what it showed last.
    /// </summary>
    public void OpenUI(SProductInfo ProductInfo, ResultDelegate resultDele = null)
    {
        ResShop resShop = ProductInfo.resShop;

        if (resShop.PopupType == ePackagePopupType.Big)
        {
            if (!GoActive.activeSelf)
                GoActive.SetActive(true);

            if (!Lb_BuyBtn.cachedGameObject.activeSelf)
                Lb_BuyBtn.cachedGameObject.SetActive(true);

            Lb_Name.text = resShop.ProductName;
            Sp_Icon.spriteName = resShop.ShopIcon;
            Sp_Icon.AdjustBaseSize();
            Lb_Desc.text = resShop.Item_Description;
            Sp_PriceIcon.spriteName = Utility.Game.GetConsumeTypeOfSprite(resShop.ConsumeType);
            if (ProductInfo.GetBuyPrice() == 0)
            {
                Lb_Price.text = Localization.Get(LocKeys.Shop_FreePrice);
            }
            else
            {
                Lb_Price.text = Utility.Game.GetMoneyFormatString(ProductInfo.GetBuyPrice());
            }

            Lb_Refund.cachedTransform.localScale = (resShop.ConsumeType == eConsumeType.Cash) ? Vector3.one : Popup_MessageImage.DescDisableScale;
            Lb_Refund.cachedGameObject.SetActive(false);


            // The edge belongs to the Image layout, so it is hidden for Big.
            if (SpPackageEdge.cachedGameObject.activeSelf)
                SpPackageEdge.cachedGameObject.SetActive(false);
        }

        else if (resShop.PopupType == ePackagePopupType.Image)
        {
            if (GoActive.activeSelf)
                GoActive.SetActive(false);

            if (Lb_BuyBtn.cachedGameObject.activeSelf)
                Lb_BuyBtn.cachedGameObject.SetActive(false);

            SpPackageImage.spriteName = resShop.PopupImage;
            // Sizes the sprite from imageSize while keeping the picture's aspect.
            SpPackageImage.AdjustBaseSizeOnAspect(imageSize);
            Sp_PriceIconBtn.spriteName = Utility.Game.GetConsumeTypeOfSprite(resShop.ConsumeType);
            // A buy price of 0 shows the localized free text on the button.
            if (ProductInfo.GetBuyPrice() == 0)
            {
                Lb_PriceBtn.text = Localization.Get(LocKeys.Shop_FreePrice);
            }
            else
            {
                Lb_PriceBtn.text = Utility.Game.GetMoneyFormatString(ProductInfo.GetBuyPrice());
            }

            SpPackageBG.width = imageSize + 10;
            SpPackageEdge.width = imageSize + 10;
            
            if (!SpPackageEdge.cachedGameObject.activeSelf)
                SpPackageEdge.cachedGameObject.SetActive(true);
        }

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
