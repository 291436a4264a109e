/*
 * Base for pooled effects that draw link beams between units: subclasses fill Targets through
 * AddTarget, start with Play, and hand the object back through ReturnLink. Init must run first,
 * since it caches the transform, game object and controller that the rest use; DataClear undoes
 * the per-use state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjLinkMaker : MonoBehaviour {
	protected class STarget {
		public Effect		 eff;
		public Vector3		vPoint;
		public Unit			Target;
	}
	
	public Transform	cachedTransform;
	public GameObject	cachedGameObject;

	protected GameController	GC;
	protected Unit				Owner;
	protected Skill				skill;
	
	protected Vector3	vScale;
	protected Vector3   vOriginScale;
	/// <summary>
	/// Set by a subclass's Play; while it is false, DataClear returns at once, so clearing twice is
	/// harmless.
	/// </summary>
	protected bool		bStart	= false;

	protected List<STarget>	Targets	= new List<STarget> ();

	public virtual void		Init (GameController InGC) {
		cachedTransform = transform;
		cachedGameObject = gameObject;
		GC = InGC;
	}
	public virtual void		DataClear () {
		if ( bStart == false ) {
			return;
		}
		bStart = false;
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
		Owner = null;
		skill = null;
	}
	protected virtual void ReturnLink () {
		DataClear ();
		cachedGameObject.SetActive(false);
	}
	public virtual bool 	AddTarget (Unit ut, float fArg = 0) {
		return false;
	}
	public virtual void		Play (Unit InOwner, Skill InSkill) {
	}
	public virtual void		ForceDeactiveLink () {
	}
}
