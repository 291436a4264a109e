/*
 * Shows a purchase confirmation with the same title, description and icon-or-hero layout as
 * Popup_MessageImage. OpenPopup fills the widgets through SetItemInfo and opens the window, and
 * the two custom openers set the widgets directly. Only SpellsBook and Soulstone items get special
 * text, and every other type shows the item name with an optional amount prefix. The Buy and
 * Cancel handlers close the window, passing true and false respectively to CloseWindow. The
 * collapsed description scale comes from Popup_MessageImage.
 */
using UnityEngine;

public class Popup_MessageImage_Buy : Singleton_AssetUI<Popup_MessageImage_Buy>
{
	private Vector3 vDescEnablePos;
	private Vector3 vDescDisablePos;

	public Transform TrMove;
	public UISprite SpImage;
	public GameObject GoImageBG;
	public UIHeroInfo uiHeroInfo;
	public UILabel LbPopupTitle;
	public UILabel LbDesc;
	
	public override void Init()
	{
		base.Init();
		
		vDescEnablePos = TrMove.localPosition;
		vDescDisablePos = vDescEnablePos;
		// Same 70-unit drop as Popup_MessageImage. Init has to run first so that both positions
		// are filled.
		vDescDisablePos.y -= 70;
	}
	
	public void OpenPopup(int iItemIndex, int iSubValue = 0, ResultDelegate result = null)
	{
		SetItemInfo(iItemIndex, iSubValue);
		
		OpenWindow(result);
	}
	
	void SetItemInfo(int iItemIndex, int iSubValue)
	{
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
		// A failed lookup returns at once, leaving the widgets and the shared buffer as they were.
		if (resItem == null)
			return;
		
		Utility.Game.sharedSB.Length = 0;
		string strTitle = string.Empty;
		string strDesc = string.Empty;
		
		// default image
		string strIconName = resItem.IconName;
		
		switch (resItem.Type)
		{
		case ResItem.eType.SpellsBook:
			{
				// 제목
				Utility.Game.sharedSB.Append(resItem.Name);
				// Unlike Popup_MessageImage, this ignores iSubValue, and only a count above 1 adds
				// a "+count" suffix.
				if (resItem.iCount>1)
				{
					Utility.Game.sharedSB.AppendFormat(" +{0}", resItem.iCount);
				}
				strTitle = Utility.Game.sharedSB.ToString();
				
				// 설명
				ResSpellsBook resSpellsBook = Singleton<ResourceManager>.instance.GetResSpellsBook(resItem.Index);
				if (resSpellsBook != null )
					strDesc = resSpellsBook.Desc;
			}
			break;
		case ResItem.eType.Soulstone:
			{
				// 제목
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resItem.Name, resItem.iCount);
				strTitle = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				
				// image or toggle
				ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resItem.RefIndex);
				ResSoulStone resSS = Singleton<ResourceManager>.instance.GetResSoulStone(resC.Grade);
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GetSoulStoneDesc), resItem.Name, resSS.NeedSoulStone, resC.Name, Singleton<AccountInfo>.instance.GetSoulStoneCount(resC.GroupID));
				strDesc = Utility.Game.sharedSB.ToString();
				// An empty icon name makes the display below show the hero portrait set up by
				// SetData instead of a sprite.
				strIconName = string.Empty;
				
				uiHeroInfo.SetData(resC.Index, 0, 0, 0, false, false, true);
				uiHeroInfo.SetSoulStone(true);
			}
			break;
		default:
			{
				// For example, iSubValue 1500 puts the formatted amount and a space before the
				// item name, while 0 leaves only the name.
				if(iSubValue > 0)
				{
					Utility.Game.sharedSB.Append(Utility.Game.GetMoneyFormatString(iSubValue));
					Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
				}

				Utility.Game.sharedSB.Append(resItem.Name);
				strTitle = Utility.Game.sharedSB.ToString();
			}
			break;
			
		}
		
		LbPopupTitle.text = strTitle;
		if (string.IsNullOrEmpty(strDesc) == false)
		{
			LbDesc.text = strDesc;
			LbDesc.cachedTransform.localScale = Vector3.one;
			TrMove.localPosition = vDescEnablePos;
		}
		else
		{
			LbDesc.cachedTransform.localScale = Popup_MessageImage.DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}
		
		if (string.IsNullOrEmpty(strIconName) == false)
		{
			SpImage.cachedGameObject.SetActive(true);
			uiHeroInfo.cachedGameObject.SetActive(false);
			
			SpImage.spriteName = strIconName;
			// The image background always shows for item icons, since this popup has no spell
			// grade sprites.
			GoImageBG.SetActive(true);
		}
		else
		{
			SpImage.cachedGameObject.SetActive(false);
			uiHeroInfo.cachedGameObject.SetActive(true);
		}
		
		Utility.Game.sharedSB.Length = 0;
	}
	
	public void OpenPopup_CustomImage(string strTitle, string strDesc, string strImage, bool bImageBG = false, ResultDelegate result = null)
	{
		LbPopupTitle.text = strTitle;
		
		if(string.IsNullOrEmpty(strDesc) == false)
		{
			LbDesc.text = strDesc;
			LbDesc.cachedTransform.localScale = Vector3.one;
			TrMove.localPosition = vDescEnablePos;
		}
		else
		{
			LbDesc.cachedTransform.localScale = Popup_MessageImage.DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}
		
		uiHeroInfo.cachedGameObject.SetActive(false);
		SpImage.cachedGameObject.SetActive(true);
		
		SpImage.spriteName = strImage;
		// Unlike Popup_MessageImage, the sprite is not resized after its name changes.
		GoImageBG.SetActive(bImageBG);
		
		OpenWindow(result);
	}
	
	public void OpenPopup_CustomHero(string strTitle, string strDesc, int iHeroIndex, int iHeroLevel = 0, int iHeroGrade = 0, ResultDelegate result = null)
	{
		LbPopupTitle.text = strTitle;
		
		if(string.IsNullOrEmpty(strDesc) == false)
		{
			LbDesc.text = strDesc;
			LbDesc.cachedTransform.localScale = Vector3.one;
			TrMove.localPosition = vDescEnablePos;
		}
		else
		{
			LbDesc.cachedTransform.localScale = Popup_MessageImage.DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}
		
		uiHeroInfo.SetData(iHeroIndex, iHeroLevel, 0, iHeroGrade, false, false, true);
		uiHeroInfo.cachedGameObject.SetActive(true);
		SpImage.cachedGameObject.SetActive(false);
		
		OpenWindow(result);
	}

	public void OnClick_Buy()
	{
		// Passes true to CloseWindow, where Cancel passes false.
		CloseWindow(true);
	}
	
	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}
}
