/*
 * Shows the selected kabbalah slot's name, the arena points left for it and its learnt skills,
 * redrawn by Refresh on open, on a slot change and after a successful skill reset. The slot index
 * is static, so it survives closing and reopening. The reset popup hands back a slot mask, which
 * is sent to the server. The sealed hero inventory opens straight from the last loaded list, or
 * after a warehouse load while the refresh flag is set.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Kabbalah temple (account skills): the kabbalah slots, the skills learnt in the selected slot
/// and the arena points left for it; also opens the sealed hero inventory and the skill reset.
/// </summary>
public class UIKabbalahTemple : MonoBehaviour, IManagerUI
{
	/// <summary>The selected kabbalah slot (index of Account.UsedArenaPoint).</summary>
	public static int LastSelectedType = 0;
	/// <summary>Set when a hero was sealed elsewhere: the sealed list is loaded again before it is shown.</summary>
	public static bool heroSealedNeedRefresh = true;

	public UILabel LbSlotName;
	public UILabel LbPoint;
	public UILabel LbSkills;

	public void OpenUI()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	public void CloseUI(bool bDontDestroy)
	{
		gameObject.SetActive(false);
	}

	void Refresh()
	{
		AccountInfo info = Singleton<AccountInfo>.instance;
		// Max(1, …) keeps the clamp range valid when no slot count is known: with 0 slots the
		// index is forced to 0.
		int slotCount = Mathf.Max(1, info.Kabbalah.maxSlotCount);
		LastSelectedType = Mathf.Clamp(LastSelectedType, 0, slotCount - 1);
		LbSlotName.text = info.Kabbalah.GetName(LastSelectedType);
		// A missing array, or one shorter than the slot index, counts as 0 points used.
		int used = info.account.UsedArenaPoint != null && LastSelectedType < info.account.UsedArenaPoint.Length ? info.account.UsedArenaPoint[LastSelectedType] : 0;
		// Points left are all points ever held minus this slot's use, e.g. consumed 300 +
		// remaining 200 - used 120 gives 380.
		LbPoint.text = Utility.Game.GetMoneyFormatString(info.account.ConsumedArenaPoint + info.account.Arenapoint - used);
		StringBuilder sb = new StringBuilder();
		Dictionary<int, int> skills = info.Kabbalah.SelectKabbalahDictionary(LastSelectedType);
		// A null dictionary leaves the skill label empty.
		if (skills != null)
			foreach (KeyValuePair<int, int> kv in skills)
				sb.AppendFormat("{0} Lv.{1}\n", kv.Key, kv.Value);
		LbSkills.text = sb.ToString();
	}

	public void OnClick_NextSlot() { ++LastSelectedType; if (LastSelectedType >= Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount) LastSelectedType = 0; Refresh(); }
	/// <summary>
	/// Max(0, …) wraps to 0 rather than -1 when the slot count is 0.
	/// </summary>
	public void OnClick_PrevSlot() { --LastSelectedType; if (LastSelectedType < 0) LastSelectedType = Mathf.Max(0, Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount - 1); Refresh(); }

	public void OnClick_SkillReset()
	{
		Singleton_AssetUI<Popup_KabbalahSkillReset>.instance.OpenPopup(SendSkillReset);
	}

	void SendSkillReset(int slotMask)
	{
		NetWork_Reset_Kavala_Skill packet = (NetWork_Reset_Kavala_Skill)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESET_KAVALA_SKILL, NetAck_SkillReset);
		packet.Send(slotMask);
	}

	void NetAck_SkillReset(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			// A failed reset keeps the old view.
			return;
		}
		Refresh();
	}

	public void OnClick_SealedHero()
	{
		if (!heroSealedNeedRefresh)
		{
			Popup_SealedHeroInventory.instance.OpenPopup(NetWork_WareHouseLoad.SealedHeroes);
			return;
		}
		NetWork_WareHouseLoad packet = (NetWork_WareHouseLoad)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WAREHOUSE_LOAD, NetAck_WareHouse);
		packet.Send();
	}

	void NetAck_WareHouse(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		// The flag is cleared only on success, so a failed load is tried again on the next click.
		heroSealedNeedRefresh = false;
		Popup_SealedHeroInventory.instance.OpenPopup(NetWork_WareHouseLoad.SealedHeroes);
	}

	public void ReturnMenu()
	{
		if (MainLobbyController.mc != null)
			MainLobbyController.mc.PopUIStack();
	}
}
