/*
 * Passive that cuts damage the owner takes from attackers farther away than fRadius. StartSkill
 * registers the owner, and TakeDamage subtracts fRate of the original damage when the attacker's
 * feet are outside that distance.
 */
using UnityEngine;
using Utility;

public class Skill_OutRangeReduce : Skill
{
    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);

    private static readonly string name_Rate = "Skill_OutRangeReduce";
    private static readonly string name_Radius = "Skill_OutRangeReduce_Radius";
    
    private float fRadius
    {
        get
        {
            return encryptedRadius.value;
        }
        set
        {
            encryptedRadius.value = value;
        }
    }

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
    
    public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters ( fSkillLevel );

        // Param1 is a distance used as evaluated; Param2 is a percentage turned into a fraction.
        fRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	

	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime_AutoAI = 0.0f;
		TickTime = 0.0f;
	}
	
	protected override void StartSkill()
	{
		base.StartSkill ();
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override bool TakeDamage ( Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing,  ref float fOriDamage, bool isDirectly )
	{
		// Hits on other units and hits flagged isDirectly pass through untouched.
		if ( Victim != Owner || isDirectly )
			return true;
		
		float fDist = Vector3.Distance(Attacker.GetFeetPosition(), Victim.GetFeetPosition());
		// An attacker at exactly fRadius gets no reduction.
		if ( fDist > fRadius )
		{
			// The reduction is based on fOriDamage and the result is not clamped; with fOriDamage
			// 100, fRate 0.2 and fDamage 90, the result is 70.
			fDamage = fDamage - (fOriDamage * fRate);
		}
		return true;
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
}
