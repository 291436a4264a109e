using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic attendance calendar: one slot per day of the basic attendance table, days before today
/// stamped, today marked.
/// </summary>
public class Popup_Attendance : Singleton_AssetUI<Popup_Attendance>
{
	public UIGrid Grid;

	readonly List<UIAttendanceSlot> slots = new List<UIAttendanceSlot>();

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		List<ResAttendanceData> days = Singleton<ResourceManager>.instance.GetResAttendanceList(ResAttendanceData.eAttendanceType.Basic);
		int today = Singleton<AccountInfo>.instance.attendance.attendanceToday;
		Object prefab = UIAttendanceSlot.GetPrefab_UIAttendanceSlot();
		while (slots.Count < days.Count)
			slots.Add(NGUITools.AddChild(Grid.gameObject, prefab as GameObject).GetComponent<UIAttendanceSlot>());

		for (int i = 0; i < slots.Count; ++i)
		{
			bool used = i < days.Count;
			slots[i].cachedGameObject.SetActive(used);
			if (!used) continue;
			slots[i].slotDay = i + 1;
			UIAttendanceSlot.eSlotState state = slots[i].slotDay < today ? UIAttendanceSlot.eSlotState.Past
				: (slots[i].slotDay == today ? UIAttendanceSlot.eSlotState.Today : UIAttendanceSlot.eSlotState.Future);
			slots[i].SetData(state);
			slots[i].SpNowDaySelected.cachedGameObject.SetActive(state == UIAttendanceSlot.eSlotState.Today);
		}
		Grid.Reposition();
		base.OpenWindow(resultDele);
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// Shown once per attendance: the flag is cleared so the lobby chain does not open it again.
		Singleton<AccountInfo>.instance.attendance.isAttended = false;
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	public void OnClickClose()
	{
		CloseWindow(true);
	}
}
