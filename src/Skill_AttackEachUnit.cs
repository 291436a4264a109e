/*
 * Hits every unit in the current area that the owner can target, all at once, and scales each hit
 * by one level-based rate.
 */
using UnityEngine;
using Utility;

public class Skill_AttackEachUnit : Skill
{
	static readonly string name_AtkRate = "Skill_AttackEachUnit";

	CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0);

	float fAtkRate
	{
		get { return encryptedAtkRate.value; }
		set { encryptedAtkRate.value = value; }
	}

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fAtkRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

        // When a bullet resource is set, the rain maker is launched in addition to the direct
        // attacks below, not in place of them.
        if (Res_Skill.BulletResID > 0)
        {
            ProjRainMaker proj = ProjectilePool.instance.GetRainMaker();
            proj.Play(GC, Owner, Res_Skill.BulletResID, 6, 20.0f, 0.1f);
        }

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(unit))
			{
				GC.Attack(Owner, unit, this);
			}
		}

		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// A Param1 of 120 gives fAtkRate 1.2. This rate goes with the victim to
		// GetSkillDamageRate_AddedProperty, whose return value scales fDamage.
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fAtkRate, out iStep);

		return true;
	}
};
