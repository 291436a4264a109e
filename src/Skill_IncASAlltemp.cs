/*
 * Timed attack speed buff. SetParameters reads a duration, a percentage turned into a fraction, an
 * effect number and a target mode. Active then adds either the owner alone or every targetable
 * unit in the current area. Once the base hook accepts a unit, EnterUnit plays the buff effect on
 * it. Tick removes each target whose start time plus the duration lies in the past.
 * GetAddAttackSpeed_Rating returns the fraction for any unit.
 */
using UnityEngine;

public class Skill_IncASAlltemp : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 지속 시간
	// Param2 = 증가량(퍼센트)
	// Param3 = 이팩트 넘버(BUFF 이팩트) 0일때 이펙트 없음
    // Param4 = 타겟 (ALL, OWNER)
    // Param5 = Buff ID (0일땐 이팩트 없음)

	private enum ETargetType
	{
		ALL,
		OWNER
	}
	static readonly string name_Seconds = "Skill_IncASAlltemp";
	static readonly string name_Rate	= "Skill_IncASAlltempRate";

	CryptoFloat encryptedForSeconds = new CryptoFloat(name_Seconds, 0.0f);
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0.0f);
	private float fRate
	{
		get { return encryptedRate.value; }
		set { encryptedRate.value = value; }
	}

	private int iEffectBuff = 0;
	private ETargetType TargetType = ETargetType.OWNER;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		int iResult = 0;
		// If Param3 fails to parse, iEffectBuff stays at 0, and EnterUnit then plays no effect.
		if (int.TryParse(Res_Skill.Param3, out iResult))
		{
			iEffectBuff = iResult;
		}
		// An empty Param4 defaults to OWNER; other text is parsed into ALL or OWNER.
		if (string.IsNullOrEmpty(Res_Skill.Param4) == true)
		{
			TargetType = ETargetType.OWNER;
		}
		else
		{
			TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4, true);
		}

		PrecacheEffect(iEffectBuff, 4);
	}
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		// Even when the base check passes, AI use also needs the random check IsInRandom(0.9f,
		// 1.0f) to pass.
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	public override bool Active()
	{
		if (!base.Active())
			return false;

		if (TargetType == ETargetType.ALL)
		{
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);

				// Units the owner cannot target with these flags are skipped and get no buff.
				if (!Owner.IsCanTarget(ut, true, true, false))
					continue;

				AddTarget(ut, null, EPlayEffectPosition.Feet, true);
			}
		}
		else
		{
			AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
		}
		return true;
	}
    public override bool EnterUnit(Unit ut)
    {
		if (!base.EnterUnit(ut))
			return false;

		// An effect number of 0 or below plays nothing, but the unit is still accepted.
		if (iEffectBuff > 0)
		{
			EPlayEffectPosition eType = EPlayEffectPosition.AttachBone;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out eType);
			if (eff != null)
				eff.PlayEffect(ut, eType);
		}

        return true;
    }
	public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fRate;
    }
	protected override void Tick()
	{
		// The index advances only when RemoveTarget did not succeed, so after a removal the entry
		// now in slot i is still checked. Example: fForSeconds 10 and StartTime 5 remove the
		// target on the first tick after Time.time passes 15.
		for (int i=0;i<Targets.Count;)
		{
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				if (RemoveTarget(Targets[i].Target))
					continue;
			}
			++i;
		}
	}
}
