/*
 * Keeps protection beams running from the owner to each added unit for as long as the link lasts,
 * with a protection effect on every unit and a cast effect on the owner. Play starts Tick, which
 * spawns the effects once and then, every 0.03 seconds, re-aims one beam in turn to follow the
 * moving units. The link ends when Tick sees no targets, a dead owner or a cleared flag, or when
 * ForceDeactiveLink is called; EndLink turns off the protection effects and ReturnLink clears the
 * rest and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Protection : ProjLinkMaker {
	
	public int	iEffectIndex_Cast = 1079;
	public int	iEffectIndex_Line = 1082;
	public int	iEffectIndex_Protection = 1081;
	public int	iEffectIndex_Mark = 0;
	
	/// <summary>
	/// Protection effects on the targets and the owner, which EndLink turns off; the beam effects
	/// live on each STarget and are turned off by DataClear.
	/// </summary>
	private List<Effect>	effList = new List<Effect> ();

	public override void Init (GameController InGC) {
		base.Init (InGC);
	}

	protected override void ReturnLink () {
		StopCoroutine ("Tick");
		cachedGameObject.SetActive(false);
		DataClear ();
		Singleton<ProjectilePool>.instance.ReturnLineMaker (this, ProjectilePool.ELinkMakerType.ProtectLink);
		// The effect indices are public and may be changed for a single use, so they are put back
		// to their defaults after each return.
		iEffectIndex_Cast = 1079;
		iEffectIndex_Line = 1082;
		iEffectIndex_Protection = 1081;
		iEffectIndex_Mark = 0;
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
		st.vPoint.y += ut.GetHeight () * 0.5f;
		Targets.Add (st);
		return true;
	}

	public override void Play (Unit InOwner, Skill InSkill) {
		bStart = true;
		Owner = InOwner;
		skill = InSkill;

		StartCoroutine ("Tick");
	}

	public override void ForceDeactiveLink () {
		StopCoroutine ("Tick");
		EndLink ();
	}

	protected void EndLink () {
		// DataClear inside ReturnLink clears bStart, so a second EndLink call does nothing.
		if ( bStart == false ) {
			return;
		}

		for ( int i = 0; i < effList.Count; ++i ) {
			effList[i].TurnOffEffect();
		}
		effList.Clear ();
		ReturnLink ();
	}

	protected virtual IEnumerator		Tick () {
		if ( Targets.Count < 1 ) {
			EndLink ();
			yield break;
		}
		if ( iEffectIndex_Cast > 0 ) {
			Effect	CastEffObject = Singleton<EffectPool>.instance.GetEffect (iEffectIndex_Cast, Owner.thisGameObject, true, false);
			CastEffObject.PlayEffect (Owner.transform.position);
		}
		for ( int i = 0; i < Targets.Count; ++i ) {
			if ( iEffectIndex_Line > 0 ) {
				Effect	EffObject = Singleton<EffectPool>.instance.GetEffect (iEffectIndex_Line, Targets[i].Target.thisGameObject, false, false, false);
				EffObject.gameObject.SetActive (true);
				Targets[i].eff = EffObject;
				MeshRenderer meshr = EffObject.GetComponentInChildren<MeshRenderer> ();
				if ( meshr != null ) {
					// Every beam overwrites this shared value, so all later scaling uses the scale
					// of the last target's beam mesh.
					vOriginScale = meshr.transform.localScale;
				}
			}
			if ( iEffectIndex_Protection > 0 ) {
				Effect	EffObject = Singleton<EffectPool>.instance.GetEffect (iEffectIndex_Protection, Targets[i].Target.thisGameObject, true, false);
				EffObject.PlayEffect (Targets[i].Target.tr.position);
				effList.Add(EffObject);
			}
			if ( iEffectIndex_Mark > 0 ) {
				Effect	MarkEffObject = Singleton<EffectPool>.instance.GetEffect (iEffectIndex_Mark, Targets[i].Target.thisGameObject, true, false);
				MarkEffObject.PlayEffect (Owner.tr.position);
			}
		}
		if ( iEffectIndex_Protection > 0 ) {
			Effect	EffObjectOwner = Singleton<EffectPool>.instance.GetEffect (iEffectIndex_Protection, Owner.thisGameObject, true, false);
			EffObjectOwner.PlayEffect (Owner.tr.position);
			effList.Add(EffObjectOwner);
		}
		
		int	idx = 0;
		while ( true ) {
			if ( bStart == false || Targets.Count < 1 || Owner.isDied ) {
				EndLink ();
				yield break;
			}
			// Round-robin: one beam is updated per step, wrapping back to the first target.
			if ( idx >= Targets.Count ) {
				idx = 0;
			}
			Effect	eff = Targets[idx].eff;
			Unit	to = Targets[idx].Target;
			if ( to.isDied == false ) {
				MeshFilter mf = eff != null ? eff.GetComponentInChildren<MeshFilter> () : null;
				if ( mf != null && mf.mesh != null ) {
					Bounds	bounds = mf.mesh.bounds;
					MeshRenderer meshr = eff.GetComponentInChildren<MeshRenderer> ();
					if ( meshr != null ) {
						float	MeshSizeZ = bounds.size.z * vOriginScale.z;
						float	Dist = Vector3.Distance (Owner.tr.position, to.tr.position);
						vScale = vOriginScale;
						vScale.z = (Dist / MeshSizeZ) * vScale.z;
						meshr.transform.localScale = vScale;
			
						Vector3	vFromPos = Owner.tr.position;
						vFromPos.y += Owner.GetHeight () / 2;
						Vector3	vToPos = to.tr.position;
						vToPos.y += to.GetHeight () / 2;
						Vector3	vDir = vToPos - vFromPos;
						Vector3 Center = vFromPos + (vDir / 2.0f);
                        Center.y = 0.5f * vFromPos.y + 0.5f * vToPos.y;
						eff.cachedTransform.position = Center;
						eff.cachedTransform.rotation = Quaternion.LookRotation (vDir);
					}
				}
			} else {
				if ( eff != null ) {
					eff.TurnOffEffect();
				}
				// A dead unit's beam is turned off and the unit is dropped; once none remain, the
				// check at the top of the loop ends the link.
				Targets.RemoveAt (idx);
			}
			idx++;
			yield return new WaitForSeconds (0.03f);
		}
	}
}
