/*
 * Holds the destiny temple tables: blocks, block missions, the single rule object and lottery
 * items. Each list setter allocates an array of the list's length and copies references in order.
 * The rule setter keeps whatever instance it is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestinyTempleDataStorage : MonoBehaviour
{
    public ResDestinyBlock[]            blockData;
    public ResDestinyBlockMission[]     missionData;
    public ResDestinyTempleRule         ruleData;
    public ResDestinyLottery[]          lotteryItemData;

    public void SetBlockData( List<ResDestinyBlock> inData )
    {
        blockData = null;
        // Sized from inData.Count, so a null list throws here after the field was already set to
        // null. An empty list gives a zero-length array.
        blockData = new ResDestinyBlock[inData.Count];

        for (int a = 0; a < inData.Count; ++a )
        {
            blockData[a] = inData[a];
        }
    }

    public void SetBlockMissionData(List<ResDestinyBlockMission> inData)
    {
        missionData = null;
        missionData = new ResDestinyBlockMission[inData.Count];

        for (int a = 0; a < inData.Count; ++a )
        {
            missionData[a] = inData[a];
        }
    }

    public void SetRuleData( ResDestinyTempleRule inData )
    {
        ruleData = null;
        ruleData = new ResDestinyTempleRule();
        // The field ends up referring to the caller's own object, not a copy, so later edits to
        // inData show through ruleData.
        ruleData = inData;
    }

    public void SetLotteryItemData(List<ResDestinyLottery> inData)
    {
        lotteryItemData = null;
        lotteryItemData = new ResDestinyLottery[inData.Count];

        for (int a = 0; a < inData.Count; ++a)
        {
            lotteryItemData[a] = inData[a];
        }
    }
}
