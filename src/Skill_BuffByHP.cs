/*
 * An activated self-buff that becomes usable only once the owner's HP falls to a set fraction, and
 * that raises one stat chosen by BuffBaseStat for fForSeconds. IsUsable checks the battle state, a
 * one-second grace period after battle begins, the cooldown and the owner's HP. Action records the
 * start time and Active adds the owner as target. The rating getter that matches BuffBaseStat
 * returns fIncBuffRate and the others return 0, until Tick removes all targets once the duration
 * has passed.
 */
using System;
using UnityEngine;

public class Skill_BuffByHP : Skill
{
    /// <summary>
    /// Selects the stat to buff: 0 attack power, 1 defense, 2 max HP, 3 attack speed. Any other
    /// value buffs nothing.
    /// </summary>
    private int BuffBaseStat = 0;
    private float fActiveHpRate { get { return encryptedActiveHpRate.value; } set { encryptedActiveHpRate.value = value; } }
    private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    private float fIncBuffRate { get { return encryptedIncBuffRate.value; } set { encryptedIncBuffRate.value = value; } }
    CryptoFloat encryptedActiveHpRate = new CryptoFloat(name_ActiveHpRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedIncBuffRate = new CryptoFloat(name_IncBuffRate, 0);

    static readonly string name_ActiveHpRate = "BuffByHP_AHR";
    static readonly string name_ForSeconds = "BuffByHP_FS";
    static readonly string name_IncBuffRate = "BuffByHP_IBR";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fActiveHpRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Unlike the other parameters, this one is parsed as a plain integer rather than evaluated
        // with the skill level. Text that is not an integer makes int.Parse throw.
        BuffBaseStat = int.Parse(Res_Skill.Param3);
        fIncBuffRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
    }

    public override bool IsUsable()
    {
        if (GC.battleState != GameController.BattleState.BattleBegin || Owner.isDied)
            return false;

        // Blocks use during the first second after the battle began.
        if (GC.BattleBeginStartTime + 1 > Time.time)
            return false;

        if (IsUsableCoolTime() == false)
            return false;

        // Usable only at or below the HP fraction, e.g. with 0.3 an owner at 350 of 1000 HP (0.35)
        // is refused, while one at 300 of 1000 is allowed.
        if ((float)Owner.GetHP() / (float)Owner.GetMaxHP() > fActiveHpRate)
            return false;

        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    public override void Action()
    {
        StartTime = Time.time;
        Active();
    }
    public override bool Active()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;
        // A max HP buff changes the unit's maximum, so ChangeMaxHP is called when the unit enters
        // and again after base.LeaveUnit when it leaves. The other stats need no such call here.
        if (BuffBaseStat == 2)
            ut.ChangeMaxHP();

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
        if (BuffBaseStat == 2)
            ut.ChangeMaxHP();
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        if (BuffBaseStat != 0)
            return 0.0f;
        return fIncBuffRate;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (BuffBaseStat != 1)
            return 0.0f;
        return fIncBuffRate;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (BuffBaseStat != 2)
            return 0.0f;
        return fIncBuffRate;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (BuffBaseStat != 3)
            return 0.0f;
        return fIncBuffRate;
    }

    protected override void Tick()
    {
        // Once the first target's StartTime is more than fForSeconds in the past, every target is
        // removed, which ends the buff.
        if (Targets.Count > 0 && Targets[0].StartTime + fForSeconds < Time.time)
        {
            RemoveAllTargets();
        }
    }
}
