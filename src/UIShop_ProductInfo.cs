/*
 * Holds one shop product's sale state and draws it as a clickable shop entry. SProductInfo keeps
 * the price, the discount price, the purchase limit, the sale period and the next allowed purchase
 * time. SetProductInfo fills the labels, shows the purchase limit and discount, and starts a
 * one-second coroutine while a cooldown is still running. When the cooldown ends, the coroutine
 * resets the free price or the buy count and redraws through SetProductInfo. Clicks hand the whole
 * component to the owner's delegate.
 */
using System;
using System.Collections;
using UnityEngine;

public class SProductInfo
{
	public int iProductID;			//! 상품 코드
	public int iDuringDay;			//! 상품 판매기간(오픈 후 며칠간)
	public int iMaxCount;			//! 상품 구매 가능 횟수
	public int iBuyCount;			//! 구매한 횟수
	public float fPrice;
	public float fDiscountPrice;
	public bool bFree;				//! 무료 상품
	/// <summary>
	/// A product can be bought again only after this time, compared with the server clock.
	/// </summary>
	public DateTime CoolTime;		//! 구매 처리 시간 * 판매기간과 쿨타임만큼 가능

	public ResShop resShop;
    public int iOrder;

	public SProductInfo()
	{

	}

    /// <summary>
    /// A discount applies whenever the two prices differ; for example, a price of 100 with a
    /// discount price of 70 returns 70.
    /// </summary>
    public float GetBuyPrice()			
    {
        if (fPrice != fDiscountPrice)
            return fDiscountPrice;
        else
            return fPrice;
    }
}

public class UIShop_ProductInfo : MonoBehaviour
{
	[HideInInspector]
	public ShopProductClickDelegate ClickDelegate;
	public delegate void ShopProductClickDelegate(UIShop_ProductInfo ProductInfo);

	protected GameObject mGo = null;

	public UILabel	Lb_Name;
	public UISprite	Sp_Icon;
	public GameObject Go_Event;

	public GameObject Go_ConBG;
	public UILabel Lb_BuyCon;
	public UILabel Lb_NextBuy;


	public UISprite Sp_PriceIcon;
	public UILabel Lb_Price;

	public UILabel Lb_Discount;
    public UILabel Lb_Sticker;

	[HideInInspector]
	public SProductInfo MyProductInfo;

	private IEnumerator CorUpdateCooltime;

