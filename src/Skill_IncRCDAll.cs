/*
 * Keeps a critical-strike resistance bonus on area units while its owner lives. Param1 is a level
 * expression read as a percent, and Param2 is an optional integer race. StartSkill registers the
 * owner with the final flag set. Each 0.5 tick, Tick adds area units that pass IsNoneOrSameRace
 * and the owner's targeting check, and removes current targets that fail either. After the owner
 * dies, Tick drops every target.
 */
using UnityEngine;

/// <summary>
/// 치명적 저항의 오라 : 황성 관련틀에 상주하는 적팀들의 치명타 저항값 증가시킴
/// </summary>
public class Skill_IncRCDAll : Skill {

	static readonly string name_IncRate = "Skill_IncRCDAll_IncRate";

	/// <summary> 치명저항값 수정치</summary>
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	ResCreature.eRace	Race;
	/// <summary>
	/// For example, Param1 evaluating to 12 gives fIncRate 0.12.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 치명저항값 수정치
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.

		// Without Param2 the race stays eRace.None. With it, int.Parse runs and throws on a
		// malformed string.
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
	/// Returns fIncRate for any unit, regardless of ut.
	/// </summary>
	public override float GetAddResistCriticalStrike_Value (Unit ut)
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

			if(	IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true) == true )
			{
				// This null check is what stops repeated ticks from adding the same unit again.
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
