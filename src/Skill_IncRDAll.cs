/*
 * Raises debuff resistance for area units while the owner is alive. Param1 becomes a fraction and
 * Param2 an optional race filter, and StartSkill adds the owner. Every 0.5 tick, Tick adds
 * matching targetable units and removes targets that stop matching. When the owner dies, it clears
 * every target instead.
 */
using Utility;

/// <summary>
/// 저항의 오라 : 각성의 콜로세움 입구 관련틀에 상주하는 적팀들의 디버프저항 증가
/// </summary>
public class Skill_IncRDAll : Skill {

	static readonly string name_Inc = "Skill_IncRDAll";
	/// <summary>항상디버프저항수정치</summary>
	CryptoFloat encryptedInc = new CryptoFloat(name_Inc, 0f);
	float		fIncRate { get { return encryptedInc.value; } set { encryptedInc.value = value; } }
	ResCreature.eRace Race;
	/// <summary>
	/// A Param1 result of 20 gives fIncRate 0.2.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 항상디버프저항수정치
		fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.

		// An empty Param2 means eRace.None; otherwise int.Parse must succeed or it throws.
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
	/// <summary>
	/// Every unit gets the same value, whatever ut is.
	/// </summary>
	public override float GetAddResistDebuff_Value(Unit ut)
	{
		return fIncRate;
	}
    //===============================================================
    /// <summary>
	/// 스킬이 시작.
    /// </summary>
    protected override void StartSkill()
    {
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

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

			TargetElement element = FindTarget(ut);
			// The FindTarget result above is looked up before this check so both branches can
			// reuse it.
			if( IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true) == true )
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
