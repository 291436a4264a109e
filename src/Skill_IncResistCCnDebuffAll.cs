/*
 * Runs an aura that gives debuff resistance and one shared crowd-control resistance to targetable
 * units of an optional race within fRadius of the owner's feet. An effect scaled to that radius
 * shows while the aura is live. Tick runs with a TickTime of 0.5. It switches the effect on or
 * off, adds units that move in, removes units that move out, and clears everyone when the owner is
 * dead or not spawned. Every resist getter multiplies by GetResistRate, so the bonus is zero while
 * the owner is down or the skill is on cooldown. NotifyResistDebuff counts debuffs the owner
 * resists and calls Action when the count reaches iMaxResistCount; Active resets that count.
 */
using UnityEngine;

public class Skill_IncResistCCnDebuffAll : Skill{
	ResCreature.eRace Race = ResCreature.eRace.None;
  private static readonly string name_Resist = "IncResistCCnDebuffAll";

  private CryptoFloat encryptedResistCC = new CryptoFloat(name_Resist, 0);

  private float fResistCC
  {
    set { encryptedResistCC.value = value; }
    get { return encryptedResistCC.value; }

  }

  private CryptoFloat encryptedResistDebuff = new CryptoFloat(name_Resist, 0);

  private float fResistDebuff
  {
      set { encryptedResistDebuff.value = value; }
      get { return encryptedResistDebuff.value; }

  }


	/// <summary>
	/// 4 is only the default; SetParameters overwrites it from Param1. The value is both the aura
	/// reach and the effect scale.
	/// </summary>
	float fRadius = 4.0f;
	int iMaxResistCount = 1;
	int iCurResistCount = 0;
	float fResistRate = 1.0f;

	int iEffectIndex = 0;
	Effect eff = null;


	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		fRadius         = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel);
		// Both rates come in percent and are scaled by 0.01; the crowd-control rate feeds all
		// seven CC resist getters.
		fResistCC     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel)*0.01f;
		fResistDebuff     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*0.01f;
		if(string.IsNullOrEmpty(Res_Skill.Param4)){
			Race = ResCreature.eRace.None;
		}else{
			Race = Utility.Game.ParseToEnum<ResCreature.eRace>(Res_Skill.Param4, true );
		}
		// The cast truncates, so a formula result of 2.7 gives a threshold of 2.
		iMaxResistCount = (int)Utility.MathEvaluator.Evaluate( Res_Skill.Param5, fSkillLevel );
		{
			int iValue = 0;
			// A Param6 that does not parse leaves iEffectIndex unchanged (0 at first).
			if(int.TryParse(Res_Skill.Param6, out iValue))
			{
				iEffectIndex = iValue;
			}
		}
		//Precache
		
		EffectPool.instance.ForcePrecache(iEffectIndex,1);

	}

	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
	}


	protected override void StartSkill()
	{
		AddTarget( Owner,null, EPlayEffectPosition.Feet, true );
	}
	

	
	public override bool IsShowBuffIcon( Unit ut )
	{
		// Hides the buff icon while the aura grants nothing, so the icon matches GetResistRate.
		if(false == IsCanResist()) return false;
		return base.IsShowBuffIcon(ut);
	}
	

	bool IsCanResist()
	{
		if( Owner.isDied || false == Owner.isSpawn || false == IsUsableCoolTime() )
			return false;
		return true;
	}

	/// <summary>
	/// Works as an on/off switch. With fResistCC at 0.2, stun resist is 0.2 while the skill is
	/// ready and 0 during cooldown.
	/// </summary>
	float GetResistRate()
	{
		if( false == IsCanResist() ) return 0.0f;
		return 1.0f;
	}
	
	public override bool Active()
	{
		if(false == base.Active())
			return false;
		
		iCurResistCount = 0;
		return true;
	}
	public override bool NotifyResistDebuff( Unit Attacker , Unit Victim, Skill sk )
	{
		if( Victim == Owner )
		{
			// Only resists made while the skill is off cooldown count; one made during cooldown
			// resets the counter. With iMaxResistCount 3, the third counted resist calls Action.
			if(IsUsableCoolTime())
			{
				iCurResistCount++;
				if(iCurResistCount>=iMaxResistCount)
				{
					Action();
				}
			}
			else
			{
				iCurResistCount = 0;
			}
		}
		// Returns true whether or not the victim is the owner.
		return true;
	}

	void TurnOnEffect()
	{
		// Keeps repeated ticks from spawning a second effect while one is already playing.
		if(eff!=null) return;

		eff = EffectPool.instance.GetEffect( iEffectIndex, Owner.gameObject, true, false, false );
		if(eff!=null)
		{
			eff.PlayEffectScale( Owner.GetFeetPosition(), new Vector3( fRadius,fRadius,fRadius ) );
		}
	}

	void TurnOffEffect()
	{
		if(eff==null) return;

		eff.TurnOffEffect(0.5f, false);
		// Clearing the reference lets TurnOnEffect create a fresh effect later.
		eff = null;
	}

	public override void DisableSkill()
	{
		// Turns the effect off before the base class disables the skill, so no aura visual is left
		// behind.
		TurnOffEffect();
		base.DisableSkill();
	}


	protected override void Tick()
	{
		if( IsCanResist() )
		{
			TurnOnEffect();
		}
		else
		{
			TurnOffEffect();
		}



		if(owner.isDied || false == owner.isSpawn)
		{
			RemoveAllTargets();
			return;
		}
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);

			TargetElement row = FindTarget(unit);

			// The radius is measured from the owner's current feet each tick, so membership
			// follows the owner as it moves.
			if(IsNoneOrSameRace(unit,Race) && Owner.IsCanTarget(unit, true, true, false, true, false) && unit.IsInRadius(Owner.GetFeetPosition(), fRadius))
			{
				if(row == null)
				{
					AddTarget(unit,null,EPlayEffectPosition.Feet, false);
				}
			}
			else
			{
				if(row != null)
				{
					RemoveTarget(unit);
				}
			}
		}
	}
	

	public override float GetAddResistDebuff_Value( Unit ut )
	{
		return fResistDebuff * GetResistRate(); 
	}
	public override float GetAddResistFreezing_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}

	public override float GetAddResistParalysis_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}
	
	public override float GetAddResistPetrifaction_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}
	
	public override float GetAddResistStun_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}
	
	public override float GetAddResistDistract_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}
	
	public override float GetAddResistAirborne_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}
	
	public override float GetAddResistOppression_Value( Unit ut )
	{
		return fResistCC * GetResistRate(); 
	}

}
