/*
 * Applies a timed attack-power change to every unit the owner can target at the moment the skill
 * activates. Active adds those units, and EnterUnit plays the configured visual on each accepted
 * unit. Tick removes every target once fForSeconds have passed since it was added. Units arriving
 * after activation are not picked up.
 */
using System;
using System.Linq;
using Utility;

public class Skill_DecAtkAlltemp : Skill
{
	private static readonly string name_DecRate = "Skill_DecMRAlltemp";
	private CryptoFloat encryptedDecRate = new CryptoFloat (name_DecRate, 0.0f);
	private float fDecRate {
		get {
			return encryptedDecRate.value;
		}
		set {
			encryptedDecRate.value = value;
		}
	}
	private static readonly string name_ForSeconds = "Skill_DecAtkAlltemp_FS";
	private CryptoFloat encryptedForSeconds = new CryptoFloat (name_ForSeconds, 0f);
	private float fForSeconds {
		get {
			return encryptedForSeconds.value;
		}
		set {
			encryptedForSeconds.value = value;
		}
	}

	/// <summary>
	/// Effect number taken from Param3; a value of 0 or less plays no visual.
	/// </summary>
	private int iEffectBuff = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        fDecRate = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel))) * -0.01f;

		int getNum;
		// If Param3 does not parse, iEffectBuff keeps its previous value, which starts at 0.
		if(int.TryParse(Res_Skill.Param3, out getNum))
		{
			iEffectBuff = getNum;
		}
		
		// Called even when iEffectBuff is 0.
		PrecacheEffect(iEffectBuff, 3);
    }
	public override bool IsUsableAI()
	{
		if(base.IsUsableAI() == false)
			return false;

		// Adds a random check of 0.9 against 1.0 on top of the base AI check.
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	public override float GetAddAttackPower_Rating(Unit ut)
	{
		return fDecRate;
	}

	public override bool Active()
	{
		if(base.Active() == false)
			return false;

		// Only units targetable at activation are added.
		for(int i=0; i<GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit Target = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(Target, false, true, false, true, false))
			{
				AddTarget(Target, null, EPlayEffectPosition.Feet, true, false);
			}
		}

		return true;
	}
	
	public override bool EnterUnit(Unit ut)
	{
		if (base.EnterUnit (ut) == false)
			return false;

		// The visual plays only after base.EnterUnit accepts the unit.
		if(iEffectBuff > 0)
		{
			Skill.EPlayEffectPosition ePos;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out ePos);
			if(eff != null)
			{
				eff.PlayEffect(ut, ePos);
			}
		}
		
		return true;
	}


	protected override void Tick()
	{
		int i = 0;
		while(i<Targets.Count)
		{
			// Example: StartTime 12 and fForSeconds 3 remove the target on the first tick after
			// time 15. i advances only when nothing was removed.
			if (Targets[i].StartTime + fForSeconds < UnityEngine.Time.time)
			{
				if (RemoveTarget(Targets[i].Target))
					continue;
			}
			i++;
		}
	}
}
