/*
 * Lists the extra reward items for one hero combine entry, with a byte count and a description key
 * resolved through Localization.Get.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroCombinePlusReward
{
    public int iRefHeroCombineIndex;
    public int[] plusItemIndex;
    public byte plusItemCount;

    public string DescKey;
    public string Descript
    {
        get
        {
            return Localization.Get(DescKey);
        }
    }
}
