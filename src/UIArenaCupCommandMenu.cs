/*
 * Sets which of the four arena cup command buttons (defense party, battle log, reward, league of
 * god) are shown and clickable, based on the player's cup state in ArenaCupDatas. Refresh looks up
 * the state and passes one on/off flag per button to ShowButton and EnableButton. It then asks the
 * grid to lay the buttons out again.
 */
using UnityEngine;

public class UIArenaCupCommandMenu : MonoBehaviour
{
    public UIArenaCupCommandMenu() { }

    public UIButton BtDefParty;
    public UIButton BtBattleLog;
    public UIButton BtReward;
    public UIButton BtLeagueOfGod;
    public UIGrid ButtonGrid;

    /// <summary>
    /// Enabled buttons per state: CantBattle enables all but battle log. NoApply enables defense
    /// party and league of god. Failed and Battle enable all four. Visit enables only battle log.
    /// None, Apply and Registered enable only defense party. Every listed case shows all four
    /// buttons. A state outside these cases leaves the buttons as they were.
    /// </summary>
    public void Refresh()
    {
        switch (Singleton<ArenaCupDatas>.instance.eUserState)
        {
            case ArenaCupDatas.EUserState.CantBattle:
                ShowButton(true, true, true, true);
                EnableButton(true, false, true, true);
                break;
            case ArenaCupDatas.EUserState.NoApply:
                ShowButton(true, true, true, true);
                EnableButton(true, false, false, true);
                break;
            case ArenaCupDatas.EUserState.Failed:
            case ArenaCupDatas.EUserState.Battle:
                ShowButton(true, true, true, true);
                EnableButton(true, true, true, true);
                break;
            case ArenaCupDatas.EUserState.Visit:
                ShowButton(true, true, true, true);
                EnableButton(false, true, false, false);
                break;
            case ArenaCupDatas.EUserState.None:
            case ArenaCupDatas.EUserState.Apply:
            case ArenaCupDatas.EUserState.Registered:
                ShowButton(true, true, true, true);
                EnableButton(true, false, false, false);
                break;
        }

        // Asks the grid to reposition its children, so a change in active buttons closes any gaps
        // in the layout.
        ButtonGrid.repositionNow = true;
    }

    /// <summary>
    /// Turns each button's whole GameObject on or off, so a hidden button also stops receiving
    /// input.
    /// </summary>
    private void ShowButton(bool InDefParty, bool InBattleLog, bool InReward, bool InLeagueOfGod)
    {
        BtDefParty.cachedGameObject.SetActive(InDefParty);
        BtBattleLog.cachedGameObject.SetActive(InBattleLog);
        BtReward.cachedGameObject.SetActive(InReward);
        BtLeagueOfGod.cachedGameObject.SetActive(InLeagueOfGod);
    }

    /// <summary>
    /// For each button, sets isEnabled and also forces its colour state to Normal or Disabled.
    /// Passing true applies that look at once, so the look matches the flag right away.
    /// </summary>
    private void EnableButton(bool InDefParty, bool InBattleLog, bool InReward, bool InLeagueOfGod)
    {
        if (InDefParty)
        {
            BtDefParty.isEnabled = true;
            BtDefParty.SetState(UIButtonColor.State.Normal, true);
        }
        else
        {
            BtDefParty.isEnabled = false;
            BtDefParty.SetState(UIButtonColor.State.Disabled, true);
        }

        if (InBattleLog)
        {
            BtBattleLog.isEnabled = true;
            BtBattleLog.SetState(UIButtonColor.State.Normal, true);
        }
        else
        {
            BtBattleLog.isEnabled = false;
            BtBattleLog.SetState(UIButtonColor.State.Disabled, true);
        }

        if (InReward)
        {
            BtReward.isEnabled = true;
            BtReward.SetState(UIButtonColor.State.Normal, true);
        }
        else
        {
            BtReward.isEnabled = false;
            BtReward.SetState(UIButtonColor.State.Disabled, true);
        }

        if (InLeagueOfGod)
        {
            BtLeagueOfGod.isEnabled = true;
            BtLeagueOfGod.SetState(UIButtonColor.State.Normal, true);
        }
        else
        {
            BtLeagueOfGod.isEnabled = false;
            BtLeagueOfGod.SetState(UIButtonColor.State.Disabled, true);
        }
    }
}
