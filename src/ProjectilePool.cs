/*
 * Keeps reusable projectile objects per ResProjectile index under one root object, making a new
 * one whenever none is free, and also creates rain makers and stores returned link makers per
 * type. A projectile counts as free once it is neither playing nor active, which Projectile.Finish
 * brings about. PauseProjectile and ResumeProjectile walk every pooled projectile, so only
 * projectiles made here are reached by them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools projectiles by ResProjectile index (the row's ProjType picks the class), the rain
/// makers and the link makers that come back from their skills.
/// </summary>
public class ProjectilePool : Singleton<ProjectilePool>
{
	/// <summary>
	/// Keys of the per-type stacks that ReturnLineMaker fills.
	/// </summary>
	public enum ELinkMakerType { ChainHealing, Lightning, ProtectLink }

	readonly Dictionary<int, List<Projectile>> pool = new Dictionary<int, List<Projectile>>();
	readonly List<ProjRainMaker> rainMakers = new List<ProjRainMaker>();
	readonly Dictionary<ELinkMakerType, Stack<ProjLinkMaker>> linkMakers = new Dictionary<ELinkMakerType, Stack<ProjLinkMaker>>();
	Transform root;

	Transform Root
	{
		get
		{
			// Made on first use and made again if the old root has been destroyed, since a
			// destroyed object compares equal to null.
			if (root == null) root = new GameObject(typeof(ProjectilePool).Name + "Root").transform;
			return root;
		}
	}

	Projectile Make(int index)
	{
		ResProjectile res = Singleton<ResourceManager>.instance.GetResProj(index);
		GameObject go = new GameObject("Projectile_" + index);
		go.transform.parent = Root;
		Projectile p;
		// The table row's ProjType picks the component; a missing row gives a plain Projectile
		// with a null res.
		if (res != null && res.ProjType == ResProjectile.eProjType.TargetPiercing) p = go.AddComponent<Projectile_TargetPiercing>();
		else if (res != null && res.ProjType == ResProjectile.eProjType.BoomerangPiercing) p = go.AddComponent<Projectile_BoomerangPiercing>();
		else p = go.AddComponent<Projectile>();
		p.res = res;
		go.SetActive(false);
		List<Projectile> list;
		// Every new object joins its index's list at once, so callers of Make need not register
		// it.
		if (!pool.TryGetValue(index, out list)) pool[index] = list = new List<Projectile>();
		list.Add(p);
		return p;
	}

	public void ForcePrecacheProj(int index, int count = 1)
	{
		if (index <= 0) return;
		List<Projectile> list;
		// Tops the pool up to count: with 2 already made and count 5, three more are made; an
		// index of 0 or less is ignored.
		for (int i = pool.TryGetValue(index, out list) ? list.Count : 0; i < count; ++i) Make(index);
	}

	/// <summary>A free projectile of the index, made when all are flying.</summary>
	public Projectile GetProjectile(int index)
	{
		List<Projectile> list;
		if (pool.TryGetValue(index, out list))
		{
			// Drops entries whose objects were destroyed before looking for a free one.
			list.RemoveAll(x => x == null);
			Projectile p = list.Find(x => !x.isPlaying && !x.gameObject.activeSelf);
			if (p != null) return p;
		}
		return Make(index);
	}

	public ProjRainMaker GetRainMaker()
	{
		rainMakers.RemoveAll(x => x == null);
		// A new rain maker each call; the list only records the live ones.
		ProjRainMaker maker = new GameObject(typeof(ProjRainMaker).Name).AddComponent<ProjRainMaker>();
		maker.transform.parent = Root;
		rainMakers.Add(maker);
		return maker;
	}

	public void ReturnLineMaker(ProjLinkMaker maker, ELinkMakerType type)
	{
		Stack<ProjLinkMaker> s;
		if (!linkMakers.TryGetValue(type, out s)) linkMakers[type] = s = new Stack<ProjLinkMaker>();
		// A maker already on the stack is not pushed a second time.
		if (!s.Contains(maker)) s.Push(maker);
	}

	/// <summary>Stops every flying projectile except the caller's (an ultimate plays meanwhile).</summary>
	public void PauseProjectile(Unit caller)
	{
		foreach (List<Projectile> list in pool.Values)
			foreach (Projectile p in list)
				if (p != null && p.isPlaying && p.owner != caller) p.Pause();
	}

	public void ResumeProjectile()
	{
		foreach (List<Projectile> list in pool.Values)
			foreach (Projectile p in list)
				if (p != null && p.isPlaying) p.Resume();
	}
}
