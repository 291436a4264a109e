/*
 * Holds help entries; SetHelpData replaces the array with one the size of the list and copies each
 * entry reference across in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpDataStorage : MonoBehaviour {

	public ResHelpData[]	    HelpData;

	public void SetHelpData( List<ResHelpData> InData )
	{
		HelpData = null;
		HelpData = new ResHelpData[InData.Count];

		for( int a=0; a<InData.Count; ++a )
		{
            HelpData[a] = InData[a];
		}
	}
}
