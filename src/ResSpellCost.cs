using System;

/// <summary>
/// Gold to grant (put on an item) and to sell a spell of a grade.
/// </summary>
[Serializable]
public class ResSpellCost
{
    public ResSpellOption.eSpellGrade Grade;
    public int GrantGold;
    public int SellGold;
}
