/*
 * Strikes every targetable unit in the area and splits one damage multiplier among them. Active
 * collects the targets and stores fDamageRate divided by their count in fSharedDamageRate. For
 * each target, it either fires the skill's bullet projectile or attacks directly. CalcSkillDamage
 * reads the shared rate, so each hit depends on how many units the most recent Active collected.
 */
using UnityEngine;

public class Skill_LightningShock : Skill
{
    static readonly string name_DamageRate = "LightningShock_DamageRate";
    static readonly string name_SharedDamageRate = "LightningShock_SharedDamageRate";

    int iEffIndex_Damage = 0;

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedSharedDamageRate = new CryptoFloat(name_SharedDamageRate, 0f);
    float fSharedDamageRate
    {
        get { return encryptedSharedDamageRate.value; }
        set { encryptedSharedDamageRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        
        // The per-target rate is cleared here and is set again only inside Active, once the number
        // of targets is known.
        fSharedDamageRate = 0f;
        int	iTemp = 0;
        if (int.TryParse(Res_Skill.Param2, out iTemp))
        {
            iEffIndex_Damage = iTemp;
        }
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
        TickTime_AutoAI = 0.3f;
    }
    
    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // The skill is usable only while at least one unit in the area can be targeted.
            if (Owner.IsCanTarget(ut, false, true))
                return true;
        }
        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;
        
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(ut, false, true, false, false, false))
                AddTarget(ut, null, EPlayEffectPosition.Feet, true, false);
        }

        if (Targets.Count > 0)
        {
            // Example: Param1 300 gives a multiplier of 3.0, which over 4 targets is 0.75 each.
            // The total across all hits stays 3.0 before property adjustments.
            fSharedDamageRate = fDamageRate / Targets.Count;

            for (int i = 0; i < Targets.Count; )
            {
                Unit ut = Targets[i].Target;

                // A positive BulletResID sends a projectile from the owner's first skill event
                // bone; otherwise the attack is applied at once.
                if (Res_Skill.BulletResID > 0)
                {
                    Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                    proj.Play(Owner, Targets[i].Target, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
                }
                else
                {
                    GC.Attack(Owner, Targets[i].Target, this);
                }

                // The index advances by SmartIterator's return value for this unit rather than by
                // a fixed step of one.
                i += SmartIterator(ut);
            }
            // Clearing Targets keeps the next Active from counting this cast's units again.
            Targets.Clear();
        }

        return true;
    }
    
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage,
                                            ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fSharedDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetBip001Position());
            }
        }

        return true;
    }
}
