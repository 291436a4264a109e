/*
 * Popup showing the arena cup rewards from ArenaCupDatas.ListArenaCupRewardItem, with one pair of
 * labels and one trophy object per reward entry. OpenUI opens the window and calls Refresh.
 * Singleton access uses the same find-or-load pattern as the other arena cup popups.
 */
using UnityEngine;

public class Popup_ArenaCupReward : SingletonUiInterface
{
    #region Variables
    protected static Popup_ArenaCupReward s_Instance;


    public UILabel[] LbAreanPoint;
    public UILabel[] LbSoulStone;
    public UIGrid TrophyGrid;
    public GameObject[] TrophyGm;

    #endregion

    #region [SINGLETON]

    public static Popup_ArenaCupReward instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ArenaCupReward)) as Popup_ArenaCupReward;
            }
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(Popup_ArenaCupReward).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ArenaCupReward)) as Popup_ArenaCupReward;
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
        if (s_Instance == null)
        {
            s_Instance = this.cachedGameObject.GetComponent<Popup_ArenaCupReward>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion

    #region [OVERRIDE METHOD]
    public override void Init()
    {
        base.Init();
    }
    #endregion

    #region [PUBLIC METHOD]

    public void OpenUI(ResultDelegate result = null)
    {
        OpenWindow(result);
        Refresh();
    }

    public void OnClickClose()
    {
        CloseWindow();
    }
    #endregion

    #region [PRIVATE METHOD]

    private void Refresh()
    {
        int i = 0;
        // Reward i writes into LbAreanPoint[i] and LbSoulStone[i], so both label arrays need at
        // least as many elements as there are rewards.
        for (i = 0; i < Singleton<ArenaCupDatas>.instance.ListArenaCupRewardItem.Count; ++i)
        {
            // A count of zero or less leaves that label's existing text; N0 adds group separators,
            // so 12345 becomes 12,345 under an English culture.
            if (Singleton<ArenaCupDatas>.instance.ListArenaCupRewardItem[i].iCrystalCount > 0)
            {
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat("{0:N0}", Singleton<ArenaCupDatas>.instance.ListArenaCupRewardItem[i].iCrystalCount);
                LbAreanPoint[i].text = Utility.Game.sharedSB.ToString();
            }

            if (Singleton<ArenaCupDatas>.instance.ListArenaCupRewardItem[i].iSoulStoneCount > 0)
            {
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat("{0:N0}", Singleton<ArenaCupDatas>.instance.ListArenaCupRewardItem[i].iSoulStoneCount);
                LbSoulStone[i].text = Utility.Game.sharedSB.ToString();
            }
        }

        // Emptied after use so the shared builder holds no reward text.
        Utility.Game.sharedSB.Length = 0;
        // Trophies from the reward count onward are hidden; 3 rewards and 5 trophies hide trophies
        // 3 and 4.
        for (; i < TrophyGm.Length; ++i)
        {
            if (TrophyGm[i].activeSelf)
            {
                TrophyGm[i].SetActive(false);
            }
        }

        // Asks the grid to reposition its children after the trophy visibility changes.
        TrophyGrid.repositionNow = true;
    }
    #endregion
}
