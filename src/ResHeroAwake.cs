/*
 * Holds the awakening costs for one hero: RealHeroIndex plus one SData per entry. Each SData gives
 * level, awake index, high, medium and low stone counts, gold, and a description key resolved
 * through Localization.Get.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroAwake
{
    [System.Serializable]
    public struct SData
    {
        public int      Level;
        public int      AwakeIndex;

        public int      HighStone;
        public int      MediumStone;
        public int      LowStone;

        public int      Gold;

        public string DescKey;
        public string Descript
        {
            get
            {
                return Localization.Get(DescKey);
            }
        }
    }

    public int RealHeroIndex;
    public SData[]  data;
}
