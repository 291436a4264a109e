/*
 * Lowers defense for units in the area that pass the race filter and the owner's targeting check,
 * for as long as the owner lives. SetParameters yields a negative fraction and a race, and Init
 * sets TickTime to 0.5. Tick adds newly qualifying units and removes those that stopped
 * qualifying, or clears all targets when the owner dies. GetAddDefense_Rating reports the
 * fraction.
 */
using Utility;

public class Skill_DecDefAll : Skill
{
    private static readonly string name_Rate = "DecDefAll";

    private float fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    CryptoFloat encryptedDecRate = new CryptoFloat(name_Rate, 0);
    /// <summary>
    /// 대상의 방어력을 감소합니다.
    /// </summary>

    private ResCreature.eRace Race;       // 방어력 감소 종족타입	

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 10 becomes -0.1. An empty Param2 means race None; otherwise it
        // must parse as an integer.
        this.fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (-0.01f);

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
    /// <summary>
    /// Returns the same value for every ut.
    /// </summary>
    public override float GetAddDefense_Rating(Unit ut)
    {
        return this.fDecRate;
    }

    #region Tick 관련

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
            // FindTarget is looked up before the checks so that both branches can share it: a unit
            // is added only when absent and removed only when present.
            TargetElement te = FindTarget(tempUnit);
            if (IsNoneOrSameRace(tempUnit, Race) && Owner.IsCanTarget(tempUnit, false, true, false, true) == true)
            {
                if (te == null)
                    AddTarget(tempUnit, null, EPlayEffectPosition.Feet);
            }
            else
            {
                if (te != null)
                    RemoveTarget(tempUnit);
            }

        }
    }
    #endregion

}
