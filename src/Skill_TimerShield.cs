/*
 * Gives the owner a shield worth a share of its max HP, which absorbs incoming damage until it is
 * used up or its time runs out. Active adds the owner as a target, and EnterUnit sizes the shield
 * and shows its effect. TakeDamage drains the shield. A drained shield or Tick calls RemoveTarget,
 * and LeaveUnit then zeroes the shield and stops the effect.
 */
using UnityEngine;

public class Skill_TimerShield : Skill
{
	private static readonly string name_ForSeconds = "TimerShield_FS";

	private static readonly string name_MaxHPRate = "TimerShield_MHPR";

	private static readonly string name_ShieldHPVal = "TimerShield_ShieldHPVal";

	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

	private CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MaxHPRate, 0f);

	private CryptoFloat encryptedShieldHPVal = new CryptoFloat(name_ShieldHPVal, 0f);

	protected float fForSeconds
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

	protected float fMaxHPRate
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

	protected float fShieldHPVal
	{
		get
		{
			return encryptedShieldHPVal.value;
		}
		set
		{
			encryptedShieldHPVal.value = value;
		}
	}

	private int iEffectIndex_Shield = 1014;

	private Effect effShield;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 is a percentage of max HP, so 20 gives 0.2. The shield amount itself is set only
		// when a unit enters.
		fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		int result = 0;
		if (int.TryParse(Res_Skill.Param3, out result))
		{
			iEffectIndex_Shield = result;
		}
		if (iEffectIndex_Shield > 0)
		{
			PrecacheEffect(iEffectIndex_Shield, 1);
		}
		fShieldHPVal = 0f;
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0.3f;
		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		float hpRatio = (float)(Owner.GetHP() / Owner.GetMaxHP());
		// The AI considers the shield only at or below 75 percent HP, and even then only if the
		// random check passes.
		if (hpRatio <= 0.75f)
		{
			return Utility.Math.IsInRandom(0.9f, 1f);
		}
		return false;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
		{
			return false;
		}
		if (effShield != null)
		{
			effShield.TurnOffEffect();
		}
		double targetStatValue = GetTargetStatValue(ut, ResSkill.eStatType.MaxHP);
		// For example, a max HP stat of 1000 with a rate of 0.2 gives a 200-point shield.
		fShieldHPVal = (float)(targetStatValue * (double)fMaxHPRate);
		if (iEffectIndex_Shield > 0)
		{
			EPlayEffectPosition outBonePosition = Skill.EPlayEffectPosition.AttachBone;
			effShield = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectIndex_Shield, ut, out outBonePosition);
			if (effShield != null)
			{
				effShield.PlayEffect(ut, outBonePosition);
			}
		}
		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		fShieldHPVal = 0f;
		if (effShield != null)
		{
			effShield.TurnOffEffect();
			effShield = null;
		}
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		AddTarget(Owner);
		return true;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// Only damage to the owner is absorbed, and other victims pass through unchanged.
		if (Owner != Victim)
		{
			return true;
		}
		if (fShieldHPVal > 0f)
		{
			// With a 50-point shield, a hit of 30 becomes 0 and leaves 20. A hit of 80 becomes 30
			// and leaves 0, which removes the owner as a target.
			float a = fDamage;
			fDamage = Mathf.Max(0f, a - fShieldHPVal);
			fShieldHPVal = Mathf.Max(0f, fShieldHPVal - a);
			if (fShieldHPVal <= 0f)
			{
				RemoveTarget(Victim);
			}
		}
		return true;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < Targets.Count)
		{
			// Entries expire fForSeconds after they start. i is not advanced after a successful
			// removal, so the entry now in that slot is checked next.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}
			i++;
		}
	}
}
