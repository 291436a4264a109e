/*
 * An attack-speed buff that triggers after a set number of plain attacks. StartSkill registers the
 * owner as its target and sets the buff end time to now, so no buff is active yet. Each PreAttack
 * with no skill and no evasion counts a hit while IsUsableCoolTime allows. Reaching
 * iConditionCount resets the count, sets fBuffEndTime fForSeconds ahead and moves StartTime to
 * now. GetAddAttackSpeed_Rating returns fIncASRate only before fBuffEndTime.
 */
using UnityEngine;
using LitJson;

public class Skill_QuicknessBlow : Skill
{
    static readonly string name_ConditionCountn = "ConditionCount_QB";
    static readonly string name_ForSeconds = "ForSeconds_QB";
    static readonly string name_IncASRate = "IncASRate_QB";

    CryptoFloat encryptedConditionCount = new CryptoFloat(name_ConditionCountn, 0f);
    protected int iConditionCount
    {
        // The value is stored as a float, and the cast truncates: 3.9 reads as 3.
        get { return (int)(float)encryptedConditionCount.value; }
        set { encryptedConditionCount.value = value; }
    }

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    protected float fForSeconds
    {
        get { return (float)encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedIncASRate = new CryptoFloat(name_IncASRate, 0f);
    float fIncASRate
    {
        get { return (float)encryptedIncASRate.value; }
        set { encryptedIncASRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        iConditionCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Param3 is a percentage: 30 gives 0.3.
        fIncASRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
    }

    int iCount;

    float fBuffEndTime;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }

    /// <summary>
    /// Empty: the skill does all its work through StartSkill, PreAttack and the attack-speed hook.
    /// </summary>
    public override void Action() { }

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
        fBuffEndTime = Time.time;

        AddTarget(Owner, null);
    }

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // Hits count only while IsUsableCoolTime holds. Because StartTime moves to now on each
        // trigger, counting for the next buff waits until that check passes again.
        if (sk == null && !bEvasion && IsUsableCoolTime())
        {
            iCount++;
            // With iConditionCount at 0 or 1, every counted hit triggers. With 3, every third
            // counted hit does.
            if (iCount >= iConditionCount)
            {
                iCount = 0;
                fBuffEndTime = Time.time + fForSeconds;

                StartTime = Time.time;// 次に使えるのは効果時間から開始
            }
        }
        return true;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        // The test is strict, so at exactly fBuffEndTime the bonus is already gone.
        if (fBuffEndTime > Time.time)
            return fIncASRate;

        return 0f;
    }
}
