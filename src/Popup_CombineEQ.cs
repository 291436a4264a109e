using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment combine popup: the player picks unequipped, unheld items from the inventory list into
/// the material slots and combines them into a new piece (a combine row of the item table for that
/// many materials gives its chance). A tutorial may veto adding a material through
/// PreAddMaterialEventDele.
/// </summary>
public class Popup_CombineEQ : Singleton_AssetUI<Popup_CombineEQ>
{
	public const int MaxMaterialCount = 5;

	public UIGrid SlotGrid;
	public UIGrid ItemGrid;
	public UIScrollView ItemScroll;
	public UILabel LbSelectedCount;
	public UILabel LbProbability;

	/// <summary>Asked before a material is added; false refuses it.</summary>
	public System.Func<bool> PreAddMaterialEventDele;

	readonly List<UICombineEQSlot> slots = new List<UICombineEQSlot>();
	readonly List<EquipmentInfo> selected = new List<EquipmentInfo>();

	public int SelectedItemCount { get { return selected.Count; } }

	public void OpenPopup(ResultDelegate resultDele = null)
	{
		selected.Clear();
		while (slots.Count < MaxMaterialCount)
		{
			GameObject go = NGUITools.AddChild(SlotGrid.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIItemCombine, typeof(UICombineEQSlot).Name));
			UICombineEQSlot slot = go.GetComponent<UICombineEQSlot>();
			slot.SetEssentialSlot(slots.Count < 2);
			slot.SetOnSelectEvent(RemoveMaterial);
			slots.Add(slot);
		}
		SlotGrid.Reposition();
		UpdateItemList();
		UpdateSlots();
		OpenWindow(resultDele);
	}

	void UpdateItemList()
	{
		Transform parent = ItemGrid.transform;
		while (parent.childCount > 0)
			DestroyImmediate(parent.GetChild(0).gameObject);
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(UIEquipments).Name);
		foreach (EquipmentInfo eInfo in Singleton<AccountInfo>.instance.Items.Values)
		{
			if (eInfo.isEquip || eInfo.isHold || selected.Contains(eInfo))
				continue;
			UIEquipments ui = NGUITools.AddChild(ItemGrid.gameObject, prefab).GetComponent<UIEquipments>();
			ui.SetData(eInfo);
			ui.eventDele = AddMaterial;
		}
		ItemGrid.Reposition();
		ItemScroll.ResetPosition();
	}

	void AddMaterial(EquipmentInfo eInfo)
	{
		if (selected.Count >= slots.Count || selected.Contains(eInfo))
			return;
		if (PreAddMaterialEventDele != null && !PreAddMaterialEventDele())
			return;
		selected.Add(eInfo);
		UpdateSlots();
		UpdateItemList();
	}

	void RemoveMaterial(EquipmentInfo eInfo)
	{
		if (selected.Remove(eInfo))
		{
			UpdateSlots();
			UpdateItemList();
		}
	}

	void UpdateSlots()
	{
		for (int i = 0; i < slots.Count; ++i)
			slots[i].SetData(i < selected.Count ? selected[i] : null);
		LbSelectedCount.text = string.Format("{0}/{1}", selected.Count, slots.Count);
		ResItemCombine combine = Singleton<ResourceManager>.instance.GetResItemCombine(selected.Count);
		if (combine != null)
		{
			LbProbability.text = string.Format("{0}%", combine.probability);
		}
		else
		{
			LbProbability.text = string.Empty;
		}
	}

	/// <summary>Sends the picked materials when the item table has a combine row for that many.</summary>
	public void OnClickCombine()
	{
		if (Singleton<ResourceManager>.instance.GetResItemCombine(selected.Count) == null)
		{
			return;
		}
		NetWork_HeroItemCombine packet = (NetWork_HeroItemCombine)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_COMBINE, NetAck_Combine);
		packet.Send(selected);
	}

	void NetAck_Combine(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}
		NetWork_HeroItemCombine packet = (NetWork_HeroItemCombine)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_COMBINE);
		selected.Clear();
		UpdateSlots();
		UpdateItemList();
		Popup_CombineResultEQ.instance.OpenPopup(packet.CombinedItem, packet.isExcellent);
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
