/*
 * Adds a range indicator to the inherited poison skill. When base Action picks a TargetEnemy, a
 * SkillRange effect scaled by fAtkRadius on x and z plays on the owner. It is turned off at Active
 * and again at SkillEnd so it does not outlive the cast.
 */
using UnityEngine;

public class Skill_BossWidePoison : Skill_WidePoison
{
    private Effect effPrepare = null;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        EffectPool.instance.ForcePrecache(23, 1);
    }

    public override void Action()
    {
        base.Action();
        if (TargetEnemy != null)
        {
            EPlayEffectPosition ep = EPlayEffectPosition.AttachBone;
            effPrepare = EffectPool.instance.CreateEffect(EffectNumber.eFX.SkillRange, Owner, out ep);
            if (effPrepare != null)
            {
                effPrepare.PlayEffect(Owner, ep, new Vector3(fAtkRadius, 1.0f, fAtkRadius));
            }
        }
    }

    public override bool Active()
    {
        // EffIndex가 Loop이므로 EffPrepare가 비정상적으로 남아 있을 수 있다.
        if (effPrepare != null)
        {
            // Done before base.Active so the indicator is gone even when that call returns false.
            effPrepare.TurnOffEffect(0.0f);
            effPrepare = null;
        }

        if (!base.Active())
            return false;

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // EffIndex가 Loop이므로 EffPrepare가 비정상적으로 남아 있을 수 있다.
        if (effPrepare != null)
        {
            effPrepare.TurnOffEffect(0.0f);
            effPrepare = null;
        }
    }
}
