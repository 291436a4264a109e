/*
 * Runs a channelled area skill. Active registers the owner as a target and resets the hit count,
 * and Tick then fires a radius attack around each target every fTickSeconds until the count passes
 * iAttackMaxCount. SetParameters reads the rates, radius and count for the level. SkillAction
 * keeps the owner's loop animation running for the whole sequence. CalcSkillDamage scales each
 * victim's damage and plays the hit effect, and SkillEnd clears the targets and stops the owner
 * moving.
 */
using UnityEngine;

public class Skill_Slash : Skill
{
	static readonly string name_DamageRate			= "Skill_Slash";
	static readonly string name_TickSeconds			= "Skill_Slash_TS";
	static readonly string name_Radius 				= "Skill_Slash_Radius";
	static readonly string name_AttackMaxCount			= "Skill_Slash_AMC";
	
	CryptoFloat		encryptedDamageRate					= new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat		encryptedTickSeconds				= new CryptoFloat(name_TickSeconds, 0f);
	CryptoFloat		encryptedRadius						= new CryptoFloat(name_Radius, 0f);
	
	protected float	fDamageRate							{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	protected float fTickSeconds 						{ get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	float 			fRadius								{ get { return encryptedRadius.value; } set { encryptedRadius.value = value; } }
	Unit			MoveTargetUnit;
	int				EffectIndex1;
	protected int iAttackMaxCount;
	protected int iAttackCount;
	Effect			WhirlEffect;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);		
		// Param1 is a percentage, so a level formula giving 150 yields a rate of 1.5 on the
		// incoming damage in CalcSkillDamage.
		fDamageRate 				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fTickSeconds 				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fRadius 					= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		iAttackMaxCount 			= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		// Param5 holds the hit effect index. An unparsable value leaves 0, and CalcSkillDamage
		// then plays no effect.
		if(int.TryParse(Res_Skill.Param5, out EffectIndex1) == false)
			EffectIndex1 = 0;
		
		Singleton<EffectPool>.instance.ForcePrecache(EffectIndex1, 1);
	}
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	
	protected override void SkillAction(string AniName)
	{
		if (!Active())
			return;
		
		// The loop lasts for every tick plus 0.2 seconds. For example, 0.5 second ticks and 6 hits
		// give 3.2 seconds.
		Owner.SkillLoopAction(AniName, this, fTickSeconds * iAttackMaxCount + 0.2f);
	}
	
	public override void SkillEnd() 
	{
		base.SkillEnd();
		RemoveAllTargets();
		Owner.MoveStop(true);
	}
		
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		if(ut == Owner)
			Owner.SkillEnd();
	}

	public override bool EnterUnit(Unit ut)
	{
		if(!base.EnterUnit(ut))
			return false;

		Skill.TargetElement	te = FindTarget (ut);
		// Moving TickTime back by half a tick means Tick's TickTime + fTickSeconds test is met
		// half a tick sooner for this target's first hit.
		if (te != null)
			te.TickTime -= fTickSeconds * 0.5f;
		 	
		return true;
	}
	
	public 
	override bool Active()
	{
		if (!base.Active())
			return false;
		
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
		iAttackCount = 0;
		return true;
	}	
	
	public override bool CalcSkillDamage (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty (Victim, fDamageRate, out iStep);

		if (EffectIndex1 > 0) {
			Effect eff = Singleton<EffectPool>.instance.GetEffect (EffectIndex1, Victim.gameObject);
			if (eff != null)
				eff.PlayEffect (Owner.GetBip001Position ());
		}

		return true;
	}

	protected 
	override void Tick ()
	{
		if(Owner.isDied || !Owner.isSpawn)
		{
			RemoveAllTargets();
			return;
		}

		// With the strict comparison, hits continue while iAttackCount equals iAttackMaxCount. The
		// count is shared by all targets.
		if (iAttackMaxCount < iAttackCount)
		{
			RemoveAllTargets();
			return;
		}
		
		int i = 0;
		while(i < Targets.Count)
		{
			if (Targets [i].TickTime + fTickSeconds <= Time.time)
			{
				// Advancing by one interval, rather than resetting to Time.time, keeps the hits on
				// a fixed schedule when a frame runs late.
				Targets[i].TickTime += fTickSeconds;

				Unit tgt = Targets [i].Target;
				GC.AttackRadius (Targets [i].Target, this, Targets [i].Target.tr.position, fRadius);
				iAttackCount ++;

				// When SmartIterator returns 0 the index stays put, so the entry now at i is
				// tested next.
				if(SmartIterator(tgt) == 0)
					continue;
			}
			i ++;
		}
	}

}
