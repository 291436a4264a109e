using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result of repeated or instant battles: the goods summed over the runs and every item won,
/// equipment selectable to sell (group selling reads DicEquipGet).
/// </summary>
public class Popup_AutoBattleResult : Singleton_AssetUI<Popup_AutoBattleResult>
{
	public enum eType
	{
		WorldMapInstantComplete,
		AutoNextBattleResult,
		AutoNextBattleResult_Arena,
		ContinuousBattleResult,
	}

	public UILabel LbTitle;
	public UILabel LbCount;
	public UILabel LbGold;
	public UILabel LbKey;
	public UILabel LbCrystal;
	public UILabel LbTrophy;
	public UILabel LbExpDrug;
	public UIGrid ItemGrid;
	public UIScrollView ItemScroll;
	public UIButton BtClose;

	/// <summary>Equipment won in these runs that the account still holds, by uid.</summary>
	public Dictionary<long, EquipmentInfo> DicEquipGet = new Dictionary<long, EquipmentInfo>();

	eType type;
	AutoBattleResultData data;
	int mapIndex;

	public void OpenResult(eType InType, int iCount, AutoBattleResultData InData, int InMapIndex = 0)
	{
		type = InType;
		data = InData;
		mapIndex = InMapIndex;
		LbTitle.text = Localization.Get(InType.ToString());
		LbCount.text = iCount.ToString();
		LbGold.text = Utility.Game.GetMoneyFormatString(data.iGold);
		LbKey.text = Utility.Game.GetMoneyFormatString(data.iKey);
		LbCrystal.text = Utility.Game.GetMoneyFormatString(data.iCrystal);
		LbTrophy.text = Utility.Game.GetMoneyFormatString(InType == eType.AutoNextBattleResult_Arena ? data.iTrophy : data.iWinnersPoint);
		LbExpDrug.text = Utility.Game.GetMoneyFormatString(data.iExpDrug);
		SetEquipList();
		UpdateItems();
		OpenWindow();
	}

	public void OpenResult_PersonalRaid(eType InType, int iCount, AutoBattleResultData InData)
	{
		OpenResult(InType, iCount, InData);
	}

	/// <summary>Rebuilds DicEquipGet from the won items; sold ones are no longer in the account.</summary>
	public void SetEquipList()
	{
		DicEquipGet.Clear();
		if (data == null || data.ListBattleInfo == null)
			return;
		for (int i = 0; i < data.ListBattleInfo.Count; ++i)
		{
			EquipmentInfo eInfo = data.ListBattleInfo[i].GetItem as EquipmentInfo;
			if (eInfo != null && Singleton<AccountInfo>.instance.Items.ContainsKey(eInfo.uid))
				DicEquipGet[eInfo.uid] = eInfo;
		}
	}

	void UpdateItems()
	{
		Transform parent = ItemGrid.transform;
		while (parent.childCount > 0)
			DestroyImmediate(parent.GetChild(0).gameObject);
		if (data.ListBattleInfo != null)
		{
			for (int i = 0; i < data.ListBattleInfo.Count; ++i)
			{
				ItemInfo item = data.ListBattleInfo[i].GetItem;
				if (item is HeroInfo)
				{
					GameObject go = NGUITools.AddChild(ItemGrid.gameObject, UIHeroInfo.GetPrefab_UIHeroInfo() as GameObject);
					go.GetComponent<UIHeroInfo>().SetData((HeroInfo)item);
				}
				else if (item is EquipmentInfo)
				{
					GameObject go = NGUITools.AddChild(ItemGrid.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(UIEquipments).Name));
					UIEquipments ui = go.GetComponent<UIEquipments>();
					ui.SetData((EquipmentInfo)item);
					ui.eventDele = OnSelectEquip;
				}
			}
		}
		ItemGrid.Reposition();
		ItemScroll.ResetPosition();
	}

	void OnSelectEquip(EquipmentInfo eInfo)
	{
		if (Singleton<AccountInfo>.instance.Items.ContainsKey(eInfo.uid))
			Popup_BattleGet.instance.OpenEquip(eInfo.index, Popup_BattleGet.MesssageType.None, eInfo, OnEquipPopupClosed);
	}

	void OnEquipPopupClosed(bool bResult)
	{
		// Items sold from the equipment popup (alone or as a group) leave the list.
		if (data.ListBattleInfo != null)
			data.ListBattleInfo.RemoveAll(b => b.GetItem is EquipmentInfo && !Singleton<AccountInfo>.instance.Items.ContainsKey(b.GetItem.uid));
		SetEquipList();
		UpdateItems();
	}

	public void OnClickClose()
	{
		CloseWindow(true);
		// The result window is made for one result; the next one builds a new one, so group
		// selling (IsInstantiate) applies only while it is shown.
		Destroy(cachedGameObject);
	}
}
