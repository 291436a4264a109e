/*
 * Heals across the HP gap between the owner and one other unit. Action calls FindTarget, which
 * keeps in Target the targetable unit whose HP ratio differs most from the owner's. Active heals
 * whichever side has the lower ratio, using an amount based on the other side's HP. It then plays
 * the configured effect on Target. IsUsableAI allows the cast only when some targetable unit's
 * ratio is within 0.5 of the owner's.
 */
using UnityEngine;

public class Skill_LifeShare : Skill
{
    static readonly string name_HPRate = "Skill_LifeShare_HP";
    
    int iEffectDamage = 0;

    private Unit Target;

    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);
    float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param2 is a percentage, so 20 gives a share rate of 0.2. Param1 is the id of the effect
        // played on Target and is used only if it parses as an integer.
        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        
        int iTemp;
        if (int.TryParse(Res_Skill.Param1, out iTemp))
            iEffectDamage = iTemp;

        PrecacheEffect(iEffectDamage, 1);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        double fMyHpRate = Owner.GetHP() / Owner.GetMaxHP();
        double fEnemyHpRate = 1d;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, true, true, false, true, true))
                continue;

            fEnemyHpRate = ut.GetHP() / ut.GetMaxHP();

            // Example: an owner at 0.9 and a unit at 0.3 differ by 0.6, so that unit is skipped. A
            // unit at 0.5 differs by 0.4 and returns true.
            if (Mathf.Abs((float)(fMyHpRate - fEnemyHpRate)) <= 0.5f)
                return true;
        }
        return false;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return Target;
    }

    void FindTarget()
    {
        float fMaxRate = 0f;
        Target = null;

        float fMyHpRate = (float)(Owner.GetHP() / Owner.GetMaxHP());
        float fEnemyHpRate = 1f;
        for(int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, true, true, false, true, true))
                continue;

            fEnemyHpRate = (float)(ut.GetHP() / ut.GetMaxHP());

            float fRate = Mathf.Abs(fMyHpRate - fEnemyHpRate);
            // Because the comparison is >= and the maximum starts at 0, any targetable unit
            // qualifies, even one at the same ratio. On ties, the later unit in the area list
            // wins. Target stays null only when no unit passes IsCanTarget.
            if (fRate >= fMaxRate)
            {
                fMaxRate = fRate;
                Target = ut;
            }
        }
    }

    public override void Action()
    {
        FindTarget();
        if (Target == null)
            return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (Target == null)
            return false;

        double fEnemyHpRate = Target.GetHP() / Target.GetMaxHP();
        double fMyHpRate = Owner.GetHP() / Owner.GetMaxHP();
        // Equal ratios take the else branch, so the owner heals Target. MaxHP times the ratio
        // equals current HP, so the amount is a share of the healthier side's HP. A target at
        // 800/1000 with rate 0.2 heals the owner for 160.
        if (fEnemyHpRate > fMyHpRate)
        {
            double fValue = Target.GetMaxHP() * (fEnemyHpRate * fHPRate);
            // Negative amounts are clamped to 0, and an amount of 0 heals nothing and plays no
            // heal effect.
            if (fValue < 0d)
                fValue = 0d;

            if (fValue > 0d)
            {
                GC.Heal(Owner, Owner, fValue, this);
                Skill.EPlayEffectPosition ePos;
                Effect ef = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out ePos);
                if (ef != null)
                {
                    ef.PlayEffect(Owner, ePos);
                }
            }
        }
        else
        {
            double fValue = Owner.GetMaxHP() * (fMyHpRate * fHPRate);
            if (fValue < 0d)
                fValue = 0d;

            if (fValue > 0d)
            {
                
                GC.Heal(Owner, Target, fValue, this);
                Skill.EPlayEffectPosition ePos;
                Effect ef = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Target, out ePos);
                if (ef != null)
                {
                    ef.PlayEffect(Target, ePos);
                }
            }
        }

        // This effect plays on Target whichever side was healed.
        Effect e2 = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Target.thisGameObject);
        if (e2 != null)
        {
            e2.PlayEffect(Target.GetBip001Position());
        }
        
        return true;
    }
}
