/*
 * Aura around the owner that gives negative attack power and attack speed ratings and periodically
 * taunts nearby enemies. Each Tick walks the current area: it adds every unit on another team
 * within fRadius of the owner as a target and removes the rest. At most once per fTauntTickTime
 * seconds, it also calls TryTauntUnit on those in range. A dead owner clears all targets.
 */
using UnityEngine;
using Utility;

public class Skill_PassiveAtkAS : Skill
{
    private static readonly string name_Atk = "Skill_PassiveAtkAS_Atk";
    private static readonly string name_AtkSpeed = "Skill_PassiveAtkAS_AtkSpeed";


    CryptoFloat encryptedIncAtkRate = new CryptoFloat(name_Atk, 0f);
    CryptoFloat encryptedIncAtkSpeed = new CryptoFloat(name_AtkSpeed, 0f);

    private float fAtkRate
    {
        get
        {
            return encryptedIncAtkRate.value;
        }
        set
        {
            encryptedIncAtkRate.value = value;
        }
    }

    private float fAtkSpeed
    {
        get
        {
            return encryptedIncAtkSpeed.value;
        }
        set
        {
            encryptedIncAtkSpeed.value = value;
        }
    }

    private float fRadius;
	/// <summary>
	/// Seconds between taunts; a value of 0 or less disables taunting.
	/// </summary>
	private float fTauntTickTime = 1.0f;
	/// <summary>
	/// The Time.time after which the next taunt may fire; starting at 0 lets the first Tick taunt.
	/// </summary>
	private float fTauntCheckTime = 0;

	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

        // A Param1 of 15 gives -0.15, and Param2 is treated the same way.
        fAtkRate = -1.0f * ((float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f);
        fAtkSpeed = -1.0f * ((float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f);
        fRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fTauntTickTime = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
	}
	
	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		// Tick runs every 0.5 s unless a shorter positive taunt interval is set; 0.2 gives a 0.2 s
		// tick, so taunts are not held back by the tick.
		TickTime = 0.5f;
		if ( fTauntTickTime < TickTime && fTauntTickTime > 0.0f )
			TickTime = fTauntTickTime;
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
	}
	

	public override float GetAddAttackPower_Rating(Unit ut)
	{		
		return fAtkRate ;
	}
	
	public override float GetAddAttackSpeed_Rating(Unit ut)
	{		
		return fAtkSpeed ;
	}
	

	protected override void Tick()
	{
		if ( Owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}
		
		bool bTaunt = false;
		if ( fTauntTickTime > 0.0f && fTauntCheckTime < Time.time )
		{
			bTaunt = true;
			// The taunt window is consumed per Tick, not per unit, so every enemy in range is
			// taunted on the same tick.
			fTauntCheckTime = Time.time + fTauntTickTime;			
		}
			
		for ( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit utTarget = GC.GetCurrentAreaUnit(i);
			if ( utTarget.GetTeamIndex () != owner.GetTeamIndex () )
			{
				// Range uses transform positions, and a unit exactly at fRadius counts as in
				// range.
				if ( Vector3.Distance ( utTarget.tr.position, owner.tr.position ) <= fRadius )
				{
					AddTarget( utTarget, null, EPlayEffectPosition.Feet, true);
					
					if (bTaunt == true)
						Owner.TryTauntUnit(utTarget);
				}
				else
				{
					// Out-of-range enemies are removed on every tick, including ones that were
					// never added.
					RemoveTarget( utTarget );
				}
			}
		}
	}
}
