/*
 * Unencrypted main-option row with an index, two prices and an array of encrypted stat options.
 */
#region USING
using UnityEngine;
using System;
#endregion // USING

[Serializable]
public class ResItemMainOption
{
	// Non Encrypted variables
	public int Index;
	public int iPrice;
	public int iSpecialPrice;

	public ResItemOptionInfo[] Stats;
}
