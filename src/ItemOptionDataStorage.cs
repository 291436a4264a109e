/*
 * Unity component that stores item option ranges and main options as arrays copied from loaded
 * lists. Each setter fully replaces its array.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
#endregion // USING

public class ItemOptionDataStorage : MonoBehaviour 
{
	public ResItemOptionRange[] OptionRange;
	public ResItemMainOption[] MainOption;

	public void SetItemOptionRange(List<ResItemOptionRange> inData)
	{
		int Length = inData.Count;
		OptionRange = null;
		OptionRange = new ResItemOptionRange[Length];
		// Loops to the new array's length, which equals inData.Count, so every list row is copied.
		for(int i = 0; i < OptionRange.Length; i++)
		{
			OptionRange[i] = inData[i];
		}
	}

	public void SetItemMainOption(List<ResItemMainOption> inData)
	{
		MainOption = null;
		MainOption = new ResItemMainOption[inData.Count];
		for(int i = 0; i < MainOption.Length; i++)
		{
			MainOption[i] = inData[i];
		}
	}
}
