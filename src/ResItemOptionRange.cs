/*
 * Plain row giving the minimum and maximum value of an option at one grade.
 */
using UnityEngine;
using System;

[Serializable]
public class ResItemOptionRange
{
	public eITEMOPTION Option;
	public int Grade;
	public float ValueMin;
	public float ValueMax;
}
