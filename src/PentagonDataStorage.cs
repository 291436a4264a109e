/*
 * Inspector-set minimum and maximum bounds for five combat stats, with no logic.
 */
using UnityEngine;

public class PentagonDataStorage : MonoBehaviour
{
	public float MinAtk, MaxAtk;
	public float MinDef, MaxDef;
	public float MinHP, MaxHP;
	public float MinAtkSpd, MaxAtkSpd;
	public float MinAtkRange, MaxAtkRange;
}
