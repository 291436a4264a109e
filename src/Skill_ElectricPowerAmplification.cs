/*
 * Implements a self buff whose attack, defense and max-HP bonuses grow by one step per tick
 * interval while it lasts. Active adds the owner as the buff target. EnterUnit and LeaveUnit reset
 * the step counter, switch three attached effects on or off, and make the unit recompute max HP.
 * Tick advances each target's tick time, counts steps and drops targets whose duration has run
 * out. Whenever the count changes, Tick also asks the owner to recompute max HP, so the HP rating
 * getter takes effect.
 */
using UnityEngine;
using Utility;

public class Skill_ElectricPowerAmplification : Skill
{
	#region Cached option fields.
	public readonly static string name_ForSeconds = "Skill_ElectricPowerAmplification_ForSeconds";
	/// <summary>
	/// Each option value lives in a CryptoFloat keyed by its name string; the float properties read
	/// and write through it.
	/// </summary>
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	public readonly static string name_TickSeconds = "Skill_ElectricPowerAmplification_TickSeconds";
	private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
	private float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }

	public readonly static string name_AtkPower = "Skill_ElectricPowerAmplification_atkpwr";
	private CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0);
	private float fAttackPower { get { return encryptedAtkPower.value; } set { encryptedAtkPower.value = value; } }

	public readonly static string name_Def = "Skill_ElectricPowerAmplification_def";
	private CryptoFloat encryptedDef = new CryptoFloat(name_Def, 0);
	private float fDefRate { get { return encryptedDef.value; } set { encryptedDef.value = value; } }

	public readonly static string name_HP = "Skill_ElectricPowerAmplification_HP";
	private CryptoFloat encryptedHP = new CryptoFloat(name_HP, 0);
	private float fHPRate { get { return encryptedHP.value; } set { encryptedHP.value = value; } }
	#endregion

	/// <summary>
	/// Number of tick intervals counted since the buff was entered; each rating getter multiplies
	/// its base rate by iCount + 1.
	/// </summary>
	private int iCount = 0;
	/// <summary>
	/// Count seen at the end of the previous Tick; it is compared with iCount to detect a change.
	/// </summary>
	protected int iPreCount = 0;

	int[] iBuffEffects = new int[3];
	Effect[] effects = new Effect[3];

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds = (float)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
		fTickSeconds = (float)(MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
		fAttackPower = (float)(MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;
		fDefRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;
		fHPRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * 0.01f;

		// An effect slot whose parameter fails to parse keeps its previous value, which starts at
		// 0.
		int number = 0;
		if (int.TryParse(Res_Skill.Param6, out number)) iBuffEffects[0] = number;
		if (int.TryParse(Res_Skill.Param7, out number)) iBuffEffects[1] = number;
		if (int.TryParse(Res_Skill.Param8, out number)) iBuffEffects[2] = number;

		PrecacheEffect(iBuffEffects[0], 1);
		PrecacheEffect(iBuffEffects[1], 1);
		PrecacheEffect(iBuffEffects[2], 1);
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
		return true;
	}

	private void TurnOn_Effect()
	{
		for (int i = 0; i < effects.Length; ++i)
		{
			// Effects are attached to the owner's game object, so they follow it until
			// TurnOff_Effect stops them.
			effects[i] = Singleton<EffectPool>.instance.GetEffect(iBuffEffects[i], Owner.thisGameObject, true, false, true, 0f, 0f);
			if (effects[i] != null) effects[i].PlayEffect(Owner.GetFeetPosition());
		}
	}

	private void TurnOff_Effect()
	{
		for (int i = 0; i < effects.Length; ++i)
		{
			if (effects[i] != null) effects[i].TurnOffEffect(0f, false);
			// Slots are cleared even when already null, so the next TurnOn_Effect starts from an
			// empty array.
			effects[i] = null;
		}
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut)) return false;

		iCount = 0;
		TurnOn_Effect();
		// Calling this after resetting the count makes max HP pick up the first-step HP rate at
		// once.
		ut.ChangeMaxHP();

		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		TurnOff_Effect();

		iCount = 0;
		// Recomputing after the reset and the base LeaveUnit lets max HP lose the bonus.
		ut.ChangeMaxHP();
	}

	protected override void Tick()
	{
		// A dead or unspawned owner resets both counters, so the next Tick sees no change and
		// skips ChangeMaxHP.
		if (owner.isDied || !owner.isSpawn)
		{
			iCount = 0;
			iPreCount = 0;
			RemoveAllTargets();
			return;
		}

		// i only advances when the current entry stays. When RemoveTarget succeeds, the same index
		// is checked again.
		for (int i = 0; i < Targets.Count; )
		{
			// TickTime moves forward by exactly one interval, so at most one step per target is
			// counted per Tick. A backlog of several intervals is caught up over later frames.
			if (Targets[i].TickTime + fTickSeconds <= Time.time)
			{
				Targets[i].TickTime += fTickSeconds;
				++iCount;
			}

			// The && short-circuit calls RemoveTarget only once StartTime + fForSeconds has
			// passed.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target)) {}
			else i++;
		}

		if (iCount != iPreCount) Owner.ChangeMaxHP();
		iPreCount = iCount;
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		// For example, fAttackPower 0.1 with iCount 2 gives 0.1 + 0.2 = 0.3; the other two getters
		// follow the same formula.
		return fAttackPower + (iCount * fAttackPower);
	}

	public override float GetAddDefense_Rating(Unit ut)
	{
		return fDefRate + (iCount * fDefRate);
	}

	public override float GetAddMaxHP_Rating(Unit ut)
	{
		return fHPRate + (iCount * fHPRate);
	}

}	// Skill_ElectricPowerAmplification
