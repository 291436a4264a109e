/*
 * Holds skill and Kabbalah tables and replaces each array wholesale, from a list or from a
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDataStorage : MonoBehaviour
{
    public ResSkill[] data;
    public ResKabbalah[] Kabbalah;

    public void SetData(List<ResSkill> inData)
    {
        data = null;

        data = new ResSkill[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
        {
            data[i] = inData[i];
        }
    }

    public int GetNum()
    {
        return data.Length;
    }

    public void SetKabbalahData(Dictionary<int, ResKabbalah> DicData)
    {
        Kabbalah = null;

        Kabbalah = new ResKabbalah[DicData.Count];

        int nIndex = 0;
        // Array order follows the dictionary's enumeration order, and the int keys are dropped.
        foreach(KeyValuePair<int, ResKabbalah> kvp in DicData)
        {
            Kabbalah[nIndex++] = kvp.Value;
        }
    }
}
