/*
 * Unity component whose setter replaces SetData with an array copy of the given set-option rows,
 * keeping list order.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
#endregion // USING

public class ItemSetDataStorage : MonoBehaviour 
{
	public ResSetOption[] SetData;
	
	public void SetItemSetData(List<ResSetOption> inData)
	{
		SetData = null;
		SetData = new ResSetOption[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			SetData[i] = inData[i];
		}
	}
}
