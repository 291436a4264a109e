/*
 * Attacks the enemy returned by GC.FindTarget_LowestDef, with damage scaled by a rate from the
 * skill level. Action picks and stores that enemy, and GetLookatTarget reports it. Active fires a
 * projectile or a direct attack at it. CalcSkillDamage scales the damage and plays an optional hit
 * effect on the victim.
 */
using UnityEngine;

public class Skill_DefAttack : Skill
{
    static readonly string name_DamageRate = "Skill_WideSummon_DamageRate";
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float	fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    Unit TargetEnemy;

    int iEffIndex_Damage = 0;
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC
                                , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
        TickTime_AutoAI = 0.3f;
    }


    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 180 gives a 1.8 rate.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;

        int iTemp;
        if (int.TryParse(this.Res_Skill.Param2, out iTemp))
        {
            iEffIndex_Damage = iTemp;
        }

        // Precaching happens only when Param2 parsed to a positive effect id.
        if (iEffIndex_Damage> 0)
            PrecacheEffect(iEffIndex_Damage, 1);

    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        for(int i=0;i< GC.GetCurrentAreaUnitNum();i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if(Owner.IsCanTarget(ut, false, true, false, true))
            {
                return true;
            }
        }
        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Once the base checks pass, the AI decides by a random check with 0.9.
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override void Action()
    {
        TargetEnemy = GC.FindTarget_LowestDef(Owner, false, true);
        // With no enemy found, base.Action is skipped for this attempt.
        if (TargetEnemy == null)
            return;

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

        // TargetEnemy comes from the last Action call. If it is null, Active reports false.
        if (TargetEnemy == null)
            return false;

        // A positive BulletResID sends a projectile carrying this skill. Otherwise GC.Attack is
        // called directly.
        if (Res_Skill.BulletResID > 0)
        {
            ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID).Play(
                Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // A rate of 1.8 goes to GetSkillDamageRate_AddedProperty, and its result multiplies the
        // incoming damage.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            // The hit effect is fetched for the victim's object and played at its Bip001 position
            // when the pool returns one.
            Effect eff = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            if (eff != null)
                eff.PlayEffect(Victim.GetBip001Position());
        }
        return true;
    }

}
