/*
 * Sets up the cup bracket's title area each time it is enabled. It shows the quarter-final,
 * semi-final and final groups for the rounds reached, sets the last-round status label, and marks
 * the line when the bracket being viewed is the player's own league. All values are read from the
 * ArenaCupDatas and AccountInfo singletons at enable time. So the view reflects the data only as
 * of the last time the object was activated.
 */
using UnityEngine;

public class UIArenaCupListOfMatches : MonoBehaviour
{
    public UIArenaCupListOfMatches() { }

    #region 타이틀 라운드 표시
    public GameObject QuarterFinalsGroup;
    public GameObject SemiFinalsGroup;
    public GameObject FinalGroup;

    public GameObject MyLineMark;
    public UILabel LbLastRound;
    #endregion


    private void OnEnable()
    {
        UpdateVisibleGroup();
        UpdateLastRoundLabel();

        // MyLineMark is shown only when both the league rank and the grade of the viewed bracket
        // match the player's own arena cup entry.
        if (  Singleton<AccountInfo>.instance.ArenaCup.eLeagueRank == Singleton<ArenaCupDatas>.instance.eLeagueRank 
            && Singleton<AccountInfo>.instance.ArenaCup.iLeagueGrade == Singleton<ArenaCupDatas>.instance.iLeagueGrade)
        {
            MyLineMark.SetActive(true);
        }
        else
        {
            MyLineMark.SetActive(false);
        }
    }

    /// <summary>
    /// Groups appear cumulatively. QuarterFinals shows one group, SemiFinals shows two, and Final
    /// or Winner shows all three. Any other round state hides all of them.
    /// </summary>
    private void UpdateVisibleGroup()
    {
        switch (Singleton<ArenaCupDatas>.instance.eLastRoundState)
        {
            case ArenaCupInfo.ERoundState.QuarterFinals:
                QuarterFinalsGroup.SetActive(true);
                SemiFinalsGroup.SetActive(false);
                FinalGroup.SetActive(false);
                break;
            case ArenaCupInfo.ERoundState.SemiFinals:
                QuarterFinalsGroup.SetActive(true);
                SemiFinalsGroup.SetActive(true);
                FinalGroup.SetActive(false);
                break;
            case ArenaCupInfo.ERoundState.Winner:
            case ArenaCupInfo.ERoundState.Final:
                QuarterFinalsGroup.SetActive(true);
                SemiFinalsGroup.SetActive(true);
                FinalGroup.SetActive(true);
                break;
            default:
                QuarterFinalsGroup.SetActive(false);
                SemiFinalsGroup.SetActive(false);
                FinalGroup.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// The label is the round name, a space, then a status. Winner always uses status 3. Otherwise
    /// Wait uses status 1, Start uses status 2 and any other cup status uses status 3.
    /// </summary>
    private void UpdateLastRoundLabel()
    {
        string RoundName = Singleton<ArenaCupDatas>.instance.GetLocRoundName(Singleton<ArenaCupDatas>.instance.eLastRoundState);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(RoundName);
        Utility.Game.sharedSB.Append(" ");
        if(Singleton<ArenaCupDatas>.instance.eLastRoundState == ArenaCupInfo.ERoundState.Winner)
        {
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRoundStatus_3));
        }
        else
        {
            if(Singleton<ArenaCupDatas>.instance.eCupStatus == ArenaCupDatas.ECupStatus.Wait)
            {
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRoundStatus_1));
            }
            else if(Singleton<ArenaCupDatas>.instance.eCupStatus == ArenaCupDatas.ECupStatus.Start)
            {
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRoundStatus_2));
            }
            else
            {
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaCupRoundStatus_3));
            }
        }

        LbLastRound.text = Utility.Game.sharedSB.ToString();
        // Clears the shared builder after use, so it is left empty for the next caller.
        Utility.Game.sharedSB.Length = 0;
    }
}
