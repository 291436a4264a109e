/*
 * A confirmation popup that locks or unlocks one equipment item, and can also cover the rest of
 * that item's set. OpenPopup fills the labels from the item's current hold state and resets the
 * set-item checkbox. The checkbox handler keeps IsHold_SetItem in step with the check sprite.
 * OnClickConfirm sends the hold packet, and NetItemHoldCallback closes the popup with a confirmed
 * result only on success.
 */
using UnityEngine;

public class Popup_HoldEquipment : Singleton_AssetUI<Popup_HoldEquipment>
{
	public UILabel LbDesc;
	public UILabel LbTitle;
	public UILabel LbSubDesc;
	public UISprite SpEnableCheck;
	public UIButton BtSetItem;
	bool IsHold_SetItem = false;
	private EquipmentInfo equipmentInfo;
	readonly Color DisableColor = new Color(168.0f / 255.0f, 168.0f / 255.0f, 168.0f / 255.0f, 1.0f);
	readonly Color EnableColor = new Color(255.0f / 255.0f, 168.0f / 255.0f, 43.0f / 255.0f, 1.0f);



	public void OpenPopup(EquipmentInfo InEquipmentInfo, bool bEnableSetItem = true, ResultDelegate resultDele = null)
	{
		OpenWindow(resultDele);

		equipmentInfo = InEquipmentInfo;
		// The set option starts unchecked on every open, so a choice made on an earlier open is
		// not carried over.
		IsHold_SetItem = false;
		SpEnableCheck.cachedGameObject.SetActive(false);
		BtSetItem.isEnabled = bEnableSetItem;
		string strFormat = "";
		string strFormat_Set = "";
		int i32Grade = equipmentInfo.grade;

		// An item that is already held gets the "hold off" texts, and an unheld one gets the "hold
		// on" texts; the item's grade and name fill the format.
		if(equipmentInfo.isHold)
		{
			strFormat = LocKeys.ItemHold_HoldOff;
			strFormat_Set = LocKeys.ItemHold_SetItemHoldOff;
		}
		else
		{
			strFormat = LocKeys.ItemHold_HoldOn;
			strFormat_Set = LocKeys.ItemHold_SetItemHoldOn;
		}

		// The shared StringBuilder is cleared before and after use so no leftover text reaches the
		// other code that uses it.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(strFormat), i32Grade, equipmentInfo.name);
		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;


		// 세트 효과 정보

		ResSetOption SetOption = Singleton<ResourceManager>.instance.GetItemSet(equipmentInfo.setNumber);
		// With no set data for the item's setNumber, LbSubDesc keeps whatever text it already had.
		if(SetOption != null)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(strFormat_Set), i32Grade, SetOption.SetName);
			LbSubDesc.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}

		RefreshSubDescColor();

	}

	#region Event
	public void OnClickConfirm()
	{
		NetWork_HeroItemHold HeroHoldPacket = (NetWork_HeroItemHold)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_HOLD, NetItemHoldCallback, 0);
		if (HeroHoldPacket != null)
		{
			int setNumber = 0;
			if (IsHold_SetItem == true)
				setNumber = equipmentInfo.setNumber;

			// The second value flips the current state: 0 when the item is held now, 1 when it is
			// not. The set number stays 0 unless the set option is checked.
			HeroHoldPacket.Send(equipmentInfo.uid, equipmentInfo.isHold ? 0 : 1, setNumber);
		}

	}

	void RefreshSubDescColor()
	{
		if (IsHold_SetItem == true)
			LbSubDesc.color = EnableColor;
		else
			LbSubDesc.color = DisableColor;
	}

	public void OnClickSetItemOption()
	{
		// The new state is read from the check sprite's visibility, so each click inverts it and
		// the flag can never drift from what is shown.
		IsHold_SetItem = !(SpEnableCheck.cachedGameObject.activeSelf);
		SpEnableCheck.cachedGameObject.SetActive(IsHold_SetItem);

		RefreshSubDescColor();
	}

	public void OnClickCancel()
	{
		CloseWindow();
	}
	#endregion

	#region Network CallBack
	void NetItemHoldCallback(ErrorCode Code)
	{
		// On any code other than Success the popup stays open.
		if (Code == ErrorCode.Success)
		{
			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_nirvana, eSoundType.SoundsUI);

			CloseWindow(true);
		}
	}
	#endregion

}
