/*
 * Pays a share of the owner's maximum HP to heal every other unit the owner can target in the
 * current area, and plays a buff effect on each. SetParameters turns the two percentage parameters
 * into rates, and Active applies the cost and all the heals in one call. The AI only casts while
 * the owner is at half health or more and other units are hurt.
 */
using UnityEngine;
using Utility;

public class Skill_Sacrifice : Skill
{
    private static readonly string name_HPDecRate = "Skill_Sacrifice_HP";
    private static readonly string name_IncRate = "Skill_Sacrifice";

    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
    CryptoFloat encryptedHPDecRate = new CryptoFloat(name_HPDecRate, 0);

    float fIncRate
    {
        get { return encryptedIncRate.value; }
        set { encryptedIncRate.value = value; }
    }
    float fHPDecRate
    {
        get { return encryptedHPDecRate.value; }
        set { encryptedHPDecRate.value = value; }
    }

    int BuffEffectIndex = 0;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters ( fSkillLevel );

        // Both parameters are percentages: Param1 is the HP cost as a share of the owner's max HP,
        // and Param2 is the heal as a share of that cost.
        fHPDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int temp = 0;
        bool check = int.TryParse( Res_Skill.Param3, out temp );
        if( check == true )
        {
            BuffEffectIndex = temp;
        }


        PrecacheEffect(BuffEffectIndex, 3);
	}

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Below 50% of its own max HP the owner never casts. Otherwise two or more hurt units roll
        // Math.IsInRandom(0.7f, 1f), and one rolls with 0.3f.
        float fHpRate = (float)(Owner.GetHP() / Owner.GetMaxHP());
        if (fHpRate < 0.5f)
            return false;

        int iCount = 0;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (ut == Owner)
                continue;

            if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == false )
            {
                continue;
            }

            if (ut.GetHP() / ut.GetMaxHP() <= 0.5)
            {
                iCount++;
            }
        }

        if (iCount > 1)
        {
            return Math.IsInRandom(0.7f, 1f);
        }
        else if(iCount > 0)
        {
            return Math.IsInRandom(0.3f, 1f);
        }

        return false;
    }
    
    public override bool Active()
    {
        if (base.Active() == false) return false;

        // A dead owner still reports success, but it pays nothing and heals no one.
        if (Owner.isDied == true)
            return true;

        double dHpDecrease = Owner.GetMaxHP() * fHPDecRate;
        // With max HP 1000, a cost rate of 0.1 and a heal rate of 0.5, the owner loses 100 HP and
        // each other targetable unit is healed for 50.
        double dIncrease = dHpDecrease * fIncRate;

        Owner.SetHP(Owner.GetHP() - dHpDecrease);

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if ( ut == Owner )
                continue;

            if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == false )
            {
                continue;
            }

            // With a heal of zero or less no heal is applied, but the buff effect below still
            // plays on the unit.
            if( dIncrease > 0 )
            {
                GC.Heal(Owner, ut, dIncrease, this);
                EPlayEffectPosition ePlayEffPos;
                Effect effHeal = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, ut, out ePlayEffPos);
                if (effHeal != null)
                {
                    effHeal.PlayEffect( ut, ePlayEffPos ); ;
                }
            }

            Effect effect = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, ut.thisGameObject, true, false, true);
            if (effect != null)
            {
                effect.PlayEffect(ut.GetCenterPosition());
            }
        }


        return true;
    }

     public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        
        TickTime = 0;
    }

}
