/*
 * Detail panel for one equipment item: Open stores the item and fills its labels through
 * UIEquipmentInfoSetter.Set with main-option colouring on, or closes on null. Close clears
 * SelectedItem and hides the panel.
 */
using UnityEngine;

public class UIEquipmentDetailView : MonoBehaviour
{
	[SerializeField] private UILabel		_lbItemName = null;
	[SerializeField] private UILabel		_lbEnchant = null;
	[SerializeField] private UILabel		_lbMainOption = null;
	[SerializeField] private UILabel		_lbSetOption = null;

	[SerializeField] private UIEquipments	_item = null;
	
	[SerializeField] private UIEquipBonusOptions _bonusOption = null;

	public EquipmentInfo SelectedItem;

	public void Open(EquipmentInfo eInfo)
	{
		SelectedItem = eInfo;
		// A null item hides the panel instead of leaving earlier data showing.
		if(SelectedItem == null)
		{
			Close();
			return;
		}

		UIEquipmentInfoSetter.Set(eInfo, _lbEnchant, _lbItemName, _lbMainOption, _bonusOption, _lbSetOption, _item, true);

		gameObject.SetActive(true);
	}

	public void OnButtonClose()
	{
		Close();
	}

	public void Close()
	{
		SelectedItem = null;
		gameObject.SetActive(false);
	}
}
