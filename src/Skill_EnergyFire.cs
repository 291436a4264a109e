/*
 * Implements a targeted skill that fires a piercing projectile and silences each unit it damages
 * for a set time. Active uses the owner's current target or, failing that, GC.FindBestTarget. It
 * turns the owner toward that unit and launches the projectile along a flat direction, with every
 * living unit of another team registered as a possible hit. Each hit returns through
 * CalcSkillDamage, which scales the damage and adds the victim as a buff target. EnterUnit then
 * silences it, and Tick removes it once fForSeconds has passed.
 */
using UnityEngine;
using Utility;

/// <summary>
/// [예]Witch-Active4: Energy fire용 스킬 스크립트.
/// - Target 몹을 대상으로 마법봉(Projectile)쏨.
/// 로직 수정시, 데미지 로직만 수정하면 됨.
/// </summary>
public class Skill_EnergyFire : Skill
{
	#region Cached option fields
	private static readonly string name_DamageRate = "DamageRate_EF";
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	private static readonly string name_ForSeconds = "ForSeconds_EF";
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	private static readonly string name_DamageRadius = "DamageRadius_EF";
	private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
	private float fDamageRadius { get { return encryptedDamageRadius.value; } set { encryptedDamageRadius.value = value; } }
	#endregion

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
		fForSeconds = (float)(MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
		// Passed to the projectile's Play call as its radius argument.
		fDamageRadius = (float)(MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel));

		Singleton<EffectPool>.instance.ForcePrecache(1034, 3);
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0f;
    }

	public override bool IsUsableAI()
	{
		// The AI never chooses this skill on its own.
		return false;
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		Unit ut = Owner.unitTarget;
		if (ut == null)
		{
			ut = GC.FindBestTarget(Owner);
			// With no current or best target, Active fails and nothing is fired.
			if (ut == null) return false;
		}
	
		Owner.SetLookat(ut.GetFeetPosition());
		if (Res_Skill.BulletResID > 0)
		{
			// The as cast yields null if the pooled object is not a Projectile_TargetPiercing,
			// which also makes Active return false.
			Projectile_TargetPiercing projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID) as Projectile_TargetPiercing;
			if (projectile == null) return false;
				
			// The projectile is credited to the owner's own owner when it has one, otherwise to
			// the owner itself.
			Unit Master = (Owner.GetOwner() != null ? Owner.GetOwner() : Owner);

			// The vector is normalized before y is zeroed, so a height difference shortens it. For
			// example, a target 3 ahead and 4 above gives (0.6, 0.8), then a length of 0.6 after
			// flattening. That shorter vector sets the launch offset and the direction passed to
			// SetTargetDir.
			Vector3 dir = (ut.GetFeetPosition() - Owner.GetFeetPosition()).normalized; 
			dir.y = 0f;
			projectile.Play(Master, null, Owner.GetCenterPosition() + dir, this, Projectile.EDamageType.NormalDamage, fDamageRadius, 0f, 1f);
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
            {
                Unit TempUt = GC.GetCurrentAreaUnit(i);
                // Every living enemy in the area is registered regardless of distance.
                if (TempUt.GetTeamIndex() != Owner.GetTeamIndex() && !TempUt.isDied) projectile.AddTargetEnemy(TempUt);
            }
            projectile.SetTargetDir(dir, 5f);
		}
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// Adding the victim as a target is what starts its silence and its fForSeconds timer.
		AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);

		return true;
	}

	public override bool IsSilence(Unit ut)
	{
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut)) return false;

		ut.SetSilence();
		return true;
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			// Same removal loop as the other timed buffs: i advances only when the entry stays.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target)) {}
			else i++;
		}
	}

}	// Skill_EnergyFire
