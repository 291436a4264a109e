/*
 * Drives one pooled shot from Play (or SetRainFall) through a launch effect and a body effect,
 * moves it each Update toward its destination, and on arrival calls Hit, which plays the explosion
 * and deals damage before Finish hides the object. A hidden, non-playing object is what
 * ProjectilePool treats as free, so Finish is what hands the shot back. Subclasses override
 * GetSpeed, Begin, Update, Hit and Finish; Pause and Resume only gate Update and the body effect.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shot of a ResProjectile: flies from its start to its target (or a fixed point) and, on
/// arrival, deals its damage (one target, a radius, or the skill's callback), then returns to
/// ProjectilePool.
/// </summary>
public class Projectile : MonoBehaviour
{
	/// <summary>
	/// NormalDamage hits Target alone, RadiusDamage hits everything in fRadius around the arrival
	/// point, and Callback hands Owner and Target to the skill instead of dealing damage here.
	/// </summary>
	public enum EDamageType { NormalDamage, RadiusDamage, Callback }
	public delegate void Callback(Unit Owner, Unit Target);

	/// <summary>
	/// Set once by ProjectilePool when the object is made; it can be null when the table has no row
	/// for the index, and every use below checks for that.
	/// </summary>
	public ResProjectile res;
	protected Unit Owner;
	protected Unit Target;
	protected Skill skill;
	protected EDamageType damageType;
	protected float fRadius;
	/// <summary>
	/// Passed on to GameController.Attack with each hit.
	/// </summary>
	protected float fFrequency = 1f;
	protected Callback callback;
	protected float fSpeed;
	protected Vector3 vPos;
	protected Vector3 vDest;
	protected bool bFixedDest;
	protected bool bPause;
	protected bool bPlaying;
	protected Effect Body;
	/// <summary>
	/// Applied to the body in Begin and put back to 1 in Finish, so a scale set before Play lasts
	/// for that one shot only.
	/// </summary>
	float fBodyScale = 1f;

	public Unit owner { get { return Owner; } }
	/// <summary>
	/// Used when neither the Play value nor the table row gives a positive speed.
	/// </summary>
	protected static float DefaultSpeed = 15f;
	protected GameController GC { get { return GameController.gc; } }

	public void Play(Unit InOwner, Unit InTarget, Vector3 vStart, Skill sk, EDamageType type = EDamageType.NormalDamage, float InRadius = 0f, float fAngle = 0f, float InFrequency = 1f, Callback InCallback = null, float fValue = 0f)
	{
		Owner = InOwner; Target = InTarget; skill = sk; damageType = type; fRadius = InRadius;
		fFrequency = InFrequency; callback = InCallback; bFixedDest = false; bPause = false;
		vPos = vStart;
		// With no target the destination is the start itself, so the first Update arrives at once
		// and Hit deals only radius damage, and only when fRadius is above zero.
		vDest = InTarget != null ? InTarget.GetCenterPosition() : vStart;
		fSpeed = GetSpeed(fValue);
		Begin(fValue);
	}

	/// <summary>A falling shot that only shows (ProjRainMaker): no owner and no damage.</summary>
	public void SetRainFall(Vector3 vFrom, Vector3 vTo, float InSpeed)
	{
		Owner = null; Target = null; skill = null; callback = null; bFixedDest = true; bPause = false;
		vPos = vFrom; vDest = vTo; fSpeed = InSpeed > 0f ? InSpeed : DefaultSpeed;
		Begin(0f);
	}

	/// <summary>With true the shot flies to where the target stands now instead of following it.</summary>
	public void SetDestination(bool bFixed)
	{
		bFixedDest = bFixed;
		if (bFixed && Target != null) vDest = Target.GetCenterPosition();
	}

	public void SetBodyScale(float f)
	{
		fBodyScale = f;
		if (Body != null) Body.cachedTransform.localScale = Vector3.one * f;
	}

	public void Pause() { bPause = true; if (Body != null) Body.Pause(); }
	public void Resume() { bPause = false; if (Body != null) Body.Resume(); }
	public bool isPlaying { get { return bPlaying; } }

	protected virtual float GetSpeed(float fValue)
	{
		// A positive fValue from the caller wins; otherwise the row's speed if positive, else 15
		// units per second.
		if (fValue > 0f) return fValue;
		return res != null && res.fSpeed > 0f ? res.fSpeed : DefaultSpeed;
	}

	protected virtual void Begin(float fValue)
	{
		bPlaying = true;
		gameObject.SetActive(true);
		transform.position = vPos;
		if (res != null && res.iEffectLaunch > 0)
		{
			Effect launch = Singleton<EffectPool>.instance.GetEffect(res.iEffectLaunch);
			if (launch != null) launch.PlayEffect(vPos);
		}
		// The body effect is asked for only when the row names one; Finish turns it off and drops
		// the reference.
		Body = res != null && res.iEffectBody > 0 ? Singleton<EffectPool>.instance.GetEffect(res.iEffectBody, null, false, false, false) : null;
		if (Body != null) { Body.PlayEffect(vPos); Body.cachedTransform.localScale = Vector3.one * fBodyScale; }
	}

	/// <summary>Moves toward p by the frame's distance; true on arrival.</summary>
	protected bool MoveTo(Vector3 p)
	{
		// Steps at most fSpeed * deltaTime, e.g. 15 * 0.02 = 0.3 units in a frame, and never
		// overshoots p.
		vPos = Vector3.MoveTowards(vPos, p, fSpeed * Time.deltaTime);
		transform.position = vPos;
		if (Body != null) Body.cachedTransform.localPosition = vPos;
		// Arrival means within 0.01 units (squared distance under 0.0001).
		return (vPos - p).sqrMagnitude < 0.0001f;
	}

	protected virtual void Update()
	{
		if (!bPlaying || bPause) return;
		// Keeps chasing a living target unless fixed; once the target dies the last recorded
		// centre stays the destination.
		if (!bFixedDest && Target != null && !Target.isDied) vDest = Target.GetCenterPosition();
		if (MoveTo(vDest)) Hit();
	}

	protected virtual void Hit()
	{
		if (res != null && res.iEffectExplosion > 0)
		{
			Effect ex = Singleton<EffectPool>.instance.GetEffect(res.iEffectExplosion);
			if (ex != null) ex.PlayEffect(vPos);
		}
		// Rain falls have no owner, so they only play the explosion; the Callback case also needs
		// a target.
		if (Owner != null && GC != null)
		{
			if (damageType == EDamageType.Callback) { if (callback != null && Target != null) callback(Owner, Target); }
			else if (damageType == EDamageType.RadiusDamage || (Target == null && fRadius > 0f)) GC.AttackRadius(Owner, skill, vPos, fRadius);
			else if (Target != null && !Target.isDied) GC.Attack(Owner, Target, skill, fFrequency);
		}
		Finish();
	}

	protected virtual void Finish()
	{
		bPlaying = false;
		// Finish runs after the damage, so the body effect is still on at the moment of the hit.
		if (Body != null) Body.TurnOffEffect(Effect.SmothDisable, true);
		Body = null;
		fBodyScale = 1f;
		// Deactivating is what lets ProjectilePool.GetProjectile hand this object out again.
		gameObject.SetActive(false);
	}
}
