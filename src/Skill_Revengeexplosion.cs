/*
 * When its owner dies, damages every living unit the owner can target within a maximum distance of
 * the owner's feet, and plays an explosion effect at each one. Damage is a share of each unit's
 * max HP, capped by a fixed value, and is applied straight through TakeDamage. Afterwards the
 * target list, which StartSkill seeds with the owner, is cleared.
 */
using UnityEngine;
using System;


// Player.xls - 3335
// 피의 역병. Skill_Revengeexplosion.
// ===============
// 주변의 있는 오브젝트들을 폭파시킴.
public class Skill_Revengeexplosion : Skill
{
	CryptoFloat	encryptedRate = new CryptoFloat(name_Rate, 0.0f);
	private static readonly string	name_Rate = "Skill_Revengeexplosion_Rate";
	protected float fDecHPRate
	{
		get	{ return encryptedRate.value; }
		set	{ encryptedRate.value = value; }
	}
	
	CryptoFloat	encryptedDistVal = new CryptoFloat(name_DistVal, 0.0f);
	private static readonly string	name_DistVal = "Skill_Revengeexplosion_DistVal";
	protected float fMaxDistVal
	{
		get	{ return encryptedDistVal.value; }
		set	{ encryptedDistVal.value = value; }
	}
	
	CryptoFloat	encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0.0f);
	private static readonly string	name_MaxDamageVal = "Skill_Revengeexplosion_MaxDamageVal";
	protected float fMaxDamageVal
	{
		get	{ return encryptedMaxDamageVal.value; }
		set	{ encryptedMaxDamageVal.value = value; }
	}
	
	/// <summary>
	/// Explosion effect index. Param4 replaces it when it parses as an int, and values of 0 or
	/// below are not precached.
	/// </summary>
	int iEffIndex_Explode = 2002;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is the maximum distance and Param3 the damage cap, both used as they are. Param2
		// is a percentage scaled by 0.01.
		float fMaxDist = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fMaxDistVal = fMaxDist;

		float fDecHP = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fDecHPRate = fDecHP * 0.01f;

		float fMaxDamage = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fMaxDamageVal = fMaxDamage;

		int iEffIndex;
		if (int.TryParse(Res_Skill.Param4, out iEffIndex))
			iEffIndex_Explode = iEffIndex;

		if( iEffIndex_Explode > 0 )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Explode, 1 );
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0f;
		TickTime_AutoAI = 0f;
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
    public override bool IsSkillAttack()
    {
        return false;
    }
    public override void PostDied(Unit Attacker, Unit Victim)
    {
		// Only the owner's own death triggers the blast. PostDied calls for other units return
		// here.
		if ( Owner != Victim )
			return;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
			Unit ut = GC.GetCurrentAreaUnit( i );
			// Dead units are skipped before targeting, so corpses take no damage.
			if( ut.isDied )
				continue;

			if( Owner.IsCanTarget( ut, false, true, false, true, false) )
            {
				// Distance is measured between feet positions, and a unit exactly at fMaxDistVal
				// is still hit.
				float dist = Vector3.Distance( Owner.GetFeetPosition(), ut.GetFeetPosition() );
				if( dist <= fMaxDistVal ) 
				{
					// Example: max HP 20000 at a rate of 0.1 gives 2000, lowered to fMaxDamageVal
					// when the cap is smaller.
					float fDamage = Mathf.Min(fMaxDamageVal, (float)( ut.GetMaxHP() * fDecHPRate ) );
					float fOrigDamage = fDamage;
					bool	bCritical = false;
					bool	bBackAttack = false;
					bool	bDogde = false;
					ut.TakeDamage( Owner, ref fDamage, ref bCritical, ref bBackAttack, ref bDogde, this, ref fOrigDamage, 0, true );
					
					// The effect is played at a world position rather than attached to the unit. A
					// null effect only skips the visual.
					Effect ExpEff = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Explode, null, false, false, false, 0f, 0f );
					if( ExpEff != null )
						ExpEff.PlayEffect(ut.GetFeetPosition() );
				}
			}
        }
		
		// Targets, including the owner entry added in StartSkill, are cleared once the blast is
		// done.
		RemoveAllTargets();
    }
}
