/*
 * A passive boss skill that ramps its owner's attack power rating during battle and reflects part
 * of any damage the owner takes back at the attacker. The reflected share climbs from a minimum to
 * a maximum. StartSkill registers the owner as target, StartBattleState restarts that target's
 * step clock at BattleBegin, and each Tick adds one step per overdue target. PostTakeDamage
 * applies the current reflect rate whenever the owner is the victim, and death resets attack power
 * to zero and reflection to its minimum.
 */
using System;
using UnityEngine;

public class Skill_Bosscry3 : Skill
{
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedIncAttackPowerRate = new CryptoFloat(name_IncAttackPowerRate, 0);
    /// <summary>
    /// Cur values are running totals changed by Tick. Inc, Min and Max are fixed by SetParameters.
    /// </summary>
    CryptoFloat encryptedCurAttackPowerRate = new CryptoFloat(name_CurAttackPowerRate, 0);
    CryptoFloat encryptedIncReflectDamageRate = new CryptoFloat(name_IncReflectDamageRate, 0);
    CryptoFloat encryptedCurReflectDamageRate = new CryptoFloat(name_CurReflectDamageRate, 0);
    CryptoFloat encryptedMinReflectDamageRate = new CryptoFloat(name_MinReflectDamageRate, 0);
    CryptoFloat encryptedMaxReflectDamageRate = new CryptoFloat(name_MaxReflectDamageRate, 0);

    static readonly string name_TickSeconds = "Skill_Bosscry3_TS";
    static readonly string name_IncAttackPowerRate = "Skill_Bosscry3_IAPR";
    static readonly string name_CurAttackPowerRate = "Skill_Bosscry3_CAPR";
    static readonly string name_IncReflectDamageRate = "Skill_Bosscry3_IRDR";
    static readonly string name_CurReflectDamageRate = "Skill_Bosscry3_CRDR";
    static readonly string name_MinReflectDamageRate = "Skill_Bosscry3_MINRBR";
    static readonly string name_MaxReflectDamageRate = "Skill_Bosscry3_MAXRBR";

    private float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
    private float fIncAttackPowerRate { get { return encryptedIncAttackPowerRate.value; } set { encryptedIncAttackPowerRate.value = value; } }
    private float fCurAttackPowerRate { get { return encryptedCurAttackPowerRate.value; } set { encryptedCurAttackPowerRate.value = value; } }
    private float fIncReflectDamageRate { get { return encryptedIncReflectDamageRate.value; } set { encryptedIncReflectDamageRate.value = value; } }
    private float fCurReflectDamageRate { get { return encryptedCurReflectDamageRate.value; } set { encryptedCurReflectDamageRate.value = value; } }
    private float fMinReflectDamageRate { get { return encryptedMinReflectDamageRate.value; } set { encryptedMinReflectDamageRate.value = value; } }
    private float fMaxReflectDamageRate { get { return encryptedMaxReflectDamageRate.value; } set { encryptedMaxReflectDamageRate.value = value; } }

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is seconds per step. Params 2 to 5 are percentages scaled to fractions, e.g. a
        // Param3 of 10 makes reflection start at 0.1.
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fMinReflectDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fIncReflectDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fMaxReflectDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

        fCurAttackPowerRate = 0f;
        // Reflection starts at its minimum rather than zero, so some damage is reflected from the
        // very first hit.
        fCurReflectDamageRate = fMinReflectDamageRate;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.3f;
        TickTime_AutoAI = 0;
    }
    // 버튼 활성화 조건 /////////////////////////////////////////////////
    public override bool IsUsable()
    {
        return true;
    }

    // AI 활성화 조건 ///////////////////////////////////////////////////
    public override bool IsUsableAI()
    {
        return true;
    }

    // 버튼조작 //////////////////////////////////////////////////////////
    public override void Action()
    {
    }

    // 동작시작 //////////////////////////////////////////////////////////
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    // 발동////////////////////////////////////////////////////////////
    public override bool IsSkillAttack()
    {
        return false;
    }

    // 전투 상태 변경 //////////////////////////////////////////////////
    public override void StartBattleState(GameController.BattleState State)
    {
        // Only the step clock restarts here. Totals built up before this point are kept until
        // SetParameters runs or the owner dies.
        if (State == GameController.BattleState.BattleBegin)
        {
            var te = FindTarget(Owner);
            if (te != null)
                te.TickTime = Time.time;
        }
    }

    // 공격력 증가/감소 ////////////////////////////////////////////////
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fCurAttackPowerRate;
    }

    // 반사데미지 //////////////////////////////////////////////////////
    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing,
                                        Skill sk, float fOrigDamage)
    {
        // Damage dealt to any unit other than the owner is ignored.
        if (Owner != Victim)
            return true;
        // The reflected amount is a share of fDamage as received, e.g. 200 damage at a rate of 0.3
        // sends 60 back. It is marked as not critical, not evaded and not piercing, and it also
        // serves as its own original damage.
        float fNewDamage = fDamage * fCurReflectDamageRate;
        bool bIsCritical = false;
        bool bEvasion_1 = false;
        bool bPiercing_1 = false;
        float fNewOrigDamage = fNewDamage;
        // The owner is passed as the attacker and this skill as the source. Only local copies are
        // passed by ref, so whatever TickDamage changes does not alter the damage the owner took.
        Attacker.TakeDamage(Owner, ref fNewDamage, ref bIsCritical, ref bEvasion_1, ref bPiercing_1,
                            this, ref fNewOrigDamage);
        return true;
    }

    // 지속효과////////////////////////////////////////////////////////
    protected override void Tick()
    {
        // While the owner is dead, attack power is held at zero, reflection at its minimum, and
        // the clock at now, so ramping resumes a full interval after isDied clears.
        if (Owner.isDied)
        {
            fCurAttackPowerRate = 0f;
            fCurReflectDamageRate = fMinReflectDamageRate;
            if (Targets.Count > 0)
                Targets[0].TickTime = Time.time;
            return;
        }

        // Uses the same step clock as Skill_Bosscry2: one step per call for each overdue target,
        // with its clock advanced by exactly fTickSeconds.
        for (int i = 0; i < Targets.Count; ++i)
        {
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                if (fCurAttackPowerRate < float.MaxValue)
                    fCurAttackPowerRate += fIncAttackPowerRate;
                else
                    fCurAttackPowerRate = float.MaxValue;
                // Reflection climbs per step but never exceeds the maximum, e.g. min 0.1, inc 0.05
                // and max 0.2 give 0.15, then 0.2, then 0.2 again.
                fCurReflectDamageRate = Mathf.Min(fMaxReflectDamageRate, fCurReflectDamageRate + fIncReflectDamageRate);

                Targets[i].TickTime += fTickSeconds;
            }
        }
    }
}
