/*
 * Draws one category tab of the shop and reports its category number when tapped. SetData stores
 * the zero-based category and builds the localized name key and the icon sprite names from the
 * one-based number. UpdateCategoryState switches the colors, background and icon between the
 * selected and unselected looks, and the owner can call it alone to restyle a tab. The shared
 * string builder is cleared before and after each use because other code uses it too.
 */
using UnityEngine;

public class UIShop_CategoryItem : MonoBehaviour
{
	[HideInInspector]
	public CategoryDelegate ClickDelegate;
	public delegate void CategoryDelegate(int categoryNum);

	protected GameObject mGo = null;

	public UILabel	LbCategoryName;
	public UISprite SpCategoryImage;
	public UISprite SpCategoryBG;

	public int category;

	public static readonly string Shop_MainCategory_ = "Shop_MainCategory_";
	private Color UnSelectedFontColor = new Color(170f / 255f, 136f / 255f, 111f / 255f);

	public static readonly string UnSelectedCategoryBG = "Atlas01/CommonAtlas/skill_setup_02";
	public static readonly string SelectedCategoryBG = "Atlas01/CommonAtlas/skill_setup_03";

	/// <summary>
	/// The {0:D2} placeholder pads to two digits, so category 0 (number 1) yields the icon suffix
	/// 01.
	/// </summary>
	public static readonly string SelectedCategoryImage = "Atlas01/CommonAtlas/ui_icon_shopon_{0:D2}";
	public static readonly string UnSelectedCategoryImage = "Atlas01/CommonAtlas/ui_icon_shopoff_{0:D2}";

	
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


	/// <summary>
	/// One-based form of category, used in the localization key and in the sprite names.
	/// </summary>
	private int number { get{ return category + 1; } }


	void OnClick()
	{
		Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

		if (ClickDelegate != null)
			ClickDelegate(category);
	}

	/// <summary>
	/// Category 2 gives the name key Shop_MainCategory_3; the label gradient is on only while the
	/// tab is selected.
	/// </summary>
	public void SetData(int InCategory, bool selected)
	{
		category = InCategory;

		LbCategoryName.applyGradient = selected;
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(Shop_MainCategory_);
		Utility.Game.sharedSB.Append(number);
		LbCategoryName.text = Localization.Get(Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;

		UpdateCategoryState(selected);
	}

	public void UpdateCategoryState(bool Selected)
	{
		if (Selected)
		{
			LbCategoryName.color = Color.yellow;
			SpCategoryBG.spriteName = SelectedCategoryBG;

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(SelectedCategoryImage, number);
			SpCategoryImage.spriteName = Utility.Game.sharedSB.ToString();
			// If the atlas has no icon for this number, the tab falls back to the first category's
			// icon instead of showing an invalid sprite.
			if(!SpCategoryImage.isValid)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat(SelectedCategoryImage, 1);
				SpCategoryImage.spriteName = Utility.Game.sharedSB.ToString();
			}
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			LbCategoryName.color = UnSelectedFontColor;
			SpCategoryBG.spriteName = UnSelectedCategoryBG;

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(UnSelectedCategoryImage, number);
			SpCategoryImage.spriteName = Utility.Game.sharedSB.ToString();
			// The same fallback to icon 01 applies to the unselected look.
			if(!SpCategoryImage.isValid)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat(UnSelectedCategoryImage, 1);
				SpCategoryImage.spriteName = Utility.Game.sharedSB.ToString();
			}
			Utility.Game.sharedSB.Length = 0;
		}
	}
}
