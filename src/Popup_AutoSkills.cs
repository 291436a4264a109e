/*
 * Lists one ON/OFF row for each visible skill button of the battle UI and, in guild raid modes,
 * adds the raid member auto-summon control. Clicks flip bits in PlayerController.pc's
 * AutoSkillFlag, and SetAutoSkill also saves them to PlayerPrefs. Labels and the summon control
 * are reused across openings, and UpdateRows redraws them after each change. PlayerController.pc
 * must exist while the popup is used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-battle popup to turn each party skill's auto use on or off (and, in a guild raid, the raid
/// members' auto summon), through PlayerController's auto skill flags.
/// </summary>
public class Popup_AutoSkills : Singleton_AssetUI<Popup_AutoSkills>
{
	public static readonly string strAutoSkillOn = "battle_auto_on";
	public static readonly string strAutoSkillOff = "battle_auto_off";

	public UIGrid Grid;
	public UIButton BtClose;

	UIBattleMain battleUI;
	readonly List<UILabel> rows = new List<UILabel>();
	readonly List<int> rowSlots = new List<int>();
	AutoSummonGuild summonGuild;

	public void OpenPopup(UIBattleMain InBattleUI, ResultDelegate resultDele = null)
	{
		battleUI = InBattleUI;
		// Rebuilt on each opening from the active skill buttons; it holds their slot numbers, not
		// the button indexes.
		rowSlots.Clear();
		for (int i = 0; i < battleUI.Skills.Length; ++i)
		{
			if (battleUI.Skills[i] != null && battleUI.Skills[i].cachedGameObject.activeSelf)
				rowSlots.Add(battleUI.Skills[i].GetSlotNum());
		}
		// Labels are only ever added and reused later; the loop below hides any beyond the current
		// row count.
		while (rows.Count < rowSlots.Count)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject);
			go.name = "AutoSkill" + rows.Count;
			// Each click delegate keeps its own row: the third label made gets row 2.
			int row = rows.Count;
			UIEventListener.Get(go).onClick = delegate { OnClickToggle(row); };
			rows.Add(go.AddComponent<UILabel>());
		}
		for (int i = 0; i < rows.Count; ++i)
			rows[i].gameObject.SetActive(i < rowSlots.Count);

		bool isRaid = SceneController.Mode == eBattleMode.GUILDRAID || SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE;
		// The summon control is made on the first raid opening and only hidden in other modes.
		if (isRaid && summonGuild == null)
			summonGuild = NGUITools.AddChild(Grid.gameObject, AutoSummonGuild.GetPrefab_AutoSummonGuild() as GameObject).GetComponent<AutoSummonGuild>();
		if (summonGuild != null)
		{
			summonGuild.gameObject.SetActive(isRaid);
			if (isRaid) summonGuild.UpdateHeroData();
		}
		UpdateRows();
		Grid.Reposition();
		OpenWindow(resultDele);
	}

	void UpdateRows()
	{
		for (int i = 0; i < rowSlots.Count; ++i)
			rows[i].text = string.Format("{0} {1}: {2}", Localization.Get(LocKeys.AutoSkill), rowSlots[i] + 1, PlayerController.pc.IsAutoSkill(rowSlots[i]) ? "ON" : "OFF");
		if (summonGuild != null && summonGuild.gameObject.activeSelf)
			summonGuild.UpdateAutoSummon(PlayerController.CheckAutoSkillFlag(PlayerController.pc.AutoSkillFlag, PlayerController.eAutoSkill.GUILDRAID_MEMBER_SUMMON));
	}

	public void OnClickToggle(int row)
	{
		// Guards clicks that name a row with no slot in the current list.
		if (row < 0 || row >= rowSlots.Count) return;
		SetAuto(rowSlots[row], !PlayerController.pc.IsAutoSkill(rowSlots[row]));
		UpdateRows();
	}

	static void SetAuto(int slot, bool bAuto)
	{
		// Slot n maps to flag bit 1 << n; slot 2 becomes SLOT_3, value 4.
		PlayerController.pc.SetAutoSkill((PlayerController.eAutoSkill)(1 << slot), bAuto);
	}

	public void OnClickAllOn()
	{
		for (int i = 0; i < rowSlots.Count; ++i)
			SetAuto(rowSlots[i], true);
		UpdateRows();
	}

	public void OnClickAllOff()
	{
		for (int i = 0; i < rowSlots.Count; ++i)
			SetAuto(rowSlots[i], false);
		UpdateRows();
	}

	// Sent upwards by AutoSummonGuild's button.
	public void OnClickAutoSummonRaid()
	{
		// Flips the raid summon bit, leaving the skill slot bits as they are.
		PlayerController.pc.SetAutoSkill(PlayerController.eAutoSkill.GUILDRAID_MEMBER_SUMMON, !PlayerController.CheckAutoSkillFlag(PlayerController.pc.AutoSkillFlag, PlayerController.eAutoSkill.GUILDRAID_MEMBER_SUMMON));
		UpdateRows();
	}

	public void OnClickClose()
	{
		CloseWindow(true);
	}
}
