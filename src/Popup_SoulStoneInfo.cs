/*
 * Shows the account's soul stone counts as a recycled scrolling grid with three slots per row.
 * OpenWindow creates six row objects, copies the count dictionary into pairArray, then sizes the
 * wrap list. As the list scrolls, the UIWrapContent callback fills each visible row from pairArray
 * using that row's real index. The static instance property finds or loads one copy, and Awake
 * keeps only the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Popup_SoulStoneInfo : SingletonUiInterface
{
    protected static Popup_SoulStoneInfo s_Instance = null;

    public static Popup_SoulStoneInfo instance
    {
        get
        {
            // Reuse a copy already in the scene if there is one; only otherwise load the prefab
            // from the asset bundle and Init it.
            if (s_Instance == null) s_Instance = FindObjectOfType(typeof(Popup_SoulStoneInfo)) as Popup_SoulStoneInfo;
            if (s_Instance == null)
            {
                GameObject obj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(Popup_SoulStoneInfo).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = obj.GetComponent(typeof(Popup_SoulStoneInfo)) as Popup_SoulStoneInfo;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public void OnDestroy() { s_Instance = null; }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_SoulStoneInfo>();
        }
        else if (s_Instance != this)
        {
            // A second copy destroys only this component, not its game object.
            Destroy(this);
        }
    }

    private KeyValuePair<int, int>[] pairArray;
    private List<SUISoulStoneHeroes> soulStoneInfos = new List<SUISoulStoneHeroes>();

    private const int wrapItemMax = 6;
    private const int slotCountPerRow = 3;

    public UIScrollView ScrollList;
    public UIWrapContent WrapList;

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
        PrecacheListItem();

        WrapList.onInitializeItem = this.UpdateList;
        UpdateList(true);

        ScrollList.ResetPosition();

        base.OpenWindow(resultDele);
	}

    // 보여지는 아이템 갯수에 맞게 갱신
    void UpdateList(bool bInitScroll)
    {
        int modulo = pairArray.Length % slotCountPerRow;
        // The row count is the ceiling of entries over three; e.g. 7 entries give modulo 1 and
        // wrapIndex 3, so minIndex becomes -2 and the list covers rows 0 to -2.
        int wrapIndex = (pairArray.Length / slotCountPerRow) + (modulo > 0 ? 1 : 0);
        WrapList.minIndex = -1 * (wrapIndex - 1);   // wrapIndex 보다 큰 index는 돌려준다.

        // Only as many pooled rows as data rows stay active, up to the six that were pooled.
        for (int i = 0; i < soulStoneInfos.Count; ++i) soulStoneInfos[i].cachedGameObject.SetActive(i < wrapIndex);

        // The last row's slots are trimmed only when every data row has its own pooled row; with 7
        // entries, row 2 shows 1 of its 3 slots.
        if (modulo > 0 && wrapIndex < wrapItemMax )
        {
            for (int i = 0; i < slotCountPerRow; ++i) soulStoneInfos[wrapIndex - 1].SelectItems[i].cachedGameObject.SetActive(i < modulo);
        }

        if (bInitScroll) WrapList.ResetChildPositions();
    }

    // 스크롤바 움직일때마다 호출됨
    void UpdateList(GameObject go, int wrapIndex, int realIndex)
    {
        // Rows after the first get negative real indices because minIndex is negative, so the
        // absolute value gives the data row.
        realIndex = Mathf.Abs(realIndex);
        for (int i = 0; i < slotCountPerRow; ++i)
        {
            // E.g. real index 2 covers pairArray entries 6, 7 and 8; slots past the end of the
            // array are hidden.
            int infoIndex = realIndex * slotCountPerRow + i;
            if (infoIndex < pairArray.Length)
            {
                soulStoneInfos[wrapIndex].SelectItems[i].cachedGameObject.SetActive(true);
                soulStoneInfos[wrapIndex].SelectItems[i].SetData(UISoulStoneWindows.eUIType.SoulStone, pairArray[infoIndex].Key, pairArray[infoIndex].Value);
            }
            else
            {
                soulStoneInfos[wrapIndex].SelectItems[i].cachedGameObject.SetActive(false);
            }
        }
    }

    void PrecacheListItem()
    {
        Transform mTransform = WrapList.transform;

        Object oPrefab = GetPrefab_UISoulStoneHeroGrid();
        for (int i = 0; i < wrapItemMax; ++i)
        {
            GameObject obj = Instantiate(oPrefab) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            // Zero-padded names such as UISoulStoneHero000 make SortAlphabetically order the
            // children the same way as soulStoneInfos, and the wrapIndex lookup in the scroll
            // callback depends on that order.
            Utility.Game.sharedSB.AppendFormat("UISoulStoneHero{0:D3}", i);
            obj.name = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            Transform tr = obj.transform;
            tr.parent = mTransform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            SUISoulStoneHeroes info = new SUISoulStoneHeroes(obj, slotCountPerRow);
            soulStoneInfos.Add(info);
        }

        Utility.Game.sharedSB.Length = 0;
        WrapList.SortAlphabetically();

        // Each OpenWindow call copies the current dictionary, so counts reflect the account at the
        // moment of opening.
        pairArray = new KeyValuePair<int, int>[Singleton<AccountInfo>.instance.DicSoulStoneCounts.Count];
        int count = 0;

        foreach (KeyValuePair<int, int> Pairs in Singleton<AccountInfo>.instance.DicSoulStoneCounts)
        {
            pairArray[count] = Pairs;
            ++count;
        }
    }

    public static readonly string UISoulStoneHeroGrid = "UISoulStoneHeroGrid";
    public static Object GetPrefab_UISoulStoneHeroGrid()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, UISoulStoneHeroGrid, ResourceManager.StringKeys.ext);
    }
}
