/*
 * Holds death knight price and growth tables. SetGrowthInfo rebuilds resDeathKnightGrowthInfos,
 * and SetResInfo rebuilds resDeathKnightPrices. Each copies list references into a fresh array of
 * the list's length.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroDeathKnightDataStorage : MonoBehaviour 
{
    public ResDeathKnightPrice[]    resDeathKnightPrices;
    public ResDeathKnightGrowth[]   resDeathKnightGrowthInfos;

    public void SetGrowthInfo(List<ResDeathKnightGrowth> inData)
    {
        resDeathKnightGrowthInfos = null;
        // A null list throws here after the field was already cleared, leaving it null.
        resDeathKnightGrowthInfos = new ResDeathKnightGrowth[inData.Count];

        for (int a = 0; a < inData.Count; ++a)
        {
            resDeathKnightGrowthInfos[a] = inData[a];
        }
    }

    public void SetResInfo(List<ResDeathKnightPrice> inData)
    {
        resDeathKnightPrices = null;
        resDeathKnightPrices = new ResDeathKnightPrice[inData.Count];

        for (int a = 0; a < inData.Count; ++a)
        {
            resDeathKnightPrices[a] = inData[a];
        }
    }
}
