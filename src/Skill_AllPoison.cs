/*
 * Damage-over-time poison that hits every unit in the current area passing the owner's target
 * filter. Each hit is scaled by fDamageRate in CalcSkillDamage, which also attaches a poison
 * effect and registers the victim. Tick then makes two passes over the registered targets. The
 * first pass deals a share of each living target's max HP every fTickSeconds, capped at
 * fMaxDamageVal, and removes dead targets. The second pass removes targets whose duration has run
 * out.
 */
using UnityEngine;

//틱데미지 - 도트 데미지
public class Skill_AllPoison : Skill
{
    /// <summary>
    /// Optional hit effect index from Param6. A value of 0 means no hit effect is played.
    /// </summary>
    int iEffIndex_Damage = 0;

    static readonly private string name_DamageRate = "AllPoison_DamageRate";
    static readonly private string name_ForSeconds = "AllPoison_FS";
    static readonly private string name_HPRate = "AllPoison_HPRate";
    static readonly private string name_TickSeconds = "AllPoison_TS";
    static readonly private string name_MaxDamageVal = "AllPoison_MaxDamageVal";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    /// <summary>
    /// These properties are protected, so derived skills can read and change the tuning values,
    /// which stay stored in the CryptoFloat fields.
    /// </summary>
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    protected float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

    private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0);
    protected float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    private CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0);
    protected float fMaxDamageVal
    {
        get { return encryptedMaxDamageVal.value; }
        set { encryptedMaxDamageVal.value = value; }
    }



    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 and Param3 are percentages; for example, a Param3 of 5 gives 0.05 of max HP per
        // tick. Param2, Param4 and Param5 are used as they stand: duration in seconds, tick
        // interval in seconds, and a flat damage cap.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fMaxDamageVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

        int iEff = 0;
        if (int.TryParse(Res_Skill.Param6, out iEff))
        {
            iEffIndex_Damage = iEff;
        }
        if (iEffIndex_Damage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 3);

        Singleton<EffectPool>.instance.ForcePrecache(1017, 3);
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            // This is the same filter IsUsable checks, so the skill only counts as usable when
            // Active would reach at least one unit.
            if (Owner.IsCanTarget(ut, false, true, false, false, false))
            {
                if (Res_Skill.BulletResID > 0)
                {
                    Projectile bullet = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                    // If the pool returns no projectile, that unit is skipped and gets no direct
                    // attack instead.
                    if (bullet != null)
                    {
                        bullet.Play(Owner, ut, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
                    }
                }
                else
                {
                    GC.Attack(Owner, ut, this);
                }
            }
        }
        return true;
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            if (Owner.IsCanTarget(ut, false, true, false, false, false))
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim
        , ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        {
            // The incoming damage is multiplied by the rate from GetSkillDamageRate_AddedProperty,
            // which also fills iStep.
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
            if (this.iEffIndex_Damage > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(this.iEffIndex_Damage, Victim.thisGameObject);
                if (eff != null)
                {
                    eff.PlayEffect(Victim.GetBip001Position());
                }
            }

            Effect posioneff = null;
            Skill.EPlayEffectPosition bonetype = Skill.EPlayEffectPosition.AttachBone;
            // A poison effect is created on the victim. CreateEffect also outputs the bone type,
            // and AddTarget receives both so the registered entry carries that effect.
            posioneff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Poison, Victim, out bonetype);

            AddTarget(Victim, posioneff, bonetype, true, false);
        }

        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            Unit ut = Targets[i].Target;

            // Dead targets are removed without advancing i.
            if (Targets[i].Target.isDied == true)
            {
                RemoveTarget(Targets[i].Target);
            }
            else
            {
                // A tick happens only after a full fTickSeconds past the entry's TickTime. Adding
                // the interval, rather than resetting to Time.time, keeps ticks on a fixed
                // schedule, and each Tick call deals at most one tick per target.
                if (Targets[i].TickTime + fTickSeconds < Time.time)
                {
                    // Example: max HP 20000 with fHPRate 0.05 gives 1000, and a cap of 600 lowers
                    // it to 600.
                    float fDamage = (float)Targets[i].Target.GetMaxHP() * fHPRate;
                    fDamage = Mathf.Min(fMaxDamageVal, fDamage);
                    float fBaseDamage = fDamage;

                    bool flagCritical = false;
                    bool giveEvade = false;
                    bool isMagicalReflection = false;
                    Targets[i].TickTime += fTickSeconds;

                    // The damage goes through TakeDamage with the critical, evade and reflection
                    // flags cleared, and the same value passed as the base damage.
                    Targets[i].Target.TakeDamage(Owner, ref fDamage
                        , ref flagCritical, ref giveEvade, ref isMagicalReflection, this, ref fBaseDamage);
                }
                // ut was read before TakeDamage, so SmartIterator gets the unit this slot held
                // when the step began. Its result decides how far i moves.
                i += SmartIterator(ut);
            }
        }

        // Expiry runs as a separate pass after damage, so a target whose duration ends this frame
        // can still take its last tick first.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                // After a successful removal the index stays at i; a failed removal moves on to
                // the next entry.
                if (RemoveTarget(Targets[i].Target) == true)
                    continue;
            }

            ++i;
        }
    }
}
