/*
 * Applies a critical-strike-rate reduction to each unit in the current area that passes the race
 * filter and the owner's targeting check, and keeps that set current while the owner lives.
 * SetParameters turns the skill level into a negative rate and a race. Init sets TickTime to 0.5.
 * Tick adds and removes targets, and GetAddCriticalStrikeRate_Value returns the rate to whatever
 * queries it.
 */
using Utility;

public class Skill_DecCRAll : Skill
{
    private static readonly string name_DecRate = "DecCRAll";

    private float fDecRate
    {
        get { return encryptedDecRate.value; }
        set { encryptedDecRate.value = value; }
    }

    CryptoFloat encryptedDecRate = new CryptoFloat(name_DecRate, 0);

    /// <summary>
    /// 대상의 치명타 확률을 감소합니다.
    /// </summary>

    private ResCreature.eRace Race;       // 치명타 감소 종족타입	

    public Skill_DecCRAll()
    {
    }
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage formula, and multiplying by -0.01 gives a negative fraction: a
        // result of 20 stores -0.2.
        fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (-0.01f);
        // An empty Param2 means race None. Any other value must be an integer string, or int.Parse
        // throws.
        if (string.IsNullOrEmpty(Res_Skill.Param2))
            this.Race = ResCreature.eRace.None;
        else
            this.Race = (ResCreature.eRace)(int.Parse(Res_Skill.Param2));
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
    /// Ignores ut, so every target gets the same negative rate.
    /// </summary>
    public override float GetAddCriticalStrikeRate_Value(Unit ut)
    {
        return this.fDecRate;
    }


    #region Tick 관련.

    protected override void Tick()
    {
        // Once the owner has died, all targets are dropped and the area scan is skipped.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit tempUnit = GC.GetCurrentAreaUnit(i);
            // Each area unit is checked on every tick. FindTarget keeps a qualifying unit from
            // being added twice, and a unit that stops qualifying is removed only if it is
            // currently a target.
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
