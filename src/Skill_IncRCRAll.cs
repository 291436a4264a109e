/*
 * Aura that raises resistance to critical damage rate for area units. Param1 supplies a percent
 * converted to a fraction, and Param2 supplies an optional race number. StartSkill adds the owner.
 * On each 0.5 tick, Tick reconciles the target list with the area, adding units that match the
 * race and are targetable and removing those that are not. After the owner dies, it removes all
 * targets instead.
 */
using UnityEngine;

/// <summary>
/// 신의 방패 : 콜로세움 관련틀에 상주하는 이들의 치명타 피해량 증가율 저항 증가
/// </summary>
public class Skill_IncRCRAll : Skill {

	static readonly string name_IncRate = "Skill_IncRCRAll_IncRate";

	/// <summary> 치명피해량 증가 저항</summary>
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	ResCreature.eRace Race;
	/// <summary>
	/// For instance, Param1 evaluating to 10 stores 0.1.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 치명저항값 수정치
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.
		
		// A non-empty Param2 must be an integer string, since int.Parse throws otherwise.
		if( string.IsNullOrEmpty(Res_Skill.Param2) )
			Race = ResCreature.eRace.None;
		else
			Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
	}
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
    }

    public override void Action()
    {
    }
    //===============================================================
    public override bool IsUsable()
    {
        return true;
    }
    /// <summary>
    /// AI용 스킬사용 가능체크.
    /// </summary>
    public override bool IsUsableAI()
    {
        return true;
    }
    //===============================================================
    /// <summary>
    /// 스킬이 시작.
    /// </summary>
    protected override void StartSkill()
    {
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override bool IsSkillAttack ()
	{
		return false;
	}

	/// <summary>
	/// Returns the same value for any unit; ut is unused.
	/// </summary>
	public override float GetAddResistCriticalStrikeRate_Value (Unit ut)
	{
		return fIncRate;
	}
	//===============================================================
    /// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
    {
		// 이벤트가 종료되었으면 모두 Target에서 제외시킨다.
		if( owner.isDied == true )
		{
			RemoveAllTargets();
			return;
		}

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			// Both the race filter and IsCanTarget must pass for a unit to stay targeted.
			if(	IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true) == true )
			{
				TargetElement element = FindTarget(ut);
				if( element == null )
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet);
				}
			}
			else
			{
				TargetElement element = FindTarget(ut);
				if( element != null )
				{
					RemoveTarget(ut);
				}
			}
		}
	}
}
