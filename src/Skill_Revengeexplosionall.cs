/*
 * When its owner dies, damages every unit in the current area that the owner can target, with no
 * distance limit, and plays an explosion effect at each unit's feet. Damage is a share of each
 * unit's max HP, capped by a fixed value. Afterwards the target list seeded by StartSkill is
 * cleared.
 */
using UnityEngine;
using System;


// NOTE : Garai 사라진 원혼의 품. Skill_Revengeexplosionall.
//죽을때 폭파사용.
public class Skill_Revengeexplosionall : Skill
{
	CryptoFloat	encryptedRate = new CryptoFloat(name_Rate, 0.0f);
	private static readonly string	name_Rate = "Skill_Revengeexplosionall_Rate";
	protected float fDecHPRate
	{
		get	{ return encryptedRate.value; }
		set	{ encryptedRate.value = value; }
	}
	
	CryptoFloat	encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0.0f);
	private static readonly string	name_MaxDamageVal = "Skill_Revengeexplosionall_MaxDamageVal";
	protected float fMaxDamageVal
	{
		get	{ return encryptedMaxDamageVal.value; }
		set	{ encryptedMaxDamageVal.value = value; }
	}
	
	/// <summary>
	/// Explosion effect index. Param3 replaces it when it parses as an int, and it is precached
	/// only when positive.
	/// </summary>
	int iEffIndex_Explode = 2002;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 대상 최대 생명력의 100% 이하의 데미지를 입히는 범위 공격(Skill2TargetType = 1)
		float fDecHP = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fDecHPRate = fDecHP * 0.01f;

		// Param2 is also scaled by 0.01, so an evaluated 50000 gives a damage cap of 500.
		float fMaxDamage = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fMaxDamageVal = fMaxDamage * 0.01f;

		int iEffIndex;
		if (int.TryParse(Res_Skill.Param3, out iEffIndex))
			iEffIndex_Explode = iEffIndex;

        if( iEffIndex_Explode > 0 )
            PrecacheEffect( iEffIndex_Explode, 1 );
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
		// Only the owner's own death triggers the blast.
		if ( Owner != Victim )
			return;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
			Unit ut = GC.GetCurrentAreaUnit( i );

			// No range check and no isDied check are made here. Which units are hit rests on
			// IsCanTarget alone.
			if( Owner.IsCanTarget( ut, false, true, false, true, false) )
            {
				// Example: max HP 20000 at a rate of 1.0 gives 20000, lowered to fMaxDamageVal
				// when the cap is smaller.
				float fDamage = Mathf.Min(fMaxDamageVal, (float)(ut.GetMaxHP() * fDecHPRate));	
				float fOrigDamage = fDamage;
				bool	bCritical = false;
				bool	bBackAttack = false;
				bool	bDogde = false;
				ut.TakeDamage( Owner, ref fDamage, ref bCritical, ref bBackAttack, ref bDogde, this, ref fOrigDamage, 0, true );
				
				Effect ExpEff = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Explode, null, false, false, false, 0f, 0f );
				if( ExpEff != null )
					ExpEff.PlayEffect(ut.GetFeetPosition() );
			}
        }
		
		// Targets, including the owner entry added in StartSkill, are cleared after the blast.
		RemoveAllTargets();
    }
}
