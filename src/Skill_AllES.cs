/*
 * Attack and defense reduction debuff that hits every unit in the current area passing the owner's
 * target filter. SetParameters turns the level-scaled table values into a duration, a damage
 * multiplier and two negative rating offsets. Active attacks each passing unit either directly or
 * through a pooled projectile, and CalcSkillDamage scales the hit and registers the victim as a
 * target. The rating overrides return the reductions, EnterUnit shows the debuff effect, and Tick
 * drops registered units once the duration has passed.
 */
using UnityEngine;

//공격력 감소 디버프
public class Skill_AllES : Skill
{
    /// <summary>
    /// Name keys for the CryptoFloat fields below, one for each stored tuning value.
    /// </summary>
    static readonly private string name_ForSeconds = "Skill_AllES_Seconds";
    static readonly private string name_DamageRate = "Skill_AllES_DamageRate";
    static readonly private string name_DecDefense = "Skill_AllES_DecDefense";
    static readonly private string name_DecAttack = "Skill_AllES_DecAtk";

    /// <summary>
    /// Effect indices parsed from Param5 and Param6. They stay 0 if parsing fails, and the code
    /// plays an effect only for an index above 0.
    /// </summary>
    private int iEffectDamage = 0;
    private int iEffectDebuff = 0;


    /// <summary>
    /// Each tuning value lives in a CryptoFloat and is read and written only through its matching
    /// property.
    /// </summary>
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }


    private CryptoFloat encryptedDecAttackPowerRate = new CryptoFloat(name_DecAttack, 0);
    private float fDecAttackPowerRate
    {
        get { return encryptedDecAttackPowerRate.value; }
        set { encryptedDecAttackPowerRate.value = value; }
    }


    private CryptoFloat encryptedDecDefense = new CryptoFloat(name_DecDefense, 0);
    private float fDecDefense
    {
        get { return encryptedDecDefense.value; }
        set { encryptedDecDefense.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is used as seconds without scaling. Param2 is a percentage, so a table value of
        // 150 becomes a 1.5 damage multiplier.
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        // Param3 and Param4 are percentages turned into reductions: a table value of 20 becomes
        // -0.2, which the rating overrides return unchanged.
        fDecAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fDecDefense = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        {
            int iEff = 0;
            // A Param5 that is empty or not an integer leaves the current index unchanged.
            if (int.TryParse(Res_Skill.Param5, out iEff))
            {
                iEffectDamage = iEff;
            }
        }
        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param6, out iEff))
            {
                iEffectDebuff = iEff;
            }
        }
        PrecacheEffect(iEffectDamage, 2);
        PrecacheEffect(iEffectDebuff, 2);
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        // Every unit in the current area is checked, and each one that passes the filter is
        // attacked once.
        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
            {
                // A positive BulletResID fires a pooled projectile from the owner's first skill
                // event bone. Otherwise GC.Attack hits the unit at once.
                if (Res_Skill.BulletResID > 0)
                {
                    Projectile bullet = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                    bullet.Play(Owner, ut, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
                }
                else
                {
                    GC.Attack(Owner, ut, this);
                }
            }
        }
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        {
            // The incoming damage is multiplied by the rate from GetSkillDamageRate_AddedProperty,
            // which also sets iStep. If that call returns 1.5, 1000 damage becomes 1500.
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
            if (iEffectDamage > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
                if (eff != null)
                {
                    eff.PlayEffect(Victim.GetBip001Position());
                }
            }
            // The victim is registered with no attached effect. Tick later compares that entry's
            // StartTime with fForSeconds.
            AddTarget(Victim, null, Skill.EPlayEffectPosition.Feet, true, false);
        }

        return true;
    }


    /// <summary>
    /// The defense and attack offsets are the same for every unit, and the unit argument is not
    /// used.
    /// </summary>
    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDecDefense;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fDecAttackPowerRate;
    }


    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // The debuff effect depends on the defense reduction. If Param4 is 0, fDecDefense is not
        // negative and no effect is shown, even when attack is reduced.
        if (iEffectDebuff > 0 && fDecDefense < 0.0f)
        {
            Skill.EPlayEffectPosition bonetype = Skill.EPlayEffectPosition.AttachBone;
            Effect e = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)this.iEffectDebuff, ut, out bonetype);
            if (e != null)
            {
                e.PlayEffect(ut, bonetype);
            }
        }
        return true;
    }


    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }


    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // A target expires on the first Tick after StartTime + fForSeconds. For example, with
            // StartTime 10 and 5 seconds it is removed once Time.time passes 15.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                // After a successful removal the index stays at i, so the entry now in that slot
                // is examined. A failed removal falls through to ++i, which keeps the loop from
                // stalling on that entry.
                if (RemoveTarget(Targets[i].Target) == true)
                    continue;
            }

            ++i;
        }
    }
}
