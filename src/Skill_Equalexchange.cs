/*
 * Passive aura that changes the damage taken by allies near its owner. SetParameters turns three
 * level formulas into two percentage rates and a radius. StartSkill registers the owner as a
 * target. Each Tick adds same-team units within the radius of the owner's feet and removes those
 * that have left it; it clears every target once the owner is dead or not spawned. TakeDamage then
 * raises damage from non-skill hits and lowers damage from skill hits, both in proportion to the
 * original damage.
 */
using UnityEngine;


public class Skill_Equalexchange : Skill
{
	private static readonly string name_NormalAttackRate = "Equalexchange_NARate";
	private static readonly string name_SkillAttackRate = "Equalexchange_SARate";

	CryptoFloat encryptedNormalAttackRate = new CryptoFloat(name_NormalAttackRate, 0);

	private float fNormalAttackRate
	{
		get 
		{
			return encryptedNormalAttackRate.value;
		}
		set
		{
			encryptedNormalAttackRate.value = value;
		}
	}

	CryptoFloat encryptedSkillAttackRate = new CryptoFloat(name_SkillAttackRate, 0);

	private float fSkillAttackRate
	{
		get 
		{
			return encryptedSkillAttackRate.value;
		}
		set
		{
			encryptedSkillAttackRate.value = value;
		}
	}

	private float fRadius = 1.0f;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Formula results are percentages, so a Param1 result of 15 becomes a rate of 0.15.
		fNormalAttackRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fSkillAttackRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// The radius is used unscaled, as a distance from the owner's feet.
		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}

	public override void Init(ResSkill rs,
							ESkillType InType,
							string strAnim, 
							Unit InOwner, 
							GameController InGC,
							float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Set after base.Init so the base setup cannot overwrite these tick settings.
		TickTime = 0.5f;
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
	/// 물리 데미지 계산할 때 마법계열 데미지이면 fSkillAttackRate 만큼 기본 데미지를 깎는다. 마법계열이 아니면 fNormalAttackRate 만큼 기본 데미지를 더한다.
	/// </summary>
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{ 
		// Both branches scale fOriDamage, not the running fDamage. With fOriDamage 200 and a rate
		// of 0.1, a skill hit loses 20 and any other hit, including one with sk null, gains 20.
		if (sk != null && sk.IsSkillAttack()) fDamage -= fOriDamage * fSkillAttackRate; else fDamage += fOriDamage * fNormalAttackRate;
		return true;
	}

	protected override void Tick()
	{
		if (owner.isDied || owner.isSpawn == false)
		{
			RemoveAllTargets();
			return;
		}

		// Units of other teams are skipped before the range test, so enemies are never added or
		// removed here.
		int iMax = GC.GetCurrentAreaUnitNum();
		for (int i = 0; i < iMax; ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex())
				continue;

			var targetElement = FindTarget(ut);

			if (Utility.Math.IsInRadius(ut, Owner.GetFeetPosition(), fRadius))			//범위 체크
			{
				if (targetElement == null)
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet);
				}
			}
			else
			{
				if (targetElement != null)
				{
					RemoveTarget(ut);
				}
			}
		}
	}
}
