/*
 * Lowers the maximum HP of every targetable unit in the area for a fixed time after activation,
 * with a configured cap on the reduction. Active adds each unit that passes the owner's targeting
 * check. EnterUnit plays the effect, calls ChangeLimitMaxHP with the rate and the cap, and records
 * the amount it reports for that unit. GetAddMaxHP_Rating returns that recorded amount, LeaveUnit
 * calls ChangeMaxHP and forgets the unit, and Tick removes targets whose duration has passed.
 */
using System.Collections.Generic;
using Utility;

public class Skill_DecHPAlltemp : Skill
{
    private static readonly string name_DecRate = "Skill_DecHPAlltemp";
    private static readonly string name_ForSeconds = "Skill_DecHPAlltemp_FS";
    private static readonly string name_MaxDecHPValue = "Skill_DecHPAlltemp_MaxDecHPValue";

    private float fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private float fMaxDecHPValue
    {
        get { return encryptedMaxDecHPValue.value; }
        set { encryptedMaxDecHPValue.value = value; }
    }

    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedMaxDecHPValue = new CryptoFloat(name_MaxDecHPValue, 0);

    int iEffectBuff;

    /// <summary>
    /// Holds the amount reported by ChangeLimitMaxHP for each unit, from EnterUnit until LeaveUnit.
    /// Units not in the map count as 0.
    /// </summary>
    Dictionary<Unit, float> UnitMap = new Dictionary<Unit, float>();

    /// <summary>
    /// 일정시간동안 모든 적들의 최대 HP를 감소합니다.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage: 20 becomes -0.2. Param1 is the duration in seconds.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * (-0.01f);

        int EffectIndex = 0;
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectBuff = EffectIndex;

        PrecacheEffect(iEffectBuff, 3);

        // Param4 gives the cap that is passed along with the rate to ChangeLimitMaxHP.
        fMaxDecHPValue = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
    }
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false) return false;

        if (iEffectBuff > 0)
        {
            EPlayEffectPosition TargetBone;

            Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out TargetBone);
            if (effect != null)
                effect.PlayEffect(ut, TargetBone);
        }

        float fResultHP = 0f;
        // fResultHP is the value ChangeLimitMaxHP writes out, and it is what GetAddMaxHP_Rating
        // will later report for this unit.
        ut.ChangeLimitMaxHP(out fResultHP, fDecRate, fMaxDecHPValue);

        // Dictionary.Add throws on an existing key, so any earlier entry for a unit that enters
        // again is removed first and the newest result wins.
        if (UnitMap.ContainsKey(ut))
            UnitMap.Remove(ut);

        UnitMap.Add(ut, fResultHP);

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
        // ChangeMaxHP runs while the unit's entry is still in UnitMap, and the entry is removed
        // only afterwards.
        ut.ChangeMaxHP();

        if (UnitMap.ContainsKey(ut))
            UnitMap.Remove(ut);
    }

    /// <summary>
    /// Returns the recorded amount for ut, or 0 for a unit this skill has not entered.
    /// </summary>
    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (UnitMap.ContainsKey(ut))
            return UnitMap[ut];
        else
            return 0f;
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, false, true, false, true))
                continue;

            // No effect is passed here, because EnterUnit creates it for each target.
            AddTarget(ut, null, EPlayEffectPosition.Feet, true);
        }

        return true;
    }

    #region Tick 관련

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Expiry works as in the other timed skills: StartTime 2 with fForSeconds 10 ends
            // after Time.time 12. A successful RemoveTarget leaves i unchanged, so the same slot
            // is checked again.
            if ((Targets[i].StartTime + fForSeconds) < UnityEngine.Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            else
            {
                i++;
            }
        }

    }

    #endregion
}
