/*
 * Shows a scrollable grid of sealed heroes, lets the player pick one to view its details, and
 * unseals the picked hero after a price check and a confirmation. OpenPopup sorts the given list,
 * builds a fixed pool of row objects on first use, and binds UpdateHeroList as the fill callback,
 * which the wrap content calls to fill recycled rows. Choosing a hero requests its details from
 * the server once per uid and then opens the information view. Unsealing runs OnClickUnSealedHero,
 * then the confirmation callback, then the network reply, which removes the hero from the shared
 * list and redraws the grid. The list, the selection and the load flags are held in fields and
 * shared by all these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SealedHeroInventory : SingletonUiInterface {
    /// <summary>
    /// Number of pooled row objects. The wrap content recycles these rows as the list scrolls, so a
    /// long list never needs more than six.
    /// </summary>
    private const int wrapItemMax = 6;
    /// <summary>
    /// Heroes per row. It is used both to count the rows and to map a row number to positions in
    /// sealedHeroList.
    /// </summary>
    private const int slotCountPerRow = 5;

    protected static Popup_SealedHeroInventory s_Instance = null;

    public UIScrollView ScrollList;

    public UIWrapContent WrapList;

    public UISprite SpSealButton;
    public UIButton BtHeroSeal;

    static public readonly string UIHeroInfo_Select = "UIHeroInfo_Select";

    /// <summary>
    /// Row pool, built on the first OpenPopup and reused by later opens.
    /// </summary>
    private List<SUIHeroInfos> sHeroInfos = null;

    private List<HeroInfo> sealedHeroList = null;

    private UIHeroInfo SelectedUIHeroInfo = null;

    /// <summary>
    /// Uids whose details have already been loaded from the server, so that selecting them again
    /// opens the view without sending another request.
    /// </summary>
    private Dictionary<long, bool> _heroInformationLoadFlag = new Dictionary<long, bool>();

    /// <summary>
    /// Cleared on every open and set after a successful unseal.
    /// </summary>
    private bool isNeedReloadHero = false;

    [SerializeField]
    private UISealedHeroInformationView _informationView;

    /// <summary>
    /// Looks for an existing instance in the scene first. If there is none, it instantiates the
    /// prefab named after this type from the UICommon bundle and calls Init on it.
    /// </summary>
    public static Popup_SealedHeroInventory instance {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(Popup_SealedHeroInventory)) as Popup_SealedHeroInventory;
            }

            if (s_Instance == null) {
                var asset = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(Popup_SealedHeroInventory).Name, ResourceManager.StringKeys.ext) as GameObject);
                s_Instance = asset.GetComponent(typeof(Popup_SealedHeroInventory)) as Popup_SealedHeroInventory;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy() {
        s_Instance = null;
    }

    /// <summary>
    /// A second copy destroys only this component, not its GameObject, and leaves the first
    /// instance registered.
    /// </summary>
    protected virtual void Awake() {
        if (s_Instance == null) {
            s_Instance = cachedGameObject.GetComponent<Popup_SealedHeroInventory>();
        }
        else if (s_Instance != this) {
            Destroy(this);
        }
    }

    /// <summary>
    /// A null list leaves the popup unopened, but the information view is closed before that check.
    /// </summary>
    public void OpenPopup(List<HeroInfo> InSealedHeroList, ResultDelegate resultDele = null) {
        _informationView.Close();

        if (null == InSealedHeroList)
            return;

        sealedHeroList = InSealedHeroList;
        // Sorts the caller's list in place, because the reference is kept rather than copied.
        sealedHeroList.Sort(CompareGradeFunc);

        if (null == sHeroInfos)
            PrecacheListItem();

        // The fill callback is bound before the rows are laid out, so every recycled row is filled
        // from the sorted list.
        WrapList.onInitializeItem = UpdateHeroList;
        UpdateList(true);

        ScrollList.ResetPosition();

        isNeedReloadHero = false;

        // The seal button stays disabled until a hero is chosen; OnSelectedHeroIndex enables it.
        if (sealedHeroList.Count <= 0 || SelectedUIHeroInfo == null)
            BtHeroSeal.isEnabled = false;

        base.OpenWindow(resultDele);
    }

    public int GetRaceSortNum(ResCreature.eRace race) {
        switch (race) {
            case ResCreature.eRace.Alliance:
                return 1;
            case ResCreature.eRace.Nature:
                return 2;
            case ResCreature.eRace.Emperor:
                return 3;
            case ResCreature.eRace.Angel:
                return 4;
            case ResCreature.eRace.Devil:
                return 5;
        }

        return 0;
    }

    /// <summary>
    /// Orders heroes by four keys in turn: DK first, then higher grade, then race rank from
    /// GetRaceSortNum, then lower heroIndex. For example, two non-DK heroes of equal grade, one
    /// Alliance (rank 1) and one Devil (rank 5), sort with the Alliance hero first.
    /// </summary>
    public int CompareGradeFunc(HeroInfo h1, HeroInfo h2) {
        ResCreature r1 = Singleton<ResourceManager>.instance.GetResCreature(h1.heroIndex);
        ResCreature r2 = Singleton<ResourceManager>.instance.GetResCreature(h2.heroIndex);
        int raceSortNum1 = GetRaceSortNum(r1.Race);
        int raceSortNum2 = GetRaceSortNum(r2.Race);

        // The two isDK checks run before any grade check, so DK heroes always sort first. When
        // both heroes are DK, the later checks decide their order among themselves.
        if (h1.isDK && !h2.isDK)
            return -1;

        if (h2.isDK && !h1.isDK)
            return 1;

        // Higher grade returns -1, so grades sort in descending order.
        if (r1.Grade > r2.Grade)
            return -1;

        if (r1.Grade < r2.Grade)
            return 1;

        // Races with no rank get 0 and sort before Alliance.
        if (raceSortNum1 < raceSortNum2)
            return -1;

        if (raceSortNum1 > raceSortNum2)
            return 1;

        // The final tiebreak; 0 is returned only when both heroes share a heroIndex.
        if (h1.heroIndex < h2.heroIndex)
            return -1;

        if (h1.heroIndex > h2.heroIndex)
            return 1;

        return 0;
    }

    /// <summary>
    /// The slot comes from UIHeroInfo.current, not from hInfo. The first pick only marks the slot;
    /// a different pick unmarks the old slot before marking the new one.
    /// </summary>
    public void OnSelectedHeroIndex(HeroInfo hInfo) {
        if (SelectedUIHeroInfo == null) {
            SelectedUIHeroInfo = UIHeroInfo.current;
            SelectedUIHeroInfo.SetSelect(true);
        }
        else if (UIHeroInfo.current != SelectedUIHeroInfo) {
            SelectedUIHeroInfo.SetSelect(false);
            UIHeroInfo.current.SetSelect(true);

            SelectedUIHeroInfo = UIHeroInfo.current;
        }

        // For an uncached uid, a load packet is sent and the view opens in
        // _NetworkCallbackLoadHeroInformation; for a cached uid, the view opens at once.
        if (!_heroInformationLoadFlag.ContainsKey(SelectedUIHeroInfo.hInfo.uid)) {
            var packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_WAREHOUSE_HERO_INFO,
                _NetworkCallbackLoadHeroInformation, 0.0f) as NetWork_Load_WareHouse_Hero_Info;
            packet.Send(SelectedUIHeroInfo.hInfo.uid);
        }
        else {
            _informationView.Open(SelectedUIHeroInfo.hInfo);
        }

        BtHeroSeal.isEnabled = true;
    }

    /// <summary>
    /// On an error code, nothing is cached and the view stays closed. On success, the uid of the
    /// hero selected at reply time is marked as loaded.
    /// </summary>
    void _NetworkCallbackLoadHeroInformation(ErrorCode Code) {
        if (Code != ErrorCode.NONE)
            return;

        if (!_heroInformationLoadFlag.ContainsKey(SelectedUIHeroInfo.hInfo.uid)) {
            _heroInformationLoadFlag.Add(SelectedUIHeroInfo.hInfo.uid, true);
        }

        _informationView.Open(SelectedUIHeroInfo.hInfo);
    }

    /// <summary>
    /// Computes the number of rows by rounding up. For example, 12 heroes give a leftover of 2 and
    /// 3 rows, and minIndex is set to -2. Rows 0 to 2 are shown and the rest are hidden. An empty
    /// list hides every row.
    /// </summary>
    void UpdateList(bool bInitScroll) {
        if (null == sealedHeroList)
            return;

        int leftOverCount = sealedHeroList.Count % slotCountPerRow;
        int needListCount = sealedHeroList.Count / slotCountPerRow + ((leftOverCount > 0) ? 1 : 0);

        WrapList.minIndex = (-1 * (needListCount - 1));

        for (int idx = 0; idx < sHeroInfos.Count; idx++) {
            SUIHeroInfos info = sHeroInfos[idx];
            info.cachedGameObject.SetActive(idx < needListCount);
        }

        // When all rows fit inside the pool, the last row shows only the leftover slots. With 12
        // heroes, row 2 shows slots 0 and 1.
        if (leftOverCount > 0 && needListCount < wrapItemMax) {
            for (int idx = 0; idx < slotCountPerRow; idx++) {
                sHeroInfos[needListCount - 1].HeroItems[idx].cachedGameObject.SetActive(idx < leftOverCount);
            }
        }

        if (bInitScroll)
            WrapList.ResetChildPositions();
    }

    /// <summary>
    /// wrapIndex picks the pooled row and realIndex picks the list row. realIndex is zero or
    /// negative because minIndex is negative, so its absolute value is taken. For example,
    /// realIndex -2 fills positions 10 to 14, and any position at or past Count hides its slot.
    /// </summary>
    void UpdateHeroList(GameObject go, int wrapIndex, int realIndex) {
        if (null == sealedHeroList)
            return;

        realIndex = Mathf.Abs(realIndex);

        for (int slotIdx = 0; slotIdx < slotCountPerRow; slotIdx++) {
            int selectListIdx = (realIndex * slotCountPerRow) + slotIdx;

            if (selectListIdx < sealedHeroList.Count) {
                sHeroInfos[wrapIndex].HeroItems[slotIdx].cachedGameObject.SetActive(true);
                sHeroInfos[wrapIndex].HeroItems[slotIdx].SetData(sealedHeroList[selectListIdx], false);
            }
            else
                sHeroInfos[wrapIndex].HeroItems[slotIdx].cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns without a prompt when nothing is selected, when the account lacks enough Arenapoint
    /// for the price of the hero's birth grade and DK flag, or when one more hero would not fit in
    /// the inventory.
    /// </summary>
    public void OnClickUnSealedHero() {
        if (null == SelectedUIHeroInfo)
            return;

        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Arenapoint, 
            Singleton<ResourceManager>.instance.GetHeroSealNeedPrice(HeroInfo.GetHeroBirthGrade(SelectedUIHeroInfo.hInfo.heroIndex),
            SelectedUIHeroInfo.hInfo.isDK)))
            return;

        if (!Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(1))
            return;

        // The StringBuilder is shared, so it is emptied before formatting the price into the
        // localized text and again after use.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroUnSealedDesc), 
            Singleton<ResourceManager>.instance.GetHeroSealNeedPrice(
            HeroInfo.GetHeroBirthGrade(SelectedUIHeroInfo.hInfo.heroIndex),
            SelectedUIHeroInfo.hInfo.isDK));
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_UnSealedHero, null, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// Only a confirmed dialog sends the warehouse-out packet for the selected uid.
    /// </summary>
    void Callback_UnSealedHero(bool bResult) {
        if (bResult) {
            NetWork_WareHouseOutHero packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_WAREHOUSE_OUT_HERO,
                NetUnSealedHero, 0.0f) as NetWork_WareHouseOutHero;
            packet.Send(SelectedUIHeroInfo.hInfo.uid);
        }
    }

    /// <summary>
    /// On an error code, nothing changes. On success, the hero and its load flag are removed, the
    /// list is resorted, the selection is cleared, the grid is rebuilt, and the view is closed.
    /// </summary>
    void NetUnSealedHero(ErrorCode Code) {
        if (Code != ErrorCode.NONE)
            return;

        isNeedReloadHero = true;

        // List.Remove relies on the list still holding the same HeroInfo object as the selected
        // slot.
        sealedHeroList.Remove(SelectedUIHeroInfo.hInfo);
        _heroInformationLoadFlag.Remove(SelectedUIHeroInfo.hInfo.uid);

        if (sealedHeroList.Count <= 0) {
            BtHeroSeal.isEnabled = false;
        }

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.UnSealedComplete));

        // 리스트 다시 표시
        sealedHeroList.Sort(CompareGradeFunc);
        // The selection is cleared before UpdateList, because the grid is rebuilt and the old slot
        // may now show a different hero.
        SelectedUIHeroInfo = null;

        UpdateList(true);
        ScrollList.ResetPosition();

        _informationView.Close();
    }

    void NetHeroLoad(ErrorCode Code) {
        if (Code != ErrorCode.NONE)
            return;
    }

    public static bool IsInstantiated() {
        return (null != s_Instance);
    }

    public HeroInfo GetSelectedHeroInfo() {
        if (null == SelectedUIHeroInfo)
            return null;

        return SelectedUIHeroInfo.hInfo;
    }

    /// <summary>
    /// Creates wrapItemMax rows from the shared row prefab under WrapList, each reset to a local
    /// identity transform and wrapped in an SUIHeroInfos holding five slots that report clicks to
    /// OnSelectedHeroIndex.
    /// </summary>
    private void PrecacheListItem() {
        Transform parent = this.WrapList.transform;

        Object PrefabObj = GetPrefab_UIHeroInfo_Select();

        // 리스트 아이템 생성함
        sHeroInfos = new List<SUIHeroInfos>();

        for (int idx = 0; idx < wrapItemMax; idx++) {
            GameObject listItem = Instantiate(PrefabObj) as GameObject;

            Utility.Game.sharedSB.Length = 0;
            // Zero padding such as UIHeroInfos_003 keeps alphabetical order equal to creation
            // order, so a row's child order matches its index in sHeroInfos.
            Utility.Game.sharedSB.AppendFormat("UIHeroInfos_{0:D3}", idx);
            listItem.name = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            Transform trans = listItem.transform;
            trans.parent = parent;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            SUIHeroInfos sItem = new SUIHeroInfos(listItem, 5, OnSelectedHeroIndex);
            sHeroInfos.Add(sItem);
        }
        Utility.Game.sharedSB.Length = 0;
    
        // Orders the children by name so the wrap content's row order matches the pool order.
        WrapList.SortAlphabetically();
    }

    public static Object GetPrefab_UIHeroInfo_Select() {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, UIHeroInfo_Select, ResourceManager.StringKeys.ext);
    }
}
