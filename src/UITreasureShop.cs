/*
 * Runs the treasure shop screen, which lists product slots, counts down to the automatic refresh
 * and handles paid refreshes, slot expansion and purchases. OpenUI sets up the NPC and background,
 * waits for the soul stone sync and then either asks the server for a refresh or shows the current
 * list. Every successful list reply rebuilds the list and restarts the countdown; when the
 * countdown reaches zero, it requests a free refresh by itself. A purchase runs from a slot click
 * through an item-type popup and the inventory and price checks to a buy packet, whose reply marks
 * the product bought. OpenedPopup holds at most one open popup, which is closed whenever another
 * action begins.
 */
using System;
using System.Collections;

using UnityEngine;

public class UITreasureShop : MonoBehaviour, IManagerUI
{
	protected GameObject mGo = null;

	public UIScrollView SvItemList;
	public UIWrapContent WrItem;

	public UILabel LbRefreshTime;
	public UILabel LbRefreshCost;
	
	public UILabel LbGirlSay;
	private NpcController NpcModel;

    /// <summary>
    /// Six recycled item views shared by all slots through the wrap content; UpdateProductItem maps
    /// each to a slot.
    /// </summary>
    private TreasureShopItem[] TreasureItems;
	private IEnumerator CorRefreshTime;


	/// <summary>
	/// Product picked by the last slot click; PopupResult_Item and NetAck_ProductBuy read it, and
	/// it is cleared after a purchase and on refresh or close.
	/// </summary>
	private STreasureShopProduct ClickProduct;

	private SingletonUiInterface OpenedPopup;

	//NGUI set component
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	private static readonly string NPC_Mesh = "NPC/NPC_Treasure_Agrissa_A1_Mesh";
	private static readonly string NPC_Mtrl = "NPC/NPC_Treasure_Agrissa_A1_Mtrl";

	private static readonly string Animation_Buy = "Buy";

	/// <summary>
	/// The views are created inactive under the wrap content and named TreasureShopItem0 to
	/// TreasureShopItem5, so that SortAlphabetically orders them by index.
	/// </summary>
	void PrecacheTreasureItems()
	{
		TreasureItems = new TreasureShopItem[6];

		Transform mytrans = WrItem.transform;
		UnityEngine.Object CachedPrefab = GetPrefab_TreasureShopItem();
		for (int i = 0; i < TreasureItems.Length; i++)
		{
			GameObject temp = Instantiate(CachedPrefab) as GameObject;

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(typeof(TreasureShopItem).Name);
			Utility.Game.sharedSB.Append(i);
			temp.name = Utility.Game.sharedSB.ToString();

			Transform t = temp.transform;
			t.parent = mytrans;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;

			TreasureItems[i] = temp.GetComponent<TreasureShopItem>();
			TreasureItems[i].ClickDelegate = OnClick_Product;
			TreasureItems[i].cachedGameObject.SetActive(false);
		}

		Utility.Game.sharedSB.Length = 0;

		WrItem.SortAlphabetically();
	}

