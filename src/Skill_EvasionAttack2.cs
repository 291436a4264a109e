/*
 * Block and counter: a non-skill hit on the owner is turned into an evasion and answered with an
 * attack on the attacker. PreTakeDamage runs before damage is applied. When the skill is usable
 * and the attacker can be targeted, it stores the attacker, shows a block effect facing it, calls
 * Action and sets bEvasion. Action drops a dead target before deferring to the base action, and
 * Active attacks the stored target. CalcSkillDamage scales the damage, plays hit effects on both
 * units and clears the target.
 */
using UnityEngine;

public class Skill_EvasionAttack2 : Skill
{
	private Unit TargetEnemy;		// 회피시 대상 적
	int iEffIndex_Block;			//피해 막는 방패 이펙트
	int iEffIndex_Attack;			//튕겨나가는 방패 이펙트

	private static readonly string name_DamageRate = "Skill_EvasionAttack2_DamageRate";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

	private float fDamageRate		// 데미지 비율
	{
		get 
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	int iEffIndex_Dmg = 2013;	//피닉스 알까기 회피 스킬 속성에 따라 달라짐

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		int iEffIndex;
		// Each effect index takes its parameter only if it parses as an integer. Otherwise the
		// block and attack indices stay 0.
		if( int.TryParse( Res_Skill.Param2, out iEffIndex ) == true )
			iEffIndex_Dmg = iEffIndex;

		if( int.TryParse( Res_Skill.Param3, out iEffIndex ) == true )
			iEffIndex_Block = iEffIndex;

		if( int.TryParse( Res_Skill.Param4, out iEffIndex ) == true )
			iEffIndex_Attack = iEffIndex;

		Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Dmg );
		Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Block );
		Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Attack );
	}

	public override void Init(ResSkill rs,
							ESkillType InType,
							string strAnim, 
							Unit InOwner, 
							GameController InGC,
							float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override bool IsUsable()
	{
		if (Owner.IsCanSkillControl() == false)
			return false;
		if (Owner.aiController.IsUsingSkillState())
			return false;
		if (IsUsableCoolTime() == false)
			return false;
		return true;
	}

	public override bool IsUsableAI()
	{
		return false;
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool Active()				
	{
		if (base.Active() == false)
			return false;

		if (TargetEnemy == null)
			return false;

		GC.Attack(Owner, TargetEnemy, this);
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Param1 results are percentages, so 120 gives a rate of 1.2.
		// GetSkillDamageRate_AddedProperty adjusts that rate for the victim before it multiplies
		// the damage.
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, Victim.thisGameObject, true, false, true);
		if (eff != null)
			eff.PlayEffect(Victim.GetBip001Position());

		// Here Attacker is the unit dealing this skill's damage, so the rebound effect plays at
		// its feet while the damage effect plays on the victim.
		eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Attack, Attacker.thisGameObject, true, true, true);
		if (eff != null)
			eff.PlayEffect(Attacker.GetFeetPosition());

		TargetEnemy = null;

		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();

		TargetEnemy = null;
	}

	public override bool PreTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Only hits on the owner are considered; every other call passes through unchanged.
		if (Victim != Owner)
			return true;

		// 물리공격피해는 항시 회피
		if (sk != null && sk.IsSkillAttack())	// 스킬 공격은 회피하지 않음.
			return true;

		// IsUsable covers skill control, the AI skill state and the cooldown, so a hit during
		// cooldown is not blocked.
		if (IsUsable() == true && Owner.IsCanTarget(Attacker, false, true, false))
		{
			TargetEnemy = Attacker;

			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Block, null, false, false, true);
			if (eff != null)
			{
				eff.PlayEffect(Victim.GetFeetPosition());
				eff.transform.LookAt(TargetEnemy.GetFeetPosition());
			}

			Action();
			// Setting bEvasion through the ref parameter marks this incoming hit as evaded for the
			// rest of the damage handling.
			bEvasion = true;
		}

		return true;
	}

	public override void Action()
	{
		if (TargetEnemy == null)
			return;

		if (TargetEnemy.isDied)
		{
			TargetEnemy = null;
			return;
		}

		base.Action();
	}
}
