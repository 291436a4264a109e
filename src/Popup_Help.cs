/*
 * Builds a help browser with a category tree on the left and the chosen topic's title, image and
 * text on the right. Init creates each main-category row once and, under each one, its child topic
 * rows, keyed by resource index in two dictionaries. OpenHelp fills the right pane from the help
 * resource. It then moves the highlight from the index stored in LastOpenIndex to the new one, so
 * the dictionaries must be filled before any topic is opened.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Help : Singleton_AssetUI<Popup_Help>
{
    // left
    public UIScrollView ScrollCategory;
    public UITable TbCategory;
    // right
    public UIScrollView ScrollHelpData;
    public UILabel LbHelpTitle;
    public UISprite SpHelpTitleLine;
    public UISprite SpHelpImage;
    public UILabel LbHelpText;

    /// <summary>
    /// Starts at -1, so the first OpenHelp call refreshes the content unless -1 itself is
    /// requested.
    /// </summary>
    int LastOpenIndex = -1;
    Dictionary<int, UIHelpMainCategoryItem> DicMainCategoryItems = new Dictionary<int, UIHelpMainCategoryItem>();
    Dictionary<int, UIHelpItem> DicHelpItems = new Dictionary<int, UIHelpItem>();

    #region Init
    public override void Init()
    {
        base.Init();

        PrecacheMainCategoryItems();
    }
    #endregion
    #region Public Method
    /// <summary>
    /// Reopening the topic already shown only opens the window, without refreshing its content.
    /// </summary>
    public void OpenHelp(int iIndex = 10000, bool bExpandProcess = true)
    {
        if (LastOpenIndex == iIndex) { OpenWindow(); return; }

        UpdateHelpData(iIndex);
        UpdateCategoryItem(iIndex, bExpandProcess);

        OpenWindow();

        // Recorded only after the refresh, so UpdateCategoryItem still sees the previous index in
        // LastOpenIndex and can un-highlight it.
        LastOpenIndex = iIndex;
    }
    #endregion
    #region Private Method
    void UpdateHelpData(int iIndex)
    {
        ResHelpData res = Singleton<ResourceManager>.instance.GetHelpData(iIndex);

        // A missing topic hides the scroll area, title and title line, and the image and text of
        // the last topic stay inside the hidden scroll view.
        if (res == null) // check res
        {
            if (ScrollHelpData.cachedGameObject.activeSelf) ScrollHelpData.cachedGameObject.SetActive(false);
            if (LbHelpTitle.cachedGameObject.activeSelf) LbHelpTitle.cachedGameObject.SetActive(false);
            if (SpHelpTitleLine.cachedGameObject.activeSelf) SpHelpTitleLine.cachedGameObject.SetActive(false);
            return;
        }
        else
        {
            if (!ScrollHelpData.cachedGameObject.activeSelf) ScrollHelpData.cachedGameObject.SetActive(true);
            if (!LbHelpTitle.cachedGameObject.activeSelf) LbHelpTitle.cachedGameObject.SetActive(true);
            if (!SpHelpTitleLine.cachedGameObject.activeSelf) SpHelpTitleLine.cachedGameObject.SetActive(true);
        }

        LbHelpTitle.text = res.strCategoryName;
        // An empty image name falls back to Utility.Game.stringPlus.
        SpHelpImage.spriteName = string.IsNullOrEmpty(res.strImageName) ? Utility.Game.stringPlus : res.strImageName;

        // 스프라이트의 크기에 따라서 조정한다.
        // 따라서 텍스쳐 생성시 적절한 Padding값을 넣어주어야 한다.
        SpHelpImage.AdjustBaseSize();

        // If the atlas has no sprite of that name, the image gets
        // Popup_MessageImage.DescDisableScale instead of unit scale.
        UISpriteData spriteData = SpHelpImage.GetAtlasSprite();
        if (spriteData == null)
            SpHelpImage.cachedTransform.localScale = Popup_MessageImage.DescDisableScale;
        else
            SpHelpImage.cachedTransform.localScale = Vector3.one;

        LbHelpText.text = res.strText;

        ScrollHelpData.ResetPosition();
    }

    void UpdateCategoryItem(int iIndex, bool bExpandProcess)
    {
        // Index 0 changes no highlight, but OpenHelp still records it as LastOpenIndex.
        if (iIndex == 0) return;

        UIHelpMainCategoryItem helpCategoryTemp = null;
        UIHelpItem helpItemTemp = null;

        // reset
        if (DicMainCategoryItems.ContainsKey(LastOpenIndex))
        {
            helpCategoryTemp = DicMainCategoryItems[LastOpenIndex];
        }
        else if (DicHelpItems.ContainsKey(LastOpenIndex))
        {
            helpItemTemp = DicHelpItems[LastOpenIndex];
            // For a child topic, its parent category is lit or unlit too. The parent is found
            // through the help resource's iParentIndex, which must be a key of
            // DicMainCategoryItems because the indexer is used.
            helpCategoryTemp = DicMainCategoryItems[Singleton<ResourceManager>.instance.GetHelpData(LastOpenIndex).iParentIndex];
        }

        // The old row is un-highlighted before the new one is lit, so reopening a topic in the
        // same category still leaves that category lit.
        if (helpCategoryTemp != null) helpCategoryTemp.UpdateColor(false);
        if (helpItemTemp != null) helpItemTemp.UpdateColor(false);

        // set
        helpCategoryTemp = null;
        helpItemTemp = null;

        if (DicMainCategoryItems.ContainsKey(iIndex))
        {
            helpCategoryTemp = DicMainCategoryItems[iIndex];
        }
        else if (DicHelpItems.ContainsKey(iIndex))
        {
            helpItemTemp = DicHelpItems[iIndex];
            helpCategoryTemp = DicMainCategoryItems[Singleton<ResourceManager>.instance.GetHelpData(iIndex).iParentIndex];
        }

        if (helpCategoryTemp != null) helpCategoryTemp.UpdateColor(true);
        if (helpItemTemp != null) helpItemTemp.UpdateColor(true);

        // ReverseExpand is called on the category of the new index, whether that index is the
        // category itself or one of its topics.
        if (bExpandProcess)
        {
            if (helpCategoryTemp != null) helpCategoryTemp.ReverseExpand();
        }
    }

    void PrecacheMainCategoryItems()
    {
        List<ResHelpData> reslist = new List<ResHelpData>();
        Singleton<ResourceManager>.instance.MakeHelpMainCategoryList(ref reslist);

        // With no main categories, no rows are built and the table is not repositioned.
        if (reslist.Count <= 0)
            return;

        Object pfItem = GetPrefab_MainCategoryItem();
        for (int i = 0; i < reslist.Count; i++)
        {
            GameObject go = Instantiate(pfItem) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIHelpMainCategoryItem).Name);
            Utility.Game.sharedSB.Append(reslist[i].iIndex.ToString());
            go.name = Utility.Game.sharedSB.ToString();
            Transform Tr = go.transform;

            Tr.parent = TbCategory.cachedTransform;
            Tr.localPosition = Vector3.zero;
            Tr.localRotation = Quaternion.identity;
            Tr.localScale = Vector3.one;

            UIHelpMainCategoryItem helpCategory = go.GetComponent<UIHelpMainCategoryItem>();
            helpCategory.InitMainCategory(reslist[i], ScrollCategory, TbCategory);
            helpCategory.UpdateColor(false);
            // Child rows are created inside this category's own Grid before the category is
            // registered.
            PrecacheItems(helpCategory.Grid, reslist[i]);

            // Dictionary.Add throws if two main categories share an iIndex.
            DicMainCategoryItems.Add(reslist[i].iIndex, helpCategory);
        }
        Utility.Game.sharedSB.Length = 0;

        // The table is laid out once after all rows exist, and the scroll is then returned to its
        // start.
        TbCategory.Reposition();
        ScrollCategory.ResetPosition();
    }
    void PrecacheItems(UIGrid Grid, ResHelpData ResHelp)
    {
        List<int> childList = ResHelp.GetItemList();
        if (childList == null || childList.Count <= 0)
            return;

        Object pfItem = GetPrefab_Item();
        Transform t = Grid.transform;
        for (int i = 0; i < childList.Count; ++i)
        {
            GameObject go = Instantiate(pfItem) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIHelpItem).Name);
            Utility.Game.sharedSB.Append(childList[i]);
            go.name = Utility.Game.sharedSB.ToString();
            Transform Tr = go.transform;

            Tr.parent = t;
            Tr.localPosition = Vector3.zero;
            Tr.localRotation = Quaternion.identity;
            Tr.localScale = Vector3.one;

            UIHelpItem helpItem = go.GetComponent<UIHelpItem>();
            helpItem.SetHelpItem(childList[i]);
            helpItem.UpdateColor(false);

            // Keys are topic indices across all categories, so a child index listed under two
            // categories makes Add throw.
            DicHelpItems.Add(childList[i], helpItem);
        }

        // step2. table을 reposition해주어서 자식들을 정렬한다.
        Grid.Reposition();
    }
    #endregion

    Object GetPrefab_MainCategoryItem() { return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, typeof(UIHelpMainCategoryItem).Name, ResourceManager.StringKeys.ext); }
    Object GetPrefab_Item() { return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, typeof(UIHelpItem).Name, ResourceManager.StringKeys.ext); }
}