	UnityEngine.Object GetPrefab_TreasureShopItem()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIShop,
												 typeof(TreasureShopItem).Name,
												 ResourceManager.StringKeys.ext, false);
	}

	/// <summary>
	/// Views must exist before the wrap callback is set, because that callback indexes
	/// TreasureItems.
	/// </summary>
	void Awake()
	{
		PrecacheTreasureItems();

		WrItem.onInitializeItem = UpdateProductItem;
	}

	void Start()
	{
		LbRefreshCost.text = Singleton<ResourceManager>.instance.GetResTreasureShop().iRefreshCost.ToString();
	}

	public void OpenUI()
	{
		Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.TreasureShop);
		NpcModel = Singleton_AssetUI<ModelViewController>.instance.AttachModel_TreasureShopNPC(NPC_Mesh, NPC_Mtrl);
		NpcModel.LinkScript(LbGirlSay);

		// The treasure shop tutorial starts only when no tutorial is already running and its
		// contents check passes.
		if (!TutorialManager.isTutorial && TutorialManager.CheckTutorialContents(TutorialManager.eTutorial.TreasureShop, null))
			Singleton<TutorialManager>.instance.StartTutorial();


		cachedGameObject.SetActive(true);
		NpcModel.PlayBehaviour(NpcController.eBehaviourState.Enter, -1);

		// The product list is shown or refreshed only after the soul stone sync completes.
		Singleton<AccountInfo>.instance.CheckSoulStoneSync(SoulStoneSyncComplete);
	}

	void SoulStoneSyncComplete()
	{
		
		// When a forced refresh is due, a free refresh (0) is requested; otherwise, the list the
		// account already holds is shown as if a list reply had succeeded.
		if (Singleton<AccountInfo>.instance.TreasureShop.bIsForceRefresh(true))
			NetReq_Refresh(0);
		else
			NetAck_ProductList(ErrorCode.SUCCESS);
	}//!SoulStoneSyncComplete()

	public void CloseUI(bool bDontDestroy)
	{
		Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
		Singleton_AssetUI<ModelViewController>.instance.CloseBackground();

		ClickProduct = null;
		CloseOpendPopup();
		cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Starts with all views hidden; the wrap callback then reactivates only those mapped to a
	/// valid slot.
	/// </summary>
	void UpdateProductList(bool bInitScroll)
	{
		// Slots are laid out along negative wrap indices, so with iMaxSlot 8, the indices run from
		// -7 to 0.
		WrItem.minIndex = -(Singleton<ResourceManager>.instance.GetResTreasureShop().iMaxSlot - 1);
		for (int i = 0; i < TreasureItems.Length; i++)
		{
			TreasureItems[i].cachedGameObject.SetActive(false);
		}



		// A new list scrolls back to the top, while an update after a purchase or expansion
		// redraws in place.
		if (bInitScroll)
		{
			WrItem.ResetChildPositions();
			SvItemList.ResetPosition();
		}
		else
		{
			WrItem.UpdateDatas();
		}
	}

	//! WrapUpdate
	void UpdateProductItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (Singleton<AccountInfo>.instance.TreasureShop.ProductList == null)
			return;
		// Turns the negative wrap index into a slot index: realIndex -3 becomes list entry 3;
		// anything outside 0 to iMaxSlot-1 is skipped.
		realIndex = -(realIndex);

		if (realIndex < 0 ||
			realIndex >= Singleton<ResourceManager>.instance.GetResTreasureShop().iMaxSlot)
			return;

		if (!TreasureItems[wrapIndex].cachedGameObject.activeSelf)
			TreasureItems[wrapIndex].cachedGameObject.SetActive(true);

		TreasureItems[wrapIndex].SetData(Singleton<AccountInfo>.instance.TreasureShop.ProductList[realIndex]);
	}

	/// <summary>
	/// iPaid 0 is used for the automatic and forced refreshes, and 1 for the refresh the player
	/// confirmed paying crystals for.
	/// </summary>
	void NetReq_Refresh(int iPaid)
	{
		NetWork_Treasure_Shop_Load packet = (NetWork_Treasure_Shop_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASURE_SHOP_LOAD,
																				NetAck_ProductList, 0f);

		

		packet.Send(iPaid);
	}

	/// <summary>
	/// A failed reply leaves the screen unchanged; a successful one drops the pending selection and
	/// any popup before rebuilding.
	/// </summary>
	void NetAck_ProductList(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
			return;

		ClickProduct = null;
		CloseOpendPopup();

		UpdateProductList(true);

		// Only one countdown may run, so the previous one is stopped before a new one starts.
		if (CorRefreshTime != null)
			StopCoroutine(CorRefreshTime);
		StartCoroutine(CorRefreshTime = CorRefreshTimeFunc());
	}


	IEnumerator CorRefreshTimeFunc()
	{
		while (true)
		{
			TimeSpan tsRemain = Singleton<AccountInfo>.instance.TreasureShop.DtNextRefreshTime.Subtract(AccountInfo.ServerTime);

			// At zero, the label shows 0:00 and a free refresh is requested; its reply starts a
			// new countdown.
			if (tsRemain.TotalSeconds <= 0)
			{
				LbRefreshTime.text = Utility.Game.GetTimeFormat(0, 0);

				NetReq_Refresh(0);
				yield break;
			}
			
			// Minutes are total minutes, so 1 hour 5 minutes 9 seconds shows as 65 and 9.
			LbRefreshTime.text = Utility.Game.GetTimeFormat((int)tsRemain.TotalMinutes, tsRemain.Seconds);

			yield return Utility.Game.WaitSeconds_1;
		}
	}//! CorRefreshTimeFunc()

	
	public void OnClick_Refresh()
	{
		CloseOpendPopup();
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_RefreshPaidTreasureShop),  Singleton<ResourceManager>.instance.GetResTreasureShop().iRefreshCost);

		Singleton_AssetUI<PopupMessagebox_Consume>.instance.OpenPopup(eConsumeType.Crystal,
																	  Singleton<ResourceManager>.instance.GetResTreasureShop().iRefreshCost,
																	  PopupResult_Refresh,
																	  Localization.Get(LocKeys.ProductListRefresh),
																	  Utility.Game.sharedSB.ToString(), null, null);
		Utility.Game.sharedSB.Length = 0;
		// Remembered so that another click or closing the screen closes this confirmation.
		OpenedPopup = Singleton_AssetUI<PopupMessagebox_Consume>.instance;
	}

	void PopupResult_Refresh(bool bResult)
	{
		OpenedPopup = null;

		if (!bResult)
			return;

		NetReq_Refresh(1);
	}


	/// <summary>
	/// Slot numbers are one-based, and numbers below 1 are the locked slot, which opens the
	/// expansion popup for the next expandable slot; slot 3 reads list entry 2.
	/// </summary>
	void OnClick_Product(int iSlotNum)
	{
		CloseOpendPopup();

		if (iSlotNum < 1)
		{
			Popup_TreasureShopSlot_Buy.instance.OpenUI(Singleton<AccountInfo>.instance.TreasureShop.GetCanExpandSlotNum(), PopupResult_ExpandSlot);
			OpenedPopup = Popup_TreasureShopSlot_Buy.instance;
		}
		else
		{
			ClickProduct = Singleton<AccountInfo>.instance.TreasureShop.ProductList[iSlotNum -1];
			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(ClickProduct.iItemIndex);

			// Heroes and equipment get their own buy popups; every other item type uses the
			// generic image popup.
			if (resItem.Type == ResItem.eType.Hero)
			{
				Singleton_AssetUI<Popup_HeroInfo_Buy>.instance.OpenPopup(ClickProduct.iItemIndex, 1, null, PopupResult_Item);
				OpenedPopup = Singleton_AssetUI<Popup_HeroInfo_Buy>.instance;
			}
			else if (resItem.Type == ResItem.eType.Item)
			{
                Singleton_AssetUI<Popup_Equipments_Buy>.instance.OpenPopup(ClickProduct.eInfo, PopupResult_Item);
				OpenedPopup = Singleton_AssetUI<Popup_Equipments_Buy>.instance;
			}
			else 
			{
				Singleton_AssetUI<Popup_MessageImage_Buy>.instance.OpenPopup(ClickProduct.iItemIndex, 0, PopupResult_Item);
				OpenedPopup = Singleton_AssetUI<Popup_MessageImage_Buy>.instance;
			}
		}
	}

	/// <summary>
	/// Receives the currency from the slot popup, with its cancel value turned back into an
	/// eConsumeType.
	/// </summary>
	void PopupResult_ExpandSlot(int iSelectConsume)
	{
		OpenedPopup = null;
		eConsumeType eConsume = (eConsumeType)iSelectConsume;
		if (eConsume == eConsumeType.None)		return;

		//! 확장 처리
		int currentIndex = Singleton<AccountInfo>.instance.TreasureShop.GetCanExpandSlotNum();
		int expandPrice = Singleton<ResourceManager>.instance.GetResTreasureShop().iSlotExpand_Gold[currentIndex];
		if (eConsume == eConsumeType.Crystal)
			expandPrice = Singleton<ResourceManager>.instance.GetResTreasureShop().iSlotExpand_Crystal[currentIndex];

		// The expansion packet is sent only if the account can pay the chosen price.
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsume, expandPrice, false))		return;

		NetWork_Treasure_Shop_Slot_Expand packet = (NetWork_Treasure_Shop_Slot_Expand)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASURE_SHOP_SLOT_EXPAND,
																								NetAck_ExpandSlot, 0f);

		

		packet.Send(eConsume);
	}

	void NetAck_ExpandSlot(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
			return;
	
		//! 결제 연출
		Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation(Animation_Buy);

		//! Update UI
		UpdateProductList(false);
	}

	/// <summary>
	/// A confirmed purchase is sent only when the inventory check and the price check both pass for
	/// the clicked product.
	/// </summary>
	void PopupResult_Item(bool bResult)
	{
		OpenedPopup = null;

		if (!bResult)
			return;

		//! 확인 결과 구매 해야할 아이템 데이터 가져와서(인벤 확인)
		if (!Singleton<AccountInfo>.instance.CheckInventoryItem(ClickProduct.iItemIndex))
			return;

		//! 가격 확인(금액 확인)
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(ClickProduct.eConsume, ClickProduct.iPrice, false))
			return;
		

		NetWork_Treasure_Shop_Buy packet = (NetWork_Treasure_Shop_Buy)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASURE_SHOP_BUY,
																					NetAck_ProductBuy, 0f);

		

		packet.Send(ClickProduct.iSlotNum);
	}

	//! 구매 완료
	void NetAck_ProductBuy(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
			return;
	
		//! Show Message Box
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(ClickProduct.iItemIndex);
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_SuccessItemPurchase), resItem.Name);
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, CloseBuyPopup, string.Empty, Utility.Game.sharedSB.ToString(), null, null, false);
		Utility.Game.sharedSB.Length = 0;

		ClickProduct.bIsBuy = true;
		ClickProduct = null;
		//! Update UI
		UpdateProductList(false);

		//! 결제 연출
		NpcModel.PlayBehaviour(NpcController.eBehaviourState.Success, -1);
	}

	/// <summary>
	/// Plays the purchase animation on the model once the success message is closed.
	/// </summary>
	void CloseBuyPopup(bool bResult)
	{
		Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation(Animation_Buy);
	}

	/// <summary>
	/// Closes the tracked popup, if any, without other close options, and forgets it.
	/// </summary>
	void CloseOpendPopup()
	{
		if (OpenedPopup != null)
			OpenedPopup.CloseWindow(false, false, false);
		OpenedPopup = null;
	}
}
