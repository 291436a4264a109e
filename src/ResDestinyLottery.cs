/*
 * Describes one lottery entry: an item index and an integer array of its data.
 */
using UnityEngine;

[System.Serializable]
public class ResDestinyLottery
{
    public int lotteryItemIndex;
    public int[] lotteryItemData;
}
