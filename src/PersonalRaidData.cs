/*
 * Maps each raid boss index to a list of map indices and keeps them in an array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ResPersonalRaidBoss
{
    public int iBossIndex;
    public List<int> ListMapIndex;
}

public class PersonalRaidDataStorage : MonoBehaviour
{
    public ResPersonalRaidBoss[] Data;

    /// <summary>
    /// Rebuilds Data with one slot per list entry, in list order; a null list throws.
    /// </summary>
    public void SetBossData(List<ResPersonalRaidBoss> InData)
    {
        Data = null;

        Data = new ResPersonalRaidBoss[InData.Count];
        for (int i = 0; i < InData.Count; ++i)
        {
            Data[i] = InData[i];
        }
    }
}
