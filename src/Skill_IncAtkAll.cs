/// <summary>
/// Attack power aura. SetParameters turns Param1 into a fraction and Param2 into an optional race
/// filter. Each Tick, paced by the 0.5 TickTime set in Init, adds units in the current area that
/// pass IsNoneOrSameRace and Owner.IsCanTarget and removes those that no longer pass. Every target
/// is dropped once the owner is dead. GetAddAttackPower_Rating returns the fraction for any unit.
/// </summary>
public class Skill_IncAtkAll : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 공격력 증가 퍼센트
	// Param2 = 종족 (0은 제한 없음)
	// Param3 = NULL
	// Param4 = NULL
	// Param5 = Buff ID (0일땐 이팩트 없음)
	
	static readonly string name_IncAtkAll = "Skill_IncAtkAll_IncRate";
	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncAtkAll, 0.0f);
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
		// An empty or missing Param2 gives eRace.None; other text goes through int.Parse, which
		// throws if it is not numeric.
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
		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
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
	public override float GetAddAttackPower_Rating(Unit ut)
	{
		return fIncRate;
	}
	protected override void Tick()
	{
		// 취소
		if (owner.isDied == true)
		{
			// After death, every target is removed and the area scan is skipped for that tick.
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			TargetElement te = FindTarget(ut);
			// A unit that is already a target is not added again, so the bonus does not stack
			// across ticks.
			if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true, true, false))
			{
				if (te == null)
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet, false);
				}
			}
			else
			{
				// Units that no longer pass are removed only if they were targets.
				if (te != null)
				{
					RemoveTarget(ut);
				}
			}
		}
	}
}
