using UnityEngine;
using System;
using Utility;

/// <summary>
/// Item combine row with a plain count and probability.
/// </summary>
[Serializable]
public class ResItemCombine
{
    public int itemCount;

    // percentage probability of drop
    // ex. ratio is 10% -> float 10.0f
    // ex. ratio is 10.5% -> float 10.5f
    public float probability;

}
