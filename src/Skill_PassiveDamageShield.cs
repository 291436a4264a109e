/*
 * Cuts damage taken by a share of the original damage for fForSeconds. A new window opens from the
 * first hit that arrives when GetSkillRemainTime reports nothing left. TakeDamage opens the window
 * and applies the cut, Tick closes it by zeroing fShieldRate, and bCheck marks an open window.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PassiveDamageShield : Skill
{
	public float fForSeconds;
	
	CryptoFloat	encryptedTbShieldRate = new CryptoFloat(name_ShieldRate, 0f);
	CryptoFloat	encryptedShieldRate = new CryptoFloat(name_ShieldRate, 0f);
	static readonly string name_ShieldRate = "Skill_ManaUpAllyDead";
	float TbShieldRate { get { return encryptedTbShieldRate.value; } set { encryptedTbShieldRate.value = value; } }
	float	fShieldRate { get { return encryptedShieldRate.value; } set { encryptedShieldRate.value = value; } }
	private bool bCheck;

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		// Param1 is a percent, so 30 gives 0.3.
		TbShieldRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );

	}
	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// No reduction applies until the first hit opens a window.
		fShieldRate = 0;
		bCheck = false;
	}
	
	public override void Action ()
	{
	}
	
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical,
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if(GetSkillRemainTime() <= 0)
		{
			fShieldRate = TbShieldRate;
			StartTime = Time.time;
			bCheck = true;
		}
		// The cut is based on fOriDamage, not the current fDamage: a hit with original damage 200
		// at 0.3 loses 60.
		float value = fShieldRate;
		if(value > 0)
		{
			fDamage = fDamage - fOriDamage * value; 
		}
		return true;
	}
			
	protected override void Tick ()
	{
		// The window ends once fForSeconds have passed since StartTime.
		if(bCheck && (StartTime + fForSeconds) < Time.time)
		{
			fShieldRate = 0;
			bCheck = false;
		}
	}	
}
