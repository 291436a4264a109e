/*
 * Counts the owner's attacks made without a skill and, once a configured number land without an
 * evasion, can hand that attack to this skill. PreAttack keeps the counter and may replace the
 * attack's skill reference. PostDied clears the counter when the owner dies.
 */
using UnityEngine;

public class Skill_HRCC : Skill
{
    static readonly string name_Condition = "Skill_HRCC_Condtion";
    static readonly string name_Count = "Skill_HRCC_Count";

    CryptoFloat encryptedCondition = new CryptoFloat(name_Condition, 0);
    CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);

    protected float fCondition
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

    protected float fCount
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

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // This is the hit count needed to trigger, used as is without scaling by 0.01.
        fCondition = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));

        fCount = 0;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0;
        TickTime_AutoAI = 0;
    }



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
        AddTarget(Owner, null, EPlayEffectPosition.Feet);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // Only attacks with no skill attached count.
        if (sk == null)
        {
            // An evasion resets the streak and any other attack adds one, so with fCondition 4 the
            // fourth straight hit triggers.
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
                // Because sk is passed by ref, setting it to this makes the caller treat the
                // attack as this skill's, unless the skill property is Active.
                if (GetSkillProperty() != ESkillProperty.Active)
                {
                    sk = this;
                }

                // The counter restarts after triggering, even when sk was not replaced.
                fCount = 0;
            }
        }
        return true;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Victim == Owner)
        {
            fCount = 0;
        }
    }
}
