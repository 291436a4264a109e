/*
 * Builds a fire-area skill that plays effects at a chosen point and burns targets for a limited
 * time. Action takes the center of the current trigger's BoxCollider (or the owner's feet) as
 * vCenterPos, then plays the throw effect there after 1.5 s and the explode effect after 2 s.
 * Active tags the owner with a resist effect, calls GC.AttackRadius around the owner's feet with
 * the owner's sight as radius, and starts TickDamage. CalcSkillDamage adds each victim to Targets,
 * TickDamage damages them every fTickSeconds, and Tick drops each one fForSeconds after it was
 * added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class Skill_FlameFire : Skill
{
	/// <summary>
	/// Written by Action and read by both effect coroutines only after their delays, so a second
	/// Action before they fire moves where they play.
	/// </summary>
	Vector3 vCenterPos = Vector3.zero;

	static readonly string name_DamageRate = "FlameFire_DamageRate";
	static readonly string name_TickDamageRate = "FlameFire_TickDamageRate";
	static readonly string name_TickSeconds = "FlameFire_TS";
	static readonly string name_ForSeconds = "FlameFire_FS";
	static readonly string name_Resist = "FlameFire_Resist";

	/// <summary>
	/// Each tuning value lives in a CryptoFloat and is read and written only through the matching
	/// property below.
	/// </summary>
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
	CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0.0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0.0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	CryptoFloat encryptedResist = new CryptoFloat(name_Resist, 0.0f);
	int iEffIndex_Throw = 4026;
	int iEffIndex_Explode = 4027;

	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fTickDamageRate { get { return encryptedTickDamageRate.value; } set { encryptedTickDamageRate.value = value; } }
	float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fResistCC { get { return encryptedResist.value; } set { encryptedResist.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1, Param4 and Param5 are percentages scaled by 0.01, so 150 becomes 1.5; Param2 and
		// Param3 are seconds used as-is.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fTickSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fTickDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fResistCC = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

		int iTemp = 0;
		// The effect index changes only when Param6 parses as an integer; otherwise the 4026
		// default stays, and a value of 0 or less skips precaching.
		if (int.TryParse(Res_Skill.Param6, out iTemp))
		{
			iEffIndex_Throw = iTemp;
		}

		if (iEffIndex_Throw > 0)
		{
			PrecacheEffect(iEffIndex_Throw, 1);
		}

		if (int.TryParse(Res_Skill.Param7, out iTemp))
		{
			iEffIndex_Explode = iTemp;
		}

		if (iEffIndex_Explode > 0)
		{
			PrecacheEffect(iEffIndex_Explode, 1);
		}

		Singleton<EffectPool>.instance.ForcePrecache(1030, 1);
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}

		// Returns true at the first unit in the area the owner can target with these flags; an
		// empty area gives false.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum (); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit (i);

			if (Owner.IsCanTarget(ut, false, true, false, true, false))
			{
				return true;
			}
		}

		return false;
	}

	public override void Action()
	{
		// With no current trigger the skill does nothing at all, including base.Action.
		if (GC.currentTrigger == null)
		{
			return;
		}

		BoxCollider box = null;
		if (GC.currentTrigger != null)
		{
			box = GC.currentTrigger.GetComponent<BoxCollider>();
		}

		// Falls back to the owner's feet when the trigger has no BoxCollider.
		if (box != null)
		{
			vCenterPos = box.bounds.center;
		}
		else
		{
			vCenterPos = Owner.GetFeetPosition();
		}

		// Both coroutines start in the same frame, so the explode effect follows the throw effect
		// by 0.5 s.
		StartCoroutine(ThrowEffectDisplay());

		StartCoroutine(ExplodeEffectDisplay());

		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		
		EPlayEffectPosition ePEP;
		Effect effect;
		effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SkillResist, Owner, out ePEP);
		// The owner goes into Targets with the resist effect, so Tick also expires the owner after
		// fForSeconds, and TickDamage skips it.
		AddTarget(Owner, effect, ePEP, true, false);

		GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), Owner.GetSight());

		// TickDamage waits one full fTickSeconds before its first tick.
		StartCoroutine(TickDamage());

		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// Every damaged victim becomes a burn target for TickDamage and Tick.
		AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);

		return true;
	}

	IEnumerator TickDamage()
	{
		// The loop exits only when Targets is empty at a tick, so it keeps running while the owner
		// entry or any victim is still tracked.
		while (true)
		{
			yield return new WaitForSeconds(fTickSeconds);

			if (Targets.Count <= 0)
			{
				yield break;
			}

			// ut is captured before TakeDamage so that SmartIterator gets the unit even if Targets
			// changes during the damage call; i is not simply incremented.
			for (int i = 0; i < Targets.Count; )
			{
				if (Owner == Targets[i].Target)
				{
					++i;
					continue;
				}
				
				Unit ut = Targets[i].Target;

				// The tick amount comes from GC.GetDoT, not from fTickDamageRate; fOriD keeps the
				// value before TakeDamage can change fDamage.
				float fDamage = GC.GetDoT(Owner, Targets[i].Target);
				float fOriD = fDamage;
				bool bCrit = false;
				bool bEvasion = false;
				bool bPiercing = false;

				Targets[i].TickTime += fTickSeconds;
				Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, this, ref fOriD, 0, true);

				i += SmartIterator(ut);
			}
		}
	}

	IEnumerator ThrowEffectDisplay()
	{
		yield return new WaitForSeconds(1.5f);

		// The effect is taken for the owner's object but played at the saved center point.
		Effect effThrow = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Throw, Owner.thisGameObject, false, false, false, 0.0f, 0.0f);

		if (effThrow != null)
		{
			effThrow.PlayEffect(vCenterPos);
		}
	}

	IEnumerator ExplodeEffectDisplay()
	{
		yield return new WaitForSeconds(2.0f);

		Effect effExplode = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Explode, Owner.thisGameObject, false, false, false, 0.0f, 0.0f);
		
		if ( effExplode != null )
		{
			effExplode.PlayEffect(vCenterPos);
		}
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			// When a target is removed, i stays put because the next element moves into slot i. If
			// RemoveTarget returns false, i advances so the loop cannot stall.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			++i;
		}
	}

	public override float GetAddResistFreezing_Value(Unit ut)
	{
		// This getter and the six after it return fResistCC only for the owner and 0 for any other
		// unit; for example, Param5 evaluating to 30 gives 0.3.
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistParalysis_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistPetrifaction_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistStun_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistDistract_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistAirborne_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}

	public override float GetAddResistOppression_Value(Unit ut)
	{
		if (Owner == ut)
		{
			return fResistCC;
		}

		return 0.0f;
	}
}
