/*
 * A battle UI widget with a priority-target slider and an on/off toggle. It sends the player's
 * choices to ancestor objects by SendMessageUpwards, so whichever parent handles those message
 * names reacts.
 */
using UnityEngine;

public class AutoPriorityTarget : MonoBehaviour
{
	[SerializeField]
	private ButtonSlider SliderPriority;

	[SerializeField]
	private UIButton BtTogglePriority;

	[SerializeField]
	private UILabel LbTogglePriority;

	public static readonly string prefab_AutoPriorityTarget = "AutoPriorityTarget";

	public void InitAutoPriorityTarget(int index)
	{
		// The stored index is applied to the slider before the selection handler is attached.
		SliderPriority.ForceClickButton(index);
		SliderPriority.eventDele = SelectPriorityTarget;
	}

	public void UpdateAutoPriority(bool isAuto)
	{
		// The same sprite names as the auto-skill popup are used, so both toggles look alike.
		BtTogglePriority.normalSprite = (isAuto ? Popup_AutoSkills.strAutoSkillOn : Popup_AutoSkills.strAutoSkillOff);
		LbTogglePriority.text = (isAuto ? "ON" : "OFF");
	}

	public void OnClickPriorityTarget()
	{
		SendMessageUpwards("OnClickPriority_Constellation");
	}

	private void SelectPriorityTarget(int i)
	{
		SendMessageUpwards("OnSelectPriorityTarget_Constellation", i);
	}

	/// <summary>
	/// Looks up the prefab by the name in prefab_AutoPriorityTarget inside the UIBattle bundle.
	/// </summary>
	public static Object GetPrefab_AutoPriorityTarget()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIBattle, prefab_AutoPriorityTarget);
	}
}
