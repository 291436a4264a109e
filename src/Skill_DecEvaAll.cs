/*
 * Lowers evasion for units in the area that pass the race filter and the owner's targeting check
 * while the owner lives. SetParameters yields a negative fraction and a race, and Init sets
 * TickTime to 0.5. Tick adds and drops targets to match the area, or clears them all once the
 * owner has died. GetAddEvasion_Value reports the fraction.
 */
using Utility;

public class Skill_DecEvaAll : Skill
{
    private static readonly string name_DecRate = "DecEvaAl";

    private float fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0);

    /// <summary>
    /// 대상의 회피율을 떨어 뜨립니다.
    /// </summary>
	private ResCreature.eRace Race;       // 회피 감소 종족타입	

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 8 becomes -0.08.
        this.fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (-0.01f);

		// An empty Param2 gives race None, and a non-numeric value makes int.Parse throw.
		if (string.IsNullOrEmpty (Res_Skill.Param2))
			this.Race = ResCreature.eRace.None;
		else
			this.Race = (ResCreature.eRace)(int.Parse (Res_Skill.Param2));
    }
    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        this.TickTime = 0.5f;
        this.TickTime_AutoAI = 0f;
    }
    public override void Action()
    {
    }
    public override bool IsUsable()
    {
        return true;
    }
    public override bool IsUsableAI()
    {
        return true;
    }
    public override bool IsSkillAttack()
    {
        return false;
    }

    /// <summary>
    /// Returns a value that does not depend on ut.
    /// </summary>
    public override float GetAddEvasion_Value(Unit ut)
    {
        return this.fDecRate;
    }

    #region Tick 관련.

    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit tempUnit = GC.GetCurrentAreaUnit(i);
            // Units are added at the Feet position with no effect. FindTarget prevents duplicates,
            // and removal happens only for current targets.
            if (IsNoneOrSameRace(tempUnit, Race) && Owner.IsCanTarget(tempUnit, false, true, false, true) == true)
            {
                TargetElement te = FindTarget(tempUnit);
                if (te == null)
                    AddTarget(tempUnit, null, EPlayEffectPosition.Feet);
            }
            else
            {
                TargetElement te = FindTarget(tempUnit);
                if (te != null)
                    RemoveTarget(tempUnit);
            }
        }
    }

    #endregion


}
