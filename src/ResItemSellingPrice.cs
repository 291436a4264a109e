using UnityEngine;
using System;
using Utility;

/// <summary>
/// Selling price row, looked up by hero grade and item bonus grade.
/// </summary>
[Serializable]
public class ResItemSellingPrice
{
	public int iGrade;			// Hero Grade
	public int iBonusGrade;		// Item Bonus Grade
	public int iSealPrice;		// 봉인 장비
	public int iSellingPrice;	// 모든 장비

}
