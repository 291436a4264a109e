/*
 * Describes one arena league: its tier, refresh cost and daily reward. eLeague is a byte enum
 * counting up from Beginner = 0 to Master1 = 18. Each named tier has ranks 3, 2, 1 in that order,
 * so for example Gold3 is 7 and Gold1 is 9.
 */
using UnityEngine;

[System.Serializable]
public class ResArenaLeague
{
	public enum eLeague : byte
	{
		Beginner = 0,
		Bronze3,
		Bronze2,
		Bronze1,
		Silver3,
		Silver2,
		Silver1,
        Gold3,
        Gold2,
        Gold1,
        Platinum3,
        Platinum2,
        Platinum1,
        Diamond3,
        Diamond2,
        Diamond1,
        Master3,
        Master2,
        Master1,
    }

    public ResArenaLeague.eLeague League;
    public int            iRefreshCost;
    public int            iDayReward;
}
