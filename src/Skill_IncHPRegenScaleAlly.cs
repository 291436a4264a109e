/*
 * Gives allies a timed flat HP-regen bonus sized from the owner's own HPRegen, and leaves the
 * owner out. IsUsableAI fires only when other living teammates are at half HP or less. Active then
 * adds every targetable unit except the owner, GetAddHpRegen_Value supplies the bonus, and Tick
 * expires targets after the duration.
 */
using UnityEngine;
using Utility;

// 능동 조화로운 인도 : 아군 Hp 회복력 증가.
public class Skill_IncHPRegenScaleAlly : Skill
{
	public float fForSeconds;

	private	static readonly string name_RegenRate = "Skill_IncHPRegenScaleAlly";
	private CryptoFloat encryptedApplyRegenValue = new CryptoFloat(name_RegenRate, 0);
	private float fApplyRegenValue { get { return encryptedApplyRegenValue.value; } set { encryptedApplyRegenValue.value = value; } }

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// The bonus is fixed when SetParameters runs: Param1 30 with an owner HPRegen of 10 gives
		// 3. Later changes to the owner's HPRegen do not alter it until SetParameters runs again.
		fApplyRegenValue = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f * Owner.stat.HPRegen;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
	}

	public override bool		IsUsableAI()
	{
		if ( base.IsUsableAI() == false )
		{
			return false;
		}

		// 아군중, HP 가 50% 이하인 병력이 있는지 찾음.
		int		iCount = 0;
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );

			// 죽었으면 넘어감.
			if ( ut.isDied == true )
			{
				continue;
			}

			// 아군 체크
			if ( ut.GetTeamIndex() != Owner.GetTeamIndex() )
			{
				continue;
			}

			// 주인은 체크 안함.
			if ( ut == owner )
			{
				continue;
			}

			// HP 체크
			if ( ut.GetHP() / ut.GetMaxHP() > 0.5f )
			{
				continue;
			}

			++iCount;
		}

		// 2명 이상이면 무조건 사용
		if ( iCount >= 2 )
		{
			return true;
		}
		// 1명이면 60%
		else if ( iCount >= 1 )
		{
			return Math.IsInRandom( 0.6f, 1.0f );
		}

		return false;
	}

	public override bool		Active()
	{
		if ( base.Active() == false )
		{
			return false;
		}

		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );

			// 주인 제외
			if ( ut == owner )
			{
				continue;
			}
			
			if ( owner.IsCanTarget( ut, true, true, false, true, false ) == false )
			{
				continue;
			}

			AddTarget( ut, null, EPlayEffectPosition.Feet, true, false );
		}

		return true;
	}

	public override float		GetAddHpRegen_Value( Unit ut ) { return fApplyRegenValue; }
		
	protected override void Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// The comparison is strict: a target started at 20 with fForSeconds 8 stays through
			// Time.time 28.
			if ( Targets[ i ].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				if ( RemoveTarget( Targets[ i ].Target ) )
				{
					continue;
				}
			}

			++i;
		}
	}
}
