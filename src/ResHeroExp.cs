/*
 * Holds an array of accrued experience values for hero levels.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroExp
{
	public int[]				ExpAccrue;
}
