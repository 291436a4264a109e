/*
 * Grants a level-scaled paralysis resist value to the units this skill holds as targets.
 * StartSkill adds the owner. The tick is 0.5 s when TargetType is ALL and 0 otherwise. Each Tick
 * syncs the target list with the units in the area that Owner.IsCanTarget accepts, and drops every
 * target once the owner has died.
 */
using UnityEngine;
using Utility;

public class Skill_ParalysisResist : Skill
{
    CryptoFloat encryptedIncRate = new CryptoFloat(name_Rate, 0f);
    private static readonly string name_Rate = "ParalysisResist";
    private float fIncRate
    {
        get
        {
            return encryptedIncRate.value;
        }
        set
        {
            encryptedIncRate.value = value;
        }
    }
    
	private enum ETargetType
	{
		ALL,
		OWNER,
		
	}
	
	private ETargetType TargetType;
	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

		// Param1 is a percentage; 25 gives 0.25.
		fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// Only an empty Param4 switches to OWNER; otherwise TargetType stays at its default, ALL.
		if ( string.IsNullOrEmpty (Res_Skill.Param4) == true )
			TargetType = ETargetType.OWNER;
	}
	
	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		// The tick rate depends on the TargetType that SetParameters has stored before this call.
		if ( TargetType == ETargetType.ALL )
			TickTime = 0.5f;
		else
			TickTime = 0.0f;
		TickTime_AutoAI = 0;
	}
	protected override void StartSkill()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true);
	}	

	public override void Action ()
	{
	}
	
	public override bool IsUsable ()
	{	
		return true;
	}
	
	public override bool IsUsableAI()
	{
		return true;
	}

	public override float GetAddResistParalysis_Value(Unit ut)
	{
		// The resist value does not depend on ut.
		return fIncRate;
	}
	
	protected override void Tick()
	{
		if ( Owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}
		
		for ( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit utTarget = GC.GetCurrentAreaUnit(i);
			TargetElement te = FindTarget ( utTarget );
			//유닛이 살았고
			//나와 같은팀이고
			//타겟이 설정이 안되었으면
			if (
					Owner.IsCanTarget( utTarget, true, true, false, true ) == true
					)
			{					
				// te is non-null for units already held, so accepted units are added once and
				// rejected ones are removed only if present.
				if ( te == null )
					AddTarget(utTarget, null, EPlayEffectPosition.Feet);
			}
			else
			{
				if ( te != null )
					RemoveTarget ( utTarget );
			}
		}
	}

}
