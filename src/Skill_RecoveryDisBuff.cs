/*
 * Heals its owner each time one of the owner's Buff-type effects is removed. StartSkill puts the
 * owner in the target list. PostRemoveBuffer turns each such removal on the owner into a heal
 * worth a share of max HP, with a heal effect.
 */
using System;
using UnityEngine;

// Player.xls - 2830
// 복수의 춤. Skill_RecoveryDisBuff.
// 노버트의 '탈취하라!'
// ===============

public class Skill_RecoveryDisBuff : Skill
{
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0.0f);
    private static readonly string name_HPRate = "Skill_RecoveryDisBuff_HPRate";
    protected float fIncHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // 생명력 회복 비율.
        fIncHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
        TickTime_AutoAI = 0f;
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
        base.AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void PostRemoveBuffer(Unit ut, Skill sk)
    {
        if (ut == Owner)
        {
			// Only removals of Buff-type effects heal. Every other buff type returns here.
			if (sk.buffType == ResSkill.eBuffType.Buff)
			{ }
			else
				return;

			// Example: max HP 8000 with Param1 evaluating to 5 (rate 0.05) heals 400 per removal.
			double fHeal = Owner.GetMaxHP() * fIncHPRate;

            // A zero or negative rate gives no heal and plays no effect.
            if (fHeal > 0)
            {
                GC.Heal(Owner, Owner, fHeal, this);

                EPlayEffectPosition effPos;
                Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out effPos);
                if (eff != null)
                    eff.PlayEffect(Owner, effPos);
            }
        }
    }
}
