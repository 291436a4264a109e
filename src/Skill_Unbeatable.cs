/*
 * Registers the owner as its own target for a set number of seconds. During that time it reports
 * invincibility for any unit and calls SetInvincible when the owner is entered. The AI uses it by
 * chance only while the owner's health ratio is under a threshold and the owner is neither already
 * invincible nor isIceMan. Tick ends it on death or timeout.
 */
using UnityEngine;

//무적 상태로 있게 만드는 스킬
public class Skill_Unbeatable : Skill
{
    private static readonly string name_ForSeconds = "Skill_Unbeatable";
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    /// <summary>
    /// Defaults until SetParameters replaces them: the AI acts below 50% health with a 70% chance.
    /// </summary>
    float fHPRate = 0.5f;
    float fActiveRate = 0.7f;

    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }

        set
        {
            encryptedForSeconds.value = value;
        }
    }
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Both rates are percents from the evaluator, divided by 100.
        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fActiveRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

        // Effect 1005 is precached with one instance each time parameters are loaded.
        Singleton<EffectPool>.instance.ForcePrecache(1005, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;
        if (CalculateGameManager.instance.GetCalculateGame().IsInvincible(Owner) || Owner.isIceMan)
            return false;

        // At or above fHPRate the AI never uses the skill; below it, the fActiveRate random check
        // decides.
        float fCurHPRate = (float)(Owner.GetHP() / Owner.GetMaxHP());
        if (fCurHPRate < fHPRate)
            return Utility.Math.IsInRandom(fActiveRate);

        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        Owner.SetInvincible();

        return true;
    }

    /// <summary>
    /// Returns true for any unit passed in.
    /// </summary>
    public override bool IsInvincible(Unit ut)
    {
        return true;
    }

    protected override void Tick()
    {
        // On the owner's death every target is removed at once instead of waiting for the timer.
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            i++;
        }
    }
}
