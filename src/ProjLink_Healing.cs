/*
 * Plays a chain-healing beam that hops from point to point along Targets, with a launch effect at
 * the first point and an explosion effect at each later unit, then returns itself to the
 * projectile pool. AddTarget records a unit and a per-target value in HealPer, Play appends the
 * owner and starts the Tick coroutine, and ReturnLink stops Tick, hides the object, clears state
 * and hands it back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Healing : ProjLinkMaker {
	/// <summary>
	/// Holds one value per AddTarget call, in the same order; Tick stops the chain early once a
	/// segment index has no matching entry here.
	/// </summary>
	private List<float>	HealPer	= new List<float> ();

	public override void Init (GameController InGC) {
		base.Init (InGC);
	}
	public override void DataClear () {
		if ( bStart == false ) {
			return;
		}
		HealPer.Clear ();
		for ( int i = 0; i < Targets.Count; ++i ) {
			if(Targets[i].eff != null)
			{
				MeshRenderer render = Targets[i].eff.GetComponentInChildren<MeshRenderer> ();
				if ( render != null ) {
					render.transform.localScale = vOriginScale;
				}
				Targets[i].eff.TurnOffEffect();
			}
		}
		Targets.Clear ();
		bStart = false;
		Owner = null;
		skill = null;
	}
	/// <summary>
	/// DataClear runs after SetActive(false), so the pooled object is already hidden when its
	/// effects are turned off and their scales restored.
	/// </summary>
	protected override void ReturnLink () {
		StopCoroutine ("Tick");
		cachedGameObject.SetActive(false);
		DataClear ();
		Singleton<ProjectilePool>.instance.ReturnLineMaker (this, ProjectilePool.ELinkMakerType.ChainHealing);
	}
	public override bool 	AddTarget (Unit ut, float fArg = 0) {
		for ( int i = 0; i < Targets.Count; ++i ) {
			if ( Targets[i].Target == ut ) {
				return false;
			}
		}
		STarget	st = new STarget ();
		st.Target = ut;
		st.vPoint = ut.GetFeetPosition ();
		// Beams attach at mid-height: the feet position raised by half the unit's height.
		st.vPoint.y += ut.GetHeight () * 0.5f;
		HealPer.Add (fArg);
		Targets.Add (st);
		return true;
	}
	public override void Play (Unit InOwner, Skill InSkill) {
		bStart = true;
		Owner = InOwner;
		skill = InSkill;

		STarget	st = new STarget ();
		st.Target = InOwner;
		st.vPoint = InOwner.GetFeetPosition ();
		st.vPoint.y += InOwner.GetHeight () * 0.5f;
		Targets.Add (st);

		// Tick is started by name so that ReturnLink can stop it with StopCoroutine("Tick").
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
			if ( HealPer.Count <= i ) {
				ReturnLink ();
				yield break;
			}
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
					// Stretches the beam along its local z so its length matches the gap; e.g. a
					// mesh with bounds z of 2 at scale 1 is 2 units long, so a gap of 6 gives
					// scale z 3.
					vScale.z = (Dist / MeshSizeZ) * vScale.z;

					meshr.transform.localScale = vScale;
		
					Vector3	vDir2 = ToTarget.vPoint - FromTarget.vPoint;
					Vector3 Center = FromTarget.vPoint + (vDir2 / 2.0f);
					Center.y =  0.5f*FromTarget.vPoint.y + 0.5f*ToTarget.vPoint.y;
					EffObject.cachedTransform.position = Center;
					EffObject.cachedTransform.rotation = Quaternion.LookRotation (vDir2);
					if ( ToTarget.Target != null ) {
						Effect	ExpObject = Singleton<EffectPool>.instance.GetEffect (res.iEffectExplosion, null, false, false);
						ExpObject.PlayEffect (ToTarget.vPoint);
						yield return new WaitForSeconds (0.05f);
					}
				}
			}
			++i;
			yield return new WaitForSeconds (0.03f);
		}

		yield return new WaitForSeconds (0.3f);
		ReturnLink ();
	}
}
