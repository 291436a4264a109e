/*
 * Grants a timed max-HP bonus, as a fraction, to the owner or to every targetable unit in the
 * current area. SetParameters reads the duration, percent, effect index and target mode from the
 * skill resource. Active then fills the target list, and EnterUnit plays the optional effect and
 * makes each new target recompute its max HP. Tick drops targets whose time has run out, and
 * LeaveUnit recomputes max HP again. GetAddMaxHP_Rating returns the same rate for any unit asked.
 */
using UnityEngine;
using Utility;

// 능동 레벨업 전투 중에 전령 병력이 버팁니다.
public class Skill_IncHPAlltemp : Skill
{
	private static readonly string		name_IncRegen = "Skill_IncHPAlltemp";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRegen, 0);
	private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	private enum ETargetType : int { ALL, OWNER };
	public float		fForSeconds;
	private	int			iEffectIndex;
	ETargetType			TargetType = ETargetType.OWNER;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// Param2 is a percent: an evaluated 15 becomes 0.15.
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
		
		int		iIndex;
		// A non-numeric Param3 leaves iEffectIndex at its previous value, 0 until first set, and
		// EnterUnit then skips the effect.
		if ( int.TryParse( Res_Skill.Param3, out iIndex ) )
		{
			iEffectIndex = iIndex;
		}

		// An empty Param4 means owner only; any other text is parsed into ETargetType.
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

	public override float		GetAddMaxHP_Rating( Unit ut )
	{
		return fIncRate;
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
		}
	
		// This runs only after base.EnterUnit has accepted the unit, so a rejected unit never has
		// its max HP recomputed.
		ut.ChangeMaxHP();

		return true;
	}


	public override void		LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );

		ut.ChangeMaxHP();
	}

	protected override void		Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// The comparison is strict: a target started at 10 s with fForSeconds 5 stays at
			// Time.time 15 and goes once time passes 15.
			if ( Targets[ i ].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				// After a successful removal i is not advanced, so the same index is checked
				// again; a failed removal falls through to ++i so the loop cannot stall.
				if ( RemoveTarget( Targets[ i ].Target ) )
				{
					continue;
				}
			}

			++i;
		}
	}
}
