/*
 * Shows one popup for a single battle reward (equipment, hero or generic item) by switching panel
 * groups, filling the shared title and description labels, and then calling OpenWindow. The
 * instance is taken from the scene or built from the UIBattle bundle, and Awake removes duplicate
 * components. The equipment path also drives selling, and SelectedItem carries state from
 * OpenEquip to the sell handlers. OnClick_Sell checks ownership and asks for confirmation at grade
 * 5 or higher. While the auto battle result popup exists, the sale goes through the group sell
 * check popup and itemSellList; otherwise SelectedItem is sent alone, and NetItemSellCallback
 * empties the list, plays a sound and closes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Utility;

/// <summary>
/// 전투시 획득할수있는 영웅,스펠,장비,아이템에 대한 정보 제공
/// </summary>
public class Popup_BattleGet : SingletonUiInterface
{
	/// <summary>
	/// Cached singleton, set by Awake or by the instance getter and cleared in OnDestroy, so the
	/// next access finds or recreates the popup.
	/// </summary>
	protected static Popup_BattleGet s_Instance = null;

	/// <summary>
	/// OpenEquip and OpenHero show exactly one of these roots; OpenItem shows GoItem and
	/// additionally GoHero when the item has no icon sprite.
	/// </summary>
	public GameObject GoEquip;
	public GameObject GoHero;
	public GameObject GoItem;

	public UIButton BtConfirm;
	public UILabel LbTitleName;

	// 장비
	public UILabel LbMainOption;
	public UILabel LbSetName;
	public UIEquipments item;
	public UIEquipBonusOptions uiBonusOption;
	public UILabel LbSellCost;

	public GameObject EquipInfo;
	public GameObject EquipFullInfo;
	public UILabel LbEquipFullDec;
	// end

	// 영웅
	public UIHeroInfo uiHeroInfo;
	/// <summary>
	/// Hero passed to OpenHero; when it is non-null, its heroIndex and level replace the index and
	/// level arguments.
	/// </summary>
	public HeroInfo hInfo;
    public UILabel LbFullDesc;

	/// <summary>
	/// Hero resource index and level resolved by the last OpenHero call.
	/// </summary>
	int resIndex = 0;	// 영웅
	int level = 0;
	// end

	// 아이템
	public UISprite SpImage;
	public UILabel LbDesc;
	public UISprite SpItemBG;
	public UISprite SpSpellGrade;
	public UISprite SpSpellBG;
	// end

	EquipmentInfo SelectedItem = null;

	/// <summary>
	/// Batch sent in group sell mode: rebuilt in CallbackMultySell and emptied by a successful sell
	/// reply.
	/// </summary>
	List<EquipmentInfo> itemSellList = new List<EquipmentInfo>();

	/// <summary>
	/// Prefers an existing scene object; otherwise it instantiates the prefab named after this
	/// class from the UIBattle bundle, and Init runs only on that path.
	/// </summary>
	public static Popup_BattleGet instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = UnityEngine.Object.FindObjectOfType(typeof(Popup_BattleGet)) as Popup_BattleGet;
			}
			if (s_Instance == null)
			{
				GameObject go = UnityEngine.Object.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(Popup_BattleGet).Name, ResourceManager.StringKeys.ext, false));
				s_Instance = go.GetComponent(typeof(Popup_BattleGet)) as Popup_BattleGet;

				s_Instance.Init();
			}
			return s_Instance;
		}
	}
	public void OnDestroy()
	{
		s_Instance = null;
	}

	/// <summary>
	/// The first instance registers itself; a later duplicate destroys only this component, not its
	/// GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_BattleGet>();
		}
		else if (s_Instance != this)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
	}

	/// <summary>
	/// True while the auto battle result popup exists, which switches selling from a single item to
	/// a batch.
	/// </summary>
	bool bIsGroupSell
	{
		get
		{
			return Popup_AutoBattleResult.IsInstantiate();
		}
	}

	/// <summary>
	/// 장비 오픈
	/// msgType : MailBox_Full,
	/// </summary>
	public void OpenEquip(int iItemIndex, Popup_BattleGet.MesssageType msgType, EquipmentInfo eInfo, ResultDelegate resultDele = null)
	{
		GoEquip.SetActive(true);
		GoHero.SetActive(false);
		GoItem.SetActive(false);

		SelectedItem = eInfo;

		// With a real EquipmentInfo, the title is stringPlus, enchant, stringSpace and name,
		// coloured by enchant level, and the sell price is looked up from grade and bonus grade.
		if (SelectedItem != null)
		{
			var sb = Utility.Game.sharedSB;
			sb.Length = 0;
			sb.Append(Utility.Game.stringPlus);
			sb.Append(SelectedItem.enchant.ToString());
			sb.Append(Utility.Game.stringSpace);
			sb.Append(SelectedItem.name);
			LbTitleName.text = sb.ToString();
			LbTitleName.color = Utility.ColorTable.GetItemEnchantColor(SelectedItem.enchant);
			// sharedSB is a shared buffer, so it is emptied after each use to keep text from
			// leaking into other builders.
			sb.Length = 0;

			LbMainOption.text = SelectedItem.GetMainOptionValueName();

			ResSetOption _setData = Singleton<ResourceManager>.instance.GetItemSet(SelectedItem.setNumber);
			LbSetName.text = _setData.GetFullOptionDesc();

			item.SetData(SelectedItem);
			uiBonusOption.SetData(SelectedItem);

			ResItemSellingPrice sellingInfo = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectedItem.grade, SelectedItem.GetBonusGrade());
			LbSellCost.text = Utility.Game.GetMoneyFormatString(sellingInfo.iSellingPrice);

			item.SetData(SelectedItem);
		}
		else
		{
			// With only a resource index, enchant is fixed at 0, the name comes from the resource
			// table and the slot is shown with no option.
			int iEnchant = 0;
			StringBuilder sb = Utility.Game.sharedSB;
			sb.Length = 0;
			sb.Append(Utility.Game.stringPlus);
			sb.Append(iEnchant.ToString());
			sb.Append(Utility.Game.stringSpace);
			ResItem itemData = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
			sb.Append(itemData.Name);
			LbTitleName.text = sb.ToString();
			LbTitleName.color = ColorTable.GetItemEnchantColor(iEnchant);
			sb.Length = 0;

			item.SetData(iItemIndex, eITEMOPTION.NONE, 0, 0);
		}

		// None shows the detail view and hides confirm; the mailbox cases show the notice view
		// with its message and confirm. SelectOption has no case, so the panels keep their
		// previous state.
		switch (msgType)
		{
			case MesssageType.MailBox_Full:
				EquipInfo.SetActive(false);
				EquipFullInfo.SetActive(true);
				BtConfirm.cachedGameObject.SetActive(true);
				LbEquipFullDec.text = Localization.Get(LocKeys.Msg_Take_EquipFull);

				break;
			case MesssageType.MailBox_NoFull:
				EquipInfo.SetActive(false);
				EquipFullInfo.SetActive(true);
				BtConfirm.cachedGameObject.SetActive(true);
				LbEquipFullDec.text = Localization.Get(LocKeys.Msg_Take_NoFull);

				break;
			case MesssageType.None:
				EquipInfo.SetActive(true);
				EquipFullInfo.SetActive(false);
				BtConfirm.cachedGameObject.SetActive(false);
				break;
		}

		OpenWindow(resultDele);
	}

	public void OnClick_Sell()
	{
		// Selling works only after OpenEquip received an EquipmentInfo.
		if (SelectedItem == null)
		{
			return;
		}

		// A uid that is missing from the account's items means the item is already gone, so only a
		// message is shown.
		if (Singleton<AccountInfo>.instance.Items.ContainsKey(SelectedItem.uid) == false)
		{
			string msg = Localization.Get(LocKeys.Msg_AlreadySell);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, msg);
			return;
		}

		if (bIsGroupSell)
		{
			Popup_AutoBattleResult.instance.SetEquipList();
		}
		// Grade 5 and above opens a two-button box with the price, and its answer reaches
		// CallbackSwitchPopup; for example, grade 4 skips the box and calls
		// CallbackSwitchPopup(true) directly.
		if (SelectedItem.grade >= 5)
		{
			ResItemSellingPrice sellingInfo = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectedItem.grade, SelectedItem.GetBonusGrade());
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_SellItemAsk), sellingInfo.iSellingPrice);

			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackSwitchPopup, string.Empty, Utility.Game.sharedSB.ToString());
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			CallbackSwitchPopup(true);
		}
	}

	/// <summary>
	/// Cancelling does nothing. Confirming in group mode opens the group sell check with the item
	/// and the result popup's DicEquipGet; in single mode it sells right away.
	/// </summary>
	void CallbackSwitchPopup(bool bResult)
	{
		if (bResult)
		{
			if (bIsGroupSell)
			{
				Singleton_AssetUI<Popup_GroupSellCheck>.instance.OpenPopup_Equip(SelectedItem, CallbackMultySell, Popup_AutoBattleResult.instance.DicEquipGet);
			}
			else
			{
				PopupCallbackSell(true);
			}
		}
	}

	/// <summary>
	/// The list is cleared first so an earlier batch is not resent; isCheck true sells every
	/// returned item, otherwise only SelectedItem.
	/// </summary>
	void CallbackMultySell(bool bResult, bool isCheck, List<EquipmentInfo> items)
	{
		if (bResult)
		{
			itemSellList.Clear();
			if (isCheck)
			{
				itemSellList.AddRange(items);
			}
			else
			{
				itemSellList.Add(SelectedItem);
			}
			PopupCallbackSell(true);
		}
	}

	/// <summary>
	/// In group mode the queued list is sent; it is emptied on a successful reply and rebuilt
	/// from scratch at the start of each group sale.
	/// </summary>
	void PopupCallbackSell(bool bResult)
	{
		if (bResult == false) return;

		// The server reply is routed to NetItemSellCallback.
		var packet = (NetWork_HeroItemSale)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE, this.NetItemSellCallback);
		if (bIsGroupSell)
		{
			packet.Send(itemSellList);
		}
		else
		{
			packet.Send(SelectedItem);
		}

	}

	/// <summary>
	/// On failure the popup stays open and the list is kept; on success the list is emptied, the
	/// sell sound plays and the window closes.
	/// </summary>
	void NetItemSellCallback(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;

		if (itemSellList != null)
		{
			itemSellList.Clear();
		}
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_sell, eSoundType.SoundsUI);

		CloseWindow();
	}

	/// <summary>
	/// 영웅 오픈
	/// msgType : MailBox_Full,
	/// </summary>
	public void OpenHero(int iResIndex, Popup_BattleGet.MesssageType msgType = Popup_BattleGet.MesssageType.None, int iLevel = 0, HeroInfo info = null, ResultDelegate resultDele = null)
	{
		GoEquip.SetActive(false);
		GoHero.SetActive(true);
		GoItem.SetActive(false);

		// An owned hero is shown from its HeroInfo; otherwise a preview is built from the index
		// and level.
		hInfo = info;
		if (hInfo != null)
		{
			iResIndex = hInfo.heroIndex;
			iLevel = hInfo.level;
		}

		resIndex = iResIndex;
		level = iLevel;

		if (hInfo != null)
		{
			uiHeroInfo.SetData(hInfo, false, false);
		}
		else
		{
			uiHeroInfo.SetData(resIndex, level, 0, 0, false, false, true);
		}

		// The title always uses the creature resource name in white, not an enchant colour.
		ResCreature resData = Singleton<ResourceManager>.instance.GetResCreature(resIndex);
		LbTitleName.text = resData.Name;
		LbTitleName.color = UnityEngine.Color.white;

		// Only the mailbox cases show LbFullDesc, each with its notice text.
		switch (msgType)
		{
			case MesssageType.MailBox_Full:
				LbFullDesc.cachedGameObject.SetActive(true);
				LbFullDesc.text = Localization.Get(LocKeys.Msg_Take_HeroFull);
				break;
			case MesssageType.MailBox_NoFull:
				LbFullDesc.cachedGameObject.SetActive(true);
				LbFullDesc.text = Localization.Get(LocKeys.Msg_Take_NoFull);
				break;
			case MesssageType.None:
				LbFullDesc.cachedGameObject.SetActive(false);
				break;
		}

		OpenWindow(resultDele);
	}

	/// <summary>
	/// 아이템 오픈
	/// iSubValue : 보상 오픈 output 체크아이템 갯수(골드 value) (보상 아이템의 경우 dummy)
	/// msgType : MailBox_Full
	/// </summary>
	public void OpenItem(int iItemIndex, int iSubValue = 0, Popup_BattleGet.MesssageType msgType = Popup_BattleGet.MesssageType.None, ResultDelegate resultDele = null)
	{
		// Title, description and icon are derived per item type; sharedSB is emptied first and
		// again after the switch.
		ResItem resData = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
		Utility.Game.sharedSB.Length = 0;

		string title = string.Empty;
		string desc = string.Empty;
		string spriteName = resData.IconName;
		// The popup is reused, so the backgrounds are reset to the plain item look; the Spell case
		// may swap them.
		if (!SpItemBG.cachedGameObject.activeSelf)
		{
			SpItemBG.cachedGameObject.SetActive(true);
		}
		if (SpSpellBG.cachedGameObject.activeSelf)
		{
			SpSpellBG.cachedGameObject.SetActive(false);
		}
		if (SpSpellGrade.cachedGameObject.activeSelf)
		{
			SpSpellGrade.cachedGameObject.SetActive(false);
		}

		switch (resData.Type)
		{
			// A resource count above 1 wins over iSubValue: for example, iCount 3 gives " +3",
			// while iCount 1 with iSubValue 5 gives " +5".
			case ResItem.eType.SpellsBook:
				Utility.Game.sharedSB.Append(resData.Name);
				if (resData.iCount > 1)
				{
					Utility.Game.sharedSB.AppendFormat(" +{0}", resData.iCount);
				}
				else if (iSubValue > 0)
				{
					Utility.Game.sharedSB.AppendFormat(" +{0}", iSubValue);
				}
				title = Utility.Game.sharedSB.ToString();

				ResSpellsBook spellsBook = Singleton<ResourceManager>.instance.GetResSpellsBook(resData.Index);
				if (spellsBook != null)
				{
					desc = spellsBook.Desc;
				}
				break;

			// spriteName is emptied here, so the hero panel replaces the icon; the description
			// shows the stones needed for the hero's grade and the count owned for its group.
			case ResItem.eType.Soulstone:
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resData.Name, resData.iCount);
				title = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				// 영웅 소울스톤인 경우, RefIndex가 영웅Index로 설정됨
				ResCreature heroData = Singleton<ResourceManager>.instance.GetResCreature(resData.RefIndex);
				ResSoulStone needSoulstoneData = Singleton<ResourceManager>.instance.GetResSoulStone(heroData.Grade);
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GetSoulStoneDesc), resData.Name, needSoulstoneData.NeedSoulStone, heroData.Name,
									Singleton<AccountInfo>.instance.GetSoulStoneCount(heroData.GroupID));
				desc = Utility.Game.sharedSB.ToString();

				// 영웅 소울스톤 획득시 UIHeroInfo셋팅
				spriteName = string.Empty;
				uiHeroInfo.SetData(heroData.Index, 0, 0, 0, false, false, true);
				uiHeroInfo.SetSoulStone(true);
				break;

			case ResItem.eType.Enchantstone:
				title = resData.Name;
				Utility.Game.sharedSB.Length = 0;
				desc = Localization.Get(LocKeys.EEStoneDesc);
				break;

			// When spell option data exists, the slot and grade sprites for its grade replace the
			// item background.
			case ResItem.eType.Spell:
				title = resData.Name;
				Utility.Game.sharedSB.Length = 0;
				desc = Localization.Get(LocKeys.GetSpellDesc);

				ResSpellOption spellData = Singleton<ResourceManager>.instance.GetResSpellOption(resData.Index);
				if (spellData != null)
				{
					SpSpellBG.cachedGameObject.SetActive(true);
					SpSpellGrade.cachedGameObject.SetActive(true);
					SpSpellBG.spriteName = Utility.Game.GetSpellSlotOfSprite(spellData.Grade);
					SpSpellGrade.spriteName = Utility.Game.GetSpellGradeSprite(spellData.Grade);
					SpItemBG.cachedGameObject.SetActive(false);
				}
				break;

			case ResItem.eType.EventLottery:
				title = resData.Name;
				break;

			case ResItem.eType.ARCANUM:
				{
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_NameGetCount), resData.Name, resData.iCount);
					title = Utility.Game.sharedSB.ToString();
					Utility.Game.sharedSB.Length = 0;
					desc = string.Empty;
				}
				break;
			// A positive iSubValue prefixes the money-formatted amount, for example
			// GetMoneyFormatString(1000), then stringSpace, then the item name.
			default:
				if (iSubValue > 0)
				{
					Utility.Game.sharedSB.Append(Utility.Game.GetMoneyFormatString(iSubValue));
					Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
				}
				Utility.Game.sharedSB.Append(resData.Name);

				title = Utility.Game.sharedSB.ToString();
				break;
		}

		Utility.Game.sharedSB.Length = 0;

		LbTitleName.text = title;
		LbTitleName.color = UnityEngine.Color.white;

		// The MailBox_NoFull notice replaces the type-specific description; every other message
		// type keeps desc.
		if (msgType == MesssageType.MailBox_NoFull)
		{
			LbDesc.text = Localization.Get(LocKeys.Msg_Take_NoFull);
		}
		else
		{
			LbDesc.text = desc;
		}

		GoEquip.SetActive(false);
		GoItem.SetActive(true);

		// A non-empty sprite shows the icon; an empty one (the soulstone case) shows the hero
		// panel with its notice label hidden.
		if (string.IsNullOrEmpty(spriteName) == false)
		{
			GoHero.SetActive(false);

			SpImage.cachedGameObject.SetActive(true);
			SpImage.spriteName = spriteName;
		}
		else
		{
			GoHero.SetActive(true);

			uiHeroInfo.cachedGameObject.SetActive(true);
			LbFullDesc.cachedGameObject.SetActive(false);
			SpImage.cachedGameObject.SetActive(false);
		}

		OpenWindow(resultDele);
	}

	public void OnClick_Confirm()
	{
		CloseWindow();
	}

	/// <summary>
	/// None shows the plain view; MailBox_Full and MailBox_NoFull add a storage notice.
	/// </summary>
	public enum MesssageType
	{
		None,
		MailBox_Full,
		MailBox_NoFull,
		SelectOption,
	}
}
