using System;

/// <summary>
/// One month's hero line-up of a special summon book.
/// </summary>
[Serializable]
public class ResSpecialSpell
{
    public int[] Heros;
}
