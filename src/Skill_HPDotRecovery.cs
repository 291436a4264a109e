/*
 * Heals the owner at once by a share of its maximum HP, then keeps healing at fixed intervals for
 * a set duration. SetParameters turns the table parameters into rates and times. Active applies
 * the instant heal and registers the owner as a target carrying the buff effect. Tick walks the
 * target list to apply the periodic heals and drop expired entries. Once the owner is dead, Tick
 * clears every target.
 */
using UnityEngine;

public class Skill_HPDotRecovery : Skill
{
    static readonly string name_HealRate = "Skill_HPRecovery";
    static readonly string name_ForSeconds = "Skill_HPRecovery_Seconds";
    static readonly string name_TickSeconds = "Skill_HPRecovery_TickSeconds";
    static readonly string name_TickHealRate = "Skill_HPRecovery_Tick";

    CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedTickHealRate = new CryptoFloat(name_TickHealRate, 0);

    private float fHealRate
    {
        set
        {
            encryptedHealRate.value = value;
        }

        get
        {
            return encryptedHealRate.value;
        }
    }

    private float fForSeconds
    {
        set
        {
            encryptedForSeconds.value = value;
        }

        get
        {
            return encryptedForSeconds.value;
        }
    }

    private float fTickSeconds
    {
        set
        {
            encryptedTickSeconds.value = value;
        }

        get
        {
            return encryptedTickSeconds.value;
        }
    }

    private float fTickHealRate
    {
        set
        {
            encryptedTickHealRate.value = value;
        }

        get
        {
            return encryptedTickHealRate.value;
        }
    }

    /// <summary>
    /// This is the effect index from Param5. A value of 0 means Active attaches no buff effect.
    /// </summary>
    private int BuffEffectIndex;
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Percentage parameters are scaled by 0.01, so an entry of 20 heals 20% of maximum HP.
        fHealRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fTickHealRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;

        int iEffect = 0;
        if (int.TryParse(Res_Skill.Param5, out iEffect))
        {
            BuffEffectIndex = iEffect;
        }

        PrecacheEffect(BuffEffectIndex, 1);
    }


    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
        {
            return false;
        }

        // HP is divided as doubles before narrowing to float. For example, 400 of 1000 gives 0.4,
        // which falls between the thresholds and goes to the random check.
        float fHPRate = (float)((double)Owner.GetHP() / (double)Owner.GetMaxHP());
        // Above half HP the AI never uses this skill; below 30% it always does.
        if (fHPRate > 0.5f)
        {
            return false;
        }
        else if (fHPRate < 0.3f)
        {
            return true;
        }

        return Utility.Math.IsInRandom(0.7f, 1f);
    }

    public override bool Active()
    {
        if (false == base.Active())
        {
            return false;
        }

        // Nothing is healed or shown when the product is not positive, such as with a zero rate.
        double HealAmount = Owner.GetMaxHP() * fHealRate;
        if (HealAmount > 0)
        {
            GC.Heal(Owner, Owner, HealAmount, this);
            Skill.EPlayEffectPosition ePlayEffectPosOut;
            Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out ePlayEffectPosOut);
            if (effect != null)
            {
                effect.PlayEffect(Owner, ePlayEffectPosOut);
            }
        }

        Effect buffEffect = null;
        if (BuffEffectIndex > 0)
        {
            buffEffect = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, Owner.thisGameObject);
        }
        // The owner is added even when buffEffect is null, so the periodic heal still runs without
        // a visual.
        AddTarget(Owner, buffEffect, EPlayEffectPosition.Bip001);

        return true;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

    }

    protected override void Tick()
    {
        // A dead owner cancels all remaining heals at once.
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        int i = 0;
        while (i < Targets.Count)
        {
            // The check uses <=, so a tick that falls exactly on the interval boundary fires.
            if (Targets[i].TickTime + fTickSeconds <= Time.time)
            {
                // HP 회복 처리
                double HealAmount = Owner.GetMaxHP() * fTickHealRate;
                if (HealAmount > 0)
                {
                    GC.Heal(Owner, Targets[i].Target, HealAmount, this);
                    Skill.EPlayEffectPosition ePlayEffectPosOut;
                    Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Targets[i].Target, out ePlayEffectPosOut);
                    if (effect != null)
                    {
                        effect.PlayEffect(Targets[i].Target, ePlayEffectPosOut);
                    }
                }

                // TickTime moves by a fixed step rather than jumping to the current time. With
                // 1-second ticks, a heal due at 5 but applied at 5.4 leaves the next heal due at
                // 6.
                Targets[i].TickTime += fTickSeconds;
            }

            // Expiry uses < while ticking uses <=, so a tick landing exactly at the end time still
            // heals before the entry is removed.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                // On removal i is kept, so the same slot is checked again.
                if (RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }
            i++;
        }
    }
}
