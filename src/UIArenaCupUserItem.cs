/*
 * Fills one participant slot in the arena cup bracket. It shows rank, attack count, name, league
 * mark, score, heroes, and the lucky-win and failed marks, and it lets the player pick that
 * participant as a target. SetData stores the ArenaCupUserInfo, and the click handlers read it
 * later. OnClick_Fight sends a select-target request, and NetSelectTarget copies the target's
 * detail info into AccountInfo.EnemyParty before opening the party screen. Sprite names and labels
 * are built in the shared Utility.Game.sharedSB.
 */
using UnityEngine;

public class UIArenaCupUserItem : MonoBehaviour
{
    public UIArenaCupUserItem() { }
    protected GameObject mGo;

    /// <summary>
    /// D2 pads to two digits, so an argument of 3 gives "ui_rank_03".
    /// </summary>
    private static readonly string ui_hero_rank_format = "ui_rank_{0:D2}";
    private static readonly string ui_hero_name_format = "ui_hero_name_{0:D2}";

    /// <summary>
    /// Set by SetData; OnClick_Fight, NetSelectTarget, OnClickHitBestScore and the rank helpers all
    /// read it, so SetData must run first.
    /// </summary>
    private ArenaCupUserInfo UserInfo;
    [SerializeField]
    private UISprite SpUserNameBG;
    [SerializeField]
    private UISprite SpRank;
    [SerializeField]
    private UILabel LbRank;
    [SerializeField]
    private UILabel LbCanAttackCount;
    [SerializeField]
    private UILabel LbUserName;
    [SerializeField]
    private UISprite SpArenaRank;
    [SerializeField]
    private UILabel LbCurrentScore;
    [SerializeField]
    private UIButton BtFight;
    [SerializeField]
    private UILabel LbFight;
    [SerializeField]
    private UnityEngine.GameObject Failed;
    [SerializeField]
    private UnityEngine.GameObject LuckyWin;

