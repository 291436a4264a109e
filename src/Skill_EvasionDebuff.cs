/*
 * Passive that debuffs an attacker for a limited time after a run of consecutive evaded non-skill
 * hits on the owner. PostTakeDamage counts the run and, at iMaxCount, adds the attacker as a
 * target. EnterUnit plays the debuff effect on that unit and, for a max HP debuff, applies a
 * capped reduction and records it in UnitMap; LeaveUnit restores max HP and drops the record. Tick
 * removes every non-owner target whose entry is older than fForSeconds. The rating getters supply
 * negative rates for units other than the owner, with max HP taken from UnitMap.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_EvasionDebuff : Skill
{
	private static readonly string name_ForSeconds = "Skill_EvasionDebuff_FS";
	private static readonly string name_DecAttackPowerRate = "Skill_EvasionDebuff_APR";
	private static readonly string name_DecDefRate = "Skill_EvasionDebuff_DR";
	private static readonly string name_DecMaxHPRate = "Skill_EvasionDebuff_MHPR";
	private static readonly string name_DecAttackSpeedRate = "Skill_EvasionDebuff_ASR";
	private static readonly string name_MaxDecHPValue = "Skill_EvasionDebuff_MaxDecHPValue";

	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0);
	CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0);
	CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_DecMaxHPRate, 0);
	CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0);
	CryptoFloat encryptedMaxDecHPValue = new CryptoFloat(name_MaxDecHPValue, 0);

	private float fForSeconds
	{
		get 
		{
			return encryptedForSeconds.value;
		}
		set
		{
			encryptedForSeconds.value = value;
		}
	}

	private float fAttackPowerRate
	{
		get 
		{
			return encryptedAttackPowerRate.value;
		}
		set
		{
			encryptedAttackPowerRate.value = value;
		}
	}

	private float fDefRate
	{
		get 
		{
			return encryptedDefRate.value;
		}
		set
		{
			encryptedDefRate.value = value;
		}
	}

	private float fMaxHPRate
	{
		get 
		{
			return encryptedMaxHPRate.value;
		}
		set
		{
			encryptedMaxHPRate.value = value;
		}
	}

	private float fAttackSpeedRate
	{
		get 
		{
			return encryptedAttackSpeedRate.value;
		}
		set
		{
			encryptedAttackSpeedRate.value = value;
		}
	}

	private float fMaxDecHPValue
	{
		get 
		{
			return encryptedMaxDecHPValue.value;
		}
		set
		{
			encryptedMaxDecHPValue.value = value;
		}
	}

	private int iCount;					// 회피 횟수
	private int iMaxCount = 10;			// 강령술사 침식 발동되는 최대 회피 횟수

	private Dictionary<Unit, float> UnitMap = new Dictionary<Unit, float>();		// <타겟, 감소된 체력>단, 체력 감소량에 최대값 있는 경우(fMaxHPRate<0f)일 때만 사용된다.

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Rates are negated percentages, so a Param3 result of 20 gives -0.2 and the tests below
		// look for values under zero.
		fAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * (-0.01f);
		fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * (-0.01f);
		fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * (-0.01f);
		fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * (-0.01f);
		// Used unscaled as the cap passed to ChangeLimitMaxHP.
		fMaxDecHPValue = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);

		// Only the effect for the first negative rate is precached, in the order attack, defense,
		// max HP, attack speed, matching TurnOnEffect's choice.
		if( fAttackPowerRate < 0f )
			Singleton<EffectPool>.instance.ForcePrecache(1501);
		else if( fDefRate < 0f )
			Singleton<EffectPool>.instance.ForcePrecache(1505);
		else if( fMaxHPRate < 0f )
			Singleton<EffectPool>.instance.ForcePrecache(1507);
		else if( fAttackSpeedRate < 0 )
			Singleton<EffectPool>.instance.ForcePrecache(1503);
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
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		if (ut == Owner)
			return 0.0f;

		return fAttackPowerRate;
	}

	public override float GetAddDefense_Rating(Unit ut)
	{
		if (ut == Owner)
			return 0.0f;

		return fDefRate;
	}

	public override float GetAddMaxHP_Rating(Unit ut)
	{
		// Max HP is not read from fMaxHPRate but from the value ChangeLimitMaxHP produced for this
		// unit. Units without an entry get 0.
		if (UnitMap.ContainsKey(ut))
		{
			return UnitMap[ut];
		}

		return 0f;
	}

	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		if (ut == Owner)
			return 0.0f;

		return fAttackSpeedRate;
	}

	private void TurnOnEffect(Unit ut)
	{
		EffectNumber.eFX eFX = 0;
		if( fAttackPowerRate < 0.0f )
			eFX = EffectNumber.eFX.DebuffAttack;
		else if( fDefRate < 0.0f )
			eFX = EffectNumber.eFX.DebuffDef;
		else if( fMaxHPRate < 0.0f )
			eFX = EffectNumber.eFX.DebuffHP;
		else if( fAttackSpeedRate < 0.0f )
			eFX = EffectNumber.eFX.DebuffAttackSpeed;

		EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect(eFX, ut, out ePos);
		if (eff != null)
			eff.PlayEffect(ut, ePos);
	}

	public override bool EnterUnit(Unit ut)					// 강령술로 인한 감소 능력치가 대상에게 적용됨.
	{
		if (base.EnterUnit(ut) == false)
			return false;

		if (Owner != ut)
		{
			TurnOnEffect(ut);

			// 체력 감소 처리
			if (fMaxHPRate < 0f)
			{
				float maxDecValue = 0f;
				// The rate and the cap both go in, and the resulting value comes back through
				// maxDecValue for GetAddMaxHP_Rating to return later.
				ut.ChangeLimitMaxHP(out maxDecValue, fMaxHPRate, fMaxDecHPValue);
				// An existing entry is replaced, so a unit entered again keeps only its latest
				// value and Add never meets a duplicate key.
				if (UnitMap.ContainsKey(ut))
				{
					UnitMap.Remove(ut);
				}
				UnitMap.Add(ut, maxDecValue);
			}
		}

		return true;
	}

	public override void LeaveUnit(Unit ut)					// 강령술로 인한 능력치 감소가 대상에게 적용해제 됨.
	{
		base.LeaveUnit(ut);

		if (Owner != ut)
		{
			// 체력 감소 원상복귀
			if (fMaxHPRate < 0f)
				ut.ChangeMaxHP();
			// The record is dropped whether or not an HP debuff applies. The ContainsKey guard
			// skips units that have none.
			if (UnitMap.ContainsKey(ut))
			{
				UnitMap.Remove(ut);
			}
		}
	}

	/// <summary>
	/// 강령술 침식 조건 횟수 카운트는 스킬공격을 제외한 물리공격에 대해서만 해당된다.
	/// 강령술 능력치 감소는 물리공격과 스킬공격 모두 포함된다.
	/// </summary>
	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim != Owner)
			return true;

		if (sk == null || sk.IsSkillAttack() == false)
		{
			// Same run rule as the buff version: an evaded non-skill hit extends the run, a landed
			// one restarts it, and skill hits leave it unchanged.
			if (bEvasion == true)
			{
				iCount++;

				if (iCount >= iMaxCount)
				{
					// The attacker's target entry carries the start time that Tick later compares
					// with fForSeconds.
					AddTarget(Attacker, null, EPlayEffectPosition.Feet, true);
					if (fMaxHPRate < 0.0f)
						Attacker.UpdateBuffer();
					iCount = 0;
				}
			}
			else
			{
				iCount = 0;
			}
		}

		return true;
	}

	public override bool IsShowBuffIcon(Unit ut)		//강령술 능력치 감소를 대상에게 표시해줌.
	{
		if (Owner != ut)
			return base.IsShowBuffIcon(ut);
		
		return false;
	}

	protected override void Tick()
	{
		// The index advances only when nothing was removed, because a successful removal takes the
		// entry out of Targets and shifts the next one into slot i. A failed removal also
		// advances, so the loop cannot stall.
		for (int i = 0; i < Targets.Count; )
		{
			// The owner's own entry never expires. With fForSeconds 5, an entry started at time 10
			// is removed on the first Tick after time 15.
			if (Targets[i].Target != Owner && Targets[i].StartTime + fForSeconds < Time.time)
			{
				if( RemoveTarget(Targets[i].Target) == true )
					continue;
			}

			++i;
		}
	}
}
