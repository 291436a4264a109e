/// <summary>
/// Race-limited attack speed aura. SetParameters turns Param1 into a fraction and Param2 into a
/// required race number. Tick, paced by the 0.5 TickTime set in Init, keeps the target list equal
/// to the targetable units in the current area whose creature race matches exactly. It removes all
/// targets once the owner is dead. GetAddAttackSpeed_Rating returns the fraction whatever unit is
/// passed.
/// </summary>
public class Skill_IncASKind : Skill
{
	// SkillData 
	// nAbilityType
	// Param1 = 공속
	// Param2 = 종족
	// Param3 = NULL
	// Param4 = NULL
	// Param5 = Buff ID (0일땐 이팩트 없음)
	
	static readonly string name_AttackSpeed = "Skill_HideBuff_AttackSpeed";

	CryptoFloat encryptedAttackSpeed = new CryptoFloat(name_AttackSpeed, 0.0f);
	private float fAttackSpeed
	{
		get { return encryptedAttackSpeed.value; }
		set { encryptedAttackSpeed.value = value; }
	}

	ResCreature.eRace  race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fAttackSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;
		// Param2 is required: int.Parse throws on empty or non-numeric text, and there is no
		// fallback race here.
		race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
	}
	
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0.0f;
		TickTime = 0.5f;
	}

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fAttackSpeed;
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
			RemoveAllTargets();
			return;
		}

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            TargetElement te = FindTarget(ut);
            // The race must be exactly equal; no value of race turns the filter off.
            if (ut.res_Creature.Race == race && Owner.IsCanTarget(ut, true, true, false))
            {
                if (te == null)
                {
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                // Units that stop matching or become untargetable lose the buff on the next tick;
                // units that were never targets are left alone.
                if (te != null)
                {
                    RemoveTarget(ut);
                }
            }
        }
    }
}
