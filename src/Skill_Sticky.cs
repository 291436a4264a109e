/*
 * Passive that turns the owner on whoever hits it. StartSkill attaches the owner as the skill's
 * target. When the owner is the victim and IsUsable passes, PostTakeDamage drops the owner's
 * locked target, takes the attacker as the new target and stamps StartTime.
 */
using UnityEngine;

public class Skill_Sticky : Skill
{
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

	    TickTime = 0.0f;
        TickTime_AutoAI = 0f;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override void Action()
    {
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    /// <summary>
    /// Does not call base.IsUsable; it checks only skill control, the AI's skill state and the
    /// cooldown.
    /// </summary>
    public override bool IsUsable()
    {
        if (Owner.IsCanSkillControl() == false)
        {
            return false;
        }

        if (Owner.aiController.IsUsingSkillState())
        {
            return false;
        }

        if (IsUsableCoolTime() == false)
        {
            return false;
        }
        
        return true;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Victim != Owner)
        {
            return true;
        }
        if (IsUsable() == false)
        {
            return true;
        }

        Owner.UnLockTarget();
        Owner.unitTarget = Attacker;
        // Stamping StartTime with the current time restarts the cooldown that IsUsableCoolTime
        // checks before the next retarget.
        StartTime = Time.time;
        
        return true;
    }
}
