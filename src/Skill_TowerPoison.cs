/*
 * Poisons a random set of targetable units. Active hits up to iMaxCount of them with a projectile
 * or a direct attack. CalcSkillDamage scales each hit's damage and registers the victim in Targets
 * with a poison effect. Tick then damages every registered unit once per fTickSeconds and drops
 * units that died or whose fForSeconds have passed since StartTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_TowerPoison : Skill
{
	private static readonly string name_DamageRate = "TowerPoison_DMG";
	private static readonly string name_ForSeconds = "TowerPoison_FS";
	private static readonly string name_TickSeconds = "TowerPoison_TS";
	private static readonly string name_DecHPRate = "TowerPoison_DecHPRate";
	private static readonly string name_MaxCount = "TowerPoison_MaxCount";
	private static readonly string name_MaxDamageVal = "TowerPoison_MaxHPVal";
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
	private CryptoFloat encryptedDecHPRate = new CryptoFloat(name_DecHPRate, 0f);
	private CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0f);
	private CryptoFloat encryptedMaxDamage = new CryptoFloat(name_MaxDamageVal, 0f);
	
	protected float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	protected float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	protected float fTickSeconds
	{
		get { return encryptedTickSeconds.value; }
		set { encryptedTickSeconds.value = value; }
	}
	protected float fDecHPRate
	{
		get { return encryptedDecHPRate.value; }
		set { encryptedDecHPRate.value = value; }
	}
	protected int iMaxCount
	{
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}
	protected float fMaxDamageVal
	{
		get { return encryptedMaxDamage.value; }
		set { encryptedMaxDamage.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		// Param1 is truncated to the target cap, and Param2 and Param3 are seconds. Param4 and
		// Param5 are percentages scaled by 0.01, and Param6 is a flat cap on each tick's damage.
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fDecHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
		fMaxDamageVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);
		Singleton<EffectPool>.instance.ForcePrecache(1017, iMaxCount);
	}
	
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.5f;
		TickTime_AutoAI = TickTime;
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI())
			return true;
		
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool IsUsable()
	{
		if (false == base.IsUsable())
			return false;
		
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			// This check passes true as the last IsCanTarget flag, while Active passes false. A
			// unit counted here may therefore not be chosen in Active.
			if (true == Owner.IsCanTarget(target, false, true, true, true))
				return true;
		}
		
		return false;
	}

	public override bool Active()
	{
		if (false == base.Active())
			return false;

		List<Unit> TempList = new List<Unit>();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (true == Owner.IsCanTarget(target, false, true, true, false))
				TempList.Add(target);
		}
		
		// This uses the same random pick as Skill_TowerEvasion, so each unit is hit at most once
		// per cast.
		int Count = Mathf.Min(TempList.Count, iMaxCount);
		int index = 0;
		for (int i = 0; i < Count; i++)
		{
			int pick = Random.Range(0, TempList.Count - i);
			if (Res_Skill.BulletResID > 0)
			{
				Projectile pj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				pj.Play(Owner, TempList[pick], Owner.GetSkillEventBoneLocation(0), this, 
						Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f);
			}
			else
			{
				GC.Attack(Owner, TempList[pick], this, 1f);
			}
			index++;
			TempList[pick] = TempList[TempList.Count - index];
		}

		TempList.Clear();
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The victim is registered in Targets each time this runs. That registration is what makes
		// Tick damage it.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		Skill.EPlayEffectPosition p;
		Effect effPoison = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Poison, Victim, out p);

		AddTarget(Victim, effPoison, p);
		
		return true;
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			// Dead targets are removed and i is not advanced, so the next entry is examined at the
			// same slot.
			if (Targets[i].Target.isDied)
			{
				RemoveTarget(Targets[i].Target);
				continue;
			}
			
			if (Targets[i].TickTime + fTickSeconds < Time.time)
			{
				Unit target = Targets[i].Target;
				// Damage per tick is a share of max HP, capped by fMaxDamageVal. Max HP 10000 with
				// Param5 at 2 gives 200, and a cap of 150 lowers that to 150.
				float Damage = (float)Targets[i].Target.GetMaxHP() * fDecHPRate;
				Damage = Mathf.Min(fMaxDamageVal, Damage);
				float OrigDamage = Damage;
				bool sbCritical = false;
				bool sbEvasion = false;
				bool sbBlock = false;
				// Advancing by fTickSeconds, instead of setting Time.time, keeps a fixed schedule.
				// A target stored at 10 with a 1 s interval is hit after 11, then waits until
				// after 12, even if a Tick runs late.
				Targets[i].TickTime += fTickSeconds;
				Targets[i].Target.TakeDamage(Owner, ref Damage, ref sbCritical, ref sbEvasion, ref sbBlock, this, ref OrigDamage, 0, true);
				// A zero from SmartIterator keeps i unchanged.
				if (0 == SmartIterator(target))
					continue;
			}
			i++;
		}
		
		// Expiry is a separate pass after damage, so a target can take its last tick in the same
		// Tick that removes it.
		for (int i = 0; i < Targets.Count; )
		{
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				if (true == RemoveTarget(Targets[i].Target))
					continue;
			}
			i++;
		}
	}
}
