/*
 * Shows a scrollable catalogue of death knights in rows of five, filtered by constellation and
 * race bits read from PlayerPrefs. InitUI builds a fixed pool of eight row objects once and hooks
 * UpdateHeroItems to UIWrapContent, which reuses those rows as the list scrolls. OpenUI and the
 * search popup callback rebuild mFilterDeathKnightList from the DeathKnightCtrl's resDKItems.
 * ResetHeroItems then resizes the scroll range, and each visible row reads its five entries from
 * that list. InitUI must run before OpenUI, and OpenUI before any search, because the rows need
 * the pool and the filter needs the controller reference.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIDeathKnightPictorialBookList : MonoBehaviour
{
	/// <summary>
	/// Asset name passed to ResourceManager.LoadData for the row prefab cloned in InitHeroItems.
	/// </summary>
	public static readonly string UIHeroInfo_SelectDK = "UIHeroInfo_SelectDK";
	
    /// <summary>
    /// Size of the reused row pool. The wrap content never holds more row objects than this,
    /// however long the filtered list is.
    /// </summary>
    private const int wrapItemMax = 8;
    private const int slotCountPerRow = 5;

	protected GameObject                mGo;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get
		{
			// Looks up gameObject on first access and returns the stored reference on later calls.
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}
	
    [SerializeField]
    private UIScrollView PictorialScroll;
    [SerializeField]
    private UIWrapContent WrapContent;
    
    private DeathKnightCtrl mRefDeathKnightCtrl = null;
	List<SUIDKHeroInfos> sDKHeroInfos = new List<SUIDKHeroInfos>();
	/// <summary>
	/// Death knight resources that pass the current filter, in resDKItems order. Row r of the
	/// scroll shows entries r*5 to r*5+4.
	/// </summary>
	private List<ResCreature> mFilterDeathKnightList = new List<ResCreature>();
	private IntDelegate             OnDeleSelectedHeroIndex = null;
    private EmptyDelegate           OnDeleClose = null;

    /// <summary>
    /// Order matters here. The selection delegate is stored before InitHeroItems because each row
    /// captures it when it is constructed.
    /// </summary>
    public void InitUI(IntDelegate InDeleSelectedHeroIndex)
    {
        OnDeleSelectedHeroIndex = InDeleSelectedHeroIndex;
        mRefDeathKnightCtrl = null;
        InitHeroItems();
        WrapContent.onInitializeItem = UpdateHeroItems;

        if (cachedGameObject.activeSelf) cachedGameObject.SetActive(false);
    }

    public void OpenUI(DeathKnightCtrl InRefCtrl, EmptyDelegate InEventCallbackClose)
    {
        // The controller is set before filtering because UpdateDeathKnightFilterList reads its
        // resDKItems.
        mRefDeathKnightCtrl = InRefCtrl;
        UpdateDeathKnightFilterList();
        ResetHeroItems(true);
        cachedGameObject.SetActive(true);        
        OnDeleClose = InEventCallbackClose;        
    }

    public bool IsOpenedUI()
    {
        bool bOpenState = true;
        return (cachedGameObject.activeSelf == bOpenState);
    }

    public void CloseUI()
    {
        // The filter list and controller are cleared before hiding. The close callback fires last,
        // after the panel is inactive.
        mFilterDeathKnightList.Clear();

        mRefDeathKnightCtrl = null;
        cachedGameObject.SetActive(false);

        if (OnDeleClose != null) OnDeleClose();
    }

    public void OnClickClose()
    {
        CloseUI();
    }

    public void OnClickSearch()
    {
        Popup_DeathKnightBox.instance.OpenPopup(CallbackSearch);
    }

    /// <summary>
    /// Only a true result from the popup re-reads the filter prefs and rebuilds the rows. A false
    /// result leaves the current list as shown.
    /// </summary>
    private void CallbackSearch(bool bResult)
    {
        if(bResult) 
        {
            UpdateDeathKnightFilterList();
            ResetHeroItems(true);
        }
    }

    /// <summary>
    /// Builds a set of allowed keys from the two bit masks and keeps each resource whose
    /// constellation and race keys are both in it. Constellation keys are 0 to 7, one per set bit.
    /// Race keys start at 101, so they never clash with the constellation keys.
    /// </summary>
    private void UpdateDeathKnightFilterList()
    {
        // A missing pref becomes int.MaxValue, so every bit the loops check is set on that axis.
        int filterConstellation = PlayerPrefs.HasKey(Utility.PrefKeys.HeroConstellationFlag) ? (PlayerPrefs.GetInt(Utility.PrefKeys.HeroConstellationFlag)) : int.MaxValue;
        int filterRace = PlayerPrefs.HasKey(Utility.PrefKeys.HeroRaceFlag) ? (PlayerPrefs.GetInt(Utility.PrefKeys.HeroRaceFlag)) : int.MaxValue;
        Dictionary<int, int> dicFilterCheck = new Dictionary<int, int>();

        int count = 8;
        for (int i = 0; i < count; i++)
        {
            if ((filterConstellation & (1 << i)) > 0)	dicFilterCheck.Add(i, i);
        }
        count = Singleton<ResourceManager>.instance.GetItemSetListCount();
        for (int i = 0; i < count; i++)
        {
            // Bit i of the race mask allows race flag i+1, stored as key 101+i.
            if ((filterRace & (1 << i)) > 0)	dicFilterCheck.Add(100 + i + 1, i);
        }

        mFilterDeathKnightList.Clear();

        for (int i = 0; i < mRefDeathKnightCtrl.resDKItems.Count; i++)
        {
            ResCreature resDK = mRefDeathKnightCtrl.resDKItems[i];
            // Example: filterRace 5 sets bits 0 and 2, giving keys 101 and 103, so Alliance (flag
            // 1) and Emperor (flag 3) pass. A constellation of 3 needs bit 2, which is key 2. A
            // race outside the switch maps to 0, which gives key 100; that key is never added, so
            // such a race is always excluded.
            if (!dicFilterCheck.ContainsKey((int)(resDK.Constellation - 1)) ||
                !dicFilterCheck.ContainsKey(ConvertFilterFlag_Race(resDK.Race) + 100))
                continue;
            
            mFilterDeathKnightList.Add(resDK);
        }
    }

    /// <summary>
    /// Maps a race to the one-based flag used by the race bit filter. Flag n corresponds to bit
    /// n-1.
    /// </summary>
    private int ConvertFilterFlag_Race( ResCreature.eRace race )
    {
        switch (race)
        {
            case ResCreature.eRace.Alliance:	return 1;
            case ResCreature.eRace.Nature:		return 2;
            case ResCreature.eRace.Emperor:		return 3;
            case ResCreature.eRace.Angel:		return 4;
            case ResCreature.eRace.Devil:		return 5;
        }
        return 0;
    }

    #region Hero Items

    private void InitHeroItems()
	{
		Transform trParent = WrapContent.transform;
		Object objPrefab = GetPrefab_UIHeroInfo_SelectDK();
		sDKHeroInfos = new List<SUIDKHeroInfos>();
		for (int i = 0; i < wrapItemMax; i++)
		{
			GameObject cloneObj = Object.Instantiate(objPrefab) as GameObject;
			// The builder is a shared static, so it is emptied before use and left empty
			// afterwards.
			Utility.Game.sharedSB.Length = 0;
			// The three-digit suffix makes the names sort in creation order. SortAlphabetically
			// below then lays the rows out in the same order as sDKHeroInfos.
			Utility.Game.sharedSB.AppendFormat("UIDKHeroInfos_{0:D3}", i);
			cloneObj.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			Transform trClone = cloneObj.transform;
			// The local transform is reset after parenting, so each clone starts at the wrap
			// content's origin with unit scale before it is positioned.
			trClone.parent = trParent;
			trClone.localPosition = Vector3.zero;
			trClone.localRotation = Quaternion.identity;
			trClone.localScale = Vector3.one;
			SUIDKHeroInfos sUIHeroInfos = new SUIDKHeroInfos(cloneObj, HeroFortuneActionKind.DeathKnight, null, OnDeleSelectedHeroIndex);
			sDKHeroInfos.Add(sUIHeroInfos);
		}
		Utility.Game.sharedSB.Length = 0;
		WrapContent.SortAlphabetically();
	}

    private void ResetHeroItems(bool bUpdateData)
    {
        if (sDKHeroInfos == null)
            return;

        // The row count is the entry count divided by 5, rounded up. Example: 12 entries give
        // remainder 2 and 3 rows, so minIndex becomes -2 and the real indices run 0, -1, -2.
        int reaminder = mFilterDeathKnightList.Count % slotCountPerRow;
        int activeCount = mFilterDeathKnightList.Count / slotCountPerRow + ( (reaminder > 0) ? 1 : 0 );
		WrapContent.minIndex = -( activeCount - 1 );

        // Rows beyond the needed count are hidden. With more rows needed than the pool holds, all
        // eight stay active and are reused.
        for (int i = 0; i < sDKHeroInfos.Count; i++) sDKHeroInfos[i].cachedGameObject.SetActive(i < activeCount);        
        // When the last row fits in the pool, only its first remainder slots are shown here; with
        // 12 entries, row 2 shows slots 0 and 1. UpdateHeroItems applies the same cut when rows
        // are reused.
        if (reaminder > 0 && activeCount < wrapItemMax)
        {
            for (int i = 0; i < slotCountPerRow; i++)
                sDKHeroInfos[activeCount - 1].DeathKnightItems[i].cachedGameObject.SetActive(i < reaminder);
        }

        if (!WrapContent.cachedGameObject.activeSelf)
            WrapContent.cachedGameObject.SetActive(true);

        if (bUpdateData)
            WrapContent.ResetChildPositions();
        
        PictorialScroll.ResetPosition();
        PictorialScroll.DisableSpring();
        
        // Scrolling is turned off when six or fewer rows are needed, so short lists stay fixed at
        // the reset position.
        if( activeCount <= 6 )
    	{
            PictorialScroll.enabled = false;
    	}
    	else
    	{
            PictorialScroll.enabled = true;
    	}
    }

    /// <summary>
    /// Fills one pooled row. wrapIndex picks the row object, and realIndex, made positive because
    /// ResetHeroItems sets a downward range, picks the data row. Example: realIndex -2 maps to
    /// entries 10 to 14, and slots past the list end are hidden.
    /// </summary>
    private void UpdateHeroItems(GameObject go, int wrapIndex, int realIndex)
    {
        if (sDKHeroInfos == null)
            return;

        realIndex = Mathf.Abs(realIndex);        
        for (int i = 0; i < slotCountPerRow; i++)
        {
            int filterDataIdx = realIndex * slotCountPerRow + i;
            if (filterDataIdx < mFilterDeathKnightList.Count)
            {
                sDKHeroInfos[wrapIndex].DeathKnightItems[i].cachedGameObject.SetActive(true);
                ResCreature resDK = mFilterDeathKnightList[filterDataIdx];
                // A death knight the player owns shows the first HeroInfo of its group. Others
                // show a preview built from the resource index and fixed values.
                if( mRefDeathKnightCtrl.dicOwnDeathKnight_GroupID.ContainsKey(resDK.GroupID) && 
                    mRefDeathKnightCtrl.dicOwnDeathKnight_GroupID[resDK.GroupID].Count > 0)
                {
                    HeroInfo heroInfo = mRefDeathKnightCtrl.dicOwnDeathKnight_GroupID[resDK.GroupID][0];
                    sDKHeroInfos[wrapIndex].DeathKnightItems[i].SetData(mRefDeathKnightCtrl, heroInfo);
                }
                else
                {
                    sDKHeroInfos[wrapIndex].DeathKnightItems[i].SetData(resDK.Index, Utility.Game.HeroMaxLevel[5], 6, 1);
                }
            }
            else sDKHeroInfos[wrapIndex].DeathKnightItems[i].cachedGameObject.SetActive(false);
        }
    }

    #endregion Hero Items

    #region Resource Helpers

    public static Object GetPrefab_UIHeroInfo_SelectDK()
    {
		// Loads the row prefab from the death knight asset bundle using the constant name above.
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIDeathKnight, UIDeathKnightPictorialBookList.UIHeroInfo_SelectDK, ResourceManager.StringKeys.ext, false);
    }

    #endregion Resource Helpers
}
