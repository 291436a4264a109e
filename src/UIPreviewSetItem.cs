/*
 * Shows the equipment picked in a list and drives its hold and sell buttons. SetData fills or
 * clears the labels and then recomputes the buttons. Selling runs through a confirm box, an extra
 * confirm for valuable items and a network packet, and on success it clears the preview and raises
 * OnEventSellItem. SetDicSlectedItems must be called before SetData is given an item, because the
 * button update looks the item's uid up in that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPreviewSetItem : MonoBehaviour {

	[SerializeField]
	private UILabel 						LbMainOption	= null;
	[SerializeField]
	private UILabel							LbItemName		= null;
	[SerializeField]
	private UILabel							LbEnchant		= null;
	
	[SerializeField]
	private UIButton						BtHold = null;
	[SerializeField]
	private UIButton						BtSell = null;
	[SerializeField]
	private UIEquipBonusOptions				uiBonusOption = null;
	[SerializeField]
	private GameObject						GmBonusOption = null;

	public EquipmentInfo 					SelectedItem {get; private set;}
	
	public EmptyDelegate 					OnEventSellItem;
	public EmptyDelegate 					OnEventHoldItems;

	private Dictionary<long,EquipmentInfo> 	DicEQSelectedItem;

	public void SetData( EquipmentInfo InInfo )
	{
		SelectedItem = InInfo;
		if( SelectedItem == null )
		{
			LbMainOption.text	= string.Empty;
			LbEnchant.text		= string.Empty;
			LbItemName.text		= string.Empty;

			if( GmBonusOption.activeSelf ) GmBonusOption.SetActive( false );
		}
		else
		{
			LbMainOption.text	= SelectedItem.GetMainOptionValueName() ;
			LbItemName.text		= SelectedItem.name;
			// sharedSB is shared across the UI, so it is emptied before and after use.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat("+{0}", SelectedItem.enchant );
			LbEnchant.text		= Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			
			if( !GmBonusOption.activeSelf ) GmBonusOption.SetActive( true);
			uiBonusOption.SetData( SelectedItem );
		}

		UpdateBtnState();
	}

	public void SetDicSlectedItems( Dictionary<long,EquipmentInfo> InDicEQSelectedItem )
	{
		DicEQSelectedItem = InDicEQSelectedItem;
	}

	void UpdateBtnState()
	{
		if( SelectedItem != null )
		{		
			// A held item cannot be sold, and an item already in the selected dictionary cannot
			// have its hold changed.
			if( SelectedItem.isHold )
			{
				BtHold.normalSprite = UIHeroMngMain.ItemHoldOn;
				BtSell.isEnabled = false;
			}
			else
			{
				BtHold.normalSprite = UIHeroMngMain.ItemHoldOff;
				BtSell.isEnabled = true;
			}
			// 선택된 케이스일 때, 버튼 비활성화
			if( DicEQSelectedItem.ContainsKey( SelectedItem.uid ) )
			{
				BtHold.isEnabled = false;
			}
			else
			{
				BtHold.isEnabled = true;
			}
		}
		else
		{
			// With nothing selected, both buttons are disabled and the hold sprite shows its on
			// state.
			BtHold.normalSprite = UIHeroMngMain.ItemHoldOn;
			BtHold.isEnabled = false;
			BtSell.isEnabled = false;
		}
		
	}

	public void OnClickHold( )
	{		
		Singleton_AssetUI<Popup_HoldEquipment>.instance.OpenPopup( SelectedItem, true, new ResultDelegate( CallbackHoldEquipment ) );
	}
	
	void CallbackHoldEquipment( bool bResult )
	{
		if ( bResult )
		{
			// Re-reads SelectedItem.isHold so the hold sprite and the sell button match the new
			// state.
			UpdateBtnState();
			if( OnEventHoldItems != null )
				OnEventHoldItems( );
		}
	}	

	public void OnClickSell( )
	{
		// The price is looked up by the item's grade and bonus grade and placed into the localized
		// sell message.
		ResItemSellingPrice res = Singleton<ResourceManager>.instance.GetItemSellingPrice( SelectedItem.grade, SelectedItem.GetBonusGrade() );
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_SellItem), res.iSellingPrice);
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, new ResultDelegate( CallbackNormalSell) , string.Empty, Utility.Game.sharedSB.ToString(), null, null, false);
		Utility.Game.sharedSB.Length = 0;
	}

	void CallbackNormalSell(bool bResult)
	{
		if (bResult == true)
		{
			bool isSellNoticeParm = false;
			// Grade 5 or higher, or enchant 9 or higher, asks once more: grade 4 at +9 asks again,
			// while grade 4 at +8 sells straight away.
			if( SelectedItem.grade >= 5 )
			{
				isSellNoticeParm = true;
			}
			
			if( SelectedItem.enchant >= 9  )
			{
				isSellNoticeParm = true;
			}
			if( isSellNoticeParm )
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, new ResultDelegate(DoSell), null, Localization.Get( LocKeys.Msg_SellItemsAsk) );
			}
			else
			{
				DoSell(true);
			}
		}
	}

	void DoSell(bool bResult)
	{
		if (bResult == true)
		{
			NetWork_HeroItemSale pkt = (NetWork_HeroItemSale)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE, new NetworkDelegate(NetItemSellCallback));
			pkt.Send( SelectedItem );
		}
	}

	void NetItemSellCallback(ErrorCode Code)
	{
		if (Code == ErrorCode.OK)
		{
			Singleton<SoundManager>.instance.Active( null , SoundKeys.sound_lobby_item_sell , eSoundType.SoundsUI );
			// Clearing the preview also disables both buttons before listeners hear of the sale.
			SetData( null );
			if( OnEventSellItem != null )
				OnEventSellItem();
		}
	}			
}
