/*
 * Heals units on the owner's team when they receive crowd control of the same kind as this skill's
 * property. Tick keeps Targets matched to the current area's units that the owner can target, and
 * EnterUnit and LeaveUnit attach and detach delegate_CrowdControl on each of them. A matching hit
 * starts DelayHeal, which heals the victim one frame later by a share of the owner's max HP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class Skill_CCRecovery : Skill
{
    private static readonly string name_Recovery = "Skill_CCRecovery";

    private float fRecovery { get { return encryptedRecovery.value; } set { encryptedRecovery.value = value; } }

    private CryptoFloat encryptedRecovery = new CryptoFloat(name_Recovery, 0f);

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage of the owner's max HP, so 5 becomes 0.05.
        fRecovery = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // Target membership is refreshed every 0.5 s.
        TickTime = 0.5f;
        TickTime_AutoAI = 0f;
    }
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }

    private bool delegate_CrowdControl(Unit Victim, Skill sk, float time)
    {
        if (Owner.GetTeamIndex() != Victim.GetTeamIndex())
            return false;

        // Only CC whose property equals this skill's property leads to a heal.
        if (sk.GetSkillProperty() != GetSkillProperty())
            return false;

        StartCoroutine(DelayHeal(Victim));

        // Returns false even after scheduling a heal, unlike the handler in Skill_CCClear.
        return false;
    }

    IEnumerator DelayHeal(Unit HealTarget)
    {
        // Waits one frame before healing.
        yield return null;

        //Heal
        double dHeal = Owner.GetMaxHP() * fRecovery;

        // Example: an owner max HP of 2000 and fRecovery of 0.05 heal 100. A zero or negative
        // result heals nothing and plays no effect.
        if (dHeal > 0)
        {
            GC.Heal(Owner, HealTarget, dHeal, this, null);

            EPlayEffectPosition pep;
            Effect effHeal = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, HealTarget, out pep);
            if (effHeal)
            {
                effHeal.PlayEffect(HealTarget, pep);
            }
        }
    }

    public override bool EnterUnit(Unit ut)
    {
        if (false == base.EnterUnit(ut))
            return false;

        ut.delegate_CrowdControl += delegate_CrowdControl;
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        ut.delegate_CrowdControl -= delegate_CrowdControl;
    }

    protected override void Tick()
    {
        // A dead owner drops all targets and skips the scan.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }
        //범위 밖으로 나간 타겟 찾아서 제거

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit AreaUnit = GC.GetCurrentAreaUnit(i);
            TargetElement existtarget = FindTarget(AreaUnit);

            // A newly targetable unit is added and a unit that is no longer targetable is removed.
            // Units already in the right state are left alone.
            if (Owner.IsCanTarget(AreaUnit, true, true, false, true, false))
            {
                if (existtarget == null)
                {
                    AddTarget(AreaUnit, null, EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                if (existtarget != null)
                {
                    RemoveTarget(AreaUnit);
                }
            }
        }
    }
}
