/*
 * Passive that grants the owner a timed stat bonus after a run of consecutive evaded non-skill
 * hits. PostTakeDamage counts the run; when it reaches iMaxCount, it sets fTurnOffTime, plays a
 * buff effect and refreshes max HP. The four rating getters return their rates for the owner only
 * while fTurnOffTime is nonzero. Tick notices when that time has passed, re-registers the owner,
 * zeros fTurnOffTime and refreshes max HP again. IsShowBuffIcon shows the icon only while the
 * bonus is on.
 */
using UnityEngine;

public class Skill_EvasionBuff : Skill
{
	private static readonly string name_ForSeconds = "Skill_EvasionBuff_FS";
	private static readonly string name_DecAttackPowerRate = "Skill_EvasionBuff_APR";
	private static readonly string name_DecDefRate = "Skill_EvasionBuff_DR";
	private static readonly string name_DecMaxHPRate = "Skill_EvasionBuff_MHPR";
	private static readonly string name_DecAttackSpeedRate = "Skill_EvasionBuff_ASR";

	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0);
	CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0);
	CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_DecMaxHPRate, 0);
	CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0);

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

	private int iCount;					// 회피 횟수
	private int iMaxCount = 10;			// 권법가 보호막 발동되는 최대 회피 횟수

	private float fTurnOffTime;			// 보호막 해제되는 시간

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// The count formula is truncated to int, so a result of 3.9 needs 3 evasions.
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Rates are percentages: a Param3 result of 20 gives 0.2.
		fAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
		fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;

		// Only the effect for the first positive rate is precached, in the order attack, defense,
		// max HP, attack speed. TurnOnEffect uses the same order to pick which effect to play.
		if( fAttackPowerRate > 0.0f )
			Singleton<EffectPool>.instance.ForcePrecache(1500);
		else if( fDefRate > 0.0f )
			Singleton<EffectPool>.instance.ForcePrecache(1504);
		else if( fMaxHPRate > 0.0f )
			Singleton<EffectPool>.instance.ForcePrecache(1506);
		else if( fAttackSpeedRate > 0.0f )
			Singleton<EffectPool>.instance.ForcePrecache(1502);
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
		// The bonus is keyed to fTurnOffTime being nonzero rather than to the clock, so it lasts
		// until Tick zeros it after expiry.
		if (fTurnOffTime <= 0.0f)
			return 0.0f;

		if (ut != Owner)
			return 0.0f;

		return fAttackPowerRate;
	}

	public override float GetAddDefense_Rating(Unit ut)
	{
		if(fTurnOffTime <= 0.0f)
			return 0.0f;

		if(ut != Owner)
			return 0.0f;

		return fDefRate;
	}

	public override float GetAddMaxHP_Rating(Unit ut)
	{
		if(fTurnOffTime <= 0.0f)
			return 0.0f;

		if(ut != Owner)
			return 0.0f;

		return fMaxHPRate;
	}

	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		if(fTurnOffTime <= 0.0f)
			return 0.0f;

		if(ut != Owner)
			return 0.0f;

		return fAttackSpeedRate;
	}

	private void TurnOnEffect(Unit ut)		// 회피시 강화 이펙트 내 한테
	{
		// If no rate is positive, eFX stays 0.
		EffectNumber.eFX eFX = 0;
		if( fAttackPowerRate > 0.0f )
			eFX = EffectNumber.eFX.BuffAttack;
		else if( fDefRate > 0.0f )
			eFX = EffectNumber.eFX.BuffDef;
		else if( fMaxHPRate > 0.0f )
			eFX = EffectNumber.eFX.BuffHP;
		else if( fAttackSpeedRate > 0.0f )
			eFX = EffectNumber.eFX.BuffAttackSpeed;

		EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect(eFX, ut, out ePos);
		if (eff != null)
			eff.PlayEffect(ut, ePos);
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Victim != Owner)
			return true;

		// 물리공격 회피만 버프에 중첩 할 수 있음. 스킬 회피 못 함.
		if (sk == null || sk.IsSkillAttack() == false)
		{
			// Skill hits neither count nor reset the run. Among other hits, an evasion extends the
			// run and a landed hit restarts it. With iMaxCount 3, the sequence evade, evade, hit,
			// evade, evade, evade triggers on the last call.
			if (bEvasion == true)
			{
				iCount++;

				if (iCount >= iMaxCount)
				{
					// A new trigger while the bonus is on moves the end time forward from now
					// instead of stacking.
					fTurnOffTime = Time.time + fForSeconds;

					TurnOnEffect(Owner);
					// fTurnOffTime is set before ChangeMaxHP so the max HP getter already returns
					// the bonus rate during the refresh.
					if (fMaxHPRate > 0f)
						Owner.ChangeMaxHP();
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

	protected override void Tick()
	{
		// The fTurnOffTime > 0 test skips this work while no bonus is running.
		if (fTurnOffTime > 0.0f && fTurnOffTime < Time.time )
		{
			if( RemoveTarget(Owner) == true )
				AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
			// Zeroed before ChangeMaxHP so the max HP getter reports 0 when max HP is recomputed.
			fTurnOffTime = 0.0f;

			if (fMaxHPRate > 0f)
				Owner.ChangeMaxHP();
		}
	}

	public override bool IsShowBuffIcon(Unit ut)		//버프아이콘 표시
	{
		if(fTurnOffTime > 0.0f)
			return base.IsShowBuffIcon(ut);
		
		return false;
	}
}