    /// <summary>
    /// SetData fills one hero per entry from UserInfo.ListHeroInfo, so that list needs at least as
    /// many entries as this array.
    /// </summary>
    [SerializeField]
    private UIHeroInfo_Simple[] HeroInfos = new UIHeroInfo_Simple[5];

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    /// <summary>
    /// mRound is the bracket round this slot shows, which can be earlier than the cup's latest
    /// round.
    /// </summary>
    public void SetData(ArenaCupUserInfo mUser, ArenaCupInfo.ERoundState mRound)
    {
        UserInfo = mUser;

        // In the round of 16 the rank is always shown and the lucky-win mark is hidden.
        if (mRound == ArenaCupInfo.ERoundState.RoundOf16)
        {
            if (LuckyWin != null && LuckyWin.activeSelf)
            {
                LuckyWin.SetActive(false);
            }

            UpdateShowRankUI(true);
            UpdateRankTextColor();
            UpdateSprRankIcon();
        }
        else
        {
            // In later rounds the rank appears only for the first-ranked user with points above
            // zero.
            if (UserInfo.iCurRank == 1 && UserInfo.iCurPoint > 0)
            {
                UpdateShowRankUI(true);
                UpdateRankTextColor();
                UpdateSprRankIcon();
            }
            else
            {
                UpdateShowRankUI(false);
            }

            if(LuckyWin != null)
            {
                // Counts users in ArenaCupDatas.ListUserInfo with the same match number, stopping
                // at 2. A count of 1 means the user has no opponent in that match, so the
                // lucky-win mark is shown. A count of 0, when the user is not in the list, also
                // shows it.
                int MatchNum = 0;
                for (int i = 0; i < Singleton<ArenaCupDatas>.instance.ListUserInfo.Count; ++i)
                {
                    if (Singleton<ArenaCupDatas>.instance.ListUserInfo[i].iMatchNum == mUser.iMatchNum)
                    {
                        ++MatchNum;
                        if (MatchNum == 2)
                            break;
                    }
                }

                if (MatchNum <= 1)
                {
                    LuckyWin.SetActive(true);
                }
                else
                {
                    LuckyWin.SetActive(false);
                }
            }
        }

        // The attack count is shown and the fight button can be enabled only when this is the
        // latest round, the cup status is Start, the slot is not the local player, and detail info
        // has been loaded. In every other case the label is empty and the button is disabled.
        if (Singleton<ArenaCupDatas>.instance.eLastRoundState == mRound
            && Singleton<ArenaCupDatas>.instance.eCupStatus == ArenaCupDatas.ECupStatus.Start
            && Singleton<NetWorkObject>.instance.m_UserSeq != UserInfo.uid && UserInfo.DetailInfo != null)
        {
            Utility.Game.sharedSB.Length = 0;
            // Leading colour tags colour the count text: red with the button disabled when no
            // attacks remain, yellow with the button enabled otherwise.
            if (UserInfo.DetailInfo.canAtkCount == 0)
            {
                Utility.Game.sharedSB.Append("[FF0000]");
                BtFight.isEnabled = false;
            }
            else
            {
                Utility.Game.sharedSB.Append("[FFFF00]");
                BtFight.isEnabled = true;
            }

            Utility.Game.sharedSB.Append(Utility.Game.GetCountFormat(UserInfo.DetailInfo.canAtkCount,
                                        ArenaCupDatas.MaxAttackCount, false));
            LbCanAttackCount.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            LbCanAttackCount.text = string.Empty;
            BtFight.isEnabled = false;
        }

        // The fight label is greyed to RGB 148,140,140 whenever the button ended up disabled.
        if (!BtFight.isEnabled)
            LbFight.color = new Color32(148, 140, 140, 255);
        else
            LbFight.color = Color.white;

        LbUserName.text = UserInfo.userName;
        SpArenaRank.spriteName = Utility.Game.GetArenaLeagueMarkSprite((ResArenaLeague.eLeague)UserInfo.iArenaGrade);
        LbCurrentScore.text = UserInfo.iCurPoint.ToString("n0");

        Utility.Game.sharedSB.Length = 0;
        // The local player's own slot gets the name background "ui_hero_name_03", and every other
        // slot gets "ui_hero_name_02".
        if (mUser.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
            Utility.Game.sharedSB.AppendFormat(ui_hero_name_format, 3);
        else
            Utility.Game.sharedSB.AppendFormat(ui_hero_name_format, 2);
        SpUserNameBG.spriteName = Utility.Game.sharedSB.ToString();

        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < HeroInfos.Length; ++i)
        {
            HeroInfos[i].SetData(1, UserInfo.ListHeroInfo[i].iHeroIndex
                                , null
                                , 0, UserInfo.ListHeroInfo[i].iLevel
                                , UserInfo.ListHeroInfo[i].iGrade
                                , UserInfo.ListHeroInfo[i].iDeathKnightLevel);
        }

        // Shown when viewing an earlier round that was this user's last round reached.
        if (Singleton<ArenaCupDatas>.instance.eLastRoundState != mRound && UserInfo.eLastRound == mRound)
            Failed.SetActive(true);
        else
            Failed.SetActive(false);
    }

    public void OnClick_Fight()
    {
        NetWork_WinnersCup_Select_Target packet =
            (NetWork_WinnersCup_Select_Target)Singleton<NetWorkObject>.instance.GetPacket(
            PacketCode.COMM_PROTOCOL_WINNERSCUP_SELECT_TARGET, NetSelectTarget);

        // Sends party version 0 when detail info has not been loaded.
        int p_partyVer = 0;
        if(UserInfo.DetailInfo != null)
            p_partyVer = UserInfo.DetailInfo.party_ver;

        // Kept on the packet so the response handling can refer to the chosen user.
        packet.refUserInfo = UserInfo;
        // The round sent is the local account's last arena cup round, not the round shown in this
        // slot.
        packet.Send((int)Singleton<AccountInfo>.instance.ArenaCup.eLastRound, p_partyVer, UserInfo.uid, UserInfo.db_index);
    }

