/*
 * Plain data row of one research item's index, costs and count.
 */
using UnityEngine;

public class ResReserachItem
{
    public int itemIndex;
    public int CostKey;
    public int CostMinute;
    public int GetCount;
    public int MaxCostKey;
}
