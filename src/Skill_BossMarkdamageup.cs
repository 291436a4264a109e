/*
 * Tracks marks on units hit by the owner's normal attacks and turns them into bonus damage.
 * PreAttack is the entry point for the owner's attacks made without a skill or with a non-attack
 * skill. On a landed hit it adds marks through the AddTarget override, on an evaded one it strips
 * them through the RemoveTarget override, and then it adds the bonus from the victim's remaining
 * count. The owner's own entry, added in StartSkill, bypasses the mark counting in both overrides.
 * The owner's death clears every entry.
 */
using UnityEngine;
using Utility;

/// <summary>
/// Boss passive that stacks marks on units the owner hits with normal attacks. Each mark adds
/// fIncDamageRate of the original damage; an evaded hit removes marks instead.
/// </summary>
public class Skill_BossMarkdamageup : Skill
{
    // General Parameter
    private static readonly string name_IncDamageRate = "Skill_Fightbackdamageup_IDR";
    private CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0.0f);
    private float fIncDamageRate { get { return encryptedIncDamageRate.value; } set { encryptedIncDamageRate.value = value; } }

    private static readonly string name_IncMarkCount = "Skill_Fightbackdamageup_IMC";
    private CryptoFloat encryptedIncMarkCount = new CryptoFloat(name_IncMarkCount, 0.0f);
    private float fIncMarkCount { get { return encryptedIncMarkCount.value; } set { encryptedIncMarkCount.value = value; } }

    private static readonly string name_DecMarkCount = "Skill_Fightbackdamageup_DMC";
    private CryptoFloat encryptedDecMarkCount = new CryptoFloat(name_DecMarkCount, 0.0f);
    private float fDecMarkCount { get { return encryptedDecMarkCount.value; } set { encryptedDecMarkCount.value = value; } }

    private int iEffIndex_Cumulative = 1035;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fIncDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
        fIncMarkCount = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        // Mark counts are truncated to int when used, so 2.7 counts as 2.
        fDecMarkCount = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);

        int iTempEffIndex;
        if (int.TryParse(this.Res_Skill.Param4, out iTempEffIndex))
        {
            // A Param4 that is not an integer keeps the current effect index.
            iEffIndex_Cumulative = iTempEffIndex;
        }


        if (iEffIndex_Cumulative > 0)
            PrecacheEffect(iEffIndex_Cumulative, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }


    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // 스킬 주인과 공격자가 다르면 체크X
        if (Owner != Attacker)
            return true;

        // 물리 공격만
        if (sk == null || sk.IsSkillAttack() == false)
        {
            if (bEvasion == false)
            {
                AddTarget(Victim);
            }
            else
            {
                RemoveTarget(Victim);
            }

            // Marks are updated before the lookup, so the bonus already counts this hit's mark. An
            // evaded hit still gets a bonus from any marks left after the removal.
            TargetElement target = FindTarget(Victim);

            if (target != null)
            {
                // For example, 3 marks at a 10% rate on a 100 original damage add 30 to the hit.
                fDamage += target.iOverlapCount * fOrigDamage * fIncDamageRate;
            }
        }
        return true;
    }

    protected override bool AddTarget(Unit ut, Effect mEffect = null, EPlayEffectPosition pep = EPlayEffectPosition.Feet, bool bReAddExistTarget = true, bool bNeedRefreshTime = false)
    {
        // 스킬 주인은 스택 스킬 증가 하지 않는다.
        if (ut == Owner)
            return base.AddTarget(ut, mEffect, pep, bReAddExistTarget, bNeedRefreshTime);

        TargetElement target = FindTarget(ut);

        if (target == null)
        {
            if (base.AddTarget(ut, mEffect, pep, bReAddExistTarget, bNeedRefreshTime))
            {
                target = FindTarget(ut);
                if (target != null)
                {
                    // A new entry is set to fIncMarkCount marks, and an existing one gains
                    // fIncMarkCount more.
                    target.iOverlapCount = (int)fIncMarkCount;
                }
            }
        }
        else
        {
            target = FindTarget(ut);
            if (target != null)
            {
                target.iOverlapCount += (int)fIncMarkCount;
            }
        }

        // The stack effect plays after every non-owner call, whether the entry was new or already
        // present.
        Effect effCombo = EffectPool.instance.GetEffect(iEffIndex_Cumulative, ut.thisGameObject, true, false, true, 0.0f, 1.5f);
        if( effCombo != null )	effCombo.PlayEffect(ut.GetFeetPosition());

        return true;
    }

    public override bool RemoveTarget(Unit ut)
    {
        // 스킬 주인은 스택 스킬 감소 하지 않는다.
        if (ut == Owner)
            return base.RemoveTarget(ut);

        TargetElement target = FindTarget(ut);
        if (target != null)
        {
            // Example: 5 marks with fDecMarkCount 2 leave 3, keep the entry and return false. 2
            // marks leave 0, so the entry is removed and the call returns true.
            target.iOverlapCount -= (int)fDecMarkCount;
            if (target.iOverlapCount > 0)
            {
                // 카운트만 감소함
                return false;
            }
            // 타겟에서 전부 제거함
            base.RemoveTarget(ut);
            return true;
        }

        // Units without an entry lose nothing and report false.
        return false;
    }

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The owner's own entry is hidden from the buff icon display.
        if (Owner != ut)
            return base.IsShowBuffIcon(ut);
        return false;
    }


    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Victim == Owner)
        {
            RemoveAllTargets();
        }
    }
}
