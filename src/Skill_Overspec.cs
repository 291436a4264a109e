/*
 * Passive that lowers the defense counted for enemies whose defense is high compared with the
 * owner's attack. GetAddEnemyDefense returns a negative share of the enemy's defense when that
 * defense exceeds fAtkRate times the owner's attack power, and 0 otherwise.
 */
using UnityEngine;
using Utility;

public class Skill_Overspec : Skill
{
    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
    CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0f);

    private static readonly string name_Rate = "Skill_Overspec";
    private static readonly string name_AtkRate = "Skill_Overspec_AtkRate";

    private float fRate
    {
        get
        {
            return encryptedRate.value;
        }
        set
        {
            encryptedRate.value = value;
        }
    }

    private float fAtkRate
    {
        get
        {
            return encryptedAtkRate.value;
        }
        set
        {
            encryptedAtkRate.value = value;
        }
    }
 
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters ( fSkillLevel );

        // The value is negated, so a configured 30 becomes -0.3; Param2 stays positive.
        fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;
        fAtkRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}

	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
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

	public override float GetAddEnemyDefense(Skill sk, Unit utEnemy)
	{
		float fEnemeyDefence = utEnemy.GetDefense();
		float fOwnerAtk = Owner.GetAttackPower ();
		// With attack 1000 and fAtkRate 0.5, an enemy with defense 600 gets 600 * -0.3 = -180.
		// Defense 500 is not strictly greater, so it gets 0.
		if ( fEnemeyDefence > fOwnerAtk * fAtkRate )
		{
			return fEnemeyDefence * fRate;		
		}
		return 0.0f;
	}
}
