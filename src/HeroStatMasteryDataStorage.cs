/*
 * Unity component that holds stat-mastery and lottery-chance rows as public arrays of
 * [Serializable] types. Each setter replaces its whole array with a copy of the given list.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
using Utility;
#endregion // USING

public class HeroStatMasteryDataStorage : MonoBehaviour 
{
	public ResStatMastery[] statMasteries;
	public ResStatMasteryLotteryChance[] statMasteryLotteryChances;

	public void SetDataStatMastery(List<ResStatMastery> list)
	{
		// The new array holds the same row objects as the list, in list order. An empty list gives
		// a zero-length array.
		statMasteries = new ResStatMastery[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			ResStatMastery data = list[i];
			ResCreature.eClass temp = data.HeroClass;
			statMasteries[i] = data;
		}
	}
	
	public void SetDataStatMasteryLotteryChance(List<ResStatMasteryLotteryChance> list)
	{
		statMasteryLotteryChances = new ResStatMasteryLotteryChance[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			ResStatMasteryLotteryChance data = list[i];
			statMasteryLotteryChances[i] = data;
		}
	}
}
