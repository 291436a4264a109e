/*
 * Area seal attack. Active collects every unit in the current area that passes the owner's target
 * filter and plays a throw effect on each. It then attacks the collected units either at once or
 * after fDelayTime through DelayDamage. CalcSkillDamage scales each hit, plays the hit effect at
 * the victim's feet and registers the victim. EnterUnit then calls SetSeal with the debuff effect
 * index, and Tick removes victims once fForSeconds has passed. Before any of this, Action turns
 * the owner toward a unit picked with the same filter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//봉인 - 봉인에 걸리면 패시브 스킬 사용이 불가능해짐.
public class Skill_Allseal : Skill
{
    /// <summary>
    /// Default throw and hit effect indices, replaced when Param4 or Param5 parse as integers. The
    /// debuff index starts at 0.
    /// </summary>
    int iEffIndex_Throw = 3328;
    int iEffIndex_Damage = 2086;
    int iEffIndex_Debuff = 0;

    static readonly private string name_DamageRate = "Skill_Allseal_DamageRate";
    static readonly private string name_ForSeconds = "Skill_Allseal_FS";
    static readonly private string name_DelayTime = "Skill_Allseal_DT";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private CryptoFloat encryptedDelayTime = new CryptoFloat(name_DelayTime, 0);
    private float fDelayTime
    {
        get { return encryptedDelayTime.value; }
        set { encryptedDelayTime.value = value; }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.3f;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // The int cast truncates the duration to whole seconds, so 2.7 becomes 2.
        fForSeconds = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDelayTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param4, out iEff))
            {
                iEffIndex_Throw = iEff;
            }
        }

        if (iEffIndex_Throw > 0)
        {
            PrecacheEffect(iEffIndex_Throw, 3);
        }
        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param5, out iEff))
            {
                iEffIndex_Damage = iEff;
            }
        }
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 3);
        }
        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param6, out iEff))
            {
                iEffIndex_Debuff = iEff;
            }
        }
        if (iEffIndex_Debuff > 0)
        {
            PrecacheEffect(iEffIndex_Debuff, 2);
        }
    }

    public override void Action()
    {

        Unit targetUnit = null;
        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            targetUnit = GC.GetCurrentAreaUnit(e);
            // The loop stops at the first unit that passes the filter Active and IsUsable also
            // use, and the owner then looks at that unit's feet.
            if (Owner.IsCanTarget(targetUnit, false, true, true, true, false))
            {
                break;
            }
        }

        Owner.SetLookat(targetUnit.GetFeetPosition());
        base.Action();
    }

    /// <summary>
    /// Snapshot of the targets taken in Active. DoAttackAction attacks them and then clears the
    /// list.
    /// </summary>
    List<Unit> TargetEnemyList = new List<Unit>(100);

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        // Targets are fixed when Active runs, so a delayed attack hits these units and not ones
        // that entered during fDelayTime.
        TargetEnemyList.Clear();
        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            if (Owner.IsCanTarget(ut, false, true, true, true, false))
            {
                TargetEnemyList.Add(ut);
                if (iEffIndex_Throw > 0)
                {
                    Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Throw, ut.thisGameObject);
                    if (eff != null)
                    {
                        eff.PlayEffect(ut.GetFeetPosition());
                    }
                }
            }
        }

        // A delay of 0 or less attacks within this same call.
        if (fDelayTime > 0.0f)
        {
            StartCoroutine(DelayDamage());
        }
        else
        {
            DoAttackAction();
        }
        return true;
    }

    void DoAttackAction()
    {
        for (int i = 0; i < TargetEnemyList.Count; ++i)
        {
            GC.Attack(Owner, TargetEnemyList[i], this);
        }

        // Clearing after the attacks stops the next Active from hitting stale units.
        TargetEnemyList.Clear();
    }

    IEnumerator DelayDamage()
    {
        yield return new WaitForSeconds(fDelayTime);
        DoAttackAction();
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            if (Owner.IsCanTarget(ut, false, true, true, true, false))
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        {
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
            if (iEffIndex_Damage > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
                if (eff != null)
                {
                    // Unlike the hit effects in the other skills, this one plays at the victim's
                    // feet.
                    eff.PlayEffect(Victim.GetFeetPosition());
                }
            }
        }
        // AddTarget runs after the damage block on every hit, so the victim is registered whatever
        // the effect index.
        AddTarget(Victim, null, Skill.EPlayEffectPosition.Feet, true, false);

        return true;
    }

    /// <summary>
    /// Every unit is reported as sealed, and the argument is not used.
    /// </summary>
    public override bool IsSeal(Unit ut) { return true; }

    //effect
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // The debuff index is passed to SetSeal even when it is 0.
        ut.SetSeal(iEffIndex_Debuff);
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Example: a table duration of 2.7 becomes 2, so a unit registered at time 10 is
            // removed once Time.time passes 12.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target) == true)
                    continue;
            }

            ++i;
        }
    }
}