	//NGUI set component
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	void OnClick()
	{
		Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);
		if (ClickDelegate != null)
			ClickDelegate(this);
	}

	/// <summary>
	/// Stops any running cooldown coroutine first, so that a reused entry never keeps counting down
	/// for its previous product.
	/// </summary>
	public void SetProductInfo(SProductInfo ProductInfo)
	{
		if (CorUpdateCooltime != null)
			StopCoroutine(CorUpdateCooltime);

		MyProductInfo = ProductInfo;

		ResShop shopInfo = MyProductInfo.resShop;
		// Without shop resource data the record is stored but nothing on the entry is redrawn.
		if (shopInfo == null)
			return;

		Lb_Name.text = shopInfo.ProductName;
		Sp_Icon.spriteName = shopInfo.ShopIcon;
		Sp_Icon.MakePixelPerfect();

		Go_Event.SetActive(shopInfo.eventicon == 1);
		
		Lb_Sticker.cachedGameObject.SetActive(!string.IsNullOrEmpty(shopInfo.StickerNameKey));
		if(Lb_Sticker.cachedGameObject.activeSelf)
			Lb_Sticker.text = shopInfo.StickerName;

		bool Active = false;
		// A positive iMaxCount means the purchase count is limited; a sale period of 0 selects the
		// text without a day count.
		if (MyProductInfo.iMaxCount > 0)
		{
			Utility.Game.sharedSB.Length = 0;
			if (MyProductInfo.iDuringDay == 0)
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyCondition), MyProductInfo.iMaxCount, MyProductInfo.iBuyCount, MyProductInfo.iMaxCount);
			else
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyCondition_Day), MyProductInfo.iDuringDay, MyProductInfo.iMaxCount, MyProductInfo.iBuyCount, MyProductInfo.iMaxCount);

			Lb_BuyCon.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			Active = true;
		}
		else
		{
			Lb_BuyCon.text = string.Empty;
		}

		Lb_NextBuy.text = string.Empty;
		// A cooldown in the future starts the countdown and shows the condition panel.
		TimeSpan CoolTime = MyProductInfo.CoolTime.Subtract(AccountInfo.ServerTime);
		if (CoolTime > TimeSpan.Zero)
		{
			StartCoroutine(CorUpdateCooltime = UpdateCooltime());
			Active = true;
		}
		else 
		{
			// Once no cooldown remains, a free product is forced to a price of 0 on the shared
			// record, so it shows the free-price text below.
			if (MyProductInfo.bFree)
				MyProductInfo.fPrice = MyProductInfo.fDiscountPrice = 0;
		}

		// The condition panel is shown if either a purchase limit or a running cooldown applies.
		if (Go_ConBG.activeSelf != Active)
			Go_ConBG.SetActive(Active);

		Sp_PriceIcon.spriteName = Utility.Game.GetConsumeTypeOfSprite(shopInfo.ConsumeType);
		if (MyProductInfo.GetBuyPrice() == 0)
			Lb_Price.text = Localization.Get(LocKeys.Shop_FreePrice);
		else
			Lb_Price.text = Utility.Game.GetMoneyFormatString(MyProductInfo.GetBuyPrice());
		
		if (MyProductInfo.fPrice == MyProductInfo.fDiscountPrice)
		{
			if (Lb_Discount.cachedGameObject.activeSelf)
				Lb_Discount.cachedGameObject.SetActive(false);
		}
		else
		{
			if (!Lb_Discount.cachedGameObject.activeSelf)
				Lb_Discount.cachedGameObject.SetActive(true);

			// The discount is the fraction taken off; 100 reduced to 70 gives 1 - 0.7 = 0.3,
			// formatted with SimpleSlider.Percent.
			float DiscountValue = 1.0f - (MyProductInfo.fDiscountPrice / MyProductInfo.fPrice);


			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(DiscountValue.ToString(SimpleSlider.Percent));
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Discount));
			Lb_Discount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
	}//! SetProductInfo()

	/// <summary>
	/// Updates the next-purchase text once per second until the cooldown runs out.
	/// </summary>
	IEnumerator UpdateCooltime()
	{
		while (true)
		{
			TimeSpan RemainTime = MyProductInfo.CoolTime.Subtract(AccountInfo.ServerTime);
			if (RemainTime <= TimeSpan.Zero)
			{
				// When the cooldown ends, a free product becomes free again and a paid one gets
				// its buy count reset, and then the whole entry is redrawn.
				if (MyProductInfo.bFree)
					MyProductInfo.fPrice = MyProductInfo.fDiscountPrice = 0;
				else
					MyProductInfo.iBuyCount = 0;

				SetProductInfo(MyProductInfo);
				yield break;
			}



			Utility.Game.sharedSB.Length = 0;
			if (MyProductInfo.bFree)
			{
				// From 48 hours up, the text shows days and hours: 50 hours reads as 2 days and 2
				// hours. Below that, it shows whole total hours, minutes and seconds, so 30 hours
				// and 5 minutes reads as 30, 5 and the seconds.
				if (RemainTime.TotalHours >= 48)
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyFreeCooltime_Day), RemainTime.Days, RemainTime.Hours);
				else
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyFreeCooltime), (int)RemainTime.TotalHours, RemainTime.Minutes, RemainTime.Seconds);
			}
			else
			{
				if (RemainTime.TotalHours >= 48)
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyConditionCooltime_Day), RemainTime.Days, RemainTime.Hours);
				else
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Shop_BuyConditionCooltime), (int)RemainTime.TotalHours, RemainTime.Minutes, RemainTime.Seconds);
			}

			Lb_NextBuy.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			yield return Utility.Game.WaitSeconds_1;
		}
	}//! UpdateCooltime()
}
