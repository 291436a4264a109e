/*
 * Holds the destiny temple rule values: SP reward index, normal dice cap, low and high batting
 * power, and the price of each dice kind.
 */
using UnityEngine;

[System.Serializable]
public class ResDestinyTempleRule
{
    public int      iSPRewardIndex;
    public int      iMaxNormalDiceCount;

    public int      iLowBattingPower;
    public int      iHighBattingPower;

    public int      iNormalDicePrice;
    public int      iOddDicePrice;
    public int      iEvenDicePrice;

    /// <summary>
    /// None = -1 marks no dice, and MAX = 3 equals the count of real dice kinds, so 0 to 2 are the
    /// valid values.
    /// </summary>
    public enum EDiceType
    {
        None = -1,
        NormalDice = 0,
        OddDice = 1,
        EvenDice = 2,
        MAX = 3,
    }
}
