/*
 * Unity component that keeps selling-price and item-place rows as arrays. Each setter swaps in a
 * new array copied from the given list.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
#endregion // USING

public class ItemPriceDataStorage : MonoBehaviour 
{
	public ResItemSellingPrice[] data;
	public ResItemPlaceInfo[] PlaceData;

    public void SetSellingPriceData(List<ResItemSellingPrice> inData)
	{
		data = null;
		data = new ResItemSellingPrice[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			data[i] = inData[i];
		}
	}

	public void SetPlaceData(List<ResItemPlaceInfo> inData)
	{
		PlaceData = null;
		PlaceData = new ResItemPlaceInfo[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			PlaceData[i] = inData[i];
		}
	}

	public int GetSellingPriceNum()
	{
		// Counts selling-price rows only, not PlaceData.
		return data.Length;
	}
}
