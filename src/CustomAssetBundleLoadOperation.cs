/*
 * Load operations that a coroutine can yield on. MoveNext returns true until IsDone does, and
 * Current is always null. The two simulation classes report done at once, and the asset one
 * returns its given object cast to T, or null.
 */
using UnityEngine;
using System.Collections;

public abstract class CustomAssetBundleLoadOperation : IEnumerator
{
	public abstract bool Update ();
	public abstract bool IsDone ();
	
	#region IEnumerator implementation
	public object Current { get { return null; } }
	/// <summary>
	/// Unity resumes the waiting coroutine once this returns false.
	/// </summary>
	public bool MoveNext () { return !IsDone(); }
	public void Reset () { }
	#endregion
}

public class CustomAssetBundleLoadLevelSimulationOperation : CustomAssetBundleLoadOperation
{
	public CustomAssetBundleLoadLevelSimulationOperation ()
	{
	}
	public override bool Update ()
	{
		return false;
	}

	public override bool IsDone ()
	{
		return true;
	}
}

public abstract class CustomAssetBundleLoadAssetOperation : CustomAssetBundleLoadOperation
{
	public abstract T GetAsset<T>() where T : UnityEngine.Object;
}

public class CustomAssetBundleLoadAssetOperationSimulation : CustomAssetBundleLoadAssetOperation
{
	private UnityEngine.Object	m_SimulatedObject;
	
	public CustomAssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
	{
		m_SimulatedObject = simulatedObject;
	}
	
	public override T GetAsset<T>()
	{
		return m_SimulatedObject as T;
	}
	
	public override bool Update ()
	{
		return false;
	}
	
	public override bool IsDone ()
	{
		return true;
	}
}
