/*
 * Keeps the global buff table as an array that SetGlobalBuffData rebuilds from a list, copying
 * each reference in order; an empty list gives an empty array.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBuffDataStorage : MonoBehaviour
{
    public ResGlobalBuff[]  GlobalBuffData;

    public void SetGlobalBuffData(List<ResGlobalBuff> InData)
    {
        GlobalBuffData = null;
        GlobalBuffData = new ResGlobalBuff[InData.Count];

        for (int a = 0; a < InData.Count; ++a)
        {
            GlobalBuffData[a] = InData[a];
        }
    }
}
