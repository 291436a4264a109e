/*
 * Shows the choices of one select-option group as a scrollable grid and delivers the chosen index.
 * It can be opened from a mailbox item, where the chosen index goes to the mailbox receive call,
 * or opened directly, where it goes to a caller delegate. Both entry points load the group of
 * indices, take the item type of the first entry as selectType, rebuild the matching row pool,
 * bind the matching fill callback, and lay out the rows. A click opens a type-specific detail or
 * confirmation popup. Confirming that popup leads to SelectedItemCallback, or for heroes to
 * ClosePopup, which check the choice, close this window and deliver the index. selectType,
 * indexGroup, mail and selectedItemIndex are fields shared across these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SelectOption : SingletonUiInterface {
    /// <summary>
    /// Number of pooled row objects in each pool; the wrap content recycles them while scrolling.
    /// </summary>
    private const int wrapItemMax = 6;
    /// <summary>
    /// Choices per row, used for the row count and for mapping a row to indexGroup positions.
    /// </summary>
    private const int slotCountPerRow = 5;

    protected static Popup_SelectOption s_Instance = null;

    public UILabel LbTitle;
    public UIScrollView ScrollList;

    public UIWrapContent WrapList;
    
    static public readonly string UIHeroInfo_Select = "UIHeroInfo_Select";
    static public readonly string UIEquipments_Grid5 = "UIEquipments_Grid5";
    static public readonly string UIItemGrid = "UIItemGrid";

    /// <summary>
    /// Decides which of the three pools and fill callbacks is used. When an open finds no option
    /// group, it keeps the value from the previous open.
    /// </summary>
    public ResItem.eType selectType = ResItem.eType.None; //refItem의 type

    /// <summary>
    /// Resource indices that can be chosen in the current group; each visible slot shows one entry.
    /// </summary>
    private List<int> indexGroup; //decoption의 선택될수 있는 아이템 집합체
    /// <summary>
    /// Only the pool that matches selectType is rebuilt on each open; the other two keep whatever
    /// they last held.
    /// </summary>
    private List<SUIHeroInfos> sHeroInfos = null;
    private List<SUIEquipments_Grid> sEquipmentInfos = null;
    private List<SUIItemInfos> sItemInfos = null;

    /// <summary>
    /// Non-null only on the mailbox path, where SelectedItemCallback passes the choice to the
    /// mailbox receive call.
    /// </summary>
    private SMailBoxItem mail;
    private ResItem item;

    private int selectedItemIndex;
    /// <summary>
    /// Non-null only on the custom path; OpenPopup clears it so that the mailbox gets the choice
    /// instead.
    /// </summary>
    private IntDelegate OnSelectCompleted;

    /// <summary>
    /// Looks for an existing instance in the scene first. If there is none, it instantiates the
    /// prefab named after this type from the UICommon bundle and calls Init on it.
    /// </summary>
    public static Popup_SelectOption instance {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(Popup_SelectOption)) as Popup_SelectOption;
            }

            if (s_Instance == null) {
                var asset = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(Popup_SelectOption).Name, ResourceManager.StringKeys.ext) as GameObject);
                s_Instance = asset.GetComponent(typeof(Popup_SelectOption)) as Popup_SelectOption;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy() {
        s_Instance = null;
    }

    /// <summary>
    /// A second copy destroys only this component and leaves the first instance registered.
    /// </summary>
    protected virtual void Awake() {
        if (s_Instance == null) {
            s_Instance = cachedGameObject.GetComponent<Popup_SelectOption>();
        }
        else if (s_Instance != this) {
            Destroy(this);
        }
    }

    //고용등 앱에서 우편을 통해 선택되고 서버로 부터 아이템을 받는 경우
    public void OpenPopup(SMailBoxItem mailBoxItem, ResultDelegate resultDele = null) {
        // The item's RefIndex keys the option group, and the item's name becomes the title. An
        // unknown item index leaves indexGroup and selectType as they were.
        mail = mailBoxItem;
        OnSelectCompleted = null;

        item = Singleton<ResourceManager>.instance.GetResItem(mail.iItemIndex);
        if (null != item) {
            if (null != indexGroup)
                indexGroup = null;

            indexGroup = Singleton<ResourceManager>.instance.GetResSelectOptionItem(item.RefIndex);
            if (null != indexGroup) {
                // The type of the first entry alone decides how the whole group is drawn and
                // handled.
                ResItem refItem = Singleton<ResourceManager>.instance.GetResItem(indexGroup[0]);
                selectType = refItem.Type;
            }

            LbTitle.text = item.Name;
        }

        // The pool is rebuilt only after selectType is settled, so the matching row prefab is
        // created.
        PrecacheListItem();
        switch (selectType) {
            case ResItem.eType.Hero: {
                    WrapList.onInitializeItem = UpdateHeroList;
                    break;
                }

            case ResItem.eType.Item: {
                    WrapList.onInitializeItem = UpdateEquipList;
                    break;
                }

            default: {
                    WrapList.onInitializeItem = UpdateItemList;
                    break;
                }
        }

        UpdateList(true);

        ScrollList.ResetPosition();

        base.OpenWindow(resultDele);
    }

    //tutorial이나 raid 같은 앱내에서 설정하는 경우
    //인덱스를 직접 돌려준다.
    public void OpenPopup_Custom(int InSelectOptionIndex, IntDelegate selectCompletedDele = null, ResultDelegate resultDele = null) {
        // mail is cleared on this path, so SelectedItemCallback reports the choice through
        // selectCompletedDele instead of the mail box.
        mail = null;
        // With item also cleared, the title is set below: empty, or built from the birth grade for
        // hero groups.
        item = null;

        OnSelectCompleted = selectCompletedDele;

        if (null != indexGroup)
            indexGroup = null;

        indexGroup = Singleton<ResourceManager>.instance.GetResSelectOptionItem(InSelectOptionIndex);
        if (null != indexGroup)
        {
            ResItem refItem = Singleton<ResourceManager>.instance.GetResItem(indexGroup[0]);
            selectType = refItem.Type;
        }

        LbTitle.text = string.Empty;

        PrecacheListItem();
        switch (selectType) {
            case ResItem.eType.Hero: {
                    WrapList.onInitializeItem = UpdateHeroList;

                    // The last decimal digit of the option index is taken as the birth grade. For
                    // example, index 1234 gives grade 4, whose localized word is formatted into
                    // the hero-select title.
                    int heroBirthGrade = InSelectOptionIndex % 10;
                    string heroBirthGradeWord = HeroBirthGradeMark.GetHeroBirthGradeKey(heroBirthGrade);

                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_HeroSelect), Localization.Get(heroBirthGradeWord));
                    LbTitle.text = Utility.Game.sharedSB.ToString();
                    Utility.Game.sharedSB.Length = 0;
                    break;
                }

            case ResItem.eType.Item: {
                    WrapList.onInitializeItem = UpdateEquipList;
                    break;
                }

            default: {
                    WrapList.onInitializeItem = UpdateItemList;
                    break;
                }
        }

        UpdateList(true);

        ScrollList.ResetPosition();

        base.OpenWindow(resultDele);
    }

    /// <summary>
    /// Called back by Popup_HeroInfo_Select. A false result leaves this window open. A true result
    /// reports selectedItemIndex to OnSelectCompleted, when one is set, and closes.
    /// </summary>
    public void ClosePopup(bool b) {
        if (b) {
            if (null != OnSelectCompleted)
                OnSelectCompleted(selectedItemIndex);

            CloseWindow();
        }
    }

    /// <summary>
    /// Rejects a DeathKnight when the account already owns a DeathKnight of the same GroupID: a
    /// message is shown and selectedItemIndex is reset to 0 without opening the hero popup.
    /// </summary>
    public void OnSelectedHeroIndex(int heroIndex) {
        selectedItemIndex = heroIndex;

        ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
        if (res.Type == ResCreature.eType.DeathKnight) {
            foreach (KeyValuePair<long, HeroInfo> iter in Singleton<AccountInfo>.instance.DeathKnightHeroes) {
                ResCreature dkIter = Singleton<ResourceManager>.instance.GetResCreature(iter.Value.index);
                if (dkIter.GroupID == res.GroupID) {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.OnlyOneDeathKnightDesc));

                    selectedItemIndex = 0;
                    return;
                }
            }
        }

        // DeathKnight and other heroes pass different trailing arguments to Popup_HeroInfo_Select.
        // Either way, the result returns through ClosePopup, and the mail travels with the call.
        if (res.Type == ResCreature.eType.DeathKnight) {
            Singleton_AssetUI<Popup_HeroInfo_Select>.instance.OpenPopup(heroIndex, LbTitle.text, mail,
                ClosePopup, Utility.Game.HeroMaxLevel[5], 1, 6);
        }
        else
            Singleton_AssetUI<Popup_HeroInfo_Select>.instance.OpenPopup(heroIndex, LbTitle.text, mail, 
                ClosePopup, 1, 0, -1);
    }

    /// <summary>
    /// The choice is stored before the popup opens, because SelectedItemCallback reads
    /// selectedItemIndex when the player confirms.
    /// </summary>
    public void OnSelectedEquipmentsIndex(int equipmentsIndex) {
        selectedItemIndex = equipmentsIndex;

        Singleton_AssetUI<Popup_EquipmentsGet>.instance.OpenPopup(equipmentsIndex, Popup_BattleGet.MesssageType.SelectOption,
            null, SelectedItemCallback);
    }

    /// <summary>
    /// An index with no item resource is ignored. Otherwise each branch opens a popup whose
    /// confirmation leads to SelectedItemCallback. A branch whose lookup fails opens nothing, and
    /// the stored index stays.
    /// </summary>
    public void OnSelectedItemIndex(int itemIndex) {
        ResItem res = Singleton<ResourceManager>.instance.GetResItem(itemIndex);
        if (null != res) {
            selectedItemIndex = itemIndex;

            if (selectType == ResItem.eType.Lottery) {
                // The inventory check runs before the lottery contents are shown, and it runs
                // again in SelectedItemCallback on confirm.
                if (!Singleton<AccountInfo>.instance.CheckInventoryItem(selectedItemIndex))
                    return;

                List<int> lottery_collection = Singleton<ResourceManager>.instance.GetLotteryItemIndexData(res.RefIndex);
                if (null != lottery_collection) {
                    Popup_DestinyRandomBox.instance.OpenUI(lottery_collection.ToArray(), res.Name, SelectedItemCallback);
                }
            }
            else if (selectType == ResItem.eType.Personalraid) {
                ResCreature res_creature = Singleton<ResourceManager>.instance.GetResCreature(res.RefIndex);
                if (res_creature != null) {
                    Utility.Game.sharedSB.Length = 0;
                    // Appending the enum writes its name, so the key is KeyRace followed by the
                    // race name, for example KeyRace plus Angel.
                    Utility.Game.sharedSB.Append(ButtonRace.KeyRace);
                    Utility.Game.sharedSB.Append(res_creature.Race);
                    string race = Localization.Get(Utility.Game.sharedSB.ToString());
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.PersonalRaidItemDesc), race, res_creature.Name);
                    Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(res.IconName, res.Name, Utility.Game.sharedSB.ToString(), SelectedItemCallback);
                    Utility.Game.sharedSB.Length = 0;
                }
            }
            else if (selectType == ResItem.eType.SpellsBook) {
                // The spells-book lookup uses the chosen item index itself, not the item's
                // RefIndex.
                var resSpellsBook = Singleton<ResourceManager>.instance.GetResSpellsBook(itemIndex);
                if (resSpellsBook != null) {
                    Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(res.IconName, res.Name, resSpellsBook.Desc, SelectedItemCallback);
                }
            }
            else
            {
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SelectOptionItemDesc), res.Name);
                Singleton_AssetUI<PopupMessagebox_Image>.instance.OpenPopup(res.IconName, res.Name, Utility.Game.sharedSB.ToString(), SelectedItemCallback);
                Utility.Game.sharedSB.Length = 0;
            }
        }
    }

    /// <summary>
    /// Runs only on confirmation. It stops without closing when the item resource is missing, when
    /// the inventory check fails, or when a Personalraid item is chosen while a personal raid is
    /// not in the None state, in which case the raid error text is shown.
    /// </summary>
    void SelectedItemCallback(bool bResult) {
        if (bResult) {
            ResItem refItem = Singleton<ResourceManager>.instance.GetResItem(selectedItemIndex);
            if (null == refItem)
                return;

            if (!Singleton<AccountInfo>.instance.CheckInventoryItem(selectedItemIndex))
                return;

            if (refItem.Type == ResItem.eType.Personalraid) {
                if (Singleton<AccountInfo>.instance.PersonalRaid.Status != ePersonalRaidState.None) {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty,
                        NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_PersonalRaid_CanNotItem_enter));
                    return;
                }
            }
            

            // The window closes before delivery. Mail takes priority, so the delegate is called
            // only on the custom path.
            CloseWindow(bResult);

            if (null != mail)
                Popup_MailBox.instance.OnClickReceive(mail.iIndex, selectedItemIndex);
            else if (null != OnSelectCompleted)
                OnSelectCompleted(selectedItemIndex);
        }
    }

    /// <summary>
    /// Computes the number of rows by rounding up. For example, 7 entries give a leftover of 2 and
    /// 2 rows, and minIndex is set to -1. Rows 0 and 1 are shown, and row 1 shows only slots 0 and
    /// 1. It reads only the pool that matches selectType.
    /// </summary>
    void UpdateList(bool bInitScroll) {

        int leftOverCount = indexGroup.Count % slotCountPerRow;
        int needListCount = indexGroup.Count / slotCountPerRow + ((leftOverCount > 0) ? 1 : 0);

        WrapList.minIndex = (-1 * (needListCount - 1));

        switch (selectType) {
            case ResItem.eType.Hero: {
                    for (int idx = 0; idx < sHeroInfos.Count; idx++) {
                        SUIHeroInfos info = sHeroInfos[idx];
                        info.cachedGameObject.SetActive(idx < needListCount);
                    }

                    // The leftover slots are trimmed only when every row fits in the pool; with
                    // more rows, the fill callback hides empty slots as rows are recycled.
                    if (leftOverCount > 0 && needListCount < wrapItemMax) {
                        for (int idx = 0; idx < slotCountPerRow; idx++) {
                            sHeroInfos[needListCount - 1].HeroItems[idx].cachedGameObject.SetActive(idx < leftOverCount);
                        }
                    }
                    break;
                }

            case ResItem.eType.Item: {
                    for (int idx = 0; idx < sEquipmentInfos.Count; idx++) {
                        SUIEquipments_Grid info = sEquipmentInfos[idx];
                        info.cachedGameObject.SetActive(idx < needListCount);
                    }

                    if (leftOverCount > 0 && needListCount < wrapItemMax) {
                        for (int idx = 0; idx < slotCountPerRow; idx++) {
                            sEquipmentInfos[needListCount - 1].EquipItems[idx].cachedGameObject.SetActive(idx < leftOverCount);
                        }
                    }
                    break;
                }

            default: {
                    for (int idx = 0; idx < sItemInfos.Count; idx++) {
                        sItemInfos[idx].cachedGameObject.SetActive(idx < needListCount);
                    }

                    if (leftOverCount > 0 && needListCount < wrapItemMax) {
                        for (int idx = 0; idx < slotCountPerRow; idx++) {
                            sItemInfos[needListCount - 1].SelectItems[idx].cachedGameObject.SetActive(idx < leftOverCount);
                        }
                    }
                    break;
                }
        }

        if (bInitScroll)
            WrapList.ResetChildPositions();

    }

    /// <summary>
    /// realIndex is zero or negative because minIndex is negative, so its absolute value gives the
    /// list row. For example, realIndex -1 fills entries 5 to 9, and any entry at or past
    /// indexGroup.Count hides its slot.
    /// </summary>
    void UpdateHeroList(GameObject go, int wrapIndex, int realIndex) {
        realIndex = Mathf.Abs(realIndex);

        for (int slotIdx = 0; slotIdx < slotCountPerRow; slotIdx++) {
            int selectListIdx = (realIndex * slotCountPerRow) + slotIdx;

            if (selectListIdx < indexGroup.Count) {
                sHeroInfos[wrapIndex].HeroItems[slotIdx].cachedGameObject.SetActive(true);

                ResCreature r = Singleton<ResourceManager>.instance.GetResCreature(indexGroup[selectListIdx]);

                sHeroInfos[wrapIndex].HeroItems[slotIdx].SetData(indexGroup[selectListIdx], 1, 0, 0, false, false, true);
            }
            else
                sHeroInfos[wrapIndex].HeroItems[slotIdx].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same row mapping as UpdateHeroList, filling equipment slots with no item option and zero for
    /// the last two values.
    /// </summary>
    void UpdateEquipList(GameObject go, int wrapIndex, int realIndex) {
        realIndex = Mathf.Abs(realIndex);

        for (int slotIdx = 0; slotIdx < slotCountPerRow; slotIdx++) {
            int selectListIdx = (realIndex * slotCountPerRow) + slotIdx;

            if (selectListIdx < indexGroup.Count) {
                sEquipmentInfos[wrapIndex].EquipItems[slotIdx].cachedGameObject.SetActive(true);
                sEquipmentInfos[wrapIndex].EquipItems[slotIdx].SetData(indexGroup[selectListIdx], eITEMOPTION.NONE, 0, 0);
            }
            else
                sEquipmentInfos[wrapIndex].EquipItems[slotIdx].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same row mapping, filling item slots from the index alone.
    /// </summary>
    void UpdateItemList(GameObject go, int wrapIndex, int realIndex) {
        realIndex = Mathf.Abs(realIndex);

        for (int slotIdx = 0; slotIdx < slotCountPerRow; slotIdx++) {
            int selectListIdx = (realIndex * slotCountPerRow) + slotIdx;

            if (selectListIdx < indexGroup.Count) {
                sItemInfos[wrapIndex].SelectItems[slotIdx].cachedGameObject.SetActive(true);
                sItemInfos[wrapIndex].SelectItems[slotIdx].SetData(indexGroup[selectListIdx]);
            }
            else
                sItemInfos[wrapIndex].SelectItems[slotIdx].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The rows of the last open are destroyed, and only the pool that matches selectType is
    /// rebuilt.
    /// </summary>
    private void PrecacheListItem() {
        // Existing rows are detached before Destroy because Unity destroys objects only at the end
        // of the frame. Without detaching, the old rows would still be children when the new rows
        // are added and sorted.
        Transform wrapTrans = this.WrapList.transform;
        for (int childIdx = wrapTrans.childCount - 1; childIdx >= 0; childIdx--) {
            GameObject oldRow = wrapTrans.GetChild(childIdx).gameObject;
            oldRow.transform.parent = null;
            Destroy(oldRow);
        }

        switch (selectType) {
            case ResItem.eType.Hero: {
                    Transform parent = this.WrapList.transform;

                    Object PrefabObj = GetPrefab_UIHeroInfo_Select();

                    sHeroInfos = new List<SUIHeroInfos>();

                    // Builds wrapItemMax hero rows with five slots each, whose clicks go to
                    // OnSelectedHeroIndex.
                    for (int idx = 0; idx < wrapItemMax; idx++) {
                        GameObject listItem = Instantiate(PrefabObj) as GameObject;

                        Utility.Game.sharedSB.Length = 0;
                        Utility.Game.sharedSB.AppendFormat("UIHeroInfos_{0:D3}", idx);
                        listItem.name = Utility.Game.sharedSB.ToString();
                        Utility.Game.sharedSB.Length = 0;

                        Transform trans = listItem.transform;
                        trans.parent = parent;
                        trans.localPosition = Vector3.zero;
                        trans.localRotation = Quaternion.identity;
                        trans.localScale = Vector3.one;

                        SUIHeroInfos sItem = new SUIHeroInfos(listItem, 5, null, OnSelectedHeroIndex);
                        sHeroInfos.Add(sItem);
                    }

                    // During a tutorial, a tutorial object is attached to the first slot of the
                    // first row.
                    if (TutorialManager.isTutorial)
                    {
                        TutorialManager.CreateTutorialObject<TutorialObject>(sHeroInfos[0].HeroItems[0].cachedGameObject, 50411);
                    }
                    

                    break;
                }

            case ResItem.eType.Item: {
                    Transform parent = this.WrapList.transform;

                    Object PrefabObj = GetPrefab_UIEquipmentsInfo_Select();

                    sEquipmentInfos = new List<SUIEquipments_Grid>();

                    // Builds equipment rows whose clicks go to OnSelectedEquipmentsIndex.
                    for (int idx = 0; idx < wrapItemMax; idx++) {
                        GameObject listItem = Instantiate(PrefabObj) as GameObject;

                        Utility.Game.sharedSB.Length = 0;
                        Utility.Game.sharedSB.AppendFormat("UIEquipmentsInfos_{0:D3}", idx);
                        listItem.name = Utility.Game.sharedSB.ToString();
                        Utility.Game.sharedSB.Length = 0;

                        Transform trans = listItem.transform;
                        trans.parent = parent;
                        trans.localPosition = Vector3.zero;
                        trans.localRotation = Quaternion.identity;
                        trans.localScale = Vector3.one;

                        SUIEquipments_Grid sGrid = new SUIEquipments_Grid(listItem, null, 5, OnSelectedEquipmentsIndex);
                        sEquipmentInfos.Add(sGrid);
                    }
                    break;
                }

            default: {
                    Transform parent = this.WrapList.transform;

                    Object PrefabObj = GetPrefab_UIItemInfo_Select();

                    sItemInfos = new List<SUIItemInfos>();

                    // Builds rows for all other types, whose clicks go to OnSelectedItemIndex.
                    for (int idx = 0; idx < wrapItemMax; idx++) {
                        GameObject listItem = Instantiate(PrefabObj) as GameObject;

                        Utility.Game.sharedSB.Length = 0;
                        // The zero-padded names keep alphabetical order equal to creation order,
                        // so the sorted child order matches the pool index used as wrapIndex.
                        Utility.Game.sharedSB.AppendFormat("UIItemInfos_{0:D3}", idx);
                        listItem.name = Utility.Game.sharedSB.ToString();
                        Utility.Game.sharedSB.Length = 0;

                        Transform trans = listItem.transform;
                        trans.parent = parent;
                        trans.localPosition = Vector3.zero;
                        trans.localRotation = Quaternion.identity;
                        trans.localScale = Vector3.one;

                        SUIItemInfos sItem = new SUIItemInfos(listItem, 5, OnSelectedItemIndex);
                        sItemInfos.Add(sItem);
                    }
                    break;
                }
        }

        Utility.Game.sharedSB.Length = 0;

        // Orders the children by name so the wrap content's rows line up with the pool lists.
        WrapList.SortAlphabetically();
    }

    public static Object GetPrefab_UIHeroInfo_Select() {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, UIHeroInfo_Select, ResourceManager.StringKeys.ext);
    }

    public static Object GetPrefab_UIEquipmentsInfo_Select() {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, UIEquipments_Grid5, ResourceManager.StringKeys.ext);
    }

    public static Object GetPrefab_UIItemInfo_Select() {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, UIItemGrid, ResourceManager.StringKeys.ext);
    }
}
