/*
 * Holds enchant prices nested two deep: materials contains SMaterial entries, and each of those
 * holds SData rows giving enchant points, points with star, and price.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroEnchantPrice
{
    [System.Serializable]
    public struct SData
    {
        public int            EnchantPoint;
        public int            EnchantPointWithStar;
        public int            Price;
    }

    [System.Serializable]
    public struct SMaterial
    {
        public SData[]    datas;

    }

    public SMaterial[]    materials;
}
