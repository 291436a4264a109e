/*
 * Shows a popup with a title, an optional description and either an item icon or a hero portrait.
 * OpenPopup builds the content from an item resource through SetItemInfo and then opens the
 * window, while the two custom openers set the same widgets from values the caller passes. Init
 * must run before any opener, because it records the two layout positions that the description
 * toggle switches between. SetItemInfo builds its strings in the shared Utility.Game.sharedSB and
 * clears it before and after use.
 */
using UnityEngine;

public class Popup_MessageImage : Singleton_AssetUI<Popup_MessageImage>
{
	/// <summary>
	/// Flattens the description label to zero height but keeps its object active.
	/// Popup_MessageImage_Buy uses it as well.
	/// </summary>
	public static readonly Vector3 DescDisableScale = new Vector3(1.0f, 0, 1.0f);
	/// <summary>
	/// Content positions with and without a description. Init fills both, and the no-description
	/// position sits 70 units lower.
	/// </summary>
	private Vector3 vDescEnablePos;
	private Vector3 vDescDisablePos;

	public Transform TrMove;
	public UISprite SpImage;
	public GameObject GoImageBG;
	public UIHeroInfo uiHeroInfo;
	public UILabel LbPopupTitle;
	public UILabel LbDesc;
	public UILabel LbButton;
	public UISprite SpSpellGrade;
	public UISprite SpSpellBG;

	/// <summary>
	/// Checks the base class's s_Instance, so callers can test for the popup without creating it.
	/// </summary>
	public static bool IsInstantiate()
	{
		return (s_Instance != null);
	}

	public override void Init()
	{
		base.Init();

		// The position set in the scene counts as the layout with a description. For example, (0,
		// 120, 0) gives a no-description position of (0, 50, 0).
		vDescEnablePos = TrMove.localPosition;
		vDescDisablePos = vDescEnablePos;
		vDescDisablePos.y -= 70;
	}

	public void OpenPopup(int iItemIndex, int iSubValue = 0, Popup_BattleGet.MesssageType msgType = Popup_BattleGet.MesssageType.None, ResultDelegate result = null)
	{
		SetItemInfo(iItemIndex, iSubValue, msgType);

		OpenWindow(result);
	}

	/// <summary>
	/// If the item lookup returns null, no widget is touched, so the popup keeps whatever it showed
	/// last.
	/// </summary>
	void SetItemInfo(int iItemIndex, int iSubValue, Popup_BattleGet.MesssageType msgType)
	{
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
		if (resItem == null)
			return;

		Utility.Game.sharedSB.Length = 0;
		string strTitle = string.Empty;
		string strDesc = string.Empty;

		// default image
		string strIconName = resItem.IconName;

		// Hides the spell grade sprites first so that only the Spell case turns them back on. The
		// image background check further down reads their state.
		if (SpSpellBG.cachedGameObject.activeSelf == true)
			SpSpellBG.cachedGameObject.SetActive(false);

		if (SpSpellGrade.cachedGameObject.activeSelf == true)
			SpSpellGrade.cachedGameObject.SetActive(false);


		switch (resItem.Type)
		{
		case ResItem.eType.SpellsBook:
			{
				// 제목
				Utility.Game.sharedSB.Append(resItem.Name);
				// The item's own count wins over iSubValue. For example, iCount 3 with iSubValue 5
				// gives "Name +3", and iCount 1 with iSubValue 5 gives "Name +5".
				if (resItem.iCount>1)
				{
					Utility.Game.sharedSB.AppendFormat(" +{0}", resItem.iCount);
				}
				else if (iSubValue > 0)
				{
					Utility.Game.sharedSB.AppendFormat(" +{0}", iSubValue);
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
				if (resItem.iCount > 0)
				{
					// Uses the item count when it is above zero and falls back to iSubValue
					// otherwise, filled into the localized name-and-count format.
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resItem.Name, resItem.iCount);
				}
				else
				{
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resItem.Name, iSubValue);
				}
				strTitle = Utility.Game.sharedSB.ToString();
				// Clears the buffer so the description does not start with the title text.
				Utility.Game.sharedSB.Length = 0;

				// image or toggle
				ResCreature resC = Singleton<ResourceManager>.instance.GetResCreature(resItem.RefIndex);
				ResSoulStone resSS = Singleton<ResourceManager>.instance.GetResSoulStone(resC.Grade);
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GetSoulStoneDesc), resItem.Name, resSS.NeedSoulStone, resC.Name, Singleton<AccountInfo>.instance.GetSoulStoneCount(resC.GroupID));
				strDesc = Utility.Game.sharedSB.ToString();
				// An empty icon name sends the display to the hero portrait branch below, which
				// shows the creature set up here.
				strIconName = string.Empty;

