/*
 * Stores creature rows as an array that SetData rebuilds from a list; GetNum reports how many rows
 * it holds.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class CharacterDataStorage : MonoBehaviour 
{
	public ResCreature[]	data;

	public void SetData( List<ResCreature> inData )
	{
		data = null;
		data = new ResCreature[inData.Count];

		for( int a=0; a<inData.Count; ++a )
		{
			data[a] = inData[a];
		}
	}

	public int GetNum()
	{
		// Needs data to be non-null; otherwise it throws.
		return data.Length;
	}
}
