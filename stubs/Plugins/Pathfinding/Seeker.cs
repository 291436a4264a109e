// Stand-in for the A* Pathfinding plug-in's Seeker: takes one path request at a time and delivers
// it, calculated, on the next frame (to pathCallback, the path's callback and the request's callback).
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
	public OnPathDelegate pathCallback;
	Path pending;
	OnPathDelegate pendingCallback;

	/// <summary>A request still waiting is dropped for the new one.</summary>
	public Path StartPath(Path p, OnPathDelegate callback = null)
	{
		if (pending != null && pending != p) pending.Release();
		pending = p;
		pendingCallback = callback;
		return p;
	}

	public bool IsDone() => pending == null;

	void Update()
	{
		if (pending == null) return;
		Path p = pending;
		OnPathDelegate cb = pendingCallback;
		pending = null;
		pendingCallback = null;
		p.Calculate();
		pathCallback?.Invoke(p);
		p.callback?.Invoke(p);
		cb?.Invoke(p);
		p.Release();
	}
}
