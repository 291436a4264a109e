/*
 * Unity component that holds the map, loading-image and event-map tables as arrays. Each setter
 * replaces its array with a same-order copy of the given list and shares the row objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapDataStorage : MonoBehaviour 
{
	public ResMap[] data;						// Full list of all ResMap
	public ResLoadingImg[] LoadingImgData;
	public ResEventMap[] eventMapData;
	/// <summary>
	/// These are public serialized fields, so the defaults of 3 and 6 can be overridden per
	/// component in the Inspector.
	/// </summary>
	public int iGoldStage = 3;
	public int iExpStage = 6;

	public void SetData(List<ResMap> inData)
	{
		data = null;
		data = new ResMap[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			data[i] = inData[i];
		}
	}
	
	public void SetLoadingImgData(List<ResLoadingImg> inData)
	{
		LoadingImgData = null;
		LoadingImgData = new ResLoadingImg[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			LoadingImgData[i] = inData[i];
		}
	}
	
	public void SetEventMapData(List<ResEventMap> inData)
	{
		eventMapData = null;
		eventMapData = new ResEventMap[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			eventMapData[i] = inData[i];
		}
	}
}
