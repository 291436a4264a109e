/*
 * Runs a shop popup that lists products by main category and carries a purchase from click to
 * request. OpenUI stores where to focus, waits for a soul stone sync, loads shop info from the
 * server when the window is hidden, and OpenWindow then picks the category and scroll offset. Two
 * recycled wrap lists draw categories and products out of ListProduct, which other code edits
 * through the list-management methods. A product click opens a confirm popup whose result runs
 * count, price, inventory and name checks before sending a cash billing request, a lottery preview
 * or an item purchase packet.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Popup_Shop : SingletonUiInterface
{
    /// <summary>
    /// Number of members in EShopMainCategory; category indices are checked against the range 0 to
    /// this value minus one, and ListProduct has one slot per index.
    /// </summary>
    public static int MaxCategoryNum = System.Enum.GetValues(typeof(EShopMainCategory)).Length;
    /// <summary>
    /// Holds one product list per main category, indexed by the category's integer value; the array
    /// exists from construction, but its lists are only created in Init.
    /// </summary>
    public List<SProductInfo>[] ListProduct = new List<SProductInfo>[Popup_Shop.MaxCategoryNum];

#region 싱글톤 코드
    protected static Popup_Shop s_Instance = null;

    /// <summary>
    /// Tells whether an instance is cached without triggering the lookup or prefab load that the
    /// instance getter does.
    /// </summary>
    public static bool IsInstantiate()
    {
        return s_Instance != null;
    }

    /// <summary>
    /// Returns the cached instance, or else the first one found in the scene, or else instantiates
    /// the prefab from the UIShop bundle and runs Init on it, so callers always receive a ready
    /// popup.
    /// </summary>
    public static Popup_Shop instance
    {
        get
        {
            if(s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_Shop)) as Popup_Shop;
            }

            if(s_Instance == null)
            {
                GameObject go = GameObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(
                    AssetBundleNames.UIShop,
                    typeof(Popup_Shop).Name,
                    ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_Shop)) as Popup_Shop;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }
#endregion

#region 상속된 함수
    /// <summary>
    /// Must run before any product or category work: it creates the per-category lists, wires both
    /// wrap callbacks, builds the pooled rows and leaves the popup hidden, which makes the first
    /// OpenUI go through the server shop info request.
    /// </summary>
    public override void Init()
    {
        base.Init();

        for(int i = 0; i < Popup_Shop.MaxCategoryNum; i++) ListProduct[i] = new List<SProductInfo>();

        Wr_Category.onInitializeItem = UpdateCategoryInfo;
        Wr_Product.onInitializeItem = UpdateProductInfo;

        PrecachCategoryUI();
        PrecacheProductInfoUI();

        this.cachedGameObject.SetActive(false);
    }
    protected virtual void Awake()
    {
        // The first instance to wake becomes the singleton; a later duplicate destroys its own
        // component so the static reference keeps pointing at the first.
        if(s_Instance == null) s_Instance = this.cachedGameObject.GetComponent<Popup_Shop>();
        else if(s_Instance != this) UnityEngine.Object.Destroy(this);
    }
    public void OnDestroy()
    {
        // Clears the cache so the next instance access finds or builds a new popup instead of
        // returning a destroyed object.
        s_Instance = null;
    }

    /// <summary>
    /// Runs on every CloseWindow, before the base close, whenever it is set.
    /// </summary>
    public static EmptyDelegate callbackClosed;

    /// <summary>
    /// Currently shown category; OpenWindow sets it to MaxCategoryNum, outside the valid range, so
    /// the next category selection always refreshes.
    /// </summary>
    private int selectMainCategory;
    private int openMainCategory = 0;
    private ResItem.eType eOpenProductType = ResItem.eType.None;
    /// <summary>
    /// Product ID to focus on when opening; -1 means none.
    /// </summary>
    private int iOpenShopIndex;

    /// <summary>
    /// Only stores the requested focus; the window opens after the soul stone sync calls back, and
    /// again after the shop info reply if the popup is still hidden.
    /// </summary>
    public void OpenUI(ResItem.eType eProductType = ResItem.eType.None, EShopMainCategory eOpenCategory = EShopMainCategory.Key, int OpenIndex = -1)
    {
        eOpenProductType = eProductType;
        openMainCategory = (int)eOpenCategory;
        iOpenShopIndex = OpenIndex;

        Singleton<AccountInfo>.instance.CheckSoulStoneSync(SoulStoneSyncComplete);
    }

    /// <summary>
    /// If the popup is already visible it reopens at once with the stored focus; otherwise shop
    /// info is fetched first and AckShopInfo opens it.
    /// </summary>
    void SoulStoneSyncComplete()
    {
        if (this.cachedGameObject.activeSelf)
            OpenWindow(null);
        else
            RequestShopInfo();
    }

    void RequestShopInfo()
    {
        NetWork_LoadShopInfo NetShopInfo = (NetWork_LoadShopInfo)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_SHOP_INFO, AckShopInfo);
		NetShopInfo.Send( );
    }

	/// <summary>
	/// Any error code leaves the popup closed with no message here.
	/// </summary>
	void AckShopInfo(ErrorCode Code)
    {
        if (Code != ErrorCode.NONE)
            return;

        OpenWindow(null);
    }

    public override void OpenWindow(ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);

        // Forces OnSelectMainCategory below to rebuild even when the target equals the last shown
        // category.
        selectMainCategory = Popup_Shop.MaxCategoryNum;

        int iFocusIndex = -1;
        // Searches from the requested category onward for the first product whose type equals the
        // requested type or whose product ID equals the requested index; either match is enough.
        if (eOpenProductType != ResItem.eType.None || iOpenShopIndex != -1)
        {
            for (int iMainCategory = openMainCategory; iMainCategory < Popup_Shop.MaxCategoryNum; ++iMainCategory)
            {
                for (int i = 0; i < ListProduct[iMainCategory].Count; i++)
                {
                    ResShop pResShop = ListProduct[iMainCategory][i].resShop;
                    if (pResShop == null)
                        continue;

                    if (pResShop.Type != eOpenProductType && pResShop.ProductID != iOpenShopIndex)
                        continue;

                    eOpenProductType = pResShop.Type;
                    // Category1 is treated as one-based, so a Category1 of 3 focuses list index 2.
                    openMainCategory = pResShop.Category1 - 1;
                    iFocusIndex = i;

                    // Setting both loop counters past any real bound ends the outer loop as well
                    // after the break.
                    iMainCategory = i = 9999;
                    break;
                }
            }
        }

        OnSelectMainCategory(openMainCategory);
        
        // Products 0 to 3 fit without scrolling; from index 4 the list is pulled left. With
        // iFocusIndex 5 and itemSize 200, x drops by (5 - 3) * 200 - 90 = 310 and the spring panel
        // animates there.
        if(iFocusIndex >= 4)
        {
            Vector3 pos = Sv_ProductList.transform.localPosition;
            pos.x = pos.x - ((iFocusIndex - 3) * Wr_Product.itemSize - 90);
            SpringPanel.Begin(Sv_ProductList.cachedGameObject, pos, 8f);
        }

        // Clears the type request so a later plain reopen does not search again; the category and
        // index values stay as they were.
        eOpenProductType = ResItem.eType.None;
    }
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        if(callbackClosed != null)
            callbackClosed();

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }
#endregion

#region 대메뉴 선택시
    /// <summary>
    /// Ignores out-of-range and already-selected categories; otherwise updates the currency bar,
    /// redraws category rows and resets the product list to the top.
    /// </summary>
    public void OnSelectMainCategory(int iMainCategory)
    {
        if (iMainCategory < 0 || iMainCategory >= Popup_Shop.MaxCategoryNum) return;
        if (selectMainCategory == iMainCategory) return;

        selectMainCategory = iMainCategory;
        ChangeGoodsInfo();
        UpdateCategory(false);
        OnSelectSubCategory(iMainCategory);
    }
    public void OnSelectSubCategory(int category)
    {
        UpdateCurCategoryProductList(true);
    }
#endregion

#region 중제목선택
    public UIScrollView Sv_CategoryList;
    public UIWrapContent Wr_Category;

    UIShop_CategoryItem[] PrecacheCategoryUI = null;
    void PrecachCategoryUI()
    {
        // Ten pooled rows are created once and recycled by the wrap content for every category.
        PrecacheCategoryUI = new UIShop_CategoryItem[10];
        Transform tParents = Wr_Category.transform;
        UnityEngine.Object OCategoryItem = GetPrefab_UIShop_CategoryItem();
        for (int i = 0; i < PrecacheCategoryUI.Length; i++)
        {
            GameObject tGo = GameObject.Instantiate(OCategoryItem) as GameObject;
            // The shared builder is emptied before each name is built and again after the loop;
            // the single-digit suffixes 0 to 9 make the alphabetical sort below match creation
            // order.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIShop_CategoryItem).Name);
            Utility.Game.sharedSB.Append(i);
            tGo.name = Utility.Game.sharedSB.ToString();

            Transform tTransform = tGo.transform;
            tTransform.parent = tParents;
            tTransform.localPosition = Vector3.zero;
            tTransform.localRotation = Quaternion.identity;
            tTransform.localScale = Vector3.one;

            PrecacheCategoryUI[i] = tGo.GetComponent<UIShop_CategoryItem>();
            PrecacheCategoryUI[i].ClickDelegate = OnSelectMainCategory;
        }
        Utility.Game.sharedSB.Length = 0;
        
        Wr_Category.SortAlphabetically();
    }
    public void UpdateCategory(bool bInitScroll)
    {
        // The category list runs on negative indices, so n categories span 0 down to -(n - 1);
        // UpdateCategoryInfo negates the index back.
        Wr_Category.minIndex = -1 * (ListProduct.Length - 1);
        // All rows are hidden first; the wrap callbacks re-enable only the rows that receive a
        // valid index.
        for (int i = 0; i < PrecacheCategoryUI.Length; ++i)
        {
            PrecacheCategoryUI[i].cachedGameObject.SetActive(false);
        }

        if (bInitScroll)
        {
            // True resets rows and scroll to the start; false keeps the scroll and only asks the
            // wrap to refill its data.
            Wr_Category.ResetChildPositions();
            Sv_CategoryList.ResetPosition();
        }
        else
        {
            Wr_Category.UpdateDatas();
        }
    }

    private void UpdateCategoryInfo(GameObject go, int wrapIndex, int realIndex)
    {
        // Undoes the negative indexing: wrap index -3 becomes category 3; anything outside 0 to
        // ListProduct.Length - 1 leaves the row hidden.
        realIndex = -realIndex;

        if (realIndex < 0 || realIndex >= ListProduct.Length)
        {
            return;
        }

        if (!PrecacheCategoryUI[wrapIndex].gameObject.activeSelf)
            PrecacheCategoryUI[wrapIndex].gameObject.SetActive(true);

        // The second argument marks the row that matches the shown category.
        PrecacheCategoryUI[wrapIndex].SetData(realIndex, realIndex == selectMainCategory);
    }
#endregion

#region 상품선택
    public UIScrollView Sv_ProductList;
    public UIWrapContent Wr_Product;

    UIShop_ProductInfo[] PrecacheProductUI = null;
    void PrecacheProductInfoUI()
    {
        // Five pooled product rows are recycled across the whole product list, named and sorted in
        // the same way as the category rows.
        PrecacheProductUI = new UIShop_ProductInfo[5];
        Transform tParents = Wr_Product.transform;
        UnityEngine.Object OProductItem = GetPrefab_UIShop_ProductInfo();
        for(int i = 0; i < PrecacheProductUI.Length; i++)
        {
            GameObject tGo = GameObject.Instantiate(OProductItem) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIShop_ProductInfo).Name);
            Utility.Game.sharedSB.Append(i);
            tGo.name = Utility.Game.sharedSB.ToString();

            Transform tTransform = tGo.transform;
            tTransform.parent = tParents;
            tTransform.localPosition = Vector3.zero;
            tTransform.localRotation = Quaternion.identity;
            tTransform.localScale = Vector3.one;
            
            PrecacheProductUI[i] = tGo.GetComponent<UIShop_ProductInfo>();
            PrecacheProductUI[i].ClickDelegate = OnClickProduct;
        }
        Utility.Game.sharedSB.Length = 0;
        
        Wr_Product.SortAlphabetically();
    }

    public void UpdateCurCategoryProductList(bool bInitScroll)
    {
        // Limits scrolling to the shown category's products; an empty list gives maxIndex -1.
        Wr_Product.maxIndex = ListProduct[selectMainCategory].Count - 1;

        for (int i = 0; i < PrecacheProductUI.Length; ++i)
        {
            PrecacheProductUI[i].cachedGameObject.SetActive(false);
        }

        if (bInitScroll)
        {
            Wr_Product.ResetChildPositions();
            Sv_ProductList.ResetPosition();
        }
        else
        {
            Wr_Product.UpdateDatas();
        }
    }
    /// <summary>
    /// Draws one recycled row; indices beyond the current category's count leave the row hidden.
    /// </summary>
    private void UpdateProductInfo(GameObject go, int wrapIndex, int realIndex)
    {
        if (realIndex < 0 || realIndex >= ListProduct[selectMainCategory].Count)
        {
            return;
        }

        if (!PrecacheProductUI[wrapIndex].gameObject.activeSelf)
            PrecacheProductUI[wrapIndex].gameObject.SetActive(true);

        PrecacheProductUI[wrapIndex].SetProductInfo(ListProduct[selectMainCategory][realIndex]);
    }

    UnityEngine.Object GetPrefab_UIShop_ProductInfo()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIShop, typeof(UIShop_ProductInfo).Name, ResourceManager.StringKeys.ext);
    }

    UnityEngine.Object GetPrefab_UIShop_CategoryItem()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIShop, typeof(UIShop_CategoryItem).Name, ResourceManager.StringKeys.ext);
    }

	public static class StringKeys
	{
		public static readonly string Path = "BundleData/UIShop/";
	}
#endregion

#region 상품구매
    SProductInfo SelectProductInfo = null;
    /// <summary>
    /// Normal products open the plain confirm popup, Big and Image products the package popup; any
    /// other popup type opens nothing. Both popups report back to PopupResult_ShopBuyConfirm.
    /// </summary>
    void OnClickProduct(UIShop_ProductInfo ProductInfo)
    {
        SelectProductInfo = ProductInfo.MyProductInfo;
        switch (SelectProductInfo.resShop.PopupType)
        {
            case ePackagePopupType.Normal:
                Popup_ShopBuyConfirm.instance.OpenUI(SelectProductInfo, PopupResult_ShopBuyConfirm);
                break;

            case ePackagePopupType.Big:case ePackagePopupType.Image:
                Popup_ShopBuyPackageConfirm.instance.OpenUI(SelectProductInfo, PopupResult_ShopBuyConfirm);
                break;
        }
    }

    /// <summary>
    /// Runs the checks in order: stock limit, price, inventory space, then type-specific rules;
    /// nickname and guild name products stop here and continue in PopupResult_Input.
    /// </summary>
    void PopupResult_ShopBuyConfirm(bool bResult)
    {
        if (!bResult)
        {
            SelectProductInfo = null;
            return;
        }

        // An iMaxCount of 0 or less means no purchase limit.
        if (SelectProductInfo.iMaxCount > 0 && SelectProductInfo.iBuyCount >= SelectProductInfo.iMaxCount)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Shop_CantBuyMaxCount), null);
            return;
        }

        ResShop resShop = SelectProductInfo.resShop;
        if (resShop == null) return;

        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(resShop.ConsumeType, (int)SelectProductInfo.GetBuyPrice()))
        {
            return;
        }

        if (!Singleton<AccountInfo>.instance.CheckInventoryItem(resShop.ItemIndex))
        {
            return;
        }

        if(resShop.Type == ResItem.eType.Nickname)
        {
            Singleton_AssetUI<Popup_SimpleInput>.instance.OpenPopup(
                UIInput.KeyboardType.Default,
                UIInput.Validation.None,
                30,
                PopupResult_Input,
                resShop.ProductName,
                Localization.Get(LocKeys.Msg_ChangeNicknameInput));
            return; //닉네임 변경이라면 입력을 받은 후에 구매합니다
        }
        else if(resShop.Type == ResItem.eType.Guildname)
        {
            // A guild uid of 0 or less is read as having no guild, and grades below Deputy are
            // refused before any input is asked for.
            if (Singleton<AccountInfo>.instance.guild.uid <= 0)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member), null);
                return;
            }
            else if(Singleton<AccountInfo>.instance.guild.GetMyGrade() < eGuildGrade.Deputy)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_guild_grade_low), null);
                return;
            }

            Singleton_AssetUI<Popup_SimpleInput>.instance.OpenPopup(
                UIInput.KeyboardType.Default,
                UIInput.Validation.None,
                30,
                PopupResult_Input,
                resShop.ProductName,
                Localization.Get(LocKeys.Msg_ChangeGuildnameInput));
            return; //길드명 변경이라면 입력을 받은 후에 구매합니다
        }
        else if(resShop.Type == ResItem.eType.GrowthPackage && Singleton<AccountInfo>.instance.package.isGrowthPackageBuy == true)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null,
                NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_ALREADY_BUY_GROWTH_PACKAGE), null);
            return;
        }

        RequestPurchase(string.Empty);
    }

    /// <summary>
    /// Checks the text held in the shared input field rather than the callback argument, but sends
    /// the argument on to the purchase.
    /// </summary>
    void PopupResult_Input(string strInput)
    {
        UIInput input = Singleton_AssetUI<Popup_SimpleInput>.instance.input;
        if (SelectProductInfo.resShop.Type == ResItem.eType.Nickname)
        {
            bool bCountResult = true;

            // True means the length is outside 4 to 14: a 3-letter name is refused and a 14-letter
            // one passes.
            bCountResult = input.value.Length < 4 || input.value.Length > 14;

            // Nicknames must also pass the nickname filter; guild names below only go through the
            // general filter.
            if (string.IsNullOrEmpty(input.value) || input.value == input.defaultText || bCountResult || !Utility.FilterManager.Check_Filter(input.value, input.label.bitmapFont, false) || !Utility.FilterManager.Check_FilterNick(input.value))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_WrongInput), null);
                return;
            }

        }
        else if (SelectProductInfo.resShop.Type == ResItem.eType.Guildname)
        {
            bool bCountResult = true;

            bCountResult = input.value.Length < 4 || input.value.Length > 14;

            if (string.IsNullOrEmpty(input.value) || bCountResult ||input.value == input.defaultText || !Utility.FilterManager.Check_Filter(input.value, input.label.bitmapFont, false))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildFailInfo), null);
                return;
            }
        }

        RequestPurchase(strInput);
    }

    /// <summary>
    /// Cash products go to in-app billing using the product ID as a string; other products send an
    /// item purchase packet, except lotteries with item data, which show a random box preview
    /// first.
    /// </summary>
    void RequestPurchase(string strInput)
    {
        if (SelectProductInfo.resShop.ConsumeType == eConsumeType.Cash)
        {
            Singleton<InAppBillingHandler>.instance.RequestPurchase(SelectProductInfo.iProductID.ToString());
        }
        else
        {
            ResItem pResItem = Singleton<ResourceManager>.instance.GetResItem(SelectProductInfo.resShop.ItemIndex);
            if (pResItem != null)
            {
                if (pResItem.Type == ResItem.eType.Lottery)
                {
                    List<int> pItemIndexList = Singleton<ResourceManager>.instance.GetLotteryItemIndexData(pResItem.RefIndex);
                    if (pItemIndexList != null)
                    {
                        // Repeat lotteries hand their reference index to the preview; others pass
                        // 0.
                        if (SelectProductInfo.resShop.IsRepeatLottery)
                            Popup_DestinyRandomBox.instance.OpenUI(pItemIndexList.ToArray(), pResItem.Name, CallbackItemPurchase, pResItem.RefIndex,
                                isChkEnabledSameItem: true);
                        else
                            Popup_DestinyRandomBox.instance.OpenUI(pItemIndexList.ToArray(), pResItem.Name, CallbackItemPurchase, 0,
                                isChkEnabledSameItem: true);
                        return;
                    }
                }
            }

            NetWork_ItemPurchase NetPacket = (NetWork_ItemPurchase)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ITEM_PURCHASE, AckItemPurchase);
            NetPacket.Send(SelectProductInfo.iProductID, strInput);
        }
    }

    /// <summary>
    /// Called by the random box popup; on confirm it sets the delay flag so Update stops refreshing
    /// currency values, then sends the purchase with no input text.
    /// </summary>
    public void CallbackItemPurchase(bool b)
    {
        if (b)
        {
            Popup_DestinyRandomBox.isDelayUpdateGoodsInfo = true;
            NetWork_ItemPurchase NetPacket = (NetWork_ItemPurchase)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ITEM_PURCHASE, AckItemPurchase);
            NetPacket.Send(SelectProductInfo.iProductID, string.Empty);
        }
    }

    /// <summary>
    /// On failure, an open random box spin is closed; on success a sound plays and the product rows
    /// are refilled without resetting the scroll.
    /// </summary>
    void AckItemPurchase(ErrorCode Code)
    {
        if (Code != ErrorCode.NONE)
        {
            if (Popup_DestinyRandomBox.isGambling)
            {
                Popup_DestinyRandomBox.instance.OnClickClose();
            }
            return;
        }

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_store_buy, eSoundType.SoundsUI);
        UpdateCurCategoryProductList(false);
    }
#endregion

#region 상품 재화 표시
    public ButtonGoods[] GoodsInfo = null;
    public UITable GoodsTable = null;

    /// <summary>
    /// Categories with index 4 or below show the four main currencies; higher ones show a single
    /// point currency and clear the other three slots.
    /// </summary>
    void ChangeGoodsInfo()
    {
        if(selectMainCategory <= 4)
        {
            GoodsInfo[0].SetData(eConsumeType.Key);
            GoodsInfo[1].SetData(eConsumeType.BattleStone);
            GoodsInfo[2].SetData(eConsumeType.Gold);
            GoodsInfo[3].SetData(eConsumeType.Crystal);
        }
        else
        {
            // Arena points are the fallback for any higher category other than Guild and Apple.
            eConsumeType type = eConsumeType.Arenapoint;

            switch((EShopMainCategory)selectMainCategory)
            {
                case EShopMainCategory.Guild: //길드
                    type = eConsumeType.Raidpoint;
                    break;

                case EShopMainCategory.Apple: //애플
                    type = eConsumeType.Checkpoint;
                    break;
            }

            GoodsInfo[0].SetData(type);
            GoodsInfo[1].SetData(eConsumeType.None);
            GoodsInfo[2].SetData(eConsumeType.None);
            GoodsInfo[3].SetData(eConsumeType.None);
        }

        // Asks the table to re-lay out, since the set of visible currency slots can change.
        GoodsTable.repositionNow = true;
    }
#endregion
    void Update()
    {
        // While a random box exists with its delay flag set, currency values stay frozen.
        if (Popup_DestinyRandomBox.IsInstantiate() && Popup_DestinyRandomBox.isDelayUpdateGoodsInfo == true)
        {
            return;
        }

        for (int i = 0; i < GoodsInfo.Length; ++i)
        {
            if (GoodsInfo[i].cachedGameObject.activeSelf == true)
            {
                GoodsInfo[i].UpdateGoodsValue();
            }
        }
    }

#region 상품 리스트 관리
    /// <summary>
    /// 기간제 이벤트때문에 보여지지 않는 아이템을 찾아 제거합니다
    /// </summary>
    public bool RemoveProductInfo(int iProductID)
    {
        // Removes only the first product with this ID and reports whether one was found.
        for (int i = 0; i < Popup_Shop.MaxCategoryNum; i++)
        {
            for (int j = 0; j < ListProduct[i].Count; j++)
            {
                if(ListProduct[i][j].iProductID == iProductID)
                {
                    ListProduct[i].RemoveAt(j);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 패킷을 받기 직전 UI를 표시하고, 재화가 부족하여 구매되지 않은 상품에 대한 정보가 필요할 때 사용합니다
    /// </summary>
    public SProductInfo GetProductInfo(int iProductID)
    {
        // Returns the first product with this ID in category order, or null.
        for (int i = 0; i < Popup_Shop.MaxCategoryNum; i++)
        {
            for (int j = 0; j < ListProduct[i].Count; j++)
            {
                if (ListProduct[i][j].iProductID == iProductID)
                {
                    return ListProduct[i][j];
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Replaces the first entry with the same product ID; a null argument or an unknown ID changes
    /// nothing.
    /// </summary>
    public void UpdateProductInfo(SProductInfo PrductInfo)
    {
        if (PrductInfo == null)
            return;

        for (int i = 0; i < Popup_Shop.MaxCategoryNum; i++)
        {
            for (int j = 0; j < ListProduct[i].Count; j++)
            {
                if (ListProduct[i][j].iProductID != PrductInfo.iProductID)
                    continue;

                ListProduct[i][j] = PrductInfo;
                return;
            }
        }
    }

    public void SortProductList()
    {
        for(int i = 0; i < Popup_Shop.MaxCategoryNum; i++)
        {
            // Orders each category by ascending iOrder; List.Sort is not stable, so products with
            // equal iOrder may change places.
            ListProduct[i].Sort((SProductInfo Info1, SProductInfo Info2) =>
            {
                if (Info1.iOrder < Info2.iOrder) return -1;
                if (Info1.iOrder > Info2.iOrder) return 1;
                return 0;
            });
        }
    }
#endregion
}
