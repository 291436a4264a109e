/*
 * Hits every targetable unit in the current area with level-scaled skill damage and blinds each
 * victim for a set time. SetParameters converts Param1 to Param3 into a damage rate, a negative
 * hit-rate modifier and a duration. CalcSkillDamage attaches the Blind effect and registers the
 * victim, GetAddHitRate_Value supplies the penalty, and Tick expires entries after fForSeconds.
 */
using UnityEngine;
using Utility;

public class Skill_AttackAndBlind : Skill
{
	private static readonly string name_AtkRate = "Skill_AttackAndBlind";
	private static readonly string name_HitRate = "Skill_AttackAndBlind_HitRate";
	private static readonly string name_ForSeconds = "Skill_AttackAndBlind_ForSeconds";

	private CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0f);
	private float fAtkRate { get { return encryptedAtkRate.value; } set { encryptedAtkRate.value = value; } }

	private CryptoFloat encryptedHitRate = new CryptoFloat(name_HitRate, 0f);
	private float fHitRate { get { return encryptedHitRate.value; } set { encryptedHitRate.value = value; } }

	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		fAtkRate 	  = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		// Param2 is negated, so an evaluated 40 gives a hit-rate change of -0.4.
		fHitRate 	  = -1f * ( (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f );
		fForSeconds   = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );

		Singleton<EffectPool>.instance.ForcePrecache( 1002, Effect.ePoolingState.Effect );
		// 프리캐시하므로 스킬 시전 시 개별적 뽀리칭 요청하지 않음.
	}

    //----------------------------------------------------------------
	public override bool IsUsableAI()
	{
		if( ! base.IsUsableAI() ) return false;
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

    //----------------------------------------------------------------
	public override bool Active()
	{
		if( ! base.Active() ) return false;

		for( int i = 0 ; i < GC.GetCurrentAreaUnitNum(); i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			// Each target is hit directly through GC.Attack with multiplier 1; no projectile is
			// used here.
			if( owner.IsCanTarget( ut, false, true, false, false, false ) )
			{
				GC.Attack( Owner, ut, this, 1f );
			}
		}

		return true;
	}
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim
											, ref float fDamage, ref bool IsCritical, ref bool bEvasion 
											, out int iStep, ref float fOrigDamage )
	{
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fAtkRate, out iStep );
		
		// 타겟에 이펙트 부착.
		Skill.EPlayEffectPosition PlayedEffPosEnum;
		// CreateEffect reports where the Blind effect was placed, and that position is passed on
		// so AddTarget records it together with the effect.
		Effect eff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Blind, Victim, out PlayedEffPosEnum );
		AddTarget( Victim, eff, PlayedEffPosEnum, true, false );

		return true;
	}
	public override float GetAddHitRate_Value( Unit ut )
	{
		return fHitRate; // 실명
	}

	//----------------------------------------------------------------
	protected override void Tick()
	{
		// The comparison is strict: with StartTime 10 and fForSeconds 3, the entry is removed on
		// the first Tick after Time.time passes 13. A successful removal keeps i in place because
		// the list shifted.
		for( int i = 0 ; i < Targets.Count ; )
		{
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
}
