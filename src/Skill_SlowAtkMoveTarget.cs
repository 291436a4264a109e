/*
 * Keeps a target list of the units that are targeting the owner. Every Tick it adds each area unit
 * whose target is the owner and that the owner can target, and it removes listed units that no
 * longer qualify. The rate getters return the same negative attack and run speed rates for any
 * unit, and Action does nothing.
 */
using System;
using UnityEngine;

public class Skill_SlowAtkMoveTarget : Skill
{
	static readonly string name_AttackSpeed			= "SlowAtkMoveTarget_AS";
	static readonly string name_MoveSpeed			= "SlowAtkMoveTarget_MS";

	CryptoFloat	encryptedAttackSpeed					= new CryptoFloat(name_AttackSpeed, 0f);
	CryptoFloat	encryptedMoveSpeed						= new CryptoFloat(name_MoveSpeed, 0f);
	
	float	fAttackSpeedRate						{ get {return encryptedAttackSpeed.value;} set {encryptedAttackSpeed.value = value; } }
	float	fMoveSpeedRate							{ get {return encryptedMoveSpeed.value;} set {encryptedMoveSpeed.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
			
		// A Param1 value of 30 becomes -0.3, so the added rating lowers speed.
		fAttackSpeedRate 			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;
		fMoveSpeedRate 				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;
	}
	
	public 
	override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime 					= 0.5f;
		TickTime_AutoAI			= 0f;
	}
	
	public 		
	override float 		GetAddAttackSpeed_Rating(Unit ut)
	{
		return fAttackSpeedRate;
	}
		
	public 
	override float GetAddRunSpeed_Rating(Unit ut)
	{
		return fMoveSpeedRate;
	}
	
	public
	override void Action()
	{
	}
	
	public 
	override bool IsUsable()
	{
		return true;
	}
	
	public 
	override bool	IsUsableAI()
	{
		return true;
	}

	protected 
	override void Tick ()
	{
		if(owner.isDied || !owner.isSpawn)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum (); i ++)
		{
			Unit	ut	= GC.GetCurrentAreaUnit (i);
			TargetElement	te = FindTarget (ut);
			
			// A unit stays listed only while it targets the owner and is targetable. The
			// FindTarget result keeps a unit from being added twice.
			if (ut.unitTarget == Owner && Owner.IsCanTarget (ut, false) == true)
			{
				if (te == null)
					AddTarget (ut, null, EPlayEffectPosition.Feet, false);
			}
			else
			{
				if (te != null)
					RemoveTarget (ut);
			}
		}

	}

}
