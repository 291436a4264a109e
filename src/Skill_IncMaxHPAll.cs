using UnityEngine;

/// <summary>
/// 철 가시덤불 : 황성 관련틀에 상주하는 적팀들의 최대 생명력을 증가시킨다.
/// </summary>
public class Skill_IncMaxHPAll : Skill {

	/// <summary>
	/// Each CryptoFloat is built with its own name string. Keep it distinct from the names used by
	/// other skills.
	/// </summary>
	static readonly string name_MaxHPRate = "Skill_IncMaxHPAll_MaxHPRate";

	/// <summary> 최대생명력 증가 계산치</summary>
	CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MaxHPRate, 0f);
	float		fMaxHPRate { get { return encryptedMaxHPRate.value; } set { encryptedMaxHPRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 증가 수치 계산
		fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.
	}
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// The area is rescanned once per second.
		TickTime = 1f;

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
	}
	//===============================================================
	/// <summary>
	/// 최대생명력 증가율 부가치
	/// </summary>
	public override float GetAddMaxHP_Rating(Unit ut)
	{
		// Units on a team other than the owner's get no bonus, even if they are in the target
		// list.
		if(ut.GetTeamIndex() != Owner.GetTeamIndex())
		{
			return 0;
		}

		return fMaxHPRate;
	}
	public override bool EnterUnit(Unit ut)
	{
		if (false == base.EnterUnit(ut))
		{
			return false;
		}

		// Max HP is recalculated right after the base accepts the unit, so the new rating applies
		// at once. If the base rejects the unit, nothing is recalculated.
		ut.ChangeMaxHP();

		return true;
	}
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		// Max HP is recalculated after the base removal, so the rating is dropped.
		ut.ChangeMaxHP();
	}
	/// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
    {
		// 이벤트가 종료되었으면 모두 Target에서 제외시킨다.
		if( owner.isDied == true )
		{
			// When the owner dies, all targets are removed, and the max HP of each is recalculated
			// through LeaveUnit.
			RemoveAllTargets();
			return;
		}

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			TargetElement element = FindTarget(ut);
			// There is no race filter here. The only test is the owner's targeting check, and
			// units that fail it lose the buff.
			if( Owner.IsCanTarget(ut, true) == true )
			{
				if( element == null )
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet);
				}
			}
			// 타겟되면 안되는 경우
			else
			{
				if( element != null )
				{
					RemoveTarget(ut);
				}
			}
		}
	}
}
