/*
 * Draws one slot of the treasure shop list from a product record and forwards clicks on unbought
 * slots. SetData first hides every optional child so that a reused item keeps nothing from its
 * previous product. A slot number of 0 marks a locked slot, drawn with only the lock. A bought
 * slot shows only the completed mark. Any other slot shows a hero, equipment, soul stone or plain
 * icon, chosen by the item's resource type, together with its name and price.
 */
using System;

using UnityEngine;

public class TreasureShopItem : MonoBehaviour
{
	/// <summary>
	/// Receives the product's slot number on click; a locked slot sends 0.
	/// </summary>
	[HideInInspector]public IntDelegate ClickDelegate;
	protected GameObject mGo = null;

	public UISprite SpBG;

	public UIHeroInfo uiHeroInfo;
	public UIEquipments uiEquipments;
	public UISprite SpItemIcon;
	public UILabel LbItemName;

	public UISprite SpConsumeIcon;
	public UILabel LbPrice;

	public UILabel LbBuyComplete;
	public UISprite SpLock;

	STreasureShopProduct ProductInfo;

	
	private static readonly string BG_BuyorLock = "he_18";
	private static readonly string BG_Normal = "he_17";
	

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

	/// <summary>
	/// The record is kept so that OnClick can later read iSlotNum and bIsBuy.
	/// </summary>
	public void SetData(STreasureShopProduct Product)
	{
		ProductInfo = Product;

		if (uiHeroInfo.cachedGameObject.activeSelf)	uiHeroInfo.cachedGameObject.SetActive(false);
		if (uiEquipments.cachedGameObject.activeSelf) uiEquipments.cachedGameObject.SetActive(false);
		if (SpItemIcon.cachedGameObject.activeSelf) SpItemIcon.cachedGameObject.SetActive(false);
		if (LbItemName.cachedGameObject.activeSelf) LbItemName.cachedGameObject.SetActive(false);
		if (LbBuyComplete.cachedGameObject.activeSelf) LbBuyComplete.cachedGameObject.SetActive(false);
		if (SpLock.cachedGameObject.activeSelf) SpLock.cachedGameObject.SetActive(false);

		// A locked slot shares its background with a bought one and skips the name, icon and price
		// entirely.
		if (ProductInfo.iSlotNum == 0)
		{
			SpBG.spriteName = BG_BuyorLock;

			SpLock.cachedGameObject.SetActive(true);
			return;
		}

		if (ProductInfo.bIsBuy)
		{
			SpBG.spriteName = BG_BuyorLock;

			LbBuyComplete.cachedGameObject.SetActive(true);
		}
		else
		{
			SpBG.spriteName = BG_Normal;

			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(ProductInfo.iItemIndex);
			if (resItem.Type == ResItem.eType.Hero)
			{
                uiHeroInfo.cachedGameObject.SetActive(true);
                uiHeroInfo.SetData(ProductInfo.iItemIndex, 0, 0, 0, false, false, true);
			}
            else if (resItem.Type == ResItem.eType.Item)
            {
                uiEquipments.cachedGameObject.SetActive(true);
                uiEquipments.SetData(ProductInfo.eInfo);
            }
			else if (resItem.Type == ResItem.eType.Soulstone)
			{
                // A soul stone is drawn as the hero it refers to (RefIndex) and then flagged as a
                // soul stone.
                uiHeroInfo.cachedGameObject.SetActive(true);
                uiHeroInfo.SetData(resItem.RefIndex, 0, 0, 0, false, false, true);
				uiHeroInfo.SetSoulStone(true);
			}
			else
			{
				// Any type other than hero, equipment or soul stone falls back to a plain sprite
				// icon.
				SpItemIcon.cachedGameObject.SetActive(true);
				SpItemIcon.spriteName = resItem.IconName;
			}

			LbItemName.cachedGameObject.SetActive(true);
			LbItemName.text = resItem.Name;

			

			SpConsumeIcon.spriteName = Utility.Game.GetConsumeTypeOfSprite(ProductInfo.eConsume);
			LbPrice.text = Utility.Game.GetMoneyFormatString(ProductInfo.iPrice);
		}
	}//! SetData()


	/// <summary>
	/// Clicks on bought slots are ignored; locked slots still report their slot number of 0 to the
	/// delegate.
	/// </summary>
	void OnClick()
	{
		if (ProductInfo.bIsBuy)
			return;

		if(ClickDelegate != null)
			ClickDelegate(ProductInfo.iSlotNum);
		
	}

}
