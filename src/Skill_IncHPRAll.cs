/*
 * Keeps a flat HP-regen bonus on every targetable unit in the area for as long as the owner lives,
 * optionally limited to one race. Init sets a half-second tick and StartSkill seeds the list with
 * the owner. Each Tick adds units that now qualify and removes units that no longer do.
 * GetAddHpRegen_Value supplies the bonus.
 */
using UnityEngine;
using Utility;

// 대지의 증여
// 아군 병력 중 체력 회복력이 [x1] 만큼 증가합니다.
// 대상: [x2] 종족 회복 속도 [x1] 상승
public class Skill_IncHPRAll : Skill
{
	private static readonly string		name_Recovery = "Skill_IncHPRAll";
	private CryptoFloat encryptedRecovery = new CryptoFloat(name_Recovery, 0);
	private float fRecovery { get { return encryptedRecovery.value; } set { encryptedRecovery.value = value; } }
	
	ResCreature.eRace		Race;



	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// The evaluated Param1 is stored divided by Unit.fRegenDivision, the same divisor the
		// other regen skills use.
		fRecovery = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) / Unit.fRegenDivision;

		if ( string.IsNullOrEmpty( Res_Skill.Param2 ) == true )
		{
			Race = ResCreature.eRace.None;
		}
		else
		{
			// When present, Param2 must be an integer race id, or int.Parse throws.
			Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );
		}
	}

	public override void		Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
	}

	public override float	GetAddHpRegen_Value( Unit ut ) { return fRecovery; }

	protected override void		StartSkill()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );
	}

	protected override void		Tick()
	{
		// A dead owner clears every target at once and skips the scan.
		if ( owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}
		
		// 범위 안의 유닛이 이 스킬의 대상인지 확인, 대상 자격을 잃으면 삭제
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );
			// The lookup comes before the check, so a unit is added only if missing and removed
			// only if present, and repeated ticks cannot duplicate entries.
			TargetElement		te = FindTarget( ut );
			
			
			// 대상 체크
			if ( IsNoneOrSameRace( ut, Race ) == true && Owner.IsCanTarget( ut, true, true, false, true, false ) == true )
			{
				// 대상 추가
				if ( te == null )
				{
					AddTarget( ut, null, EPlayEffectPosition.Feet, false, false );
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
