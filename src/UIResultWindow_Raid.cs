using UnityEngine;
using System;
using Utility;

/// <summary>
/// Shows a guild raid result with the score, the new rank and score marks, and a retry button. Each
/// exit button sends the guild raid end packet through the virtual RequestRaidEnd, and the callback
/// it passes decides where the lobby UI stack leads.
/// </summary>
public class UIResultWindow_Raid : MonoBehaviour
{
	private GameController_Raid RaidController;
	private Unit unitBoss;

	#region 변수
	public GameObject BtRetry;
	public UIGrid ButtonGrid;
	public UIGrid LeftGrid;
	public GameObject RankNewMark;
	public UILabel LbNewRank;
	public GameObject ScoreNewMark;
	public UILabel LbNewScore;
	public UIBattleGuildBuffInfo GuildBuffInfo;

	long[] HeroSeqs;
    #endregion

    #region Public 멤버함수
    public virtual void OpenUI(GameController_Raid InRaidController, Unit InUnitBoss, long[] InHeroSeqs)
    {
        Time.timeScale = 1;

        RaidController = InRaidController;
        unitBoss = InUnitBoss;
        HeroSeqs = InHeroSeqs;

        // The rank mark and label are optional and checked for null. The score mark and label are
        // not.
        if ((RankNewMark != null))
        {
            RankNewMark.SetActive(RaidController.ScoreUI.IsNewRank);
        }
        ScoreNewMark.SetActive(RaidController.ScoreUI.IsNewMyScore);

        // The shared StringBuilder is emptied before and after use so no leftover text leaks into
        // other users.
        Game.sharedSB.Length = 0;
        // Convert.ToInt64 rounds to the nearest whole number with ties to even. For example, 12.5
        // gives 12.
        long iTemp = Convert.ToInt64(RaidController.fScore);
        Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), iTemp);
        LbNewScore.text = Game.sharedSB.ToString();

        Game.sharedSB.Length = 0;

        if ((LbNewRank != null))
        {
            LbNewRank.text = RaidController.ScoreUI.LbRank.text;
        }

        if (BtRetry != null)
        {
            // Retry appears only when the boss died.
            BtRetry.SetActive(unitBoss.isDied);
        }

        ButtonGrid.repositionNow = true;
        LeftGrid.repositionNow = true;

        GuildBuffInfo.cachedGameObject.SetActive(true);

        gameObject.SetActive(true);

        Singleton<AccountInfo>.instance.PauseGlobalBuff(false);
    }
    #endregion

    #region Event 함수
    public void OnClick_MoveWorld()
    {
        RequestRaidEnd(0, NetRaidEnd_World);
    }
    public void OnClick_MoveTown()
    {
        RequestRaidEnd(0, NetRaidEnd_Lobby);
    }

    public void OnClick_MoveHero()
    {
        RequestRaidEnd(0, NetRaidEnd_Hero);
    }

    public void OnClick_StageRetry()
    {
        // Retry sends 1 as the retry flag but leaves through the same callback as the world map
        // button.
        RequestRaidEnd(1, NetRaidEnd_World);
    }

    protected virtual void RequestRaidEnd(int IsRetry, NetworkDelegate callback)
    {
        long iScore = Convert.ToInt64(RaidController.fScore);

        NetWork_GuildRaidEnd Raid = (NetWork_GuildRaidEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_END, callback);
        Raid.Send(SceneController.MapInfo.Index, IsRetry, iScore, HeroSeqs, unitBoss.isDied ? 1 : 0);
    }

    void NetRaidEnd_World(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            // Pops only the top UI stack entry, whereas the town button clears the whole stack.
            MainLobbyController.StackOpenUI.Pop();
            GameController.gc.ReturnLobby();
        }
    }
    void NetRaidEnd_Lobby(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            MainLobbyController.StackOpenUI.Clear();
            GameController.gc.ReturnLobby();
        }
    }
    void NetRaidEnd_Hero(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS) return;

        MainLobbyController.StackOpenUI.Clear();

        SUIState curUI = new SUIState(eUI.UI_LOBBY);
        MainLobbyController.StackOpenUI.Push(curUI);

        curUI = new SUIState(eUI.UI_HERO);
        MainLobbyController.StackOpenUI.Push(curUI);

        GameController.gc.ReturnLobby();
    }
    #endregion
}
