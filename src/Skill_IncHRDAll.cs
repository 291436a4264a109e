using UnityEngine;
using Utility;

// 스킬 150002
// 
// 대지의 방패
// 적 병력 중 명중률이 [x1]% 만큼 낮아집니다.
// 대상: [x2] 종족 명중률 [x1] 감소
public class Skill_IncHRDAll : Skill
{
	private static readonly string name_IncRate = "Skill_IncHRDAll_IncRate";
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
	private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	ResCreature.eRace		Race;

	public override void		SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// Param1 is a percentage, so 10 gives a 0.1 reduction in hit rate for the units covered.
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;

		if ( string.IsNullOrEmpty( Res_Skill.Param2 ) == true )
		{
			Race = ResCreature.eRace.None;
		}
		else
		{
			// An empty Param2 means every race. A value that is not a number makes int.Parse
			// throw.
			Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );
		}
	}

	public override void		Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime_AutoAI = 0.0f;
		// Targets are checked again every half second, so enemies that move in or out are picked
		// up within that time.
		TickTime = 0.5f;
	}

	// 휘하 중 명중 디버프 값을 전해줌.
	public override float		GetAddHitRating_Debuff_Value( Unit ut ) { return fIncRate; }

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

	
	protected override void		Tick()
	{
		if ( owner.isDied == true )
		{
			// When the owner dies, the debuff is removed from everyone.
			RemoveAllTargets();
			return;
		}
		
		// 범위 안의 유닛이 이 스킬의 대상인지 확인, 대상 자격을 잃으면 삭제
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit		ut = GC.GetCurrentAreaUnit( i );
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
