/*
 * Heals the owner once by a percentage of its maximum HP and plays an optional buff effect at its
 * feet. SetParameters reads the rate and the effect index. IsUsableAI lets the AI use the skill
 * only when HP is low, and Active applies the heal.
 */
using UnityEngine;

public class Skill_HPRecovery : Skill
{
    static readonly string name_IncRate = "Skill_HPRecovery";

    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);

    private float fIncRate
    {
        set
        {
            encryptedIncRate.value = value;
        }

        get
        {
            return encryptedIncRate.value;
        }
    }

    private int BuffEffectIndex;
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // A parameter of 30 becomes 0.3, meaning 30% of maximum HP per use.
        fIncRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;

        int iEffect = 0;
        if (int.TryParse(Res_Skill.Param2, out iEffect))
        {
            BuffEffectIndex = iEffect;
        }

        // The effect is precached only for a positive index, and Active makes the same check
        // before playing it.
        if (BuffEffectIndex > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(BuffEffectIndex, 1);
        }
    }

    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
        {
            return false;
        }

        // Above 0.5 the AI never uses the skill, below 0.3 it always does, and in between it makes
        // a random check.
        float fHPRate = (float)((double)Owner.GetHP() / (double)Owner.GetMaxHP());
        if (fHPRate > 0.5f)
        {
            return false;
        }
        else if (fHPRate < 0.3f)
        {
            return true;
        }

        return Utility.Math.IsInRandom(0.7f, 1f);
    }

    public override bool Active()
    {
        if (false == base.Active())
        {
            return false;
        }

        // No heal and no heal effect happen when the amount is not positive.
        double HealAmount = Owner.GetMaxHP() * fIncRate;
        if (HealAmount > 0)
        {
            GC.Heal(Owner, Owner, HealAmount, this);
            Skill.EPlayEffectPosition ePlayEffectPosOut;
            Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out ePlayEffectPosOut);
            if (effect != null)
            {
                effect.PlayEffect(Owner, ePlayEffectPosOut);
            }
        }

        if (BuffEffectIndex > 0)
        {
            Effect eft = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, Owner.thisGameObject);
            if (eft != null)
            {
                eft.PlayEffect(Owner.GetFeetPosition());
            }
        }

        return true;
    }
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // TickTime is reset to 0 on every Init.
        TickTime = 0;
    }
}
