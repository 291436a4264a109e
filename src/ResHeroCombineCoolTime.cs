/*
 * Sets a combine count limit for one hero combine entry and its cooldown period. eCoolTimeType
 * defaults to None (-1) until data assigns it.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroCombineCoolTime
{
    public int iRefHeroCombineIndex;
    public int iMaxCount;

    public enum ECoolTimeType
    {
        None = -1,
        Permanent = 0,
        Monthly = 1,
        Weekly = 2,
        Daily = 3,
    }

    public ECoolTimeType eCoolTimeType = ECoolTimeType.None;
}
