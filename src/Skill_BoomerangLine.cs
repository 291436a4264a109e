/*
 * Fires a piercing boomerang projectile from the owner along its level facing and scales each hit
 * by one of two rates. SetParameters evaluates Param1 to Param6 at the skill level into damage
 * rate, radius, turning damage rate, forward distance, side distance and return time. Both rates
 * are given in percent. Action clears the stored projectile. Active then fires a new one and hands
 * it every living enemy in the area plus two waypoints. CalcSkillDamage picks the rate by whether
 * that projectile is turning.
 */
using System;
using UnityEngine;
using Utility;

public class Skill_BoomerangLine : Skill
{
    // Damage
    private CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0.0f);
    private float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }
    private static readonly String strDamageRate = "Skill_DistanceAttack_strDamageRate";

    // Radius
    private CryptoFloat encrypted_Radius = new CryptoFloat(strRadius, 0.0f);
    private float fRadius { get { return encrypted_Radius.value; } set { encrypted_Radius.value = value; } }
    private static readonly String strRadius = "Skill_DistanceAttack_strRadius";

    // Distance
    private float fSideDistance;
    private float fReturnTime;

    private CryptoFloat encrypted_Distance = new CryptoFloat(strDistance, 0.0f);
    private float fDistance { get { return encrypted_Distance.value; } set { encrypted_Distance.value = value; } }
    private static readonly String strDistance = "Skill_DistanceAttack_strDistance";
    private static readonly String strMaxDistanceLimit = "Skill_DistanceAttack_strMaxDistanceLimit";

    private float fTurningDamageRate;

    private Projectile_BoomerangPiercing proj_TargetPiercing = null;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.0f;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Damage
        fDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;

        // Radius
        fRadius = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);

        // TurningDamage
        fTurningDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;

        // Distance
        fDistance = (float)MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel);

        fSideDistance = (float)MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel);

        fReturnTime = (float)MathEvaluator.Evaluate(this.Res_Skill.Param6, fSkillLevel);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;
        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;
        // Even after the base check passes, AI use is further gated by a random check.
        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override void Action()
    {
        // Cleared before the new cast so CalcSkillDamage leaves damage unscaled, with iStep 0,
        // until Active has fired and stored the next projectile.
        proj_TargetPiercing = null;
        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        Vector3 dir = Owner.transform.forward;
        // Zeroing y keeps the forward waypoint level with the owner's center even when the owner
        // is tilted.
        dir.y = 0.0f;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile proj = DoFire();

            // Only a Projectile_BoomerangPiercing gets targets and waypoints. Any other bullet
            // type is fired but leaves proj_TargetPiercing null, so its hits are not scaled here.
            proj_TargetPiercing = proj as Projectile_BoomerangPiercing;
            if (proj_TargetPiercing != null)
            {
                for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
                {
                    Unit ut = GC.GetCurrentAreaUnit(i);
                    if (ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.isDied)
                    {
                        proj_TargetPiercing.AddTargetEnemy(ut);
                    }
                }
                // Example: center (0,1,0), forward (0,0,1), right (1,0,0), fDistance 5 and
                // fSideDistance 2 give a re-origin point (0,1,5) and a move point (2,1,5). The
                // right vector is not flattened.
                Vector3 _ReOriginPos = Owner.GetCenterPosition() + dir.normalized * fDistance;
                Vector3 _MovePos = Owner.GetCenterPosition() + dir.normalized * fDistance + Owner.transform.right * fSideDistance;
                proj_TargetPiercing.SetBoomerangValues(_ReOriginPos, _MovePos);
            }
        }

        return true;
    }

    protected virtual Projectile DoFire()
    {
        Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);

        // Fired from the owner's feet with no target unit, fRadius as the radius and fReturnTime
        // as the last argument.
        proj.Play(Owner, null, Owner.GetFeetPosition(), this, Projectile.EDamageType.NormalDamage, fRadius, 0.0f, 1.0f, null, fReturnTime);

        return proj;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        if (proj_TargetPiercing != null)
        {
            // The multiplier comes from GetSkillDamageRate_AddedProperty, given the victim and
            // either fTurningDamageRate while the projectile reports isTurning or fDamageRate
            // otherwise.
            if (proj_TargetPiercing.isTurning)
            {
                fDamage *= GetSkillDamageRate_AddedProperty(Victim, fTurningDamageRate, out iStep);
            }
            else
            {
                fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
            }
        }
        else
        {
            iStep = 0;
        }
        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
    }
};
