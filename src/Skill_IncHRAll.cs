/*
 * Keeps a hit-rate bonus, as a fraction, on targetable units in the area while the owner lives,
 * optionally limited to one race. The skill is passive: Action does nothing, both usability checks
 * return true and IsSkillAttack returns false. StartSkill seeds the owner as a target. Every half
 * second Tick adds units that qualify and removes those that have stopped qualifying.
 */
using UnityEngine;
using Utility;

// 아군 병력 중 명중률이 [x1]% 만큼 증가합니다.
// 대상: [x2] 종족 명중률 [x1] 상승
public class Skill_IncHRAll : Skill
{
	private static readonly string		name_IncRate = "Skill_IncHRAll_IncRate";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
	private float fIncRate{ get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	ResCreature.eRace		Race;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// Param1 is a percent: 10 becomes 0.1, the value GetAddHitRate_Value returns.
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;

		if ( string.IsNullOrEmpty( Res_Skill.Param2 ) == true )
		{
			Race = ResCreature.eRace.None;
		}
		else
		{
			// An empty Param2 yields eRace.None; any other text must parse as an integer or
			// int.Parse throws.
			Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );
		}
	}

	public override void		Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
	}

	public override void		Action()
	{
		// do Nothing
	}

	public override bool		IsUsable()
	{
		return true;
	}


	public override bool		IsUsableAI()
	{
		return true;
	}

	protected override void		StartSkill()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );
	}

	public override bool		IsSkillAttack()
	{
		return false;
	}

	public override float		GetAddHitRate_Value( Unit ut )
	{
		return fIncRate;
	}

	protected override void		Tick()
	{
		// A dead owner drops all targets and skips the area scan for this tick.
		if ( owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}
		
		// 범위 안의 유닛이 이 스킬의 대상인지 확인, 대상 자격을 잃으면 삭제
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );
			
			// 대상 체크
			if ( IsNoneOrSameRace( ut, Race ) == true && Owner.IsCanTarget( ut, true, true, false, true, false ) == true )
			{
				// FindTarget guards both branches, so adds and removals happen only when a unit's
				// eligibility changes.
				TargetElement		te = FindTarget( ut );

				// 대상 추가
				if ( te == null )
				{
					AddTarget( ut, null, EPlayEffectPosition.Feet, false, false );
				}
			}
			else
			{
				TargetElement		te = FindTarget( ut );

				// 대상 삭제
				if ( te != null )
				{
					RemoveTarget( ut );
				}
			}
		}
	}
}
