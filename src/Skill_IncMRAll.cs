/*
 * Raises mana regeneration for units in the current area as a standing aura. SetParameters turns
 * Param1 into a fraction and reads an optional race filter from Param2. Init sets a 0.5 tick
 * period, and StartSkill registers the owner as the first target. Each Tick rescans the area,
 * adding units that pass the race and targeting checks and dropping units that no longer do. Once
 * the owner dies, Tick clears every target instead.
 */
using UnityEngine;

/// <summary>
/// 황혼의 노래 : 황혼주점 관련틀에 상주하는 이들의 마정 회복속도를 증가시킨다.
/// </summary>
public class Skill_IncMRAll : Skill {
	static readonly string name_IncRate = "Skill_IncMRAll_IncRate";
	/// <summary> 마나 회복력 증가율</summary>
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	ResCreature.eRace	Race;
	/// <summary>
	/// Param1 is an expression in the skill level read as a percent, so a result of 20 stores 0.2.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		// 증가율
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	// % 단위.
		
		// An empty Param2 leaves the filter at eRace.None. Any other text goes through int.Parse,
		// which throws on non-numeric input.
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
	/// The same fraction is returned whatever unit is passed.
	/// </summary>
	public override float GetAddManaRegen_Rating (Unit ut)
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
			// Returning here skips the rescan, so no unit is re-added on a tick while the owner is
			// dead.
			RemoveAllTargets();
			return;
		}

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if(	IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true) == true )
			{
				// Checking FindTarget first keeps a unit that is already a target from being added
				// twice.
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
