/*
 * Counts the owner's ordinary hits and, after a configured number without an evasion, grants a
 * timed stat bonus. PostAttack keeps the counter and switches fSkillActive on. The four rating
 * getters report their bonus only while it is on, and Tick switches it off once the owner's target
 * entry is older than fForSeconds. The owner is added to the target list by StartSkill and
 * re-added by Tick after removal. When a maximum HP bonus is configured, Owner.ChangeMaxHP is
 * called both when the bonus starts and when it ends.
 */
using UnityEngine;

public class Skill_HRBuff : Skill
{
    static readonly string name_Condition = "Skill_HRBuff_Condtion";
    static readonly string name_ForSeconds = "Skill_HRBuff_FS";
    static readonly string name_Count = "Skill_HRBuff_Count";
    static readonly string name_IncAttackPowerRate = "Skill_HRBuff_APR";
    static readonly string name_IncDefRate = "Skill_HRBuff_DR";
    static readonly string name_IncMaxHPRate = "Skill_HRBuff_MHPR";
    static readonly string name_IncAttackSpeedRate = "Skill_HRBuff_ASR";
    static readonly string name_SkillActive = "Skill_HRBuff_Active";

    CryptoFloat encryptedCondition = new CryptoFloat(name_Condition, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);
    CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_IncAttackPowerRate, 0);
    CryptoFloat encryptedDefRate = new CryptoFloat(name_IncDefRate, 0);
    CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_IncMaxHPRate, 0);
    CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_IncAttackSpeedRate, 0);
    CryptoFloat encryptedSkillActive = new CryptoFloat(name_SkillActive, 0);

    private float fCondition
    {
        set
        {
            encryptedCondition.value = value;
        }

        get
        {
            return encryptedCondition.value;
        }
    }

    protected float fForSeconds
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

    private float fCount
    {
        set
        {
            encryptedCount.value = value;
        }

        get
        {
            return encryptedCount.value;
        }
    }

    protected float fAttackPowerRate
    {
        set
        {
            encryptedAttackPowerRate.value = value;
        }

        get
        {
            return encryptedAttackPowerRate.value;
        }
    }

    protected float fDefRate
    {
        set
        {
            encryptedDefRate.value = value;
        }

        get
        {
            return encryptedDefRate.value;
        }
    }

    protected float fMaxHPRate
    {
        set
        {
            encryptedMaxHPRate.value = value;
        }

        get
        {
            return encryptedMaxHPRate.value;
        }
    }

    protected float fAttackSpeedRate
    {
        set
        {
            encryptedAttackSpeedRate.value = value;
        }

        get
        {
            return encryptedAttackSpeedRate.value;
        }
    }

    /// <summary>
    /// fSkillActive is used as a flag stored in a float: any value above 0 means the bonus is on.
    /// </summary>
    protected float fSkillActive
    {
        set
        {
            encryptedSkillActive.value = value;
        }

        get
        {
            return encryptedSkillActive.value;
        }
    }


    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // fCondition is the hit count that triggers the buff and is used unscaled. The rates below
        // are percentages, so 10 becomes 0.1.
        fCondition = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        fForSeconds = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));
        fAttackPowerRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;
        fDefRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;
        fMaxHPRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * 0.01f;
        fAttackSpeedRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel)) * 0.01f;

        // The counter and the active flag restart at zero whenever a level is applied.
        fCount = 0;
        fSkillActive = 0;

        // Only the first positive rate, in the order attack power, defence, maximum HP, attack
        // speed, gets an effect precached. TurnOnEffect chooses its effect by the same order.
        if (fAttackPowerRate > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(1500, 1);
        }
        else if (fDefRate > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(1504, 1);
        }
        else if (fMaxHPRate > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(1506, 1);
        }
        else if (fAttackSpeedRate > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(1502, 1);
        }
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.3f;
        TickTime_AutoAI = 0;
    }



    /// <summary>
    /// This is empty because the skill works through attack and death hooks rather than a cast.
    /// </summary>
    public override void Action()
    {
    }
    public override bool IsUsable()
    {
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }
    protected override void StartSkill()
    {
        // This registers the owner so that Tick has an entry to time.
        AddTarget(Owner, null, EPlayEffectPosition.Feet);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // An attack counts only when it has no skill, or when its skill reports IsSkillAttack as
        // false.
        if (sk == null || sk.IsSkillAttack() == false)
        {
            // An evasion resets the streak and any other hit adds one. With fCondition 3, the
            // sequence hit, miss, hit, hit, hit triggers on the last hit.
            if (bEvasion == true)
            {
                fCount = 0;
            }
            else
            {
                fCount++;
            }

            if (fCount >= fCondition)
            {
                // The timers are restarted and the buff switched on only when this AddTarget call,
                // made with false, reports true.
                if(AddTarget(Owner, null, EPlayEffectPosition.Feet, false) == true)
                {
                    var TargetElement = FindTarget(Owner);
                    if(TargetElement != null)
                    {
                        // Both timers restart at the current time, so the full fForSeconds runs
                        // from this trigger.
                        TargetElement.StartTime = Time.time;
                        TargetElement.TickTime = Time.time;
                    }

                    TurnOnEffect(Owner);
                    fSkillActive = 1;

                    if (fMaxHPRate > 0)
                    {
                        Owner.ChangeMaxHP();
                    }
                }

                // The counter resets after reaching the condition whether or not the buff could be
                // added.
                fCount = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// Each rating getter returns its rate only while the bonus is active and 0 otherwise.
    /// </summary>
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        if (fSkillActive > 0)
        {
            return fAttackPowerRate;
        }
        return 0;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (fSkillActive > 0)
        {
            return fDefRate;
        }

        return 0;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (fSkillActive > 0)
        {
            return fMaxHPRate;
        }

        return 0;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (fSkillActive > 0)
        {
            return fAttackSpeedRate;
        }

        return 0;
    }

    protected override void Tick()
    {
        if (fSkillActive > 0)
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // The comparison is strict. With fForSeconds 5 and a start at 20, the buff ends on
                // the first Tick after 25.
                if (Targets[i].StartTime + fForSeconds < Time.time)
                {
                    // The owner is removed and added straight back so that an entry remains for
                    // the next trigger.
                    if(RemoveTarget(Owner) == true)
                    {
                        AddTarget(Owner, null, EPlayEffectPosition.Feet);
                    }
                    fSkillActive = 0;

                    // Maximum HP is recalculated again when the bonus ends.
                    if (fMaxHPRate > 0)
                    {
                        Owner.ChangeMaxHP();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The buff icon is offered only while the bonus is active.
    /// </summary>
    public override bool IsShowBuffIcon(Unit ut)
    {
        if (fSkillActive > 0)
        {
            return base.IsShowBuffIcon(ut);
        }

        return false;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        // Death clears the bonus flag and the streak, while the owner's target entry is left in
        // place.
        if (Owner == Victim)
        {
            fSkillActive = 0;
            fCount = 0;
        }
    }

    private void TurnOnEffect(Unit ut)
    {
        // If no rate is positive, the default enum value is passed to CreateEffect.
        EffectNumber.eFX eEffect = default(EffectNumber.eFX);
        if (fAttackPowerRate > 0)
        {
            eEffect = EffectNumber.eFX.BuffAttack;
        }
        else if (fDefRate > 0)
        {
            eEffect = EffectNumber.eFX.BuffDef;
        }
        else if (fMaxHPRate > 0)
        {
            eEffect = EffectNumber.eFX.BuffHP;
        }
        else if (fAttackSpeedRate > 0)
        {
            eEffect = EffectNumber.eFX.BuffAttackSpeed;
        }

        Skill.EPlayEffectPosition ePlayEffectPosOut;
        Effect eft = Singleton<EffectPool>.instance.CreateEffect(eEffect, ut, out ePlayEffectPosOut);
        if (eft != null)
        {
            eft.PlayEffect(ut, ePlayEffectPosOut);
        }
    }
}
