/*
 * Renders one row of the arena ranking list from an SArenaRankInfo and handles its two buttons.
 * SetData must run first, because it stores the row's info that the visit and battle handlers read
 * later. Battle sends an arena lobby request for that user. The reply either disables the button
 * or copies the rival's details into the shared enemy party and opens the arena party screen.
 */
using UnityEngine;

public class UIArenaList_Rank : MonoBehaviour
{
    protected GameObject mGo;
    [HideInInspector]
    public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
    
    public UILabel LbNumber;
    public UIHeroInfo uiHeroInfo;
    public UISprite SpGrade;
    public UILabel LbName;
    public UILabel LbGuildName;
    public UILabel LbTrophyCount;
    public UILabel LbAtkCount;
    public UILabel LbDefCount;
    public UISprite SpSelect;
    public UIButton BtVisit;
    public UIButton BtBattle;
    public UISprite SpBanBG;
    public UISprite SpBanHero;

    /// <summary>
    /// Stays unset until SetData runs, and both click handlers read it.
    /// </summary>
    private SArenaRankInfo RankInfo;


    public void OnClick_Visit()
    {
        Popup_VisitUser.instance.OpenPopup(RankInfo.UserSeq, (int)RankInfo.DbIndex, RankInfo.strNickName, RankInfo.iLevel, RankInfo.iHeroIndex, RankInfo.iHeroGrade, RankInfo.iHeroLevel, RankInfo.iHeroDeathKnightLevel, (byte)RankInfo.eLeague, -1, 0, 0, 0, null);
    }

    public void OnClick_Battle()
    {
        NetWork_ArenaLobby packet = (NetWork_ArenaLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_LOBBY, NetAck_EnemyParty);
        packet.Send(RankInfo.UserSeq, (int)RankInfo.DbIndex, true);
    }

    /// <summary>
    /// Only the missing-defence-party error changes the UI, by disabling this row's battle button.
    /// Any other failure leaves the row as it is.
    /// </summary>
    private void NetAck_EnemyParty(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            if (Code == ErrorCode.ERROR_Arena_not_defence_party)
            {
                BtBattle.isEnabled = false;
            }
            return;
        }

        // Copies the rival's level, name, trophy count and league into the shared enemy party
        // before the party screen is opened.
        Singleton<AccountInfo>.instance.EnemyParty.iLevel = RankInfo.iLevel;
        Singleton<AccountInfo>.instance.EnemyParty.strUserName = RankInfo.strNickName;
        Singleton<AccountInfo>.instance.EnemyParty.iTrophy = RankInfo.iTrophyCount;
        Singleton<AccountInfo>.instance.EnemyParty.eLeague = RankInfo.eLeague;

        MainLobbyController.mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, eUI.UI_PARTY);
    }


    public void SetData(SArenaRankInfo Info, bool bFriendRank)
    {
        const bool ARENA_RANK = true;

        RankInfo = Info;

        const bool IS_OWNER = true;
        // True when this row belongs to the logged-in user. That row is highlighted, and its visit
        // and battle buttons are disabled.
        bool bMISELF = (RankInfo.UserSeq == Singleton<NetWorkObject>.instance.m_UserSeq);

        if (SpSelect.cachedGameObject.activeSelf != bMISELF) SpSelect.cachedGameObject.SetActive(bMISELF);

        BtVisit.isEnabled = !bMISELF;
        // Visit is shown only outside friend mode and battle only in friend mode, so exactly one
        // of the two buttons is visible per row.
        BtVisit.cachedGameObject.SetActive(!bFriendRank);
        BtBattle.isEnabled = !bMISELF;
        BtBattle.cachedGameObject.SetActive((bFriendRank == ARENA_RANK) ? IS_OWNER : !IS_OWNER);

        LbNumber.text = Info.iRank.ToString();

        uiHeroInfo.SetData(RankInfo.iHeroIndex, RankInfo.iHeroLevel, RankInfo.iHeroDeathKnightLevel, RankInfo.iHeroGrade, false, false, true);

        SpGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite(RankInfo.eLeague);

        LbName.text = Utility.Game.GetLvNameFormat(RankInfo.iLevel, RankInfo.strNickName);
        LbGuildName.text = RankInfo.strGuildName;
        LbTrophyCount.text = Utility.Game.GetMoneyFormatString(RankInfo.iTrophyCount);
        LbAtkCount.text = Utility.Game.GetMoneyFormatString(RankInfo.iAtkCount);
        LbDefCount.text = Utility.Game.GetMoneyFormatString(RankInfo.iDefCount);

        // Friend mode narrows the name and guild labels to 275 instead of 380 and shows the ban
        // background. The ban hero icon appears only for a positive hero index, so 0 hides it.
        if (bFriendRank)
        {
            LbName.width = LbGuildName.width = 275;
            if (SpBanBG.cachedGameObject.activeSelf == false) SpBanBG.cachedGameObject.SetActive(true);

            if (0 < RankInfo.iBanHeroIndex)
            {
                ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(RankInfo.iBanHeroIndex);
                SpBanHero.spriteName = rc.IconName;
                if (SpBanHero.cachedGameObject.activeSelf == false) SpBanHero.cachedGameObject.SetActive(true);
            }
            else
            {
                if (SpBanHero.cachedGameObject.activeSelf) SpBanHero.cachedGameObject.SetActive(false);
            }
        }
        else
        {
            LbName.width = LbGuildName.width = 380;
            if (SpBanBG.cachedGameObject.activeSelf) SpBanBG.cachedGameObject.SetActive(false);
        }
    }
}
