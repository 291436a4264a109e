/*
 * Turns every N-th non-evaded basic attack into an attack carried by this skill, where N is the
 * level formula in Param1. The counter lives in fCount, advances in PreAttack, and resets when the
 * threshold is reached or when the owner dies.
 */
using UnityEngine;

public class Skill_NormalCC : Skill
{
	private static readonly string name_Rate			= "Skill_NormalCC";
	private static readonly string name_Condition		= "Skill_NormalCC_Condtion";
	private static readonly string name_Count			= "Skill_NormalCC_Count";
	
	private CryptoFloat	encryptedRate					= new CryptoFloat(name_Rate, 0);
	private CryptoFloat encryptedCondition				= new CryptoFloat(name_Condition, 0);
	private CryptoFloat encryptedCount					= new CryptoFloat(name_Count, 0);

	private float	fRate
	{
		get { return encryptedRate.value; }
		set { encryptedRate.value = value; }
	}
	protected float	fCondition
	{
		get { return encryptedCondition.value; }
		set { encryptedCondition.value = value; }
	}
	protected float	fCount
	{
		get { return encryptedCount.value; }
		set { encryptedCount.value = value; }
	}
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fCondition				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

		fCount					= 0;
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime				= 0f;
		TickTime_AutoAI			= 0f;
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
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}

	/// <summary>
	/// Returning false makes hits carried by this skill pass the basic-hit checks in PostTakeDamage
	/// of other skills.
	/// </summary>
	public override bool IsSkillAttack()
	{
		return false;
	}

	public override bool PreAttack(	Unit Attacker, Unit Victim, 
	                               ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		// Only attacks with no skill attached count, and evaded ones are ignored. With fCondition
		// 3, the first two attacks count up, and the third has sk set to this skill with the count
		// reset to 0. A threshold of 0 or less makes every counted attack qualify.
		if (sk==null)
		{
			if (!bEvasion)
			{
				fCount++;
				if (fCount>=fCondition)
				{
					sk = this;
					fCount = 0;
				}
			}
		}
		return true;
	}


	public override void PostDied(Unit Attacker, Unit Victim)
	{
		if (Victim==Owner)
		{
			fCount = 0;
		}
	}
}
