/*
 * Pairs an integer index with a Unity object reference for one effect.
 */
using UnityEngine;

[System.Serializable]
public class ResEffect
{
    public int Index;
    public Object EffectObject;
}
