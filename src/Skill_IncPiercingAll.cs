/*
 * Adds a piercing value to area units with no race filter. Param1 is evaluated at the skill level
 * and divided by 100, and Init sets a 0.5 tick. Tick adds each area unit the owner can target and
 * removes any current target it no longer can. Once the owner is dead, Tick clears all targets
 * instead.
 */
using UnityEngine;

/// <summary>
/// 악마의 피 : 콜로세움 관련틀에 상주하는 적팀들의 생명관통력을 증가시킨다.
/// </summary>
public class Skill_IncPiercingAll : Skill {

	static readonly string name_IncRate = "Skill_IncPiercingAll";

	/// <summary> 생명력 관통력 증가율</summary>
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	/// <summary>
	/// A Param1 result of 25 yields an fIncRate of 0.25.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 증가율
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.
	}
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime_AutoAI = 0.0f;
		TickTime = 0.5f;

    }
	/// <summary>
	/// Every unit receives the same value.
	/// </summary>
	public override float GetAddPiercing_Value(Unit ut)
	{
		return fIncRate;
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

    /// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
    {
        // 이벤트가 종료되었으면 모두 Target에서 제외시킨다.
        if (owner.isDied == true)
        {
            // After clearing, the return stops the rescan for this tick.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // The lookup is done once, before the targeting check, and reused by both branches.
            TargetElement element = FindTarget(ut);
            if (Owner.IsCanTarget(ut, true) == true)
            {
                if (element == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet);
                }
            }
            // 타겟되면 안되는 경우
            else
            {
                if (element != null)
                {
                    RemoveTarget(ut);
                }
            }
        }
	}
}
