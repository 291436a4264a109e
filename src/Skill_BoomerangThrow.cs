/*
 * Throws a projectile at one randomly chosen enemy and bursts on arrival, hitting that enemy with
 * one rate and others in the blast with another. Action picks the target, preferring Support and
 * RangeDeal units among those the owner can target and falling back to any targetable unit. Only
 * then does it call base.Action. Active fires a RadiusDamage projectile from skill event bone 0 at
 * that target with fExplosionRadius. CalcSkillDamage gives the chosen target fAtkRate, the
 * property rate and a hit effect, and gives everyone else fExplosionAtkRate without property rate.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class Skill_BoomerangThrow : Skill
{
    // 단일타격의 atkrate
    private static readonly string name_AtkRate = "Skill_BoomerangThrow";
    private CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0.0f);
    private float fAtkRate { get { return encryptedAtkRate.value; } set { encryptedAtkRate.value = value; } }

    // 광역딜링의 atkrate
    private static readonly string name_ExplosionAtkRate = "Skill_BoomerangThrow_Explosion";
    private CryptoFloat encryptedExplosionAtkRate = new CryptoFloat(name_ExplosionAtkRate, 0.0f);
    private float fExplosionAtkRate { get { return encryptedExplosionAtkRate.value; } set { encryptedExplosionAtkRate.value = value; } }

    private float fExplosionRadius;
    private Unit TargetEnemy;
    private bool bPropertyAttack;
    private int iEffectDamage;

    private List<Unit> randList = new List<Unit>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fAtkRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
        fExplosionRadius = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        fExplosionAtkRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;

        // A Param4 that is not an integer leaves iEffectDamage at 0, which is still passed to
        // ForcePrecache.
        if (!int.TryParse(this.Res_Skill.Param4, out iEffectDamage))
        {
            iEffectDamage = 0;
        }
        EffectPool.instance.ForcePrecache(iEffectDamage, 1);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;
        bool b = Math.IsInRandom(500, 1000);
        return b;
    }

    public override void Action()
    {
        TargetEnemy = null;

        // randList is reused between casts, so it is emptied before refilling.
        randList.Clear();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (owner.IsCanTarget(ut, false, true, false, true, false))
            {
                if (ut.res_Creature.Class == ResCreature.eClass.Support ||
                    ut.res_Creature.Class == ResCreature.eClass.RangeDeal)
                {
                    randList.Add(ut);
                }
            }
        }
        // With no Support or RangeDeal candidate, any targetable unit may be picked.
        if (randList.Count <= 0)
        {
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);
                if (owner.IsCanTarget(ut, false, true, false, true, false))
                {
                    randList.Add(ut);
                }
            }
        }

        if (randList.Count <= 0)
        {
            // With no candidate at all, base.Action is never reached and TargetEnemy stays null,
            // which also makes Active return false.
            return;
        }
        else
        {
            // Range with int bounds excludes the upper bound, so randNum is a valid index from 0
            // to Count - 1.
            int randNum = UnityEngine.Random.Range(0, randList.Count);
            TargetEnemy = randList[randNum];
            if (TargetEnemy == null) return;
        }

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;
        if (TargetEnemy == null)
            return false;
        if (Res_Skill.BulletResID > 0)
        {
            Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
            proj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.RadiusDamage, fExplosionRadius);
        }
        return true;
    }

    public override float GetSkillPropertyRate()
    {
        if (bPropertyAttack)
            return base.GetSkillPropertyRate();

        return 0.0f;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Reset on every hit so GetSkillPropertyRate returns the base rate only while a hit on the
        // chosen target is being calculated.
        bPropertyAttack = false;

        if (TargetEnemy == Victim)
        {
            bPropertyAttack = true;
            fDamage *= GetSkillDamageRate_AddedProperty(Victim, fAtkRate, out iStep);

            Effect effHit = EffectPool.instance.GetEffect(iEffectDamage, null, false, false, true);
            if (effHit != null) effHit.PlayEffect(Victim.GetFeetPosition());
        }
        else
        {
            fDamage *= GetSkillDamageRate_AddedProperty(Victim, fExplosionAtkRate, out iStep);
        }

        return true;
    }
};
