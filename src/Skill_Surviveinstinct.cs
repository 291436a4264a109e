/*
 * Cuts damage taken by the owner once its HP is at or below a share of max HP. Example: max HP
 * 1000 with Param1 of 30 gives a threshold of 300; with Param2 of 40 and an original hit of 200, a
 * damage of 200 becomes 200 - 80 = 120. The skill adds its owner as a target on start and has no
 * action of its own.
 */
using UnityEngine;

public class Skill_Surviveinstinct : Skill
{
	static readonly string name_MinHPRate = "Skill_Surviveinstinct_MinHPRate";
	static readonly string name_DamageRate = "Skill_Surviveinstinct_DamageRate";

	CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MinHPRate, 0);
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

	float fMinHPRate { get { return encryptedMaxHPRate.value; } set { encryptedMaxHPRate.value = value; } }
	float fDecDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fMinHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}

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
		return true;
	}
	
	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// 나 자신에게 들어오는 데미지를 줄여준다.
		if(Owner == Victim)
		{
			double fCurrentMinHP = Owner.GetMaxHP() * fMinHPRate;
			if(Owner.GetHP() <= fCurrentMinHP)
			{
				// The cut is taken from the original damage, not from the already modified
				// fDamage.
				fDamage = fDamage - fOriDamage * fDecDamageRate;
			}
		}

		return true;
	}
}
