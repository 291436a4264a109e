/*
 * A passive that lowers enemy defense through GetAddEnemyDefense, scaled by the owner's piercing
 * stat.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PiercingIgnore : Skill
{
	CryptoFloat encryptedRate = new CryptoFloat (name_Rate, 0f);
	static readonly string	name_Rate = "Skill_PiercingIgnore";

	protected float  fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		// Negated so that the value added to defense is a reduction.
		fRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * -0.01f;
	}

	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0;
		TickTime_AutoAI = 0;
	}

	public override void Action ()
	{
		
	}

	public override bool IsUsable ()
	{
		return true;
	}

	public override bool IsUsableAI ()
	{
		return true;
	}

	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}

	public override bool IsSkillAttack ()
	{
		return false;
	}

	public override float GetAddEnemyDefense (Skill sk, Unit utEnemy)
	{
		// Piercing is clamped to 0..1: defense 100, piercing 0.5 and Param1 of 40 (rate -0.4) give
		// -20, and a piercing of 1.5 counts as 1.
		float piercing = Mathf.Clamp( Owner.GetPiercing(), 0, 1.0f );
		return utEnemy.GetDefense() * piercing * fRate;
	}
}
