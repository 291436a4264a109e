/*
 * Implements a targeted area attack. IsUsable and Action scan the current area for a targetable
 * unit that has no property or the same property and stands inside fRadius of the owner. Action
 * keeps the first such unit, and Active attacks it through GC.Attack. CalcSkillDamage scales the
 * damage and plays a hit effect on the victim.
 */
using UnityEngine;
using Utility;

public class Skill_Waterboom : Skill
{
	protected Unit TargetEnemy;

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0);
	float fRadius
	{
		get { return encryptedRadius.value; }
		set { encryptedRadius.value = value; }
	}

	static readonly string name_DamageRate = "Skill_Waterboom_DamageRate";
	static readonly string name_Radius = "Skill_Waterboom_Radius";
	
	int iEffIndex_Damage = 2087;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage, so 120 becomes a 1.2 multiplier. Param2 is the radius passed to
		// IsInRadius.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		
		int iVal;
		// A non-integer Param3 keeps the current effect index. Whichever index results is
		// precached with a count of 2.
		if (int.TryParse(Res_Skill.Param3, out iVal))
		{
			iEffIndex_Damage = iVal;
		}
		
		PrecacheEffect(iEffIndex_Damage, 2);
	}
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0;
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
		{
			return false;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Target = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(Target, false, true, true, true, false) == true)
			{
				// Units with a different property are skipped, so a unit in range with another
				// property does not make the skill usable on its own.
				if (IsNoneOrSameProperty(Target) == false)
				{
					continue;
				}
				
				float fDistance = fRadius;
				
				if (Owner.IsInRadius(Target.GetFeetPosition(), fDistance))
				{
					return true;
				}
			}
		}
		return false;
	}
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		return Math.IsInRandom(0.9f, 1f);
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}
	
	public override void Action()
	{
		TargetEnemy = null;
		// Action takes the first enemy in range that passes the same property filter as IsUsable.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Target = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(Target, false, true, true, true, false) == true)
			{
				if (IsNoneOrSameProperty(Target) == false)
				{
					continue;
				}
				float fDistance = fRadius;
				if (Owner.IsInRadius(Target.GetFeetPosition(), fDistance))
				{
					TargetEnemy = Target;
					break;
				}
			}
		}
		
		// With no unit in range, base.Action is skipped and the skill does not start.
		if (TargetEnemy == null)
		{
			return;
		}
		base.Action();
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		}
		
		// Active fails when Action found no target.
		if (TargetEnemy == null)
		{
			return false;
		}
		
		Action_SkillAttack();
		
		Owner.unitTarget = null;
		
		return true;
	}
	
	protected virtual void Action_SkillAttack()
	{
		GC.Attack(Owner, TargetEnemy, this, 1f);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		// An index of zero or less plays no effect. Otherwise the effect plays at the victim's
		// Bip001 position.
		if (iEffIndex_Damage > 0)
		{
			Effect e = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
			if (e)
			{
				e.PlayEffect(Victim.GetBip001Position());
			}
		}
		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		// Cleared so a later Active cannot reuse the old target.
		TargetEnemy = null;
	}
}
