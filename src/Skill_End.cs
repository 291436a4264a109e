/*
 * Implements a self buff that keeps the owner invincible and raises eight status resistances, then
 * strikes every living unit of other teams after a fixed delay. Active adds the owner as the buff
 * target and starts the WaitAttack coroutine. After waiting, the coroutine attacks through
 * GC.Attack, so each hit returns through CalcSkillDamage, and then removes all targets, ending the
 * buff. Tick only clears the targets early if the owner dies.
 */
using UnityEngine;
using Utility;

public class Skill_End : Skill
{
	protected float fWaitSeconds;

	#region Cached option fields
	private static readonly string name_ResistStRate = "SE_ResistStRate";
	private CryptoFloat encryptedResistStRate = new CryptoFloat(name_ResistStRate, 0);
	/// <summary>
	/// Shared by every resistance getter below.
	/// </summary>
	protected float fResistStRate { get { return encryptedResistStRate.value; } set { encryptedResistStRate.value = value; } }

	private static readonly string name_DamRate = "SE_DamRate";
	private CryptoFloat encryptedDamRate = new CryptoFloat(name_DamRate, 0);
	protected float fDamRate { get { return encryptedDamRate.value; } set { encryptedDamRate.value = value; } }
	#endregion

	int iEffIndex_Dam = 2097;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Percent values become fractions here; for example, Param1 of 30 yields 0.3 for every
		// resistance.
		fResistStRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
		fWaitSeconds = (float)(MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
		fDamRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;

		int number = 0;
		// The field's initial value is used when Param4 is not an integer.
		if (int.TryParse(Res_Skill.Param4, out number)) iEffIndex_Dam = number;

		// Precache
		Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Dam, 1);
		Singleton<EffectPool>.instance.ForcePrecache(1005, 1);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;
		
		return Math.IsInRandom(0.9f, 1f);
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
		// The coroutine runs on this component, so the delayed attack happens after Active has
		// already returned true.
		StartCoroutine(WaitAttack());
		return true;
	}

	private System.Collections.IEnumerator WaitAttack()
	{
		yield return new WaitForSeconds(1.7f);

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
            // The area list is re-read on each iteration. Dead units and units on the owner's team
            // are skipped.
            if (!ut.isDied && Owner.GetTeamIndex() != ut.GetTeamIndex()) GC.Attack(Owner, ut, this);
		}
		
		// Removing targets after the attack is what ends invincibility and the resistance bonus in
		// the normal case.
		RemoveAllTargets();
	}

	public override bool IsInvincible(Unit ut)
	{
		// Returns true for whatever unit is asked, independent of time or state.
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut)) return false;

		// EnterUnit pairs the unit-side SetInvincible call with the IsInvincible override when the
		// owner becomes a target.
		ut.SetInvincible();
		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}

	public override float GetAddResistDebuff_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistFreezing_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistParalysis_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistPetrifaction_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistStun_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistDistract_Value(Unit ut)
	{
		return fResistStRate;
	}

	public override float GetAddResistAirborne_Value(Unit ut)
	{
		return fResistStRate;
	}
	
	public override float GetAddResistOppression_Value(Unit ut)
	{
		return fResistStRate;
	}

	protected override void Tick()
	{
		// Only the owner's death ends the buff early; otherwise WaitAttack's RemoveAllTargets ends
		// it.
		if (Owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Scales each hit by fDamRate and plays the configured hit effect at the victim's centre.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamRate, out iStep);

		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dam, null, false, false, false, 0f, 0f);
		if (eff != null) eff.PlayEffect(Victim.GetCenterPosition());
		return true;
	}

}	// Skill_End
