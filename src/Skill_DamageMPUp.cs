/*
 * Passive skill that gives its owner a flat amount of mana, evaluated from Param1. It triggers
 * when the owner is hit by a skill attack while the skill is usable: the owner is controllable,
 * and neither cooldown nor a current AI skill state blocks it. Each trigger records the time in
 * StartTime.
 */
using UnityEngine;

public class Skill_DamageMPUp : Skill
{

	const string name_ManaDrainVal = "Skill_DamageMPUp_ManaDrainVal";
	protected float fIncManaDrainVal
	{
		get { return encryptedManaDrainVal.value; }
		set { encryptedManaDrainVal.value = value; }
	}

	private CryptoFloat encryptedManaDrainVal = new CryptoFloat(name_ManaDrainVal, 0);

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fIncManaDrainVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
	}

	// Init is called when Skill is created 
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0f;
		TickTime_AutoAI = 0f;
	}

	public override void Action()
	{
	}

	public override bool IsUsable()
	{
		if (!Owner.IsCanSkillControl())
			return false;

		// Blocked while the owner's unit-wide cooldown is still running or its AI is already in a
		// skill state.
		if (Owner.endTime_UnitCoolDown > Time.time || Owner.aiController.IsUsingSkillState())
			return false;

		if (!IsUsableCoolTime())
			return false;

		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}

	public override bool PostTakeDamage(
		Unit Attacker, Unit Victim,
		float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		// Hits with no skill never trigger the gain. Neither do hits from skills whose
		// IsSkillAttack is false, such as this one.
		if (Owner == Victim && sk != null && sk.IsSkillAttack() && IsUsable())
		{
			Owner.AddMana(fIncManaDrainVal, this);
			StartTime = Time.time;
		}

		return true;
	}
}
