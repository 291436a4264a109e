/*
 * Damages every targetable unit in the area and, for a set time, shrinks each unit it hits and
 * lowers its defence and debuff resistance ratings. Active sends a projectile or a direct attack
 * to each target. CalcSkillDamage scales the hit and registers the victim with AddTarget.
 * EnterUnit plays the size effect and scales the unit down, LeaveUnit reverses the scale, and Tick
 * removes units whose time has run out.
 */
using UnityEngine;

public class Skill_AllDownsize : Skill
{
	//----------------------------------------------------------------------------------------//
	private static readonly string name_ForSeconds				= "Skill_AllDownsize_Seconds";
	private static readonly string name_DamageRate				= "Skill_AllDownsize_DamageRate";
	private static readonly string name_DecSize					= "Skill_AllDownsize_DecSize";
	private static readonly string name_DecDefense				= "Skill_AllDownsize_DecDefense";
	private static readonly string name_DecDebuffResistRate		= "Skill_AllDownsize_DebuffResistRate";
	//----------------------------------------------------------------------------------------//

	private CryptoFloat		encryptedForSeconds			= new CryptoFloat(name_ForSeconds, 0.0f);
	private CryptoFloat		encryptedDamageRate			= new CryptoFloat(name_DamageRate, 0.0f);
	private CryptoFloat		encryptedDecSize			= new CryptoFloat(name_DecSize, 0.0f);
	private CryptoFloat		encryptedDecDefense			= new CryptoFloat(name_DecDefense, 0.0f);
	private CryptoFloat		encryptedDecDebuffResistRate= new CryptoFloat(name_DecDebuffResistRate, 0.0f);
	
	/// <summary>
	/// Stays 0 unless Param6 parses, and while it is 0 no size effect is precached or played.
	/// </summary>
	int iEffectSize;

	private float			fForSeconds					{ get { return encryptedForSeconds.value; }				set { encryptedForSeconds.value = value; } }
	private float			fDamageRate					{ get { return encryptedDamageRate.value; }				set { encryptedDamageRate.value = value; } }
	private float			fDecSize					{ get { return encryptedDecSize.value; }				set { encryptedDecSize.value = value; } }
	private float			fDecDefense					{ get { return encryptedDecDefense.value; }				set { encryptedDecDefense.value = value; } }
	private float			fDecDebuffResistRate		{ get { return encryptedDecDebuffResistRate.value; }	set { encryptedDecDebuffResistRate.value = value; } }
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fForSeconds				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fDamageRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// Kept as a positive scale factor rather than a negative rating: a formula result of 80
		// gives 0.8.
		fDecSize				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		// This value and the debuff resistance below are negated into ratings, so 25 becomes
		// -0.25. GetAddDefense_Rating and GetAddResistDebuff_Rating return them.
		fDecDefense				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
		fDecDebuffResistRate	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
		
		int iTemp = 0;
		if(int.TryParse(Res_Skill.Param6, out iTemp))		iEffectSize				= iTemp;
		if (iEffectSize > 0)		Singleton<EffectPool>.instance.ForcePrecache(iEffectSize, 2);
	}

	public override bool Active()
	{
		if (!base.Active())	return false;

		for (int i=0; i<GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(target, false, true, false, true, false))	continue;

			if (Res_Skill.BulletResID > 0)
			{
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				projectile.Play(Owner, target, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f);
			}
			else
			{
				GC.Attack(Owner, target, this, 1.0f);
			}
		}

		return true;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		AddTarget(Victim);
		
		return true;
	}
	
	public override float GetAddDefense_Rating(Unit ut)
	{
		// 방어력 감소
		return fDecDefense;
	}
	public override float GetAddResistDebuff_Rating(Unit ut)
	{
		// 디버프 저항력 감소
		return fDecDebuffResistRate;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))	return false;
		
		if (iEffectSize > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectSize, ut.thisGameObject, true, false, true, 0.0f);
			if (effect != null)	effect.PlayEffect(ut.GetFeetPosition());
		}
		
		// Entry and leave must pair up: this scale is reversed only by the reciprocal passed in
		// LeaveUnit.
		ut.TransformScale(fDecSize);
		
		return true;
	}
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		
		// The reciprocal of the entry factor: 0.8 on entry gives 1.25 here, and 0.8 × 1.25 = 1.
		float buffAndDebuffSize = (1.0f / (fDecSize));
		ut.TransformScale(buffAndDebuffSize);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	protected override void Tick()
	{
		for (int i=0; i<Targets.Count; )
		{
			// An expired entry is handed to RemoveTarget; on true, i stays so the entry now in
			// slot i is examined next, otherwise i advances.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			if (RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			i++;
		}
	}
}
