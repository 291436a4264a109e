/*
 * Counterattack triggered by being hit. When the owner takes a non-skill hit from a melee attacker
 * and the skill is usable, PostTakeDamage calls Action, and Active then hits everything within
 * fDamageRadius of the owner's feet. CalcSkillDamage scales each such hit by fDamageRate and plays
 * a hit effect on the victim.
 */
using UnityEngine;

public class Skill_Nonaggression : Skill
{
	private static readonly string name_DamageRate		= "Skill_Nonaggression";
	private static readonly string name_DamageRadius	= "Skill_Nonaggression_Radius";
	
	private CryptoFloat		encryptedDamageRate	= new CryptoFloat(name_DamageRate, 0);
	private CryptoFloat		encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);

	private float	fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private float	fDamageRadius
	{
		get { return encryptedDamageRadius.value; }
		set { encryptedDamageRadius.value = value; }
	}

	int						iEffectDamage;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage scaled by 0.01; Param2 is used unscaled as the radius.
		fDamageRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;
		fDamageRadius			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		
		int t=0;
		if (int.TryParse(Res_Skill.Param3, out t))
		{
			iEffectDamage = t;
		}

		PrecacheEffect(iEffectDamage, 1);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime				= 0f;
		TickTime_AutoAI			= 0f;
	}

	public override bool IsUsable()
	{
		// Does its own usability checks instead of calling the base: owner alive and not dashing,
		// able to use skills, off unit cooldown, not already in a skill state, and the skill's own
		// cooldown elapsed.
		Reason_CannotUse		= Reason.Normal;

		if (Owner.isDied || Owner.isDashing)
			return false;

		if (!Owner.IsCanSkillControl())
			return false;

		if (Owner.endTime_UnitCoolDown > Time.time || Owner.aiController.IsUsingSkillState())
			return false;

		if (!IsUsableCoolTime())
			return false;

		return true;
	}
	public override bool IsUsableAI()
	{
		// The AI never selects this skill; it fires only from PostTakeDamage.
		return false;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}

	public override bool Active()
	{
		if (!base.Active())
			return false;

		GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
		return true;
	}

	// 스킬 대미지 공식
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);
		if (eff!=null)
		{
			eff.PlayEffect(Victim.GetBip001Position());
		}
		return true;
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, 
	                                    float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim != Owner)
			return true;
		
		if (!IsUsable())
			return true;

		// Only basic hits trigger the counter, meaning no skill is passed or the skill does not
		// count as a skill attack.
		if (sk==null || !sk.IsSkillAttack())
		{
			if (Attacker.isMeleeType)
			{
				Action();
			}
		}

		return true;
	}
}
