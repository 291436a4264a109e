/*
 * Unity component that replaces its loading-tip array with a same-order copy of each list passed
 * to SetData.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
#endregion // USING

public class LoadingTipDataStorage : MonoBehaviour
{
	public ResLoadingTip[] data;

	public void SetData(List<ResLoadingTip> inData)
	{
		data = null;
		data = new ResLoadingTip[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			data[i] = inData[i];
		}
	}
}
