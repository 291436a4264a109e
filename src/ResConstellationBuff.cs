using System;

/// <summary>
/// A constellation party bonus: how many heroes of one constellation it needs and up to four item
/// options it grants.
/// </summary>
[Serializable]
public class ResConstellationBuff
{
    public int HeroCount;
    public eITEMOPTION[] OptionTypes = new eITEMOPTION[4];
    public float[] OptionValues = new float[4];

    public eITEMOPTION GetItemOptionType(int index) { return index < OptionTypes.Length ? OptionTypes[index] : eITEMOPTION.NONE; }
    public float GetItemOptionValue(int index) { return index < OptionValues.Length ? OptionValues[index] : 0f; }
}
