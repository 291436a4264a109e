/*
 * Lowers defense for every unit in the area that passes the owner's targeting check, with no race
 * filter. SetParameters yields a negative fraction. Tick keeps the target set in step with the
 * area while the owner lives and clears it when the owner dies. GetAddDefense_Rating returns the
 * same fraction for every unit.
 */
using Utility;

public class Skill_DecDefenceAll : Skill
{
    private static readonly string name_ValueRate = "Skill_DecDefenceAll_ValueRate";

    private float fValueRate
    {
        get { return encryptedValueRate.value; }
        set { encryptedValueRate.value = value; }
    }

    CryptoFloat encryptedValueRate = new CryptoFloat(name_ValueRate, 0);
    /// <summary>
    /// 실시간으로 모든 적들의 방어력을 감소합니다.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 12 becomes -0.12.
        fValueRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (-0.01f);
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
    /// Adds nothing at start, because targets are added only by Tick.
    /// </summary>
    protected override void StartSkill()
    {
    }
    public override float GetAddDefense_Rating(Unit ut)
    {
        return fValueRate;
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
            TargetElement te = FindTarget(tempUnit);
            // A newly qualifying unit is added if absent, and a unit that no longer qualifies is
            // removed if present; anything else is left as it is.
            if (Owner.IsCanTarget(tempUnit, false, true, false, true) == true)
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
