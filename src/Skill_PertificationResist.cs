/*
 * Adds fIncRate petrifaction resistance through GetAddResistPetrifaction_Value. In Tick it keeps
 * its target list in step with the units in the current area that the owner can target, adding new
 * ones and removing ones that no longer qualify. When the owner dies, every target is dropped.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PertificationResist : Skill
{
	enum ETargetType
	{
		ALL = 0,
		OWNER = 1,
	}
	
	ETargetType TargetType;
	
	CryptoFloat encryptedIncRate = new CryptoFloat( name_Rate, 0f );

	static readonly	string		name_Rate = "PertificationResist";
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		// With Param4 empty the skill becomes owner-only; otherwise TargetType keeps whatever
		// value it already had, which is ALL by default.
		if (string.IsNullOrEmpty(Res_Skill.Param4)) {
			TargetType = ETargetType.OWNER;
		}
	}
	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// Only the ALL mode gets a nonzero TickTime, and this depends on TargetType as it stands
		// when Init runs.
		if (TargetType == ETargetType.ALL) {
			TickTime = 0.5f;                              
		} else {
			TickTime = 0;
		}
		
		TickTime_AutoAI = 0;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}	
	public override void Action ()
	{
	}
	public override bool IsUsable ()
	{
		return true;
	}		
	public override bool IsUsableAI ()
	{
		return true;
	}	
	public override float GetAddResistPetrifaction_Value (Unit ut)
	{
		return fIncRate;
	}
	
    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++) {
			var ut = GC.GetCurrentAreaUnit (i);
			var find_target = FindTarget (ut);
			if (Owner.IsCanTarget (ut, true, true, false, true)) {
				if (find_target == null) {
					AddTarget( ut, null, EPlayEffectPosition.Feet, false );
				}
			}
			else {
				if(find_target != null)
				{
					RemoveTarget(ut);
				}
			}
		}
    }
}
