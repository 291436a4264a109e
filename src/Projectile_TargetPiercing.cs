using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shot that flies straight in a direction for a while and hits each registered enemy once
/// as it passes within its radius.
/// </summary>
public class Projectile_TargetPiercing : Projectile
{
	protected readonly List<Unit> Enemies = new List<Unit>();
	protected readonly List<Unit> HitUnits = new List<Unit>();
	protected Vector3 vDir;
	protected float fEndTime;

	public void AddTargetEnemy(Unit ut)
	{
		if (ut != null && !Enemies.Contains(ut)) Enemies.Add(ut);
	}

	/// <summary>Sets the flight direction (flattened) and how many seconds the shot flies.</summary>
	public void SetTargetDir(Vector3 dir, float fLifeTime = 3f)
	{
		dir.y = 0f;
		vDir = dir.sqrMagnitude > 0f ? dir.normalized : Vector3.forward;
		fEndTime = Time.time + fLifeTime;
	}

	protected override void Begin(float fValue)
	{
		Enemies.Clear();
		HitUnits.Clear();
		vDir = Owner != null ? Owner.transform.forward : Vector3.forward;
		fEndTime = Time.time + 3f;
		base.Begin(fValue);
	}

	protected float HitRadius { get { return fRadius > 0f ? fRadius : (res != null && res.fImpactRadius > 0f ? res.fImpactRadius : 1f); } }

	/// <summary>Hits every registered living enemy near the shot that it has not hit yet.</summary>
	protected void HitPassing()
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Unit ut = Enemies[i];
			if (ut == null || ut.isDied || HitUnits.Contains(ut)) continue;
			Vector3 p = ut.GetFeetPosition();
			p.y = vPos.y;
			if ((p - vPos).magnitude > HitRadius + ut.GetRadius()) continue;
			HitUnits.Add(ut);
			if (Owner == null || GC == null) continue;
			if (damageType == EDamageType.Callback) { if (callback != null) callback(Owner, ut); }
			else GC.Attack(Owner, ut, skill, fFrequency);
		}
	}

	protected override void Update()
	{
		if (!bPlaying || bPause) return;
		MoveTo(vPos + vDir * fSpeed * Time.deltaTime);
		HitPassing();
		if (Time.time >= fEndTime) Finish();
	}
}
