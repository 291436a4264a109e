/*
 * Lists the set-item bonuses that apply to a hero's selected equipment slot in a recycled scroll
 * list. Init builds a pool of four item views under the wrap content and hooks UpdateSetItem as
 * its fill callback. OpenUI fetches the set options for the slot, reattaches as many pooled views
 * as there are entries and resets the scroll, after which the wrap content calls UpdateSetItem to
 * fill each visible view. The static IsOpen flag follows OpenUI and CloseWindow.
 */
using UnityEngine;
using UnityObject = UnityEngine.Object;
using System.Collections.Generic;

public class Popup_SetItemApplying : SingletonUiInterface
{
    public UIScrollView ScrollList;
    public UIWrapContent WrapList;
    public static bool IsOpen = false;

    protected static Popup_SetItemApplying s_Instance = null;

    private HeroInfo heroInfo = null;
    private List<ResSetOption> ListSetApplying = null;
    private UISetItemApplyingItem[] UiItems = null;

    public static Popup_SetItemApplying instance
    {
        get
        {
            if ( s_Instance == null )
            {
                s_Instance  = FindObjectOfType(typeof(Popup_SetItemApplying)) as Popup_SetItemApplying;
            }
            if ( s_Instance == null ) {
                GameObject resObject = UnityObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng
                    , typeof(Popup_SetItemApplying).Name
                    , ResourceManager.StringKeys.ext)
                    ) as GameObject;
                s_Instance  = resObject.GetComponent(typeof(Popup_SetItemApplying)) as Popup_SetItemApplying;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if ( s_Instance == null )
        {
            s_Instance  = cachedGameObject.GetComponent<Popup_SetItemApplying>();
        }
        else if ( s_Instance != this )
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
        PrecacheSetItemList();
        WrapList.onInitializeItem = UpdateSetItem;
    }

    public void OpenUI(HeroInfo hInfo)
    {
        heroInfo = hInfo;
        // Reads the slot number held statically by UIHeroMngMain, so it must be set before
        // opening.
        ListSetApplying = heroInfo.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, false);
        UpdateSetList(true);
        IsOpen = true;
        OpenWindow();
    }
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        IsOpen = false;
        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    /// <summary>
    /// Every pooled view is parked under the popup and hidden, then only min(count, 4) are moved
    /// back under the wrap content; they reappear only when UpdateSetItem fills them.
    /// </summary>
    private void UpdateSetList(bool bInitScroll)
    {
        for (int i = 0; i < UiItems.Length; i++)
        {
            UiItems[i].cachedTransform.SetParent(cachedTransform, false);
            UiItems[i].cachedGameObject.SetActive(false);
        }

        // Indexes run from 0 down to -(count - 1); with 3 entries minIndex is -2, and real indexes
        // 0, -1, -2 map to entries 0, 1, 2 after negation in UpdateSetItem.
        WrapList.minIndex = -(ListSetApplying.Count - 1);

        for (int wrapIndex = 0, max = Mathf.Min(ListSetApplying.Count, UiItems.Length); wrapIndex < max; ++wrapIndex)
        {
            UiItems[wrapIndex].cachedTransform.SetParent(WrapList.cachedTransform, false);
        }

        if (bInitScroll)
        {
            WrapList.ResetChildPositions();
            ScrollList.ResetPosition();
        }
        else
        {
            WrapList.UpdateDatas();
        }
    }

    private void UpdateSetItem(GameObject go, int wrapIndex, int realIndex)
    {
        realIndex = -realIndex;

        // Ignores any index that, once negated, falls outside the list.
        if (realIndex < 0 || realIndex >= ListSetApplying.Count)
            return;

        if (UiItems[wrapIndex].cachedGameObject.activeSelf == false)
            UiItems[wrapIndex].cachedGameObject.SetActive(true);

        UiItems[wrapIndex].SetSetItemData(heroInfo, ListSetApplying[realIndex]);
    }

    private void PrecacheSetItemList()
    {
        // Names get the index appended, UISetItemApplyingItem0 to UISetItemApplyingItem3, and
        // SortAlphabetically orders children by these names, which matches creation order while
        // indexes stay single digits.
        UiItems = new UISetItemApplyingItem[4];

        Transform prt = WrapList.transform;

        UnityEngine.Object prtObj = GetPrefab_SetItem();
        for (int i = 0; i < UiItems.Length; ++i)
        {
            GameObject go = UnityEngine.Object.Instantiate(prtObj) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UISetItemApplyingItem).Name);
            Utility.Game.sharedSB.Append(i.ToString());
            go.name = Utility.Game.sharedSB.ToString();

            Transform t = go.transform;
            t.parent = prt;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            
            UiItems[i] = go.GetComponent<UISetItemApplyingItem>();
        }
        Utility.Game.sharedSB.Length = 0;
        WrapList.SortAlphabetically();
    }

    private UnityEngine.Object GetPrefab_SetItem()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIHeroMng, typeof(UISetItemApplyingItem).Name, ResourceManager.StringKeys.ext);
    }
}
