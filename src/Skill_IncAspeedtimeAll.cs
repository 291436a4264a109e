/*
 * Timed area attack speed buff with fixed effect numbers. Init precaches both hard-coded effects,
 * and SetParameters reads a duration and a percentage turned into a fraction. Active plays the
 * owner effect at the owner's feet, then adds every targetable unit in the current area, with a
 * buff effect created for that unit. Tick drops each target whose start time plus the duration has
 * passed. GetAddAttackSpeed_Rating returns the fraction for any unit.
 */
using UnityEngine;

public class Skill_IncAspeedtimeAll : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 지속 시간
	// Param2 = 공속 증가량(퍼센트)
	// Param3 = NULL
	// Param4 = NULL
	// Param5 = NULL
	// 이펙트는 하드코딩으로 고정

	// 주변 아군 일제히 공격속도 증가
	// 생각해보니 지속시간도 동일해서 하나의 스킬 함수로 처리

	static readonly int iEffectOwner = 3050;
	static readonly int iEffectBuff = 1502;

	static readonly string name_Seconds = "Skill_IncAspeedtimeAll_Seconds";
	static readonly string name_SpeedRate	= "Skill_IncAspeedtimeAll_SpeedRate";


	CryptoFloat encryptedForSeconds		 = new CryptoFloat(name_Seconds, 0.0f);
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_SpeedRate, 0.0f);
	private float fAttackSpeedRate				// 변동된 공격속도
	{
		get { return encryptedAttackSpeedRate.value; }
		set { encryptedAttackSpeedRate.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)*0.01f;
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// Active plays the owner effect once per activation, so one instance is cached for it and
		// 4 for the per-unit buff effect.
		Singleton<EffectPool>.instance.ForcePrecache(iEffectOwner, 1);
		Singleton<EffectPool>.instance.ForcePrecache(iEffectBuff, 4);
	}
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	public override bool Active()
	{
		if (!base.Active())
			return false;

		// If no owner effect is returned, only the visual is skipped; units are still buffed.
		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectOwner, Owner.thisGameObject, true);
		if (eff != null)
			eff.PlayEffect(Owner.GetFeetPosition());

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (!Owner.IsCanTarget(ut, true, true, false))
				continue;

			// eType starts as AttachBone and is overwritten through CreateEffect's out parameter
			// whenever an effect is created.
			EPlayEffectPosition eType = EPlayEffectPosition.AttachBone;

			Effect eft = null;
			if (iEffectBuff > 0)
			{
				eft = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out eType);
			}

			// The buff effect is handed to AddTarget together with its position instead of being
			// played here, as the owner effect is.
			AddTarget(ut, eft, eType, true);

		}

		return true;
	}

	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		return fAttackSpeedRate;
	}

	protected override void Tick()
	{
		// Example: duration 8 and StartTime 12 remove the target on the first tick after Time.time
		// exceeds 20. The index stays the same after a successful removal, so the entry now in
		// slot i is checked too.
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
