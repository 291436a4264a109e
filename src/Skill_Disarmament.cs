/*
 * Passive skill that counts the owner's consecutive landed normal attacks. When the count reaches
 * iMaxCount, the victim becomes a target for fForSeconds, during which the rating getters lower
 * its attack power, defense, max HP and attack speed. An evaded attack resets the count. The owner
 * stays a target from StartSkill on, gets 0 from every getter, and is never expired by Tick. The
 * max HP loss is applied through ChangeLimitMaxHP on entry, its result is kept in UnitMap, and
 * ChangeMaxHP is called on leave.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_Disarmament : Skill
{
    private static readonly string name_ForSeconds = "Skill_Disarmament_FS";
    private static readonly string name_DecAttackPowerRate = "Skill_Disarmament_APR";
    private static readonly string name_DecDefRate = "Skill_Disarmament_DR";
    private static readonly string name_DecMaxHPRate = "Skill_Disarmament_MHPR";
    private static readonly string name_DecAttackSpeedRate = "Skill_Disarmament_ASR";
    private static readonly string name_MaxDecHPValue = "Skill_Disarmament_MaxDecHPValue";

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

    CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0f);
    float fAttackPowerRate { get { return encryptedAttackPowerRate.value; } set { encryptedAttackPowerRate.value = value; } }

    CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0f);
    float fDefRate { get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }

    CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_DecMaxHPRate, 0f);
    float fMaxHPRate { get { return encryptedMaxHPRate.value; } set { encryptedMaxHPRate.value = value; } }

    CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0f);
    float fAttackSpeedRate { get { return encryptedAttackSpeedRate.value; } set { encryptedAttackSpeedRate.value = value; } }

    CryptoFloat encryptedMaxDecHPValue = new CryptoFloat(name_MaxDecHPValue, 0f);
    float fMaxDecHPValue { get { return encryptedMaxDecHPValue.value; } set { encryptedMaxDecHPValue.value = value; } }


    /// <summary>
    /// The default of 10 is replaced by Param1 in SetParameters.
    /// </summary>
    int iMaxCount = 10;
    int iCount;

    /// <summary>
    /// Holds, per affected unit, the value ChangeLimitMaxHP produced on entry, so
    /// GetAddMaxHP_Rating can report it.
    /// </summary>
    Dictionary<Unit, float> UnitMap = new Dictionary<Unit, float>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // The four rates are stored as negative fractions: a Param3 of 20 gives fAttackPowerRate
        // -0.2.
        fAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
        fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
        fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * -0.01f;
        fMaxDecHPValue = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);

        // Only the effect of the first negative rate is precached, in the same priority order that
        // TurnOnEffect uses.
        if (fAttackPowerRate < 0f)
            Singleton<EffectPool>.instance.ForcePrecache(1501, 2);
        else if (fDefRate < 0f)
            Singleton<EffectPool>.instance.ForcePrecache(1505, 2);
        else if (fMaxHPRate < 0f)
            Singleton<EffectPool>.instance.ForcePrecache(1507, 2);
        else if (fAttackSpeedRate < 0f)
            Singleton<EffectPool>.instance.ForcePrecache(1503, 2);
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
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        if (ut == Owner)
            return 0f;

        return fAttackPowerRate;
    }
    public override float GetAddDefense_Rating(Unit ut)
    {
        if (ut == Owner)
            return 0f;

        return fDefRate;
    }
    public override float GetAddMaxHP_Rating(Unit ut)
    {
        // Unlike the other getters, this returns only the stored value. The owner, and units that
        // entered while fMaxHPRate was not negative, get 0.
        if (UnitMap.ContainsKey(ut))
            return UnitMap[ut];
        else
            return 0f;
    }
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (ut == Owner)
            return 0f;

        return fAttackSpeedRate;
    }
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        if (ut != Owner)
        {
            if (fMaxHPRate < 0f)
            {
                float v = 0f;
                ut.ChangeLimitMaxHP(out v, fMaxHPRate, fMaxDecHPValue);

                // Dictionary.Add throws on a duplicate key, so an existing entry is removed first
                // and re-entry overwrites the old value.
                if (UnitMap.ContainsKey(ut))
                    UnitMap.Remove(ut);
                UnitMap.Add(ut, v);
            }
        }

        return true;
    }
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        if (ut != Owner)
        {
            // This uses the same condition as EnterUnit, so ChangeMaxHP is called only on units
            // that had the limit applied.
            if (fMaxHPRate < 0f)
            {
                ut.ChangeMaxHP();
            }
        }

        if (UnitMap.ContainsKey(ut))
            UnitMap.Remove(ut);
    }
    public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Attacker == Owner)
        {
            // Only normal attacks, or skills that are not skill attacks, advance the streak.
            if (sk == null || sk.IsSkillAttack() == false)
            {
                if (bEvasion)
                {
                    // An evasion resets the streak: with iMaxCount 3, the sequence hit, hit,
                    // evade, hit leaves iCount at 1.
                    iCount = 0;
                }
                else
                {
                    iCount++;
                    // Because of >=, an iMaxCount of 1 or less triggers the debuff on every landed
                    // hit.
                    if (iCount >= iMaxCount)
                    {
                        AddTarget(Victim, null, EPlayEffectPosition.Feet);
                        TurnOnEffect(Victim);
                        // Resetting after a trigger makes the debuff fire on every iMaxCount-th
                        // landed hit, such as the 10th and 20th.
                        iCount = 0;
                    }
                }
            }
        }
        return true;
    }
    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // A non-owner target whose StartTime is more than fForSeconds old is removed. When
            // RemoveTarget succeeds, i is not advanced, so the element now at that index is
            // checked next.
            if (Targets[i].Target != Owner &&
                Targets[i].StartTime + fForSeconds < Time.time &&
                RemoveTarget(Targets[i].Target))
                continue;
            i++;
        }
    }
    public override bool IsShowBuffIcon(Unit ut)
    {
        // The buff icon is hidden on the owner only; other units use the base rule.
        if (Owner != ut)
            return base.IsShowBuffIcon(ut);
        return false;
    }
    private void TurnOnEffect(Unit ut)
    {
        // If no rate is negative, eEffect stays 0 and that value is passed to CreateEffect.
        EffectNumber.eFX eEffect = 0;
        if (fAttackPowerRate < 0f)
            eEffect = EffectNumber.eFX.DebuffAttack;
        else if (fDefRate < 0f)
            eEffect = EffectNumber.eFX.DebuffDef;
        else if (fMaxHPRate < 0f)
            eEffect = EffectNumber.eFX.DebuffHP;
        else if (fAttackSpeedRate < 0f)
            eEffect = EffectNumber.eFX.DebuffAttackSpeed;

        // This initial value is overwritten by the out parameter of CreateEffect.
        Skill.EPlayEffectPosition ePosition = Skill.EPlayEffectPosition.AttachBone;
        Effect eff = Singleton<EffectPool>.instance.CreateEffect(eEffect, ut, out ePosition);
        if (eff != null)
            eff.PlayEffect(ut, ePosition);
    }
}
