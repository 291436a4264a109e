/*
 * Keeps a max-HP bonus, as a fraction, on targetable units of one race while the owner lives. The
 * skill has no active use: Action does nothing and both usability checks return true. Every half
 * second Tick drops units of other races, adds qualifying ones and removes units the owner can no
 * longer target. EnterUnit and LeaveUnit make each unit recompute its max HP on entry and exit.
 */
using UnityEngine;
using Utility;

// 러너-팔라딘
// 성기사 (전투력 증강)
// 아군 병력 중 [x2] 종족 병력의 HP가 [x1]% 만큼 증가합니다.
// 지속 시간: 유지.

public class Skill_IncHPRace : Skill
{
	private static readonly string name_IncRate = "Skill_IncHPRace";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
	private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	/// <summary>
	/// The Alliance default never survives SetParameters, which always overwrites Race.
	/// </summary>
	ResCreature.eRace	Race = ResCreature.eRace.Alliance;


	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;

		// Param2 is required here: an empty or non-numeric value makes int.Parse throw, unlike the
		// race skills that fall back to None.
		Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );
	}

	public override void		Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime_AutoAI = 0.0f;
		TickTime = 0.5f;
	}
	
	public override float		GetAddMaxHP_Rating( Unit ut )
	{
		return fIncRate;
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

	
	public override bool		EnterUnit( Unit ut )
	{
		if ( base.EnterUnit( ut ) == false )
		{
			return false;
		}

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
		if ( owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}
		
		// 범위 안의 유닛이 이 스킬의 대상인지 확인, 대상 자격을 잃으면 삭제
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );
			TargetElement		te = FindTarget( ut );
			
			// Race is compared exactly, so no value here matches every race. A wrong-race unit
			// that is already a target is removed before the targeting check runs.
			if (Race != ut.res_Creature.Race)
			{
				if (te != null )
				{
					RemoveTarget( ut );
				}

				continue;
			}
			
			// 대상 체크
			if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == true )
			{
				// 대상 추가
				if ( te == null )
				{
					Effect	effect = null;
					AddTarget( ut, effect, EPlayEffectPosition.Feet, false, false );
				}
			}
			else
			{
				// 대상 삭제
				if ( te != null )
				{
					RemoveTarget( ut );
				}
			}
		}
	}
}
