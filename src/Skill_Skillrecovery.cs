/*
 * Implements a passive self-heal. StartSkill registers the owner. PostSkillAction runs after
 * another skill's action and, when that skill belongs to the same owner, heals the owner by fRate
 * of its max HP. It plays the Heal effect when the amount is positive and plays the configured
 * recovery effect in either case.
 */
using UnityEngine;

public class Skill_Skillrecovery : Skill
{
    private static readonly string name_Rate = "Skill_Skillrecovery";

    private CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);
    private float fRate
    {
        get { return encryptedRate.value; }
        set { encryptedRate.value = value; }
    }

    int iHealEffect = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // A percentage of max HP: a value of 5 gives 0.05.
        fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int iHealEft = 0;
        if (int.TryParse(Res_Skill.Param2, out iHealEft))
            iHealEffect = iHealEft;

        PrecacheEffect(iHealEffect);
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }
    
    public override void PostSkillAction(Skill sk)
    {
        // The skill ignores its own action and skills belonging to other units.
        if (sk == this)
            return;
        if (sk.owner != Owner)
            return;

        // Example: a rate of 0.05 and a max HP of 2000 heal 100; a zero or negative rate skips
        // both the heal and the Heal effect.
        double fRecover = fRate * Owner.GetMaxHP();
        if (fRecover > 0)
        {
            GC.Heal(Owner, Owner, fRecover, this);

            EPlayEffectPosition epos;
            Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out epos);
            if (effect != null)
                effect.PlayEffect(Owner, epos);
        }
        // The recovery effect is requested even when no heal happened, and it plays only if the
        // pool returns an effect.
        Effect effectRecover = Singleton<EffectPool>.instance.GetEffect(iHealEffect, Owner.thisGameObject, true, false, true, 0f, 0f);
        if (effectRecover != null)
            effectRecover.PlayEffect(Owner.GetCenterPosition());
    }
}