    /// <summary>
    /// The enemy party is always cleared, but filled and the party screen opened only when the
    /// server accepted the target and detail info exists; a refusal has shown its message already.
    /// </summary>
    private void NetSelectTarget(ErrorCode Code)
    {
        Singleton<AccountInfo>.instance.EnemyParty.Clear();

        if(Code == ErrorCode.SUCCESS && UserInfo.DetailInfo != null)
        {
            Singleton<AccountInfo>.instance.EnemyParty.InitParty(EnemyPartyInfo.eEnemyParty.ArenaCup);
            Singleton<AccountInfo>.instance.EnemyParty.Heroes = UserInfo.DetailInfo.DicHeros;
            // The copy length is taken from the destination EnemyParty.HeroSeq. DetailInfo.HeroSeq
            // must hold at least that many entries, or Array.Copy throws.
            System.Array.Copy(UserInfo.DetailInfo.HeroSeq, Singleton<AccountInfo>.instance.EnemyParty.HeroSeq,
                                Singleton<AccountInfo>.instance.EnemyParty.HeroSeq.Length);
            Singleton<AccountInfo>.instance.EnemyParty.HeroIsBot = UserInfo.DetailInfo.HeroIsBot;
            Singleton<AccountInfo>.instance.EnemyParty.eFormation = UserInfo.DetailInfo.eFormation;
            Singleton<AccountInfo>.instance.EnemyParty.lLeaderHeroSeq = UserInfo.DetailInfo.lLeaderHeroSeq;
            Singleton<AccountInfo>.instance.EnemyParty.iPartyVer = UserInfo.DetailInfo.party_ver;
            Singleton<AccountInfo>.instance.EnemyParty.Kabbalah = UserInfo.DetailInfo.mKabbalahInfo;
            Singleton<AccountInfo>.instance.EnemyParty.UserSeq = UserInfo.uid;
            Singleton<AccountInfo>.instance.EnemyParty.UserDbIndex = UserInfo.db_index;
            Singleton<AccountInfo>.instance.EnemyParty.iLevel = UserInfo.iLevel;
            Singleton<AccountInfo>.instance.EnemyParty.strUserName = UserInfo.userName;
            Singleton<AccountInfo>.instance.EnemyParty.DtRecvTime = AccountInfo.ServerTime;

            // Stores the target's best hit score on the account's arena cup data before the party
            // screen opens.
            Singleton<AccountInfo>.instance.ArenaCup.iBestHitPoint = UserInfo.DetailInfo.bestHitScore;

            // Opens the battle party manager in arena cup mode with the arena cup party UI, using
            // resource map 9002.
            MainLobbyController.mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9002), eBattleMode.ARENACUP, eUI.UI_ARENA_CUP_PARTY);
        }
    }

    /// <summary>
    /// Shows a tooltip with the target's best hit score. It works only for other players whose
    /// detail info has been loaded, and clicks on the player's own slot do nothing.
    /// </summary>
    public void OnClickHitBestScore()
    {
        if(UserInfo.DetailInfo != null 
            && UserInfo.uid != Singleton<NetWorkObject>.instance.m_UserSeq)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ArenaCupBattleHitBestScore), UserInfo.DetailInfo.bestHitScore);
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Utility.Game.sharedSB.ToString(), 0, 4f);
            Utility.Game.sharedSB.Length = 0;
        }
    }

    /// <summary>
    /// Checks activeSelf before each SetActive, so a repeated call with the same value changes
    /// nothing.
    /// </summary>
    private void UpdateShowRankUI(bool isVisible)
    {
        if(isVisible)
        {
            if (!SpRank.cachedGameObject.activeSelf)
                SpRank.cachedGameObject.SetActive(true);

            if (!LbRank.cachedGameObject.activeSelf)
                LbRank.cachedGameObject.SetActive(true);
        }
        else
        {
            if (SpRank.cachedGameObject.activeSelf)
                SpRank.cachedGameObject.SetActive(false);

            if (LbRank.cachedGameObject.activeSelf)
                LbRank.cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rank 1 is yellow (255,216,0), rank 2 is light blue (83,205,255), and every other rank is red
    /// (255,28,0).
    /// </summary>
    private Color GetRankColor()
    {
        if (UserInfo.iCurRank == 1)
            return new Color32(255, 216, 0, 255);
        else if (UserInfo.iCurRank == 2)
            return new Color32(83, 205, 255, 255);
        else
            return new Color32(255, 28, 0, 255);
    }

    /// <summary>
    /// Only the bottom of the label's gradient takes the rank colour, and the text is the plain
    /// rank number.
    /// </summary>
    private void UpdateRankTextColor()
    {
        LbRank.gradientBottom = GetRankColor();
        LbRank.text = UserInfo.iCurRank.ToString();
    }

    private void UpdateSprRankIcon()
    {
        Utility.Game.sharedSB.Length = 0;
        // Caps the icon index at 3. Ranks 1 and 2 get their own icons, and rank 5 gives
        // "ui_rank_03", the same as rank 3.
        Utility.Game.sharedSB.AppendFormat(ui_hero_rank_format, Mathf.Min(3, UserInfo.iCurRank));
        SpRank.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }
}
