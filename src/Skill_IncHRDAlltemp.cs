/*
 * Applies a timed hit-rating debuff value to the owner or to every targetable unit in the area,
 * supplied through GetAddHitRating_Debuff_Value. SetParameters reads the duration, percent, effect
 * index and target mode. Active creates each target's effect before calling AddTarget. Tick drops
 * targets once their duration is exceeded.
 */
using UnityEngine;
using Utility;

// 스킬 150012 보급의 신기
// 
// 소장 승격 선언 ( 능동스킬 )
// 소장 승격 선언 기본 명령을 내리면 일정시간 명중률이 낮아집니다.
// 지속 시간: [x1]초
// 명중률 [x2]% 감소

public class Skill_IncHRDAlltemp : Skill
{
	private static readonly string name_Seconds = "Skill_IncHRDAlltemp";
	private static readonly string name_Rate = "Skill_IncHRDAlltempRate";
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_Seconds, 0);
	private CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	private float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

	private enum ETargetType : int { ALL, OWNER };
	private	int			iEffectBuff;
	ETargetType			TargetType = ETargetType.OWNER;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// Param2 is a percent: 12 becomes 0.12.
		fRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;

		// iIndex starts at 0, but a failed TryParse leaves iEffectBuff untouched rather than
		// copying iIndex.
		int		iIndex = 0;
		if ( int.TryParse( Res_Skill.Param3, out iIndex ) )
		{
			iEffectBuff = iIndex;
		}

		// An empty Param4 keeps the skill on the owner alone.
		if ( string.IsNullOrEmpty( Res_Skill.Param4 ) == true )
		{
			TargetType = ETargetType.OWNER;
		}
		else
		{
			TargetType = Game.ParseToEnum< ETargetType >( Res_Skill.Param4, true );
		}

		PrecacheEffect( iEffectBuff, 4 );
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

				EPlayEffectPosition		ePos = EPlayEffectPosition.AttachBone;
				Effect		effect = null;
				// With iEffectBuff 0 or below, no effect is made and ePos stays AttachBone.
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

	/// <summary>
	/// The unit argument is ignored, so the same fraction is returned for any unit asked.
	/// </summary>
	public override float		GetAddHitRating_Debuff_Value( Unit ut ) { return fRate; }

	protected override void		Tick()
	{
		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// A target with StartTime 2 and fForSeconds 4 stays at Time.time 6 and is removed at
			// the first tick after that.
			if ( Targets[ i ].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				// After a successful removal i is left unchanged so the same slot is read again;
				// otherwise ++i advances.
				if ( RemoveTarget( Targets[ i ].Target ) )
				{
					continue;
				}
			}

			++i;
		}
	}
}
