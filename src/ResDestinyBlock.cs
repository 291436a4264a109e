/*
 * Describes one destiny temple block: a short index, byte type and group, a reward index, and low
 * and high batting prices.
 */
using UnityEngine;

[System.Serializable]
public class ResDestinyBlock
{
    public short    iBlockIndex;
    public byte     iBlockType;
    public byte     iBlockGroup;
    public int      iRewardIndex;

    public int      iLowBattingPrice;
    public int      iHighBattingPrice;
}
