/*
 * Describes one death knight price row: a byte reference index, the death knight index, a gold
 * cost, a hero upgrade ID and a hero grade.
 */
using UnityEngine;

[System.Serializable]
public class ResDeathKnightPrice
{
    public byte refIndex;
    public int  iDeathIndex;
    public int  iGold;
    public int  iHeroUpgradeID;
    public int  iHeroGrade;
}
