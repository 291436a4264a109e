/*
 * Implements a passive buff whose attack-power and attack-speed bonuses scale with how many units
 * of a configured creature type the owner currently has in the area. StartSkill adds the owner as
 * the buff target. Tick recounts qualifying units on each call and recomputes BuffCount, and both
 * rating getters multiply their per-step rate by that count. The buff icon shows only while
 * BuffCount is above zero, and the target is cleared when the owner dies.
 */
using UnityEngine;
using Utility;

public class Skill_EpigynyEffect : Skill
{
    #region Cached option fields
    private static readonly string name_ConditionCount = "ConditionCount_EE";
    private CryptoFloat encryptedConditionCount = new CryptoFloat(name_ConditionCount, 0);
    /// <summary>
    /// Number of qualifying units needed per buff step; it is stored as a CryptoFloat and truncated
    /// on read.
    /// </summary>
    private int ConditionCount { get { return (int)encryptedConditionCount.value; } set { encryptedConditionCount.value = value; } }

    private static readonly string name_MaxBuffCount = "name_MaxBuffCount_EE";
    private CryptoFloat encryptedMaxBuffCount = new CryptoFloat(name_MaxBuffCount, 0);
    private int MaxBuffCount { get { return (int)encryptedMaxBuffCount.value; } set { encryptedMaxBuffCount.value = value; } }

    private static readonly string name_IncAtkRate = "IncAtkRate_EE";
    private CryptoFloat encryptedIncAtkRate = new CryptoFloat(name_IncAtkRate, 0);
    private float fIncAtkRate { get { return encryptedIncAtkRate.value; } set { encryptedIncAtkRate.value = value; } }

    private static readonly string name_IncASRate = "IncASRate_EE";
    private CryptoFloat encryptedIncASRate = new CryptoFloat(name_IncASRate, 0);
    private float fIncASRate { get { return encryptedIncASRate.value; } set { encryptedIncASRate.value = value; } }
    #endregion

    private int BuffCount = 0;
    /// <summary>
    /// Creature type that counts toward the buff; SetParameters replaces it with the value parsed
    /// from Param1.
    /// </summary>
    private ResCreature.eType ConditionType = ResCreature.eType.Minion;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0f;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        ConditionType = Utility.Game.ParseToEnum<ResCreature.eType>(Res_Skill.Param1, true);
		ConditionCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		MaxBuffCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		fIncAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fIncASRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
    }

    /// <summary>
    /// Overridden with an empty body, so the skill does nothing on its action step; its effect
    /// comes only from the target added in StartSkill.
    /// </summary>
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

    protected override void StartSkill()
    {
        base.StartSkill();

        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }


    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        // For example, fIncASRate 0.05 with BuffCount 2 gives 0.1.
        return fIncASRate * BuffCount;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fIncAtkRate * BuffCount;
    }

    protected override void Tick()
    {
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        // The count starts from zero on every Tick, so units that leave or die stop counting right
        // away.
        int CreatureCount = 0;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // A unit counts only if it is owned by Owner, has creature data of ConditionType and
            // passes IsCanTarget with these flags.
            if (ut.GetOwner() == Owner && ut.res_Creature != null && ut.res_Creature.Type == ConditionType && Owner.IsCanTarget(ut, true, true, false, false, false))
            {
                CreatureCount++;
            }
        }

        // Integer division rounds down, and ConditionCount must be nonzero because division by
        // zero throws. For example, with ConditionCount 3 and MaxBuffCount 2, 7 units give min(2,
        // 2) = 2 steps, 4 units give 1 and 2 units give 0.
        BuffCount = Mathf.Min(MaxBuffCount, CreatureCount / ConditionCount);
    }

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The base decision is consulted only when at least one buff step is active.
        if (BuffCount > 0) return base.IsShowBuffIcon(ut);
        return false;
    }
}
