/*
 * Drives the hero-combine screen. Opening it sends a load request, and a successful reply builds
 * the list of targets: event-group items first, then table-group items, keeping only items whose
 * isDisplayItem is true. The targets are shown through a UIWrapContent that recycles six detail
 * cells, and a fixed array of UIHeroCombineItem slots shows the material heroes. The slots, the
 * material-list popup and the combine FX all receive the same HeroCombineChecker instance.
 * Choosing a target writes it into that checker and then redraws the target panel, the material
 * slots and the buttons from it. Running a combine checks the rules locally, asks the player to
 * confirm, sends the material uids, plays an animation and then hands control to FX_HeroCombine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class UIHeroCombine : MonoBehaviour, IManagerUI
{
	/// <summary>
	/// Count of UIHeroDetailInfo cells made once in InitUITargetHero. The wrap content recycles
	/// these children for any number of targets, and OnInitializeUITargetHero indexes the cell list
	/// by wrapIndex.
	/// </summary>
	private const int WrapItemMax = 6;
	private const int ShowWrapItemMax = 5;

	
	protected GameObject mGo = null;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get {
            // Looks up gameObject on the first access and caches it, so later reads skip the
            // engine property.
            if (mGo == null) mGo = gameObject;
            return mGo;
		}
	}

	public FX_UIHeroCombine FX_HeroCombine = null;
	public Animator Anim_HeroCombineRun = null;

	public UIScrollView ScrollView_TargetHero = null;
	public UIWrapContent WrapContent_TargetHero = null;
	public UITable Table_TargetHero = null;
	public UIHeroInfo uiTargetHeroInfo = null;
	public UILabel LbTargetHeroName = null;
    public UIHeroCombineItem[] uiMaterialHeroInfoList = null;
	public UIGrid GridMaterialHeroList = null;

	public UIButton BtHeroCombineRun = null;
	public UILabel LbHeroCombineGold = null;

	public UIButton BtPlusItem = null;
	public UIButton BtMaterialHeroView = null;

    public UILabel LbLeftCoolTime = null;

	private List<UIHeroDetailInfo> uiTargetHeroDetailInfo = new List<UIHeroDetailInfo>(WrapItemMax);
	/// <summary>
	/// Targets in display order, with event items before table items. InitTargetHeroList rebuilds
	/// it, and it is indexed by the absolute value of the wrap content's realIndex.
	/// </summary>
	private List<ResHeroCombineItem> TargetHeroCombineList = new List<ResHeroCombineItem>();
    /// <summary>
    /// Holds the current target and its material slots. The same instance is passed to every
    /// material slot through Init, to the material-list popup and to the FX, so replacing it would
    /// also mean calling Init on the slots again.
    /// </summary>
    private HeroCombineChecker mHeroCombineChecker = new HeroCombineChecker();

    /// <summary>
    /// Handle of the running countdown, kept so that a new target selection can stop the old
    /// coroutine before it starts another.
    /// </summary>
    private IEnumerator CorCombineCoolTime = null;

    private static readonly string strAnimHeroCombineName = "FX_UI_Combine_01";
	public static readonly string prefab_UIHeroDetailInfo = "UIHeroDetailInfo";

    /// <summary>
    /// The detail cells must exist before the wrap content asks for any. Each slot is also wired up
    /// here, so that changing a material choice re-evaluates the combine button.
    /// </summary>
    public void Awake()
    {
        InitUITargetHero();
        WrapContent_TargetHero.onInitializeItem = OnInitializeUITargetHero;
		for (int i = 0; i < uiMaterialHeroInfoList.Length; ++i) {
			uiMaterialHeroInfoList[i].OnRefreshDataCallback = OnCallbackRefreshMaterialHeroState;
		}
    }
	
	
	/// <summary>
	/// Does not activate the screen itself; that happens only in NetRequestLoadHeroCombine when the
	/// reply has no error. If GetPacket returns null, nothing is sent.
	/// </summary>
	public void OpenUI( )
	{
		NetWork_LoadHeroCombine netPacket = (NetWork_LoadHeroCombine)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_LOAD_HERO_COMBINE, NetRequestLoadHeroCombine );
		if( netPacket == null )
			return;
		netPacket.Send(Singleton<AccountInfo>.instance.HeroCombineEx.GetCurEventID());
	}

	/// <summary>
	/// The order of steps matters. The target list is rebuilt before ResetUITargetHero sizes the
	/// wrap content from it, and the slots receive the checker before the first target is selected
	/// and they are refreshed. Any error code does nothing here.
	/// </summary>
	void NetRequestLoadHeroCombine( ErrorCode Code )
	{	
		if (Code == ErrorCode.None) 
		{
			cachedGameObject.SetActive(true);	
			
			InitTargetHeroList();
		    InitUIMaterialHero();
            ResetUITargetHero(true);

			// With an empty list no target is selected, so the panel is not refreshed.
			if(TargetHeroCombineList.Count > 0)
				OnCallbackTargetHeroSelect(TargetHeroCombineList[0].Index);
		}
	}
	
	public void CloseUI( bool bDontDestroy )
	{
        // Each slot drops its checker and sets its slot number to -1, so Init must run again
        // before the slots are used.
        for (int i = 0; i < uiMaterialHeroInfoList.Length; ++i)
        {
            uiMaterialHeroInfoList[i].Clear();
        }
		
		// The checker is dropped here; the closed screen is destroyed and its next open makes a new one.
		mHeroCombineChecker = null;

		cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilt from scratch on every call. Because event items go first, index 0 (the default
	/// selection) is the first displayable event item whenever one exists.
	/// </summary>
	void InitTargetHeroList()
	{
		TargetHeroCombineList.Clear();
		for (int i = 0; i < Singleton<AccountInfo>.instance.HeroCombineEx.mEventHeroCombineGroup.heroCombineItemList.Count; ++i) 
		{			
			HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.mEventHeroCombineGroup.heroCombineItemList[i];
			if(item.isDisplayItem())
				TargetHeroCombineList.Add(Singleton<AccountInfo>.instance.HeroCombineEx.mEventHeroCombineGroup.heroCombineItemList[i].mTargetHeroInfo);
		}

		for (int i = 0; i < Singleton<AccountInfo>.instance.HeroCombineEx.mTableHeroCombineGroup.heroCombineItemList.Count; ++i) 
		{
			
			HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.mTableHeroCombineGroup.heroCombineItemList[i];
			if(item.isDisplayItem())
				TargetHeroCombineList.Add(Singleton<AccountInfo>.instance.HeroCombineEx.mTableHeroCombineGroup.heroCombineItemList[i].mTargetHeroInfo);
		}
	}
	
	/// <summary>
	/// Runs the checks in a fixed order and stops at the first failure: expired event, target cool
	/// time, a material holding an item, a held material hero, inventory space for the target's
	/// group, then gold for HeroCombineCost. The first four show their own confirm popup; the last
	/// two return whatever AccountInfo decides.
	/// </summary>
	bool CheckHeroCombine()
	{
		// Only event-sourced targets need a live event; table targets skip this check.
		if(Singleton<AccountInfo>.instance.HeroCombineEx.isEventItem(mHeroCombineChecker.TargetHero.Index))
		{
			if(!Singleton<AccountInfo>.instance.HeroCombineEx.isExistEvent()){
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.HeroCombine_EventExpire));                
				return false;
			}
		}

        if (mHeroCombineChecker.IsExistCoolTime_TargetHero)
        {
			HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(mHeroCombineChecker.TargetHero.Index);
			
			string strLeftTime = item.GetStringLeftCoolTime();
            // sharedSB is a shared builder, so it is emptied before formatting and again after
            // use, leaving it clear for the next caller.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroCombine_ExistCooltime), strLeftTime);
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
            return false;
        }

        if (mHeroCombineChecker.IsExistHoldItem_MaterialHero)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.HeroCombine_NoRunHoldItem));
            return false;
        }

        if (mHeroCombineChecker.IsExistHold_MaterialHero)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.HeroCombine_NoRunHoldHero));
            return false;
        }
		
		if (!Singleton<AccountInfo>.instance.CheckInventoryItem(mHeroCombineChecker.TargetHero.GroupIndex))
		{
			return false;
		}

		if(!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, mHeroCombineChecker.HeroCombineCost, false)){
			return false;
		}

        return true;
	}
	

    
    /// <summary>
    /// Cells are created only while the list is empty, so repeated calls do not duplicate them. The
    /// zero-padded names heroDetailInfo_000 to heroDetailInfo_005 make the alphabetical sort match
    /// the creation order.
    /// </summary>
    void InitUITargetHero()
    {
        if (uiTargetHeroDetailInfo.Count == 0)
        {
            Utility.Game.sharedSB.Length = 0;
            Transform transParent = WrapContent_TargetHero.transform;
            Object loadItem = GetPrefab_UIHeroDetailInfo( );
            for (int i = 0; i < WrapItemMax; ++i)
            {
                GameObject go = Instantiate(loadItem) as GameObject;
                Utility.Game.sharedSB.AppendFormat("heroDetailInfo_{0:D3}", i);
                go.name = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;

                Transform tr = go.transform;
                // After parenting, the local transform is reset so that each cell starts at the
                // wrap content's origin with unit scale.
                tr.parent = transParent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                UIHeroDetailInfo detailInfo = go.GetComponent<UIHeroDetailInfo>();
                detailInfo.eCurStyle = UIHeroDetailInfo.EStyle.TargetHero;
                // Clicking a cell reports its target index to OnCallbackTargetHeroSelect.
                detailInfo.OnSelectedHeroCombineIndex += OnCallbackTargetHeroSelect;
                uiTargetHeroDetailInfo.Add(detailInfo);
            }
        }

        WrapContent_TargetHero.SortAlphabetically();
    }

    void InitUIMaterialHero()
    {
        for(int i = 0; i < uiMaterialHeroInfoList.Length; ++i)
		{
            // Slot numbers are 1-based: array index i maps to checker slot i + 1.
            // OnClickMaterialHero and OnCallbackCombineHeroRun use the same mapping.
            uiMaterialHeroInfoList[i].Init(i + 1, mHeroCombineChecker);
		}
    }

    void ResetUITargetHero(bool bUpdateData)
    {
        // The wrap runs toward negative indices. For example, with 4 targets minIndex is -3, and
        // the realIndex -3 is mapped back to list index 3 by Mathf.Abs.
        WrapContent_TargetHero.minIndex = -(TargetHeroCombineList.Count-1);

        for (int i = 0; i < uiTargetHeroDetailInfo.Count; ++i)
        {
            // Cells past the target count are hidden; with 2 targets, only cells 0 and 1 stay
            // active.
            uiTargetHeroDetailInfo[i].gameObject.SetActive(i < TargetHeroCombineList.Count);
        }
        if (!WrapContent_TargetHero.cachedGameObject.activeSelf)
            WrapContent_TargetHero.cachedGameObject.SetActive(true);

        // The open path passes true. Refreshes after a combine or a server error pass false and
        // skip repositioning the children.
        if( bUpdateData )
            WrapContent_TargetHero.ResetChildPositions();
    }

    /// <summary>
    /// UIWrapContent calls this whenever a recycled cell is bound to a new position. The cell shows
    /// target Abs(realIndex) and is highlighted when that entry is the checker's TargetHero,
    /// compared by reference. A position past the end of the list hides the cell.
    /// </summary>
    void OnInitializeUITargetHero(GameObject go, int wrapIndex, int realIndex)
    {
        realIndex = Mathf.Abs(realIndex);

        if (TargetHeroCombineList.Count > realIndex)
        {
            if (!uiTargetHeroDetailInfo[wrapIndex].cachedGameObject.activeSelf)
                uiTargetHeroDetailInfo[wrapIndex].cachedGameObject.SetActive(true);

			uiTargetHeroDetailInfo[wrapIndex].SetData(TargetHeroCombineList[realIndex]);
            if (mHeroCombineChecker.TargetHero == TargetHeroCombineList[realIndex])
            {
                uiTargetHeroDetailInfo[wrapIndex].SetSelect(true);
            }
            else
            {
                uiTargetHeroDetailInfo[wrapIndex].SetSelect(false);
            }
        }
        else
        {
            if (uiTargetHeroDetailInfo[wrapIndex].cachedGameObject.activeSelf)
                uiTargetHeroDetailInfo[wrapIndex].cachedGameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// After this call exactly one of the two buttons is active: the run button with its gold cost,
	/// or the button that opens the full material list.
	/// </summary>
	void UpdateHeroCombineButton()
	{
		if(mHeroCombineChecker.ShowCombineHeroCtrl)
		{
			if(!BtHeroCombineRun.cachedGameObject.activeSelf)
				BtHeroCombineRun.cachedGameObject.SetActive(true);
			if(BtMaterialHeroView.cachedGameObject.activeSelf)
				BtMaterialHeroView.cachedGameObject.SetActive(false);
			
			LbHeroCombineGold.text = Utility.Game.GetMoneyFormatString(mHeroCombineChecker.HeroCombineCost);
		}
		else
		{
			if(BtHeroCombineRun.cachedGameObject.activeSelf)
				BtHeroCombineRun.cachedGameObject.SetActive(false);
			if(!BtMaterialHeroView.cachedGameObject.activeSelf )
				BtMaterialHeroView.cachedGameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Shows the target hero at its awaken form, then manages the cool-time label. Any earlier
	/// countdown is stopped before a new one starts, so that two coroutines never write to the
	/// label.
	/// </summary>
	void RefreshTargetHero()
	{
		int iHeroIndex = HeroInfo.GetHeroIndex(mHeroCombineChecker.TargetHero.GroupIndex, mHeroCombineChecker.TargetHero.Awaken);
		
		uiTargetHeroInfo.SetData(iHeroIndex, 1, 0, 0, false, false, true);
		
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
		if(res != null)
		{
			LbTargetHeroName.text = res.Name;
		}


        // The label may be unassigned; in that case no countdown runs.
        if (LbLeftCoolTime != null)
        {
			HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(mHeroCombineChecker.TargetHero.Index);
			if(item.isExistCoolTime())
            {
                if (!LbLeftCoolTime.cachedGameObject.activeSelf)
                    LbLeftCoolTime.cachedGameObject.SetActive(true);

                if (CorCombineCoolTime != null)
                {
                    StopCoroutine(CorCombineCoolTime);
                }

                CorCombineCoolTime = TickCombineCoolTime();
                StartCoroutine(CorCombineCoolTime);
            }
            else
            {
                if (LbLeftCoolTime.cachedGameObject.activeSelf)
                    LbLeftCoolTime.cachedGameObject.SetActive(false);

                if (CorCombineCoolTime != null)
                {
                    StopCoroutine(CorCombineCoolTime);
                    CorCombineCoolTime = null;
                }
            }
        }
	}

    /// <summary>
    /// Re-reads the remaining cool time once a second, and an empty string ends the loop and hides
    /// the label. The item is captured once at the start, so a change of target relies on
    /// RefreshTargetHero stopping this coroutine.
    /// </summary>
    IEnumerator TickCombineCoolTime()
    {
		HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(mHeroCombineChecker.TargetHero.Index);


		string strLeftTime = string.Empty;
        WaitForSeconds delay = new WaitForSeconds(1f);
        while (true)
        {
            strLeftTime = item.GetStringLeftCoolTime();
            if (string.IsNullOrEmpty(strLeftTime))
            {
                LbLeftCoolTime.cachedGameObject.SetActive(false);
                break;
            }
            LbLeftCoolTime.text = strLeftTime;
            yield return delay;
        }
    }
	
	/// <summary>
	/// Shows the first MaterialHeroCount slots and hides the rest. For example, with 5 slots and a
	/// count of 3, slots 0 to 2 refresh and slots 3 and 4 hide; Reposition then closes the gaps in
	/// the grid.
	/// </summary>
	void RefreshMaterialHeroList()
	{
		for(int i = 0; i < uiMaterialHeroInfoList.Length; ++i)
		{
			if(i < mHeroCombineChecker.MaterialHeroCount)
            {
				uiMaterialHeroInfoList[i].RefreshData();
                if (!uiMaterialHeroInfoList[i].cachedGameObject.activeSelf)
                    uiMaterialHeroInfoList[i].cachedGameObject.SetActive(true);
            }
            else
            {
                if (uiMaterialHeroInfoList[i].cachedGameObject.activeSelf)
                    uiMaterialHeroInfoList[i].cachedGameObject.SetActive(false);
            }
		}

		GridMaterialHeroList.Reposition();
	}

	public void OnClickPlusItem()
	{
		// Reads the plus reward of the current target's item and opens the reward popup only when
		// there is one.
		HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(mHeroCombineChecker.TargetHero.Index);

		ResHeroCombinePlusReward reward = item.mPlusRewardInfo;

		if(reward != null)
		{
			Popup_PlusItemReward.instance.OpenUI(reward.plusItemIndex);
		}
	}

	public void OnClickTargetHero()
	{
		int iHeroIndex = HeroInfo.GetHeroIndex(mHeroCombineChecker.TargetHero.GroupIndex, mHeroCombineChecker.TargetHero.Awaken);
		
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
		if(res != null)
		{
			Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(res.Index, 1, 0, res.Grade, null);
		}
	}

    /// <summary>
    /// Finds the clicked slot by reference and maps it to checker slot i + 1. A slot with an
    /// assigned hero opens the popup with that HeroInfo. An empty slot opens it for the required
    /// hero, built from the condition's group, awaken, level and grade.
    /// </summary>
    public void OnClickMaterialHero(UIHeroCombineItem InSelectedItem)
    {
        for (int i = 0; i < uiMaterialHeroInfoList.Length; ++i)
        {
			if(uiMaterialHeroInfoList[i] == InSelectedItem)
			{
                HeroCombineChecker.MaterialHero? refMaterialHero = null;
				mHeroCombineChecker.GetMaterialHero(i + 1, out refMaterialHero);
                if (refMaterialHero.HasValue)
                {
					if(refMaterialHero.Value.hInfo != null)
					{
                        Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(0, 0, 0, refMaterialHero.Value.hInfo.grade, refMaterialHero.Value.hInfo);
					}
					else
					{
						int iHeroIndex = HeroInfo.GetHeroIndex(refMaterialHero.Value.Condition.GroupIndex, refMaterialHero.Value.Condition.Awaken);
                        Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(iHeroIndex, refMaterialHero.Value.Condition.Level, 0, refMaterialHero.Value.Condition.Grade, null);
					}
                }
            }
        }
    }

	public void OnClickMaterialHeroListView()
	{
		Popup_HeroCombineMaterialList.instance.OpenUI(mHeroCombineChecker);
	}
	
	/// <summary>
	/// Stops the music and sets the static UIButton.DisableAll while the animation plays. It waits
	/// for the length of the clip named FX_UI_Combine_01, which is zero if no clip has that name.
	/// Buttons are re-enabled and the animator is switched off before FX_HeroCombine takes over
	/// with the completion callback.
	/// </summary>
	IEnumerator AnimEffect_HeroCombineRun()
	{
        Singleton<MusicManager>.instance.StopAllMusic(1f);
		
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_combination, eSoundType.SoundsUI); 
		UIButton.DisableAll = true;
		Anim_HeroCombineRun.enabled = true;

		float fTime = 0f;
		RuntimeAnimatorController ac = Anim_HeroCombineRun.runtimeAnimatorController;
		for (int i = 0; i < ac.animationClips.Length; ++i) 
		{
			if(ac.animationClips[i].name == strAnimHeroCombineName)
				fTime = ac.animationClips[i].length;
		}
        yield return new WaitForSeconds(fTime);

        UIButton.DisableAll = false;
        Anim_HeroCombineRun.enabled = false;
        FX_HeroCombine.OpenUI(mHeroCombineChecker, OnCallbackHeroCombineComplete);
	}

	
	/// <summary>
	/// Both ShowCombineHeroCtrl and the full validation must pass before the confirm popup opens.
	/// The packet is sent only if the player confirms.
	/// </summary>
	public void OnClickCombineHeroRun()
	{
        if (mHeroCombineChecker.ShowCombineHeroCtrl && CheckHeroCombine())
        {
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, OnCallbackCombineHeroRun, string.Empty, Localization.Get(LocKeys.HeroCombine_Confirm));
        }
	}
	/// <summary>
	/// Builds one uid per material slot, in slot order, and slots without an assigned hero send 0.
	/// The third send argument is the current event id for event targets and 0 for table targets,
	/// while the last argument always carries the current event id.
	/// </summary>
	void OnCallbackCombineHeroRun(bool bResult)
	{
		if( bResult )
		{
			Network_HeroCombine netPacket = (Network_HeroCombine)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_HERO_COMBINE, NetRequestHeroCombine );
			int iCombineIndex = HeroCombineInfoEx.GetCombineIndex(mHeroCombineChecker.TargetHero.Index);
			ResHeroCombineItem.EDataType dataType = HeroCombineInfoEx.GetDataType(mHeroCombineChecker.TargetHero.Index);

			
			long[] equal_hero = new long[mHeroCombineChecker.MaterialHeroCount];
			for(int i = 0; i < mHeroCombineChecker.MaterialHeroCount; ++i)
			{
				
				HeroCombineChecker.MaterialHero? refMaterialHero = null;
				mHeroCombineChecker.GetMaterialHero(i + 1, out refMaterialHero);
                if (refMaterialHero.HasValue)
				{
					if(refMaterialHero.Value.hInfo != null)
					{
                        equal_hero[i] = refMaterialHero.Value.hInfo.uid;
					}
					else
					{
						equal_hero[i] = 0;
					}
				}
				
			}
			
			int eventId = 0;
			if(Singleton<AccountInfo>.instance.HeroCombineEx.isEventItem(mHeroCombineChecker.TargetHero.Index))
				eventId = Singleton<AccountInfo>.instance.HeroCombineEx.GetCurEventID();

            netPacket.isTableData = (dataType == ResHeroCombineItem.EDataType.Table);
            netPacket.Send(iCombineIndex, equal_hero, eventId, Singleton<AccountInfo>.instance.HeroCombineEx.GetCurEventID());
		}
	}

    /// <summary>
    /// The central refresh after any change of target. The checker is updated first because every
    /// later step reads from it. UpdateDatas rebinds the visible cells so the highlight moves, and
    /// the plus button is toggled only when its state differs.
    /// </summary>
    public void OnCallbackTargetHeroSelect(int InUniqueID)
    {
        mHeroCombineChecker.SetTargetHero(InUniqueID);
        RefreshTargetHero();

        RefreshMaterialHeroList();
        UpdateHeroCombineButton();

        WrapContent_TargetHero.UpdateDatas();
		GridMaterialHeroList.repositionNow = true;

		bool bShow = false;
		HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(mHeroCombineChecker.TargetHero.Index);
		ResHeroCombinePlusReward reward = item.mPlusRewardInfo;
		if(reward != null)
		{
			bShow = true;
		}
		else
		{
			bShow = false;
		}
		if(BtPlusItem.cachedGameObject.activeSelf != bShow)
			BtPlusItem.cachedGameObject.SetActive(bShow);
    }

    void OnCallbackRefreshMaterialHeroState()
	{
		UpdateHeroCombineButton();
	}

    /// <summary>
    /// Runs when the combine FX finishes. If the target item is gone or no longer displayable, the
    /// list is rebuilt and its first entry selected. Otherwise the same target is selected again,
    /// so its materials and cool time reflect the new state.
    /// </summary>
    void OnCallbackHeroCombineComplete()
	{
        Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1f);		

		GridMaterialHeroList.repositionNow = true;

		HeroCombineItem item = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem( mHeroCombineChecker.TargetHero.Index );
		
        if(item == null || !item.isDisplayItem())
		{
			InitTargetHeroList();

            ResetUITargetHero(false);

			if(TargetHeroCombineList.Count > 0)
				OnCallbackTargetHeroSelect(TargetHeroCombineList[0].Index);
		}
		else
        {
            OnCallbackTargetHeroSelect(mHeroCombineChecker.TargetHero.Index);
        }
    }

	/// <summary>
	/// Success starts the animation, which leads to the FX and then OnCallbackHeroCombineComplete.
	/// The four listed errors rebuild the target list and select its first entry, and any other
	/// error changes nothing on screen.
	/// </summary>
	void NetRequestHeroCombine( ErrorCode Code )
	{
		if( Code == ErrorCode.None )
		{
			StartCoroutine( AnimEffect_HeroCombineRun() );
		}
		else if(Code == ErrorCode.ERROR_ALREADY_MAX_COUNT ||
		        Code == ErrorCode.ERROR_BEFORE_EVENT ||
		        Code == ErrorCode.ERROR_CLOSE_EVENT ||
		        Code == ErrorCode.ERROR_INVALID_EVENT_ID)
		{
			InitTargetHeroList();
			
            ResetUITargetHero(false);
			
			if(TargetHeroCombineList.Count > 0)
				OnCallbackTargetHeroSelect(TargetHeroCombineList[0].Index);
		}
    }

    /// <summary>
    /// Static, so the cell prefab can be loaded from the UIHeroCombine bundle without an instance.
    /// </summary>
    public static Object GetPrefab_UIHeroDetailInfo()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroCombine, prefab_UIHeroDetailInfo, ResourceManager.StringKeys.ext);
    }
}
