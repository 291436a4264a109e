/*
 * Passive that heals its owner for a share of the damage it deals. SetParameters reads the share
 * as a percentage and StartSkill registers the owner as a target. PostAttack heals the owner and
 * plays a heal effect when a hit lands without evasion and is not a skill attack.
 */
using UnityEngine;

public class Skill_Eternalbloodsucking : Skill
{
	private static readonly string name_Rate = "Skill_Eternalbloodsucking_Rate";
	
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);

	protected float fRate					// 흡수하는 피해량 비율.
	{
		get 
		{
			return encryptedRate.value;
		}
		set
		{
			encryptedRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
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

	public override void Action()
	{

	}

	public override bool IsUsable()
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	/// <summary>
	/// 마법계열 데미지여도 마법 데미지에 의한 체력회복은 하지 않는다.
	/// </summary>
	public override bool IsSkillAttack() { return false; }

	public override bool PostAttack (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (bEvasion == false && (sk == null || sk.IsSkillAttack() == false))
		{
			// Uses the original damage, so with fOrigDamage 300 and a Param1 result of 10 the
			// owner recovers 30.
			double recovery = fOrigDamage * fRate;
			// A zero or negative product, from a zero rate or zero damage, heals nothing and plays
			// no effect.
			if (0.0 < recovery)
			{
				GC.Heal(Owner, Owner, recovery, this);

				EPlayEffectPosition ePos;
				Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out ePos);
				if (eff != null)
					eff.PlayEffect(Owner, ePos);
			}
		}

		return true;
	}
}
