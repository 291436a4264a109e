/*
 * Timed self buff that raises attack power and attack speed. SetParameters reads a duration and
 * two percentages turned into fractions. It also reads an effect number from Param4, falling back
 * to 1502, and precaches that effect. Active adds only the owner as a target, and EnterUnit plays
 * the effect on the unit once the base hook accepts it. Tick removes the target once its start
 * time plus the duration has passed. The two getters return the fixed fractions for any unit.
 */
using UnityEngine;

public class Skill_IncAtkAStemp : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 지속시간.
	// Param2 = 공격력 상승 퍼센트.
    // Param3 = 공속 상승 퍼센트.

	static readonly string name_ForSeconds	= "Skill_IncAtkAStemp_FS";
	static readonly string name_BuffRate1	= "Skill_IncAtkAStemp_Buff1";
	static readonly string name_BuffRate2	= "Skill_IncAtkAStemp_Buff2";


	CryptoFloat encryptedForSeconds		= new CryptoFloat(name_ForSeconds, 0.0f);
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	CryptoFloat encryptedBuffRate1		= new CryptoFloat(name_BuffRate1, 0.0f);
	private float fBuffRate1					// 버프1 )공격력 버프
	{
		get { return encryptedBuffRate1.value; }
		set { encryptedBuffRate1.value = value; }
	}

	CryptoFloat encryptedBuffRate2		= new CryptoFloat(name_BuffRate2, 0.0f);
	private float fBuffRate2					// 버프2 )공속 버프
	{
		get { return encryptedBuffRate2.value; }
		set { encryptedBuffRate2.value = value; }
	}

	private int iEffIndex_Buff = 1502;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fBuffRate1		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fBuffRate2		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		// On failure, TryParse writes 0 into iEffIndex_Buff, so the fallback has to be assigned
		// again here. A parsed value of 0 or below turns the effect off.
		if (!int.TryParse(Res_Skill.Param4, out iEffIndex_Buff))
		{
			iEffIndex_Buff = 1502;
		}

		// Only positive effect numbers are precached, which matches the check in EnterUnit.
		if (iEffIndex_Buff > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Buff, 1);
		}
	}
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	public override bool Active()
	{
		if (!base.Active())
			return false;

		// Only the owner is targeted, however many units are nearby.
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);

		return true;
	}
	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
			return false;

		if (iEffIndex_Buff > 0)
		{
			EPlayEffectPosition eType = EPlayEffectPosition.AttachBone;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Buff, ut, out eType);
			if (eff != null)
				eff.PlayEffect(ut, eType);
		}
		return true;
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		return fBuffRate1;
	}
	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		return fBuffRate2;
	}
	protected override void Tick()
	{
		// Example: fForSeconds 6 and StartTime 10 remove the owner on the first tick after
		// Time.time passes 16. The index does not advance after a successful removal, so the entry
		// now in slot i is also checked.
		for (int i = 0; i < Targets.Count; )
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
