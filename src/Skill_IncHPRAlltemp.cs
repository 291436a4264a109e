/*
 * Grants a timed flat HP-regen bonus to the owner or to every targetable unit in the area.
 * SetParameters reads the duration, regen amount, effect index and target mode. Active fills the
 * target list once, EnterUnit plays the optional effect on each new target, and Tick removes
 * targets whose duration has passed. GetAddHpRegen_Value returns the same bonus for any unit.
 */
using UnityEngine;
using Utility;

// 능동 레벨업 전투 중에 전령 병력이 버팁니다.
public class Skill_IncHPRAlltemp : Skill
{
	private enum ETargetType : int { ALL, OWNER };

	private static readonly string		name_IncRegen = "Skill_IncHPRAlltemp";
	private CryptoFloat encryptedIncRegen = new CryptoFloat(name_IncRegen, 0);
	private float fIncRegen { get { return encryptedIncRegen.value; } set { encryptedIncRegen.value = value; } }

	public float		fForSeconds;
	private	int			iEffectIndex;
	ETargetType			TargetType = ETargetType.OWNER;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// This value is divided by Unit.fRegenDivision rather than scaled by 0.01, so Param2 is a
		// regen amount, not a percent.
		fIncRegen = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) / Unit.fRegenDivision;

		int		iIndex;
		if ( int.TryParse( Res_Skill.Param3, out iIndex ) )
		{
			iEffectIndex = iIndex;
		}

		// An empty Param4 keeps the buff on the owner; otherwise the text is parsed as ALL or
		// OWNER.
		if ( string.IsNullOrEmpty( Res_Skill.Param4 ) == true )
		{
			TargetType = ETargetType.OWNER;
		}
		else
		{
			TargetType = Game.ParseToEnum< ETargetType >( Res_Skill.Param4, true );
		}

		PrecacheEffect( iEffectIndex, 4 );
	}

	public override float		GetAddHpRegen_Value( Unit ut )
	{
		return fIncRegen;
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

		// ALL takes every unit the owner may target at activation; Tick only removes, so units
		// arriving later are never added.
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
		}
	
		return true;
	}


	protected override void		Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// Expiry is measured from each target's own StartTime, so entries time out separately.
			if ( Targets[ i ].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				// On a successful removal i is not advanced, so the same index is read again;
				// otherwise ++i moves on.
				if ( RemoveTarget( Targets[ i ].Target ) )
				{
					continue;
				}
			}

			++i;
		}
	}
}
