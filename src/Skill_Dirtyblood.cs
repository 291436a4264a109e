/*
 * Passive skill that keeps its owner as a target and applies a negative blood-suck rating to every
 * unit other than the owner. When the owner is damaged by a normal attack or by a skill that is
 * not a skill attack, the attacker is added as a target. The attacker's buffer is updated, and the
 * attacker is removed again one frame later by the DelayRemoveTargets coroutine.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_Dirtyblood : Skill
{
    private static readonly string name_Rate = "Skill_Dirtyblood";
    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
    float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Scaling by -0.01 turns Param1 into a reduction: 30 gives fRate -0.3.
        fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;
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
        RemoveAllTargets();

        AddTarget(Owner, null, EPlayEffectPosition.Feet);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Damage taken by any unit other than the owner is ignored.
        if (Victim != Owner)
            return true;
        // Skill attacks do not trigger the effect; this skill itself reports false from
        // IsSkillAttack.
        if (sk == null || sk.IsSkillAttack() == false)
        {
            AddTarget(Attacker, null, EPlayEffectPosition.Feet);

            StartCoroutine(DelayRemoveTargets(Attacker));
        }
        return true;
    }

    System.Collections.IEnumerator DelayRemoveTargets(Unit TargetEnemy)
    {
        // The buffer is updated while the attacker is a target. The attacker then stays a target
        // for one frame (yield return null) before it is removed.
        TargetEnemy.UpdateBuffer();
        yield return null;

        RemoveTarget(TargetEnemy);
    }

    public override float GetAddBloodSuck_Rating(Unit ut)
    {
        // The owner is excluded so its own blood-suck is never reduced by this skill.
        if (Owner != ut)
            return fRate;
        return 0f;
    }
}
