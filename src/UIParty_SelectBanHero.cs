/*
 * Ban-hero selection window. It splits the arena ban list into arrays of five hero values, builds
 * at most five reusable rows, and lets UIWrapContent map scroll positions to groups through
 * UpdateListItem. The chosen hero is stored in the static iSelectedBanHeroIndex, which the rows
 * share and which survives between openings. During a tutorial the groups leave out ban heroes
 * whose UpgradeID matches a hero in the player's arena defense party. OpenUI rebuilds the groups
 * and rows whenever the tutorial state differs from the one they were last built for. Awake builds
 * them first, because UpdateBanHeroList reads ListItems.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIParty_SelectBanHero : MonoBehaviour
{
    protected GameObject mGo;
    public UIScrollView ScrollList;
    public UIWrapContent WrapList;
    public UISprite SpSelectLine;
    public UIButton BtSelectComplete;

    private UIParty_BanHeroListItems[] ListItems = null;
    private List<int[]> ListBanHero = new List<int[]>();

    public static int iSelectedBanHeroIndex = 0;

    /// <summary>
    /// Skip flag used by the last build, compared against the current tutorial state in
    /// IsNeedUpdatePrecacheBanHeroListItem.
    /// </summary>
    private bool bPrevSkip = false;
    private bool bPrecahedBanHeroListItem = false;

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

    void Awake()
    {
        if( !bPrecahedBanHeroListItem )
            PrecacheBanHeroListItem();

        WrapList.onInitializeItem = UpdateListItem;
    }

    /// <summary>
    /// True only when the tutorial flag and the last build's skip flag differ.
    /// </summary>
    bool IsNeedUpdatePrecacheBanHeroListItem()
    {
        if (TutorialManager.isTutorial)
        {
            if (bPrevSkip == false)
                return true;
        }
        else
        {
            if (bPrevSkip == true)
                return true;
        }

        return false;
    }

    public void OpenUI()
    {
        if (IsNeedUpdatePrecacheBanHeroListItem())
            PrecacheBanHeroListItem(TutorialManager.isTutorial);

        if (!cachedGameObject.activeSelf)
            cachedGameObject.SetActive(true);

        // The marker starts hidden; rows holding the stored hero put it back when the wrap content
        // fills them.
        if (SpSelectLine.cachedGameObject.activeSelf)
            SpSelectLine.cachedGameObject.SetActive(false);

        UpdateBanHeroList(true);
        // A selection left over from an earlier opening keeps the confirm button enabled.
        BtSelectComplete.isEnabled = (iSelectedBanHeroIndex != 0);
    }

    public void CloseUI()
    {
        if (cachedGameObject.activeSelf)
            cachedGameObject.SetActive(false);
    }

    void UpdateBanHeroList(bool bInitScroll = false)
    {
        // Same negative index scheme as the rank list: 3 groups give a minIndex of -2, and
        // UpdateListItem negates the index back.
        this.WrapList.minIndex = -(ListBanHero.Count - 1);

        for (int i = 0; i < ListItems.Length; i++)
            ListItems[i].cachedGameObject.SetActive(false);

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

    void UpdateListItem(GameObject go, int wrapIndex, int realIndex)
    {
        realIndex = -realIndex;

        if (realIndex < 0 || realIndex >= ListBanHero.Count)
            return;

        if (!ListItems[wrapIndex].cachedGameObject.activeSelf)
            ListItems[wrapIndex].cachedGameObject.SetActive(true);

        ListItems[wrapIndex].SetData(this,ListBanHero[realIndex], ScrollList);
    }

    /// <summary>
    /// 현재 사용중인 내 방어 부대를 제외한 금지 영웅 리스트
    /// </summary>
    /// <param name="iSelectedBanHeroIndex"></param>
    /// <returns></returns>
    bool IsExistSameBanHero(int iSelectedBanHeroIndex)
    {
        // Returns true when any hero in the arena defense party shares an UpgradeID with the given
        // ban hero, so a different grade of the same upgrade line also matches.
        int Arena_HeroSeqLength = Singleton<AccountInfo>.instance.Arena.HeroSeq.Length;
        for (int i = 0; i < Arena_HeroSeqLength; i++)
        {
            long ArenaHeroSeq = Singleton<AccountInfo>.instance.Arena.HeroSeq[i];
            HeroInfo tmpHI = Singleton<AccountInfo>.instance.Heroes[ArenaHeroSeq];

            ResCreature selectedBanHeroRC = Singleton<ResourceManager>.instance.GetResCreature(iSelectedBanHeroIndex);
            ResCreature tmpHIRC = Singleton<ResourceManager>.instance.GetResCreature(tmpHI.heroIndex);

            if (selectedBanHeroRC.UpgradeID == tmpHIRC.UpgradeID)
                return true;
        }

        return false;
    }
    
    void PrecacheBanHeroListItem( bool bMyDefenceHeroSkip = false )
    {
        bPrevSkip = bMyDefenceHeroSkip;

        ListBanHero.Clear();

        int[] banHeros = null;
        int iCount = 0;

        // Values of the arena ban dictionary are the hero values placed in the rows, in the
        // dictionary's enumeration order.
        Dictionary<int, int>.Enumerator banIter = Singleton<ResourceManager>.instance.GetArenaBanList();
        while (banIter.MoveNext())
        {
            if (bMyDefenceHeroSkip)
            {
                if (IsExistSameBanHero(banIter.Current.Value) == true)
                    continue;
            }

            // Fills arrays of five. With 12 bans the result is two full arrays and a third holding
            // 2 values and three zeros, which rows show as empty cells. No bans give no groups.
            if (banHeros == null)
                banHeros = new int[5];

            banHeros[iCount++] = banIter.Current.Value;

            if (iCount >= banHeros.Length)
            {
                ListBanHero.Add(banHeros);
                banHeros = null;
                iCount = 0;
            }
        }

        if (banHeros != null )
            ListBanHero.Add(banHeros);

        // At most five row objects are built; for example, 3 groups give 3 rows and 9 groups give
        // 5.
        int length = Mathf.Min(ListBanHero.Count, 5);

        ListItems = new UIParty_BanHeroListItems[length];

        //-------------------------------------------------
        //---추가안된 Child 오브젝트 있을 수 있으므로 피봇 고정 후 제거
        Transform parent = WrapList.transform;
        // DestroyImmediate removes each child at once so childCount falls. A deferred Destroy
        // would leave childCount unchanged and the loop would not end.
        while (parent.childCount > 0)
            DestroyImmediate(parent.GetChild(0).gameObject);
        //-------------------------------------------------

        UnityEngine.Object prefabObj = GetPrefab_RankListItem();

        for (int i = 0; i < ListItems.Length; i++)
        {
            GameObject go = Instantiate(prefabObj) as GameObject;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(typeof(UIParty_BanHeroListItems).Name);
            Utility.Game.sharedSB.Append(i.ToString());
            go.name = Utility.Game.sharedSB.ToString();

            Transform t = go.transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;

            ListItems[i] = go.GetComponent<UIParty_BanHeroListItems>();
        }

        Utility.Game.sharedSB.Length = 0;

        // Orders the new children by their numbered names so the wrap order matches creation
        // order.
        WrapList.SortAlphabetically();

        bPrecahedBanHeroListItem = true;
    }

    UnityEngine.Object GetPrefab_RankListItem()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIWorldMap, typeof(UIParty_BanHeroListItems).Name, ResourceManager.StringKeys.ext);
    }
}