				uiHeroInfo.SetData(resC.Index, 0, 0, 0, false, false, true);
				uiHeroInfo.SetSoulStone(true);
			}
			break;
		case ResItem.eType.Globalbuff:
			{
				// 제목
				Utility.Game.sharedSB.Append(resItem.Name);
				strTitle = Utility.Game.sharedSB.ToString();

				// 설명
				ResGlobalBuff resGB = Singleton<ResourceManager>.instance.GetResGlobalBuff(resItem.RefIndex);
				strDesc = resGB.strDesc;
			}
			break;
		case ResItem.eType.Dice:
			{
				// 제목
				Utility.Game.sharedSB.Append(resItem.Name);
				Utility.Game.sharedSB.AppendFormat(" +{0}", resItem.iCount);
				strTitle = Utility.Game.sharedSB.ToString();
			}
			break;
		case ResItem.eType.EXPDrug:
		case ResItem.eType.ARCANUM:
			{
				// 제목
				Utility.Game.sharedSB.Append(resItem.Name);
				// Here iSubValue wins over the item count, the reverse of SpellsBook. For example,
				// iSubValue 0 with iCount 4 gives "Name x4".
				if (iSubValue > 0)
					Utility.Game.sharedSB.AppendFormat(" x{0}", iSubValue);
				else if (resItem.iCount > 1)
					Utility.Game.sharedSB.AppendFormat(" x{0}", resItem.iCount);

				strTitle = Utility.Game.sharedSB.ToString();
			}
			break;
		case ResItem.eType.Clearticket:
			{
				// 제목
				if(iSubValue > 0)
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resItem.Name, iSubValue);
				else
					Utility.Game.sharedSB.Append(resItem.Name);
				strTitle = Utility.Game.sharedSB.ToString();
			}
			break;

		case ResItem.eType.Spell:
			{
				if(iSubValue > 0)
				{
					// A positive iSubValue becomes a formatted amount prefix followed by a space,
					// placed before the item name.
					Utility.Game.sharedSB.Append(Utility.Game.GetMoneyFormatString(iSubValue));
					Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
				}

				Utility.Game.sharedSB.Append(resItem.Name);
				strTitle = Utility.Game.sharedSB.ToString();

				ResSpellOption resSO = Singleton<ResourceManager>.instance.GetResSpellOption(resItem.Index);
				// The slot background and grade sprites appear only when a spell option exists for
				// this item.
				if (resSO != null)
				{
					SpSpellBG.cachedGameObject.SetActive(true);
					SpSpellGrade.cachedGameObject.SetActive(true);

					SpSpellBG.spriteName = Utility.Game.GetSpellSlotOfSprite(resSO.Grade);
					SpSpellGrade.spriteName = Utility.Game.GetSpellGradeSprite(resSO.Grade);
				}
			}
			break;
		default:
			{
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

		// 상세설명 출력 여부 처리
		if (msgType == Popup_BattleGet.MesssageType.MailBox_NoFull)
		{
			strDesc = Localization.Get(LocKeys.Msg_Take_NoFull);
		}

		// With a description, the label shows at full scale and the content sits at the upper
		// position. With none, the label is flattened and the content drops 70 units.
		if (string.IsNullOrEmpty(strDesc) == false)
		{
			LbDesc.text = strDesc;
			LbDesc.cachedTransform.localScale = Vector3.one;
			TrMove.localPosition = vDescEnablePos;
		}
		else
		{
			LbDesc.cachedTransform.localScale = DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}

		if (string.IsNullOrEmpty(strIconName) == false)
		{
			SpImage.cachedGameObject.SetActive(true);
			uiHeroInfo.cachedGameObject.SetActive(false);

			SpImage.spriteName = strIconName;
			// Shows the plain image background only when the spell slot background is hidden, so
			// the two never appear together.
			if (SpSpellBG.cachedGameObject.activeSelf == false)
				GoImageBG.SetActive(true);
			else
				GoImageBG.SetActive(false);
		}
		else
		{
			SpImage.cachedGameObject.SetActive(false);
			uiHeroInfo.cachedGameObject.SetActive(true);
		}

		// Leaves the shared buffer empty for its next user.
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
			LbDesc.cachedTransform.localScale = DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}

		uiHeroInfo.cachedGameObject.SetActive(false);
		SpImage.cachedGameObject.SetActive(true);

		SpImage.spriteName = strImage;
		SpImage.AdjustBaseSize();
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
			LbDesc.cachedTransform.localScale = DescDisableScale;
			TrMove.localPosition = vDescDisablePos;
		}

		// Shows the hero with the given level and grade. The remaining arguments are the same
		// fixed values the Soulstone path uses.
		uiHeroInfo.SetData(iHeroIndex, iHeroLevel, 0, iHeroGrade, false, false, true);
		uiHeroInfo.cachedGameObject.SetActive(true);
		SpImage.cachedGameObject.SetActive(false);

		OpenWindow(result);
	}
}
