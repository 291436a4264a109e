/*
 * Displays one row of a guild raid user ranking. SetData stores the GuildUserRank, then fills the
 * nickname, hero, guild name, rank label and colour, raid rank mark and score line. Clicking the
 * row opens the visit-user popup for that user unless it is the local user. A static helper loads
 * the row prefab from the guild bundle.
 */
using UnityEngine;

public class UIRaidUserRank : MonoBehaviour
{
    public static readonly string prefab_UIRaidUserRank = "UIRaidUserRank";

    /// <summary>
    /// Caches gameObject on first access through cachedGameObject.
    /// </summary>
    private GameObject mGo;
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

    GuildUserRank UserRank = null;

    [SerializeField] UISprite SpRaidIcon;
    [SerializeField] UILabel LbRaidRank;
    [SerializeField] UILabel LbRank;
    [SerializeField] UISprite SpRankLine;
    [SerializeField] UIHeroInfo uiHeroInfo;
    
	[SerializeField]
	UILabel LbNickname;
	[SerializeField] UILabel LbGuildName;
    [SerializeField] UILabel LbRaidScore;

    public void SetData(GuildUserRank InUserRank, UIGuildRaidMng_UserRank.eRankType RankType = UIGuildRaidMng_UserRank.eRankType.None)
    {
        UserRank = InUserRank;
        LbNickname.text = Utility.Game.GetLvNameFormat(UserRank.userLevel, UserRank.nickName);
        uiHeroInfo.SetData(UserRank.heroIndex, UserRank.heroLevel, UserRank.heroDeathKnightLevel, UserRank.heroGrade, false);

        LbGuildName.text = UserRank.guildName;

        UpdateRank(UserRank.iRank);

        UpdateRaidRankMark(UserRank.RaidRank);

        Utility.Game.sharedSB.Length = 0;
        // CurrentRaidRank picks the current-score label. Any other type, including the default
        // None, picks the stacked-score label. The score gets group separators, so 1234567 is
        // shown as 1,234,567 under a comma-grouping culture.
        Utility.Game.sharedSB.AppendFormat("{0}: {1:#,##0}", RankType == UIGuildRaidMng_UserRank.eRankType.CurrentRaidRank ? Localization.Get(LocKeys.GuildRaidScore) : Localization.Get(LocKeys.StackGuildRaidScore), UserRank.RaidScore);
        LbRaidScore.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
	}

    void UpdateRank(int iRank)
    {
        // A non-positive rank leaves the label and sprite as they were.
        if (iRank <= 0)
            return;

        if (LbRank != null)
        {
            LbRank.text = iRank.ToString();

            // Ranks 1, 2 and 3 each get their own bottom gradient colour, and every other rank
            // shares one.
            if (iRank == 1)
            {
                LbRank.gradientBottom = new Color32(255, 216, 0, 255);
            }
            else if (iRank == 2)
            {
                LbRank.gradientBottom = new Color32(83, 205, 255, 255);
            }
            else if (iRank == 3)
            {
                LbRank.gradientBottom = new Color32(255, 28, 0, 255);
            }
            else
            {
                LbRank.gradientBottom = new Color32(94, 64, 0, 255);
            }
            
            if (SpRankLine != null)
            {
                // The sprite name pads the rank to two digits: 7 becomes ui_rank_07 and 12 becomes
                // ui_rank_12.
                Utility.Game.sharedSB.AppendFormat("ui_rank_{0:D2}", iRank);

                SpRankLine.spriteName = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
            }
        }
    }

    void UpdateRaidRankMark(int iRank)
    {
        // For a non-positive raid rank only the icon is hidden, and LbRaidRank keeps its earlier
        // text.
        if (iRank <= 0)
        {
            SpRaidIcon.cachedGameObject.SetActive(false);
        }
        else
        {
            SpRaidIcon.cachedGameObject.SetActive(true);
            SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(iRank);
            LbRaidRank.text = iRank.ToString();
        }
    }

    /// <summary>
    /// 유저 상세 정보보기
    /// </summary>
    public void OnClick_UserVisit()
    {
        // Clicking your own row does nothing. This method needs SetData to have been called first,
        // because it reads UserRank.
        if (UserRank.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
            return;

        Popup_VisitUser.instance.OpenPopup(UserRank.uid, UserRank.DbIndex, UserRank.nickName, UserRank.userLevel, UserRank.heroIndex, UserRank.heroGrade, UserRank.heroLevel, UserRank.heroDeathKnightLevel
            , 0, UserRank.RaidRank, 0, 0, 0);
    }

    static public Object GetPrefab_UIRaidUserRank()
    {
        // This prefab loads from the guild bundle, not the guild war bundle that the popups use.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_UIRaidUserRank);
    }
}
