/*
 * Fills equipment UI widgets from an EquipmentInfo. Set fills, in this order, the enchant text and
 * the name, the main and bonus options, the item object, and the set-option text. Each helper
 * skips any widget passed as null, so a caller can fill only part of a view or call one helper on
 * its own. With null info, Set, SetName, SetEnchantedName and SetOptions return without changing
 * anything.
 */
using UnityEngine;

public static class UIEquipmentInfoSetter
{
	/// <summary>
	/// set Equipment Item Infomations
	/// </summary>
	/// <param name="info">Equipemnt Info</param>
	/// <param name="lbEnchant">enchant label</param>
	/// <param name="lbItemName">item name label</param>
	/// <param name="lbMainOption">main option label</param>
	/// <param name="bonusOptions">bonus options</param>
	/// <param name="lbSetOption">set option label</param>
	/// <param name="equipments">item object</param>
	/// <param name="updateMainOptionColor">apply option label color</param>
	public static void Set(EquipmentInfo info, UILabel lbEnchant, UILabel lbItemName, UILabel lbMainOption, UIEquipBonusOptions bonusOptions, UILabel lbSetOption, UIEquipments equipments, bool updateMainOptionColor = false)
	{
		if(info == null)
			return;
		
		SetEnchantedName(info, lbEnchant, lbItemName);
		SetOptions(info, lbMainOption, bonusOptions, updateMainOptionColor);
		
		if(null != equipments)
		{
			equipments.SetData(info);
		}

		SetEquippingSetOption(lbSetOption, info.setNumber);
	}

	public static void SetEnchant(UILabel lbEnchant, int enchantValue)
	{
		if(null != lbEnchant)
		{
			// The text is stringPlus followed by the number's digits, e.g. enchant 3 gives
			// stringPlus then "3". The shared builder is emptied afterwards so the next user finds
			// it empty.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Utility.Game.stringPlus);
			Utility.Game.sharedSB.Append(enchantValue.ToString());
			lbEnchant.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
	}

	public static void SetName(EquipmentInfo info, UILabel lbItemName, int enchantValue)
	{
		if(info == null)
			return;
		
		if(null != lbItemName)
		{
			lbItemName.text = info.name;
			// The name colour follows the enchant level through ColorTable, so the same
			// enchantValue drives both the label and the colour.
			lbItemName.color = Utility.ColorTable.GetItemEnchantColor(enchantValue);
		}
	}

	public static void SetEnchantedName(EquipmentInfo info, UILabel lbEnchant, UILabel lbItemName)
	{
		if(info == null)
			return;
		
		int enchant = 0;
		if(info != null)
		{
			enchant = info.enchant;
		}
		
		SetEnchant(lbEnchant, enchant);
		SetName(info, lbItemName, enchant);
	}
	
	public static void SetOptions(EquipmentInfo info, UILabel lbMainOption, UIEquipBonusOptions bonusOptions, bool updateMainOptionColor)
	{
		if(info == null)
			return;
		
		if(null != lbMainOption)
		{
			lbMainOption.text = info.GetMainOptionValueName();
			// The alternate colour is chosen only when the caller asked for option colouring and
			// the item is sealed; otherwise the false case applies.
			lbMainOption.color = Utility.ColorTable.GetItemMainOptionColor(updateMainOptionColor && info.isSeal);
		}
		
		if(null != bonusOptions)
		{
			bonusOptions.SetData(info);
		}
	}

	public static void SetEquippingSetOption(UILabel lbSetOption, int setNumber)
	{
		if(null != lbSetOption)
		{
			// Uses only setNumber, so the set text can be filled without an EquipmentInfo.
			ResSetOption set = Singleton<ResourceManager>.instance.GetItemSet(setNumber);
			lbSetOption.text = set.GetFullOptionDesc();
		}
	}
}
