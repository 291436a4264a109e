/*
 * Shared callback signatures for plain values, objects and the Kakao result, plus a struct that
 * pairs a GameObject with its Transform.
 */
using UnityEngine;

public delegate void IntDelegate(int value);
public delegate void LongDelegate(long value);
public delegate void StringDelegate(string value);
public delegate void OnVoidDelegate();
public delegate void GameObjectDelegate(GameObject go);
public delegate void _KakaoDelegate(bool bResult, string str);

/// <summary>A GameObject with its Transform looked up once.</summary>
public struct CachedObject
{
	public GameObject go;
	public Transform tr;

	public CachedObject(GameObject obj)
	{
		go = obj;
		// A null object leaves tr null instead of throwing.
		tr = obj != null ? obj.transform : null;
	}
}
