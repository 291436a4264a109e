/*
 * Holds an array of effect entries, each pairing an integer index with a Unity object reference.
 */
using UnityEngine;

public class EffectDataStorage : MonoBehaviour 
{
	public ResEffect[]	data;
}
