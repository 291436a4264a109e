/*
 * Plays a lightning chain from the owner through each added unit, with jittered in-between points
 * that make the bolt zigzag, then returns itself to the projectile pool. Play puts the owner at
 * the head of Targets, CalcDestPoint rebuilds the list with the extra points and drops dead units,
 * and Tick lays one stretched beam per pair of neighbouring points, pausing briefly between
 * segments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Lightning : ProjLinkMaker {
	
	private readonly int NoiseCount = 1;
	
	public override void Init (GameController InGC) {
		base.Init (InGC);
	}
	
	protected override void ReturnLink () {
		StopCoroutine ("Tick");
		Targets.Clear ();
		cachedGameObject.SetActive(false);
		Singleton<ProjectilePool>.instance.ReturnLineMaker (this, ProjectilePool.ELinkMakerType.Lightning);
	}

	public override bool AddTarget (Unit ut, float fArg = 0) {
		for ( int i = 0; i < Targets.Count; ++i ) {
			if ( Targets[i].Target == ut ) {
				return false;
			}
		}
		STarget	st = new STarget ();
		st.Target = ut;
		st.vPoint = ut.GetFeetPosition ();
		st.vPoint.y += ut.GetHeight () * 0.5f;
		Targets.Add (st);
		return true;
	}
	
	/// <summary>
	/// Rebuilds Targets from a copy: each living point but the last is followed by NoiseCount
	/// jitter points, and the last point is always kept. With the owner and two living targets the
	/// result is owner, jitter, target, jitter, target, giving Tick four segments.
	/// </summary>
	void	CalcDestPoint () {
		List<STarget>	RealList = new List<STarget> (Targets);
		Targets.Clear ();
		for ( int i = 0; i < RealList.Count - 1; ++i ) {
			if ( RealList[i].Target.isDied )
				continue;
			Targets.Add (RealList[i]);
			Vector3 vSplit =  RealList[i + 1].vPoint - RealList[i].vPoint;
			for ( int ii = 0; ii < NoiseCount; ++ii ) {
				// With NoiseCount at 1, ii is only 0, so the jitter point starts from the
				// segment's own start point.
				Vector3	vDest = RealList[i].vPoint + ((vSplit / 3) * ii);
				// Each coordinate is moved to a random value within 10 units either way.
				vDest.x = Random.Range (vDest.x + 10, vDest.x - 10);
				vDest.y = Random.Range (vDest.y + 10, vDest.y - 10);
				vDest.z = Random.Range (vDest.z + 10, vDest.z - 10);
				STarget	st = new STarget ();
				st.Target = null;
				st.vPoint = vDest;
				Targets.Add (st);
			}
		}
		Targets.Add (RealList[RealList.Count - 1]);
		RealList.Clear ();
	}
	
	public override void Play (Unit InOwner, Skill InSkill) {
		bStart = true;
		Owner = InOwner;
		skill = InSkill;

		STarget	st = new STarget ();
		st.Target = InOwner;
		st.vPoint = InOwner.GetFeetPosition ();
		st.vPoint.y += InOwner.GetHeight () * 0.5f;
		// Inserting at 0 makes the owner the origin of the chain, whatever order the targets were
		// added in.
		Targets.Insert (0, st);

		CalcDestPoint ();
		
		StartCoroutine ("Tick");
	}
	private IEnumerator 		Tick () {
		int i=0;
		
		ResProjectile	res = null;
		if ( skill != null ) {
			res = Singleton<ResourceManager>.instance.GetResProj (skill.Res_Skill.BulletResID);
		}
		if ( Targets.Count < 1 || res == null ) {
			ReturnLink ();
			yield break;
		}
		if ( res.iEffectLaunch > 0 ) {
			Effect LaunchEff = Singleton<EffectPool>.instance.GetEffect (res.iEffectLaunch, Owner.thisGameObject, false, false);
			LaunchEff.PlayEffect (Targets[0].vPoint);
		}
		while ( i < Targets.Count - 1 ) {
			STarget	ToTarget = Targets[i + 1];
			STarget FromTarget = Targets[i];
			
			Effect	EffObject = Singleton<EffectPool>.instance.GetEffect (res.iEffectBody, null, false, false);
			EffObject.cachedGameObject.SetActive (true);
			
			FromTarget.eff = EffObject;
	
			MeshFilter mf = EffObject.GetComponentInChildren<MeshFilter> ();
			if ( mf != null && mf.mesh != null ) {
				Bounds	bounds = mf.mesh.bounds;
				MeshRenderer meshr = EffObject.GetComponentInChildren<MeshRenderer> ();
				if ( meshr != null ) {
					float	MeshSizeZ = bounds.size.z * meshr.transform.localScale.z;
					float	Dist = Vector3.Distance (FromTarget.vPoint, ToTarget.vPoint);
					vOriginScale = meshr.transform.localScale;
					vScale = meshr.transform.localScale;
					// Same stretch as the healing link: the new scale z is the gap divided by the
					// mesh's current length along z, times the old scale z.
					vScale.z = (Dist / MeshSizeZ) * vScale.z;

					meshr.transform.localScale = vScale;
					
					Vector3	vDir2 = ToTarget.vPoint - FromTarget.vPoint;
					Vector3 Center = FromTarget.vPoint + (vDir2 / 2.0f);
					Center.y =  0.5f*FromTarget.vPoint.y + 0.5f*ToTarget.vPoint.y;
					EffObject.cachedTransform.position = Center;
					EffObject.cachedTransform.rotation = Quaternion.LookRotation (vDir2);
					// Jitter points have a null Target, so the explosion and its extra wait happen
					// only where the beam reaches a real unit.
					if ( ToTarget.Target != null ) {
						
						Effect	expEffObject = Singleton<EffectPool>.instance.GetEffect (res.iEffectExplosion, null, false, false);
						expEffObject.PlayEffect (ToTarget.vPoint);
						yield return new WaitForSeconds (0.03f);
					}
				}
			}
			++i;
			yield return new WaitForSeconds (0.02f);
		}
		// Unlike the healing link, this return does not call DataClear; Targets are cleared, but
		// the stretched scales are left as they are.
		ReturnLink ();
	}
}
