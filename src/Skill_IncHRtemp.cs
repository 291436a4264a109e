/*
 * Grants the owner alone a hit-rate bonus for a set number of seconds after activation.
 * SetParameters reads the duration and percent, and Active puts only the owner in the target list.
 * GetAddHitRate_Value returns the fraction, and Tick removes the owner once time is up or the
 * owner has died.
 */
using UnityEngine;
using Utility;

// 러너-팔라딘
// 고속 행군 (전투력 증강)
// 자신의 명중률이 [x1]초 동안 [x2]% 만큼 증가합니다.
// 범위: 자신

public class Skill_IncHRtemp : Skill
{
	private static readonly string name_IncRate = "Skill_IncHRtemp";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
	private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	/// <summary>
	/// Unlike the rate, the duration is a plain float.
	/// </summary>
	float					fForSeconds;
	

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// Param2 is a percent: 20 becomes 0.2.
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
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

		AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );		// 스킬 루틴에는 owner만 넣고 GameControllder쪽에서 관리

		return true;
	}

	public override float		GetAddHitRate_Value( Unit ut ) { return fIncRate; }

	public override void		Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		// Only the base setup runs here, so TickTime keeps whatever base.Init assigns.
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
	}

	private void			TurnOnEffect()
	{
	}

	private void			TurnOffEffect()
	{
	}

	public override bool	EnterUnit( Unit ut )
	{
		if ( base.EnterUnit( ut ) == false )
		{
			return false;
		}

		TurnOnEffect();

		return true;
	}


	public override void	LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );

		TurnOffEffect();
	}

	protected override void Tick()
	{
		// The Targets.Count check keeps RemoveAllTargets from being called on every tick once the
		// list is already empty.
		if ( Owner.isDied == true && Targets.Count > 0 )
		{
			RemoveAllTargets();
			return;
		}

		// 시간이 되면 사라짐
		for ( int i = 0; i < Targets.Count; )
		{
			// A start at 7 with fForSeconds 3 ends at the first tick after Time.time passes 10;
			// ++i runs only when nothing was removed.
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
