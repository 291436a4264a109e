/*
 * Hits every targetable unit in the area and strips random buffs from each victim. A unit is hit
 * by a projectile when the skill has a bullet resource, and by a direct attack otherwise.
 * SetParameters derives the damage multiplier and the number of buffs to remove, and precaches the
 * hit, debuff and cast effects. CalcSkillDamage scales the damage, plays the hit effect and, when
 * RemoveBuff_Random succeeds, plays the debuff effect on the victim.
 */
using UnityEngine;

public class Skill_AllClear : Skill
{
	//----------------------------------------------------------------------------------------//
	private static readonly string	name_DamageRate	= "Skill_AllClear_DamageRate";
	private static readonly string	name_BuffCount	= "Skill_AllClear_RemoveBuffCount";
	//----------------------------------------------------------------------------------------//
	
	private CryptoFloat		encryptedDamageRate	= new CryptoFloat(name_DamageRate, 0.0f);
	private CryptoFloat		encryptedBuffCount	= new CryptoFloat(name_BuffCount, 0.0f);
	
	private float			fDamageRate			{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	/// <summary>
	/// The formula is cast to int in SetParameters and the getter casts back, so a result of 2.9
	/// removes 2 buffs.
	/// </summary>
	private int				iRemoveBuffCount	{ get { return (int)encryptedBuffCount.value; } set { encryptedBuffCount.value = value; } }
	
	int iEffIndex_Damage		= 2019;
	int iEffIndex_Debuff		= 1037;
	int iEffIndex_Skill			= 0;
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		iRemoveBuffCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

		int iTemp = 0;
		if(int.TryParse(Res_Skill.Param3, out iTemp)) iEffIndex_Damage		= iTemp;
		if (iEffIndex_Damage > 0)	PrecacheEffect(iEffIndex_Damage, 2);
		if(int.TryParse(Res_Skill.Param4, out iTemp)) iEffIndex_Debuff		= iTemp;
		if (iEffIndex_Debuff > 0)	PrecacheEffect(iEffIndex_Debuff, 2);
		if(int.TryParse(Res_Skill.Param5, out iTemp)) iEffIndex_Skill		= iTemp;
		if (iEffIndex_Skill > 0)	PrecacheEffect(iEffIndex_Skill, 1);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		int iTotalBuffCount = 0;
		for (int i=0; i<GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(target, false, true, false, true, false))		continue;

			iTotalBuffCount += target.GetNum_Buff();
			
			// Both checks return, so the loop stops at the first targetable unit carrying a buff.
			// Two or more buffs use IsInRandom(0.7f, 1.0f) and exactly one uses IsInRandom(0.4f,
			// 1.0f). Units without buffs are passed over, and if none carries a buff the result is
			// false.
			if (iTotalBuffCount >= 2)	return Utility.Math.IsInRandom(0.7f, 1.0f);
			if (iTotalBuffCount >= 1)	return Utility.Math.IsInRandom(0.4f, 1.0f);
		}
		
		return false;
	}
	
	public override bool Active()
	{
		if (!base.Active())	return false;

		// 적을 대상으로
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
		
		// The cast effect is played once, after all attacks are sent, one unit in front of the
		// owner's feet.
		if (iEffIndex_Skill > 0)
		{
			Effect eff		= Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false, false, true, 0.0f);
			if (eff)
			{
				Vector3 vPos	= (Owner.GetFeetPosition() + Owner.tr.forward * 1.0f);
				eff.PlayEffect(vPos);
			}
		}
		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		if (iEffIndex_Damage > 0) 
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f);
			// The hit effect is attached to the victim but played at the owner's Bip001 position.
			if (eff)		eff.PlayEffect(Owner.GetBip001Position());
		}

		// The debuff effect is shown only when RemoveBuff_Random reports success.
		if (Victim.RemoveBuff_Random(iRemoveBuffCount))
		{
			if (iEffIndex_Debuff > 0)
			{
				Skill.EPlayEffectPosition eEPP;
				Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Debuff, Victim, out eEPP);
				if(eff)		eff.PlayEffect(Victim, eEPP);
			}
		}
		return true;
	}
}
