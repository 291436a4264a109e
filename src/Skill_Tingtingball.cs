/*
 * Fires a chain of projectiles that bounces from the nearest targetable unit outward, each hit
 * dealing a shrinking share of a total damage rate and applying a timed stat debuff. Action
 * gathers and sorts the targets and resets the chain state, and then Active launches the first
 * projectile. On each hit, CallbackHit attacks the unit and launches the next projectile from
 * there, until the list runs out. PickUnitList, iCurTargetIndex, fCurProjectileScale and
 * fSumDamageRate are shared across these calls, so Action must run before Active.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Tingtingball : Skill
{
	private class DistanceCompare : IComparer<Unit>
	{
		public Unit Owner;

		/// <summary>
		/// Orders units by squared distance from Owner's feet, nearest first, which gives the same
		/// order as true distance without a square root. With no Owner, every pair compares equal.
		/// </summary>
		public int Compare(Unit lhs, Unit rhs)
		{
			if (Owner == null)
			{
				return 0;
			}
			float a = Vector3.SqrMagnitude(Owner.GetFeetPosition() - lhs.GetFeetPosition());
			float b = Vector3.SqrMagnitude(Owner.GetFeetPosition() - rhs.GetFeetPosition());
			if (a < b)
			{
				return -1;
			}
			if (a > b)
			{
				return 1;
			}
			return 0;
		}
	}

	private static readonly string name_Count = "Skill_Tingtingball_Count";

	private static readonly string name_ForSeconds = "Skill_Tingtingball_FS";

	private static readonly string name_DamageRate = "Skill_Tingtingball_DamageRate";

	private static readonly string name_DecAttackPowerRate = "Skill_Tingtingball_APR";

	private static readonly string name_DecDefRate = "Skill_Tingtingball_DR";

	private static readonly string name_DecMaxHPRate = "Skill_Tingtingball_MHPR";

	private static readonly string name_DecAttackSpeedRate = "Skill_Tingtingball_ASR";

	private static readonly string name_CurDamageRate = "Skill_Tingtingball_CurDamageRate";

	private CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0f);

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0f);

	private CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0f);

	private CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_DecMaxHPRate, 0f);

	private CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0f);

	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

	private int iCurTargetIndex;

	private List<Unit> PickUnitList = new List<Unit>();

	/// <summary>
	/// This is the size of the next projectile. It starts at 1 for each chain and drops by
	/// fSubProjectileScale per bounce, but never below that step.
	/// </summary>
	private float fCurProjectileScale = 1f;

	private readonly float fSubProjectileScale = 0.25f;

	/// <summary>
	/// Triangular total of the chain length, used as the denominator of each bounce's share.
	/// </summary>
	private float fSumDamageRate;

	private int iMaxCount
	{
		get
		{
			return (int)encryptedCount.value;
		}
		set
		{
			encryptedCount.value = value;
		}
	}

	private float fDamageRate
	{
		get
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	protected float fAttackPowerRate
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

	protected float fDefRate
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

	protected float fAttackSpeedRate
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

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// Debuff percentages are negated, so 20 in Param4 becomes -0.2.
		fAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
		fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
		fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * -0.01f;
		fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel) * -0.01f;
		// Only the first negative rate, in the order attack, defense, max HP, attack speed, gets
		// its effect precached. TurnOnEffect picks its single effect by the same order.
		if (fAttackPowerRate < 0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1501, 2);
		}
		else if (fDefRate < 0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1505, 2);
		}
		else if (fMaxHPRate < 0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1507, 2);
		}
		else if (fAttackSpeedRate < 0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1503, 2);
		}
	}

	public override void Action()
	{
		PickUnitList.Clear();
		iCurTargetIndex = 0;
		fCurProjectileScale = 1f;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(currentAreaUnit, false, true, true, true, false))
			{
				PickUnitList.Add(currentAreaUnit);
			}
		}
		// With no targets, the method returns before base.Action, so the skill is not started.
		if (PickUnitList.Count > 0)
		{
			DistanceCompare comparer = new DistanceCompare
			{
				Owner = Owner
			};
			PickUnitList.Sort(comparer);
		}
		else
		{
			return;
		}
		// For 3 targets, this is 3+2+1 = 6.
		fSumDamageRate = GetSum(PickUnitList.Count);
		Owner.SetLookat(PickUnitList[iCurTargetIndex].GetFeetPosition());
		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (PickUnitList.Count == 0)
		{
			return false;
		}
		if (Res_Skill.BulletResID > 0)
		{
			Projectile.EDamageType outEDamageType = Projectile.EDamageType.Callback;
			Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
			projectile.SetBodyScale(fCurProjectileScale);
			// The post-increment leaves iCurTargetIndex pointing at the next unit, so it is 1
			// while the first projectile is in flight.
			projectile.Play(Owner, PickUnitList[iCurTargetIndex++], Owner.GetSkillEventBoneLocation(), this, outEDamageType, 0f, 0f, 1f, CallbackHit);
		}
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The weight is Count - (index - 1) over the triangular sum. With 3 targets and the index
		// at 1, 2 and 3, the hits get 3/6, 2/6 and 1/6 of fDamageRate, which together make the
		// full rate.
		float bounceDamageRate = fDamageRate * ((float)(PickUnitList.Count - (iCurTargetIndex - 1)) / fSumDamageRate);
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, bounceDamageRate, out iStep);
		// Each damaged unit becomes a target, so EnterUnit shows its debuff effect and Tick later
		// expires it.
		AddTarget(Victim);
		return true;
	}

	public void CallbackHit(Unit InOwner, Unit InTarget)
	{
		// The hit unit is attacked before the index advances, so the damage share uses the index
		// for this hit.
		GC.Attack(Owner, InTarget, this);
		if (iCurTargetIndex < PickUnitList.Count)
		{
			Owner.SetLookat(PickUnitList[iCurTargetIndex].GetFeetPosition());
			if (Res_Skill.BulletResID > 0)
			{
				Projectile.EDamageType outEDamageType = Projectile.EDamageType.Callback;
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				// The scale goes 1, 0.75, 0.5, 0.25 and then stays at 0.25.
				fCurProjectileScale = Mathf.Max(fSubProjectileScale, fCurProjectileScale - fSubProjectileScale);
				projectile.SetBodyScale(fCurProjectileScale);
				projectile.Play(Owner, PickUnitList[iCurTargetIndex++], InTarget.GetBip001Position(), this, outEDamageType, 0f, 0f, 1f, CallbackHit);
			}
		}
		else
		{
			// Resets after the last target, so a later Active without a new Action returns false.
			PickUnitList.Clear();
			iCurTargetIndex = 0;
		}
	}

	/// <summary>
	/// Recursively adds n + (n-1) + ... + 1, so 0 gives 0 and 4 gives 10.
	/// </summary>
	private float GetSum(float fMaxCount)
	{
		float result = 0f;
		if (fMaxCount == 0f)
		{
			return result;
		}
		result = fMaxCount + GetSum(fMaxCount - 1f);
		return result;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(currentAreaUnit, false, true, true, true, false))
			{
				return true;
			}
		}
		return false;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	/// <summary>
	/// These return the negated rates from SetParameters, whichever unit is asked about.
	/// </summary>
	public override float GetAddAttackPower_Rating(Unit ut)
	{
		return fAttackPowerRate;
	}

	public override float GetAddDefense_Rating(Unit ut)
	{
		return fDefRate;
	}

	public override float GetAddMaxHP_Rating(Unit ut)
	{
		return fMaxHPRate;
	}

	public override float GetAddAttackSpeed_Rating(Unit ut)
	{
		return fAttackSpeedRate;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < Targets.Count)
		{
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
			{
				continue;
			}
			i++;
		}
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
		{
			return false;
		}
		TurnOnEffect(ut);
		return true;
	}

	protected void TurnOnEffect(Unit ut)
	{
		// With no negative rate, the index stays 0 and is still passed to CreateEffect.
		EffectNumber.eFX nEffectIndex = (EffectNumber.eFX)0;
		if (fAttackPowerRate < 0f)
		{
			nEffectIndex = EffectNumber.eFX.DebuffAttack;
		}
		else if (fDefRate < 0f)
		{
			nEffectIndex = EffectNumber.eFX.DebuffDef;
		}
		else if (fMaxHPRate < 0f)
		{
			nEffectIndex = EffectNumber.eFX.DebuffHP;
		}
		else if (fAttackSpeedRate < 0f)
		{
			nEffectIndex = EffectNumber.eFX.DebuffAttackSpeed;
		}
		EPlayEffectPosition outEPlayEffectPos = Skill.EPlayEffectPosition.AttachBone;
		Effect effect = Singleton<EffectPool>.instance.CreateEffect(nEffectIndex, ut, out outEPlayEffectPos);
		if (effect != null)
		{
			effect.PlayEffect(ut, outEPlayEffectPos);
		}
	}
}
