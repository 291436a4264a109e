/*
 * Deals delayed damage to every targetable unit in the area and lowers the defence rating of each
 * unit it hits for a set time. Active plays a cast effect at the centre of the targets. It then
 * starts a coroutine that waits one frame plus fDelayAttackTime and attacks each unit that is
 * targetable at that moment. CalcSkillDamage scales the damage and calls AddTarget, and EnterUnit
 * plays the debuff effect on each unit the base accepts. GetAddDefense_Rating supplies the
 * negative rating, and Tick drops expired units.
 */
using System.Collections;
using UnityEngine;
using System.Globalization;

public class Skill_AllDefDebuff : Skill
{
	//----------------------------------------------------------------------------------------//
	private static readonly string name_DamageRate			= "Skill_AllDefDebuff_DamageRate";
	private static readonly string name_ForSeconds			= "Skill_AllDefDebuff_FS";
	private static readonly string name_DecDefRate			= "Skill_AllDefDebuff_DecDefRate";	//Desc: Decrease Defence percent
	//----------------------------------------------------------------------------------------//

	private CryptoFloat		encryptedDamageRate		= new CryptoFloat(name_DamageRate, 0.0f);
	private CryptoFloat		encryptedForSeconds		= new CryptoFloat(name_ForSeconds, 0.0f);
	private CryptoFloat		encryptedDecDefRate		= new CryptoFloat(name_DecDefRate, 0.0f);

	private float			fDamageRate				{ get { return encryptedDamageRate.value; }		set { encryptedDamageRate.value = value; } }
	private float			fForSeconds				{ get { return encryptedForSeconds.value; }		set { encryptedForSeconds.value = value; } }
	private float			fDecDefRate				{ get { return encryptedDecDefRate.value; }		set { encryptedDecDefRate.value = value; } }
	
	int iEffIndex_Debuff			= 1505;
	int iEffIndex_Skill				= 0;
	int iEffIndex_Damage			= 0;
	float fDelayAttackTime			= 0.0f;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// The duration is truncated to whole seconds: 7.9 becomes 7.
		fForSeconds		= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Negated so that a formula result of 30 becomes a defence rating of -0.3.
		fDecDefRate		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;

		int iTemp = 0;
		if(int.TryParse(Res_Skill.Param4, out iTemp)) iEffIndex_Debuff		= iTemp;
		if(int.TryParse(Res_Skill.Param5, out iTemp)) iEffIndex_Skill		= iTemp;
		if(int.TryParse(Res_Skill.Param6, out iTemp)) iEffIndex_Damage		= iTemp;
		if (iEffIndex_Debuff > 0)	PrecacheEffect(iEffIndex_Debuff, 2);
		if (iEffIndex_Skill > 0)	PrecacheEffect(iEffIndex_Skill, 1);
		if (iEffIndex_Damage > 0)	PrecacheEffect(iEffIndex_Damage, 2);

		float iTemp2 = 0;
		// Parsed with the invariant culture, so a value such as 0.5 reads the same on any locale.
		// A failed parse keeps the delay at 0.
		if (float.TryParse(Res_Skill.Param7, NumberStyles.Float, CultureInfo.InvariantCulture, out iTemp2)) fDelayAttackTime = iTemp2;
	}

	public override bool Active()
	{
		if(!base.Active())	return false;

		if (iEffIndex_Skill > 0)
		{
			Vector3 vOutPos			= Vector3.zero;
			float fOutUnitCount		= 0.0f;

			for (int i=0; i<GC.GetCurrentAreaUnitNum(); ++i)
			{
				Unit target = GC.GetCurrentAreaUnit(i);
				if (!Owner.IsCanTarget(target, false, true, false, true, false))	continue;
				
				vOutPos	+= target.GetFeetPosition();
				fOutUnitCount++;
			}
			// The effect sits at the mean feet position of the targetable units: units at x 2 and
			// x 6 give x 4. With no units it falls back to the owner's feet.
			if (fOutUnitCount > 0.0f)	vOutPos /= fOutUnitCount;
			else						vOutPos = Owner.GetFeetPosition();

			Effect eff		= Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false, false, false, 0.0f);
			if(eff != null)
			{
				eff.PlayEffect(vOutPos);
			}
		}

		// The hits run in a coroutine, so Active returns true before any damage is dealt.
		StartCoroutine(DelayAttackRoutinue());
		
		return true;
	}

	IEnumerator DelayAttackRoutinue()
	{
		// 이펙트가 불러지기까지의 시간을 마련
		yield return null;

		yield return new WaitForSeconds(fDelayAttackTime);

		// 실제 스킬 효과 시작
		for (int i=0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			// Targets are looked up again after the wait, so each unit is judged by its state when
			// the delay ends, not when the skill was cast.
			Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(tmpEnemy, false, true, false, true, false))	continue;
			
			if (Res_Skill.BulletResID > 0)
			{
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				projectile.Play(Owner, tmpEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f);
			}
			else
			{
				GC.Attack(Owner, tmpEnemy, this, 1.0f);
			}
		}
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	public override float GetAddDefense_Rating(Unit ut)
	{
		return fDecDefRate;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		// Damage Effect
		if (iEffIndex_Damage > 0) 
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f);
			if (eff != null)		eff.PlayEffect(Victim.GetBip001Position());
		}
		
		AddTarget(Victim);
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))	return false;

		if (iEffIndex_Debuff > 0)
		{
			Skill.EPlayEffectPosition eEPP;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Debuff, ut, out eEPP);
			if(eff != null)		eff.PlayEffect(ut, eEPP);
		}

		return true;
	}

	protected override void Tick()
	{
		for (int i=0; i<Targets.Count; )
		{
			// An entry whose start time plus fForSeconds is already past is handed to
			// RemoveTarget. On true, i stays so the entry now in slot i is checked next; otherwise
			// i advances.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			if (RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			i++;
		}
	}
}
