/// <summary>
/// Attack speed aura. SetParameters turns Param1 into a fraction and Param2 into an optional race
/// filter. Each Tick, paced by the 0.5 TickTime set in Init, compares the target list with the
/// units in the current area: it adds units that pass IsNoneOrSameRace and Owner.IsCanTarget and
/// removes those that no longer pass. GetAddAttackSpeed_Rating returns the same fraction whatever
/// unit is passed. When the owner has died, all targets are dropped.
/// </summary>
public class Skill_IncASAll : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 공속 증가 퍼센트
	// Param2 = 종족 (0은 제한 없음)
	// Param3 = NULL
	// Param4 = NULL
	// Param5 = Buff ID (0일땐 이팩트 없음)
	
	static readonly string name_IncRate = "Skill_IncASAll_IncRate";

	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);
	private float fIncRate
	{
		get { return encryptedIncRate.value; }
		set { encryptedIncRate.value = value; }
	}

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		// An empty or missing Param2 means eRace.None; any other text goes through int.Parse,
		// which throws if the text is not numeric.
		if (string.IsNullOrEmpty(Res_Skill.Param2))
		{
			Race = ResCreature.eRace.None;
		}
		else
		{
			Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
		}

	}
	
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0.0f;
		TickTime = 0.5f;
	}

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fIncRate;
    }

    public override void Action()
    {
        return;
    }

    public override bool IsUsable()
    {
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }
    protected override void Tick()
    {
		// 취소
		if (owner.isDied == true)
		{
			// A dead owner loses every target, and the area scan is skipped for that tick.
			RemoveAllTargets();
			return;
		}

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            TargetElement te = FindTarget(ut);
            // A unit that is already a target is not added again, so repeated ticks do not stack
            // the bonus on it.
            if (IsNoneOrSameRace(ut,Race) && Owner.IsCanTarget(ut, true, true, false))
            {
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                // A unit that fails either check is removed only if it was a target, so the bonus
                // ends on the first tick after it stops qualifying.
                if (te != null)
                {
                    RemoveTarget(ut);
                }
            }
        }
    }
}
