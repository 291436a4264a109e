/*
 * Implements a passive that keeps a spawned marionette minion summoned behind the owner. While
 * active, it turns each non-skill hit reaching PreAttack into a hit by this skill that also
 * strikes every other targetable unit in the area. The damage rate starts at a base value, grows
 * by a fixed step per triggering hit and is capped at a maximum; Active resets that hit counter.
 * SetParameters spawns the marionette, EnterUnit summons it with a buff effect, and LeaveUnit
 * stops the effect and ends its life. Tick clears the buff when the owner or marionette dies or
 * the summon time runs out.
 */
using UnityEngine;
using Utility;

/// <summary>
/// [예]Witch-Passive2: Entirely United용 스킬 스크립트.
/// - 공격 위력 반환.
/// </summary>
public class Skill_EntirelyUnited : Skill
{
	const int FX_BuffIndex = 3522;

	#region Cached option fields
	private static readonly string name_BaseDamageRate = "BaseDamageRate_EU";
	private CryptoFloat encryptedBaseDamageRate = new CryptoFloat(name_BaseDamageRate, 0);
	protected float fBaseDamageRate { get { return encryptedBaseDamageRate.value; } set { encryptedBaseDamageRate.value = value; } }

	private static readonly string name_IncDamageRate = "IncDamageRate_EU";
	private CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0);
	protected float fIncDamageRate { get { return encryptedIncDamageRate.value; } set { encryptedIncDamageRate.value = value; } }

	private static readonly string name_MaxDamageRate = "MaxDamageRate_EU";
	private CryptoFloat encryptedMaxDamageRate = new CryptoFloat(name_MaxDamageRate, 0);
	protected float fMaxDamageRate { get { return encryptedMaxDamageRate.value; } set { encryptedMaxDamageRate.value = value; } }

	private static readonly string name_ForSeconds = "ForSeconds_EU";
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	private static readonly string name_IncCount = "IncCount_EU";
	private CryptoFloat encryptedIncCount = new CryptoFloat(name_IncCount, 0);
	/// <summary>
	/// Stored as a CryptoFloat and truncated to int on read; it counts the triggering hits since
	/// the last Active.
	/// </summary>
	protected int iIncCount { get { return (int)encryptedIncCount.value; } set { encryptedIncCount.value = value; } }
	#endregion

	Effect FX_Buff;
	Minion_Marionette Marionette = null;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds = (float)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));

		// int.Parse throws if Param2 is not an integer, so SetParameters stops before the
		// marionette is spawned.
		int BuffIndex = int.Parse(Res_Skill.Param2);
		fBaseDamageRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;
		fIncDamageRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;
		fMaxDamageRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * 0.01f;

		// The marionette must exist from here on: SummonMinion, LeaveUnit and Tick use it without
		// null checks.
		Marionette = (Minion_Marionette)GC.Spawn(BuffIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion_Marionette, Vector3.zero, Quaternion.identity, Owner, this);
		Marionette.Spawn(false);

		Singleton<EffectPool>.instance.ForcePrecache(FX_BuffIndex, 1);
	}

	public override Unit GetRealOwner()
	{
		// Reports the marionette instead of Owner as this skill's real owner.
		return Marionette;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;

		return Math.IsInRandom(0.9f, 1f);
	}


	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut)) return false;
		
		SummonMinion();

		return true;
	}

	private void SummonMinion()
	{
		Marionette.Summon(Owner.GetFeetPosition(), fForSeconds, Minion_Marionette.eSummonType.Stay, Minion_Marionette.eSummonLocation.AttachBehindTop, null);
		Marionette.PlayAnimation(AniName, 1f, 0.2f, true);

		// The buff effect is attached to the marionette, with fForSeconds passed as its last
		// argument.
		FX_Buff = Singleton<EffectPool>.instance.GetEffect(FX_BuffIndex, Marionette.thisGameObject, true, false, true, 0f, fForSeconds);
		
		if (FX_Buff != null) FX_Buff.PlayEffect(Marionette.GetFeetPosition());
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		if (FX_Buff != null)
		{
			FX_Buff.TurnOffEffect(0f, false);
			FX_Buff = null;
		}

		Marionette.EndLife();
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		// Resetting here restarts the damage rate at its base value on each activation.
		iIncCount = 0;
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);

		return true;
	}

	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Evaded hits are left unchanged and do not raise the counter.
		if (bEvasion) return true;
		if (sk == null || !sk.IsSkillAttack())
		{
			// Reassigning sk makes the rest of the attack treat this hit as one by this skill.
			sk = this;
			// For example, with base 0.5, step 0.1 and max 0.8, counter 0 gives 0.5, counter 1
			// gives 0.6, and counter 5 gives min(1.0, 0.8) = 0.8.
			float fr = Mathf.Min(fBaseDamageRate + (iIncCount * fIncDamageRate), fMaxDamageRate);
			fOrigDamage = fOrigDamage * GetSkillDamageRate_AddedProperty(Victim, fr, out iStep);
			// fDamage is overwritten with the scaled original damage, so earlier changes to
			// fDamage do not carry over.
			fDamage = fOrigDamage;

			// Show Effect
			Effect eff = Singleton<EffectPool>.instance.GetEffect(2007, null, false, false, true, 0f, 0f);
			if (eff != null) eff.PlayEffect(Victim.GetBip001Position());

			// The splash attacks are sent before the counter is incremented.
			AllAttack(Victim);
			iIncCount++;
		}

		return true;
	}

	private void AllAttack(Unit ExceptEnemy)
	{
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			// The original victim is excluded, so it is not hit again by the splash.
			if (ut == ExceptEnemy || !Owner.IsCanTarget(ut, false, true, false, true, false)) continue;

			GC.Attack(Owner, ut, this);
		}
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Uses the same capped rate formula as PreAttack for hits that arrive as this skill's
		// damage.
		float fr = Mathf.Min(fBaseDamageRate + (iIncCount * fIncDamageRate), fMaxDamageRate);
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fr, out iStep);

		// Show Effect
		Effect eff = Singleton<EffectPool>.instance.GetEffect(2007, null, false, false, true, 0f, 0f);
		if (eff != null) eff.PlayEffect(Victim.GetBip001Position());

		return true;
	}

	protected override void Tick()
	{
		// The marionette's death ends the buff as well as the owner's.
		if (Owner.isDied || Marionette.isDied)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < Targets.Count; )
		{
			// The duration comes from GetSummonTime(fForSeconds), not from fForSeconds directly.
			if (Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time && RemoveTarget(Targets[i].Target)) {}
			else i++;
		}
	}
}	// Skill_EntirelyUnited
