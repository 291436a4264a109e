/*
 * Loading-tip row whose Description is looked up through Localization from DescriptionKey on each
 * read.
 */
#region USING
using UnityEngine;
using System;
using Utility;
#endregion // USING

[Serializable]
public class ResLoadingTip
{
	public int TipID;
	public int Frequence;
	public string DescriptionKey;

	public string Description 
	{ 
		get { return Localization.Get(DescriptionKey); } 
	}
}
