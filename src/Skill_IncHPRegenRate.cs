/*
 * Grants a timed regen buff with two parts, a percent rate and a flat minimum amount, to the owner
 * or to every targetable unit in the area. SetParameters reads both values plus the duration,
 * target mode and effect index. Active fills the target list, and EnterUnit attaches the optional
 * effect to the new target's entry. Tick removes targets once their duration passes.
 * GetAddHpRegen_Rate and GetAddHpRegen_Value return the two parts.
 */
using UnityEngine;
using Utility;

// 능동 레벨업 전투 중에 전령 병력이 버팁니다.
public class Skill_IncHPRegenRate : Skill
{
	private static readonly string name_IncRegenRate = "IncHPRegenRate";
	private static readonly string name_MinRegenRate = "MinHPRegenRate";
	private CryptoFloat encryptedIncRegenRate = new CryptoFloat(name_IncRegenRate, 0);
	private CryptoFloat encryptedMinRegenRate = new CryptoFloat(name_MinRegenRate, 0);
	private float fIncRegenRate { get { return encryptedIncRegenRate.value; } set { encryptedIncRegenRate.value = value; } }
	private float fMinRegenRate { get { return encryptedMinRegenRate.value; } set { encryptedMinRegenRate.value = value; } }

	private enum ETargetType : int { ALL, OWNER };
	public float		fForSeconds;
	private	int			iEffectIndex;
	ETargetType			TargetType = ETargetType.OWNER;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// Param2 is a percent, so 25 becomes 0.25; Param3 on the next line is a flat amount
		// divided by Unit.fRegenDivision.
		fIncRegenRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
		fMinRegenRate = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) / Unit.fRegenDivision;

		if ( string.IsNullOrEmpty( Res_Skill.Param4 ) == true )
		{
			TargetType = ETargetType.OWNER;
		}
		else
		{
			TargetType = Game.ParseToEnum< ETargetType >( Res_Skill.Param4, true );
		}

		int		iIndex;
		// Here the effect index comes from Param5, since Param3 holds the minimum regen.
		if ( int.TryParse( Res_Skill.Param5, out iIndex ) )
		{
			iEffectIndex = iIndex;
		}
		// The precache count follows the target mode: 1 for OWNER, 4 for ALL.
		PrecacheEffect( iEffectIndex, TargetType == ETargetType.OWNER ? 1 : 4 );
	}

	public override float		GetAddHpRegen_Value( Unit ut )
	{
		return fMinRegenRate;
	}

	public override float		GetAddHpRegen_Rate( Unit ut )
	{
		return fIncRegenRate;
	}

	public override bool		IsUsableAI()
	{
		if ( base.IsUsableAI() == false )
		{
			return false;
		}

		return Math.IsInRandom( 0.9f, 1.0f );
	}


	public override bool		Active()
	{
		if ( base.Active() == false )
		{
			return false;
		}

		if ( TargetType == ETargetType.ALL )
		{
			for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
			{
				Unit		ut = GC.GetCurrentAreaUnit( i );
				
				if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == false )
				{
					continue;
				}

				AddTarget( ut, null, EPlayEffectPosition.Feet, true, false );
			}
		}
		else
		{
			AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );
		}

		return true;
	}
	
	public override bool		EnterUnit( Unit ut )
	{
		if ( base.EnterUnit( ut ) == false )
		{
			return false;
		}

		// 이펙트 켜기
		if ( iEffectIndex > 0 )
		{
			EPlayEffectPosition	ePos;			
			Effect		ef = Singleton< EffectPool >.instance.CreateEffect( (EffectNumber.eFX)iEffectIndex, ut, out ePos );
			if ( ef != null )
			{
				ef.PlayEffect( ut, ePos );
			}

			// The entry is looked up after base.EnterUnit, and the effect is stored on it only if
			// one is found; a null ef is stored as is.
			Skill.TargetElement		te = FindTarget( ut );
			if ( te != null )
			{
				te.SkillEffect = ef;
			}
		}
	
		return true;
	}


	protected override void		Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// A target with StartTime 3 and fForSeconds 10 is removed at the first tick after
			// Time.time passes 13.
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
