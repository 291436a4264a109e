/*
 * A passive boss skill that, once battle begins, steadily raises its owner's attack power rating
 * and its resistance to crowd control and debuffs. StartSkill registers the owner as the skill's
 * target, and StartBattleState at BattleBegin restarts that target's step clock and zeroes the
 * running totals. Each Tick then adds one step for each overdue target, capping both resistances
 * at their maxima. The Get overrides return the current totals, which fall back to zero while the
 * owner is dead.
 */
using System;
using UnityEngine;

public class Skill_Bosscry2 : Skill
{
    public float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
    /// <summary>
    /// Cur values are running totals that Tick grows and the getters return. Inc and Max values are
    /// per-step amounts and caps, fixed by SetParameters.
    /// </summary>
    private float fIncAttackPowerRate { get { return encryptedIncAttackPowerRate.value; } set { encryptedIncAttackPowerRate.value = value; } }
    private float fCurAttackPowerRate { get { return encryptedAddAttackPowerRate.value; } set { encryptedAddAttackPowerRate.value = value; } }
    private float fIncResistCCVal { get { return encryptedIncResistCCVal.value; } set { encryptedIncResistCCVal.value = value; } }
    private float fCurResistCCVal { get { return encryptedAddResistCCVal.value; } set { encryptedAddResistCCVal.value = value; } }
    private float fMaxResistCCVal { get { return encryptedMaxResistCCVal.value; } set { encryptedMaxResistCCVal.value = value; } }
    private float fIncResistDebuffVal { get { return encryptedIncResistDebuffVal.value; } set { encryptedIncResistDebuffVal.value = value; } }
    private float fCurResistDebuffVal { get { return encryptedAddResistDebuffVal.value; } set { encryptedAddResistDebuffVal.value = value; } }
    private float fMaxResistDebuffVal { get { return encryptedMaxResistDebuffVal.value; } set { encryptedMaxResistDebuffVal.value = value; } }

    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedIncAttackPowerRate = new CryptoFloat(name_IncAttackPowerRate, 0);
    CryptoFloat encryptedAddAttackPowerRate = new CryptoFloat(name_AddAttackPowerRate, 0);
    CryptoFloat encryptedIncResistCCVal = new CryptoFloat(name_IncResistCCVal, 0);
    CryptoFloat encryptedAddResistCCVal = new CryptoFloat(name_AddResistCCVal, 0);
    CryptoFloat encryptedMaxResistCCVal = new CryptoFloat(name_MaxResistCCVal, 0);
    CryptoFloat encryptedIncResistDebuffVal = new CryptoFloat(name_IncResistDebuffVal, 0);
    CryptoFloat encryptedAddResistDebuffVal = new CryptoFloat(name_AddResistDebuffVal, 0);
    CryptoFloat encryptedMaxResistDebuffVal = new CryptoFloat(name_MaxResistDebuffVal, 0);

    static readonly string name_TickSeconds = "Skill_Bosscry2_TS";
    static readonly string name_IncAttackPowerRate = "Skill_Bosscry2_IAPR";
    static readonly string name_AddAttackPowerRate = "Skill_Bosscry2_AAPR";
    static readonly string name_IncResistCCVal = "Skill_Bosscry2_IRCV";
    static readonly string name_AddResistCCVal = "Skill_Bosscry2_ARCV";
    static readonly string name_MaxResistCCVal = "Skill_Bosscry2_MRCV";
    static readonly string name_IncResistDebuffVal = "Skill_Bosscry2_IRDV";
    static readonly string name_AddResistDebuffVal = "Skill_Bosscry2_ADDV";
    static readonly string name_MaxResistDebuffVal = "Skill_Bosscry2_IDDV";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is used directly as seconds per step. Params 2 to 6 are percentages turned into
        // fractions, e.g. a Param2 of 5 adds 0.05 to the attack power rating per step.
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fIncResistCCVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fMaxResistCCVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fIncResistDebuffVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
        fMaxResistDebuffVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;

        // Totals restart from zero on every call, so any ramp already built up is dropped.
        fCurAttackPowerRate = 0f;
        fCurResistCCVal = 0f;
        fCurResistDebuffVal = 0f;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // These are the skill's own TickTime fields, not the per-target TickTime that Tick
        // compares against fTickSeconds.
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
        // The owner becomes the target, and that entry's TickTime serves as the clock for ramp
        // steps.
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
        // At BattleBegin the clock restarts from now, so the first step lands fTickSeconds into
        // the battle and time spent before it does not count. Other battle states change nothing.
        if (State == GameController.BattleState.BattleBegin)
        {
            var te = FindTarget(Owner);
            if (te != null)
                te.TickTime = Time.time;

            fCurAttackPowerRate = 0;
            fCurResistCCVal = 0;
            fCurResistDebuffVal = 0;
        }
    }

    // 공격력 증가/감소 ////////////////////////////////////////////////
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fCurAttackPowerRate;
    }

    // 지속효과////////////////////////////////////////////////////////
    protected override void Tick()
    {
        // While the owner is dead the totals stay at zero and the clock is reset to now on every
        // Tick, so the first step after isDied clears comes a full fTickSeconds later.
        if (Owner.isDied)
        {
            fCurAttackPowerRate = 0;
            fCurResistCCVal = 0;
            fCurResistDebuffVal = 0;
            if (Targets.Count > 0)
                Targets[0].TickTime = Time.time;
            return;
        }

        // Each overdue target adds one step and moves its clock forward by exactly fTickSeconds
        // rather than to now, so a backlog of several intervals is worked off one step per Tick
        // call. All targets feed the same shared totals.
        for (int i = 0; i < Targets.Count; ++i)
        {
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                // Attack power has no configured cap. This check only clamps a total that has
                // reached float.MaxValue, or overflowed to infinity, back to float.MaxValue.
                if (fCurAttackPowerRate < float.MaxValue)
                    fCurAttackPowerRate += fIncAttackPowerRate;
                else
                    fCurAttackPowerRate = float.MaxValue;

                // The ramp stops at the cap: with an increment of 0.2 and a max of 0.5 the total
                // goes 0.2, 0.4, 0.5 and then stays at 0.5. A total already above the cap is
                // pulled down to it.
                if (fCurResistCCVal <= fMaxResistCCVal)
                    fCurResistCCVal = Mathf.Min(fCurResistCCVal + fIncResistCCVal, fMaxResistCCVal);
                else
                    fCurResistCCVal = fMaxResistCCVal;

                if (fCurResistDebuffVal <= fMaxResistDebuffVal)
                    fCurResistDebuffVal = Mathf.Min(fCurResistDebuffVal + fIncResistDebuffVal, fMaxResistDebuffVal);
                else
                    fCurResistDebuffVal = fMaxResistDebuffVal;

                Targets[i].TickTime += fTickSeconds;
            }
        }
    }

    // 디버프 저항/////////////////////////////////////////////////////
    public override float GetAddResistDebuff_Value(Unit ut)
    {
        return fCurResistDebuffVal;
    }
    /// <summary>
    /// Freezing, paralysis, petrifaction, stun, distract, airborne and oppression resistance all
    /// return the same CC total, so these kinds ramp and cap together, whatever unit is asked
    /// about.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistStun_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fCurResistCCVal;
    }
}
