/*
 * Grants a timed hit-rate bonus, on activation, to the owner or to every targetable unit in the
 * area. SetParameters reads the duration, percent, buff effect index and target mode. Active
 * creates each target's effect and hands it, with its position, to AddTarget. Tick removes targets
 * after the duration. GetAddHitRate_Value returns the same fraction for every unit.
 */
using UnityEngine;
using Utility;

// 소장 승격 선언 기본 명령을 내리면 아군 병력의 명중률이 일정시간 올라갑니다.
public class Skill_IncHRAlltemp : Skill
{
	private static readonly string		name_IncRate = "Skill_IncHRAlltemp";
	private static readonly string name_ForSeconds = "Skill_IncHRAlltemp_FS";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	/// <summary>
	/// Here the duration is held in a CryptoFloat, just like the rate.
	/// </summary>
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	private enum ETargetType : int { ALL, OWNER };
	private int			iEffectBuff;
	ETargetType			TargetType = ETargetType.OWNER;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;

		int		iIndex;
		// A Param3 that is not an integer leaves iEffectBuff as it was, 0 at first, which means no
		// effect is created.
		if ( int.TryParse( Res_Skill.Param3, out iIndex ) )
		{
			iEffectBuff = iIndex;
		}

		if ( string.IsNullOrEmpty( Res_Skill.Param4 ) == true )
		{
			TargetType = ETargetType.OWNER;
		}
		else
		{
			TargetType = Game.ParseToEnum< ETargetType >( Res_Skill.Param4, true );
		}

		PrecacheEffect( iEffectBuff, 3 );
	}

	public override float		GetAddHitRate_Value( Unit ut )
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

		// 버프 이펙트		
		if ( TargetType == ETargetType.ALL )
		{
			for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
			{
				Unit		ut = GC.GetCurrentAreaUnit( i );
				
				if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == false )
				{
					continue;
				}

				// AttachBone is only the fallback; when an effect is created, CreateEffect writes
				// the position to use through ePos.
				EPlayEffectPosition		ePos = EPlayEffectPosition.AttachBone;
				Effect		effect = null;
				// With no effect index the target is still added, with a null effect.
				if ( iEffectBuff > 0 )
				{
					effect = Singleton< EffectPool >.instance.CreateEffect( (EffectNumber.eFX)iEffectBuff, ut, out ePos );
				}

				AddTarget( ut, effect, ePos, true, false );
			}
		}
		else
		{
			EPlayEffectPosition		ePos = EPlayEffectPosition.AttachBone;
			Effect		effect = null;
			if ( iEffectBuff > 0 )
			{
				effect = Singleton< EffectPool >.instance.CreateEffect( (EffectNumber.eFX)iEffectBuff, Owner, out ePos );
			}			
			AddTarget( Owner, effect, ePos, true, false );
		}

		return true;
	}

	protected override void		Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// A target with StartTime 5 and fForSeconds 6 is removed on the first tick after
			// Time.time passes 11.
			if ( Targets[ i ].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				// The index stays after a successful removal so that slot is checked again; ++i
				// runs only when nothing was removed.
				if ( RemoveTarget( Targets[ i ].Target ) )
				{
					continue;
				}
			}

			++i;
		}
	}
}
