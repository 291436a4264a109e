/*
 * Shows a scrolling list of growth-package rewards, one row per entry of the growth-package
 * resource table, using six pooled slot objects that a wrap-around list recycles as the user
 * scrolls. Init must run before the window opens, because it creates the slots, hooks the wrap
 * callback and loads the package list. Opening hides every slot; the wrap callback then shows and
 * fills only the slots that map to a real entry. Closing refreshes the lobby's growth-package red
 * dot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_GrowthPackage : SingletonUiInterface
{
    protected static Popup_GrowthPackage s_Instance;

    public static Popup_GrowthPackage instance {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(Popup_GrowthPackage)) as Popup_GrowthPackage;
            }
            // Init is called only on a prefab instance created here; an instance found by
            // FindObjectOfType is returned without it.
            if (s_Instance == null) {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(Popup_GrowthPackage).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_GrowthPackage)) as Popup_GrowthPackage;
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
        if (s_Instance == null) {
            s_Instance = cachedGameObject.GetComponent<Popup_GrowthPackage>();
        }
        else if (s_Instance != this) {
            // A second copy removes only its own component, so the instance already registered
            // stays in place.
            Destroy(this);
        }
    }

    public UISprite SpShadow;
    public UISprite SpBG;
    public UISprite SpTitleShadow;
    public UISprite SpTitle;
    public UILabel LbTitle;
    public UISprite SpInner;

    public UIScrollView ScrollList;
    public UIWrapContent WrapList;

    private UIGrowthRewardSlot[] slots;

    public List<ResGrowthPackage> packageList;
    public int levelLimit;

    #region Init
    public override void Init()
    {
        base.Init();

        PrecacheDropInfoListItem();

        WrapList.onInitializeItem = UpdateListIndex;

        packageList = Singleton<ResourceManager>.instance.GetResGrowthPackage();
    }

    #endregion

    public override void OpenWindow(ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);
        UpdateList(true);
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);

        UILobby lobby = MainLobbyController.mc.lobby;
        if (lobby != null) {
            // The red dot is left untouched while the lobby's growth-package button is hidden.
            if (!lobby.BtGrowthPackage.cachedGameObject.activeSelf) return;
            lobby.GrowthPackageRedDot.SetActive(lobby.HasNewGrowthReward());
        }
    }

    void UpdateList(bool bInitScroll)
    {
        // The wrap list counts indices downward from 0, so with 10 packages minIndex becomes -9
        // and rows run from 0 to -9.
        WrapList.minIndex = -(packageList.Count - 1);

        for (int i = 0; i < slots.Length; i++) {
            slots[i].cachedGameObject.SetActive(false);
        }

        if (bInitScroll) {
            WrapList.ResetChildPositions();
            ScrollList.ResetPosition();
        }
        else {
            WrapList.UpdateDatas();
        }
    }

    void UpdateListIndex(GameObject go, int wrapIndex, int realIndex)
    {
        // Negating maps the wrap list's downward index to a package position: realIndex -3 selects
        // packageList[3]. Indices outside the list leave the slot hidden by UpdateList.
        realIndex = -realIndex;

        if (realIndex < 0 || realIndex >= packageList.Count) return;

        if (!slots[wrapIndex].cachedGameObject.activeSelf) {
            slots[wrapIndex].cachedGameObject.SetActive(true);
        }
        slots[wrapIndex].SetData(packageList[realIndex].accountLevel, packageList[realIndex].itemIndex);
    }

    void PrecacheDropInfoListItem()
    {
        slots = new UIGrowthRewardSlot[6];
        Transform t = WrapList.transform;

        Object pfItem = GetPrefab_ListItem();
        for (int i = 0; i < slots.Length; i++) {
            GameObject go = Instantiate(pfItem) as GameObject;
            // The shared builder is cleared before and after use because other code in this
            // project appends to the same instance.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIGrowthRewardSlot).Name);
            Utility.Game.sharedSB.Append(i);
            go.name = Utility.Game.sharedSB.ToString();

            Transform Tr = go.transform;
            Tr.parent = t;
            Tr.localPosition = Vector3.zero;
            Tr.localRotation = Quaternion.identity;
            Tr.localScale = Vector3.one;

            slots[i] = go.GetComponent<UIGrowthRewardSlot>();
        }
        Utility.Game.sharedSB.Length = 0;
        // The slot names end in 0 to 5, so sorting by name keeps creation order and each child's
        // position matches its index in slots, which UpdateListIndex uses as wrapIndex.
        WrapList.SortAlphabetically();
    }

    Object GetPrefab_ListItem()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, typeof(UIGrowthRewardSlot).Name, ResourceManager.StringKeys.ext);
    }
}
