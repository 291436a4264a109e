/*
 * Applies a timed resist-piercing buff. On activation it targets either the owner alone or every
 * targetable unit in the current area, each with an optional visual effect. Every target keeps the
 * bonus until fForSeconds after its StartTime. SetParameters has to run first: it reads the
 * duration, the rate, the effect id and the target mode from the skill data. Tick then expires
 * targets one by one.
 */
using UnityEngine;

public class Skill_IncRPAlltemp : Skill {
	private enum ETargetType
	{
		ALL,
		OWNER
		
	};

	int iEffectBuff = 0;
	ETargetType TargetType = ETargetType.OWNER;

  private static readonly string name_IncRate = "Skill_IncRPAlltemp";

  private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);

  private float fIncRate
  {
    set { encryptedIncRate.value = value; }
    get { return encryptedIncRate.value; }

  }

  private static readonly string name_ForSeconds = "Skill_IncRPAlltemp_FS";

  private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

  private float fForSeconds
  {
    set { encryptedForSeconds.value = value; }
    get { return encryptedForSeconds.value; }

  }

	public override void  SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		
		// Param1 gives the duration in seconds, and Param2 gives the rate in percent, scaled by
		// 0.01.
		fForSeconds          = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel);
		fIncRate     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel)*0.01f;
		{
			int iValue = 0;
			// If Param3 does not parse, iEffectBuff keeps its earlier value (0 at first), and 0
			// means no effect is created.
			if(int.TryParse(Res_Skill.Param3, out iValue))
				iEffectBuff = iValue;
		}
		
		// An empty Param4 falls back to buffing only the owner.
		if(string.IsNullOrEmpty(Res_Skill.Param4))
		{
			TargetType = ETargetType.OWNER;
		}else{
			TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4, true );
		}
		
		PrecacheEffect(iEffectBuff,3);
	}
	
	public override bool IsUsableAI()
	{
		if(false == base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f,1.0f);
	}
	

	public override float GetAddResistPiercing_Value( Unit ut )
	{
		return fIncRate;
	}

	
	public override bool Active()
	{
		if(false == base.Active())
			return false;
		
		if( TargetType == ETargetType.ALL )
		{
			for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++) {
				Unit target = GC.GetCurrentAreaUnit(i);
				if(Owner.IsCanTarget(target,true,true,false,true,false))
				{
					EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
					Effect eff = null;
					// CreateEffect fills ePos with the position to attach to; if no effect is
					// created, the AttachBone default is used.
					if(iEffectBuff > 0)
					{
						eff = EffectPool.instance.CreateEffect((EffectNumber.eFX)iEffectBuff,target,out ePos);
					}
					AddTarget(target,eff,ePos, true);
				}
			}
		}
		else
		{
			EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
			Effect eff = null;
			if(iEffectBuff > 0)
			{
				eff = EffectPool.instance.CreateEffect((EffectNumber.eFX)iEffectBuff,Owner,out ePos);
			}
			AddTarget(Owner,eff,ePos, true);
		}
		return true;
	}


	protected override void Tick()
	{
		int i = 0;


		// The index moves on only when the entry was kept or its removal failed, so after a
		// removal the entry now at the same index is checked rather than skipped.
		while (i < Targets.Count)
		{
			// Example: with StartTime 10 and fForSeconds 5, the target is dropped on the first
			// tick after Time.time passes 15.
			if(Targets[i].StartTime + fForSeconds < Time.time
				&& RemoveTarget(Targets[i].Target))
			{
			}
			else
			{
				i++;
			}
		}
		
	}


}
