/*
 * Pairs a starting grade with its random evolution price.
 */
using UnityEngine;
[System.Serializable]
public class ResRandomEvolutionPrice
{
    public int                  beforeGrade;
    public int                  evolutionPrice;
}
