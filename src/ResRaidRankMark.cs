/*
 * Defines an integer value range with a minimum and maximum for a raid rank mark.
 */
using UnityEngine;

[System.Serializable]
public class ResRaidRankMark
{
    public int MinValue;
    public int MaxValue;
}
