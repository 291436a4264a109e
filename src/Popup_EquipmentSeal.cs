/*
 * Confirms sealing or unsealing one piece of equipment. OpenPopup fills a before/after comparison
 * from the item's isSeal state, and OnClickSeal asks for confirmation. The confirmation callback
 * then sends the seal packet with 1 or 0. Only a SUCCESS reply closes the window, with result
 * true; in the tutorial the seal is applied locally and the same reply handler is called directly.
 * While enabled, the popup refreshes its unseal-count label whenever the shop popup closes.
 */
using UnityEngine;

public class Popup_EquipmentSeal : Singleton_AssetUI<Popup_EquipmentSeal>
{
	[SerializeField]
	UILabel LbLeftItemName;
	[SerializeField]
	UILabel LbLeftItemValue;
	[SerializeField]
	UIEquipments uiLeftEquipment;

	[SerializeField]
	UILabel LbRightItemName;
	[SerializeField]
	UILabel LbRightItemValue;
	[SerializeField]
	UIEquipments uiRightEquipment;
	[SerializeField]
	UILabel LbEffect;
	[SerializeField]
	UILabel LbCommand;
	[SerializeField]
	UILabel LbDesc;

	[SerializeField]
	UILabel LbEquipmentUnsealCount;

	EquipmentInfo eInfo;


	public override void OnEnable()
	{
		base.OnEnable();
		// Subscribed on enable and removed on disable, so the count is refreshed only while this
		// popup is active.
		Popup_Shop.callbackClosed += UpdateUnsealCount;
	}
	public override void OnDisable()
	{
		base.OnDisable();
		Popup_Shop.callbackClosed -= UpdateUnsealCount;
	}


	public void OpenPopup(EquipmentInfo InInfo, ResultDelegate resultDele = null )
	{
		base.OpenWindow(resultDele);
		// eInfo is kept for the click and network callbacks, so OpenPopup must run before
		// OnClickSeal.
		eInfo = InInfo;

		// 봉인
		if (!eInfo.isSeal)
		{
			LbEffect.text = Localization.Get(LocKeys.EquipIncMain);
			LbCommand.text = Localization.Get(LocKeys.EquipSeal);

			// sharedSB is a shared builder; it is emptied before use and again after ToString so
			// the next user starts from an empty buffer.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipmentSealDesc), eInfo.grade, eInfo.name);
			LbDesc.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			uiLeftEquipment.SetData(eInfo);
			LbLeftItemName.text = eInfo.name;
			// Left shows the current state and right shows the result. Sealing goes from the false
			// main-option view to the true one, with right star sprite variant 1; unsealing
			// mirrors this with variant 0.
			LbLeftItemValue.text = eInfo.GetMainOptionValueNameFake(false);
			LbLeftItemValue.color = Utility.ColorTable.GetItemMainOptionColor(false);

			uiRightEquipment.SetData(eInfo);
			uiRightEquipment.SpIconStar.spriteName = Utility.Game.GetGradeStarOfSprite(eInfo.grade, 1);
			uiRightEquipment.SpIconStar.AdjustBaseSize();
			LbRightItemName.text = eInfo.name;
			LbRightItemValue.text = eInfo.GetMainOptionValueNameFake(true);
			LbRightItemValue.color = Utility.ColorTable.GetItemMainOptionColor(true);

			// The unseal count only applies when unsealing, so the label is blanked here.
			LbEquipmentUnsealCount.text = string.Empty;
		}
		// 봉인 해제
		else
		{
			LbEffect.text = Localization.Get(LocKeys.EquipDecMain);
			LbCommand.text = Localization.Get(LocKeys.EquipUnSeal);

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipmentUnSealDesc), eInfo.grade, eInfo.name);
			LbDesc.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			uiLeftEquipment.SetData(eInfo);
			LbLeftItemName.text = eInfo.name;
			LbLeftItemValue.text = eInfo.GetMainOptionValueNameFake(true);
			LbLeftItemValue.color = Utility.ColorTable.GetItemMainOptionColor(true);
			
			uiRightEquipment.SetData(eInfo);
			uiRightEquipment.SpIconStar.spriteName = Utility.Game.GetGradeStarOfSprite(eInfo.grade, 0);
			uiRightEquipment.SpIconStar.AdjustBaseSize();
			LbRightItemName.text = eInfo.name;
			LbRightItemValue.text = eInfo.GetMainOptionValueNameFake(false);
			LbRightItemValue.color = Utility.ColorTable.GetItemMainOptionColor(false);

			UpdateUnsealCount();
		}
	}
	void UpdateUnsealCount()
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipmentUnsealCount), Singleton<AccountInfo>.instance.account.EquipmentUnsealCount);
		LbEquipmentUnsealCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	// 봉인 버튼
	public void OnClickSeal()
	{
		// 봉인
		if (!eInfo.isSeal)
		{
			// 봉인 가격
			ResItemSellingPrice resItemSellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(eInfo.grade, eInfo.GetBonusGrade());

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipmentSealConfirm), resItemSellingPrice.iSealPrice);

			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackEquipmentSeal, null, Utility.Game.sharedSB.ToString());
			Utility.Game.sharedSB.Length = 0;
		}
		// 봉인 해제
		else
		{
			// Unsealing spends one EquipmentUnseal; without enough, no confirmation opens.
			if (Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.EquipmentUnseal, 1))
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackEquipmentUnSeal, null, Localization.Get(LocKeys.EquipmentUnSealConfirm));
			}
		}
	}
	void CallbackEquipmentSeal(bool bResult)
	{
		if (bResult)
		{
			if (!TutorialManager.isTutorial)
			{
				// 골드 비용 처리
				ResItemSellingPrice resItemSellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(eInfo.grade, eInfo.GetBonusGrade());

				// Gold is checked again after confirmation, using the same grade and bonus-grade
				// price lookup as the confirmation message.
				if (Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, resItemSellingPrice.iSealPrice))
				{
					NetWork_HeroItemSeal netPacket = (NetWork_HeroItemSeal)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SEAL, NetCallback_HeroItemSeal);
					// Second argument 1 requests sealing; CallbackEquipmentUnSeal sends 0 for
					// unsealing.
					netPacket.Send(eInfo.uid, 1);
				}
			}
			else
			{
				// 튜토리얼때 로직동일처리
				eInfo.isSeal = true;

				// isSeal is set first because GetItemMainStatValue reads eInfo.isSeal to pick the
				// sealed main-stat value.
				int iOption = (int)eInfo.GetMainOption().option;
				eInfo.GetMainOption().SetOptionValue(iOption, Singleton<ResourceManager>.instance.GetItemMainStatValue(eInfo.grade, eInfo.enchant, (eITEMOPTION)iOption, eInfo.isSeal));
				NetCallback_HeroItemSeal(ErrorCode.SUCCESS);
			}
		}
	}
	void CallbackEquipmentUnSeal(bool bResult)
	{
		if (bResult)
		{
			NetWork_HeroItemSeal netPacket = (NetWork_HeroItemSeal)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SEAL, NetCallback_HeroItemSeal);
			netPacket.Send(eInfo.uid, 0);
		}
	}
	
	void NetCallback_HeroItemSeal(ErrorCode Code)
	{
		// Any other code leaves the popup open.
		if (Code == ErrorCode.SUCCESS)
		{
			CloseWindow(true);
		}
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
