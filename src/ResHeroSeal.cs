/*
 * Holds seal requirements per hero birth grade. The constructor gives needPoint two entries, so
 * indexes 0 and 1 exist before data is assigned.
 */
using System;

[Serializable]
public class ResHeroSeal
{
    public int heroBirthGrade;
    public int[] needPoint;

    public ResHeroSeal()
    {
        needPoint = new int[2];
    }
}
