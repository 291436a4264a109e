/*
 * Keeps a critical-strike change on every unit the owner can target that passes IsNoneOrSameRace
 * with Race, and reviews the list every half second. Tick adds units that now qualify and removes
 * targets that no longer do. It clears every target once the owner is dead.
 * GetAddCriticalStrike_Value returns the same value for any unit.
 */
using System;
using Utility;

public class Skill_DecCDAll : Skill
{
	private static readonly string name_DecRate = "DecCDAll";
	private CryptoFloat encryptedDecRate = new CryptoFloat (name_DecRate, 0f);
	private float fDecRate {
		get {
			return encryptedDecRate.value;
		}
		set {
			encryptedDecRate.value = value;
		}
	}

    /// <summary>
    /// Set from Param2 in SetParameters.
    /// </summary>
    ResCreature.eRace Race = ResCreature.eRace.None;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage turned negative, so 5 becomes -0.05.
        fDecRate = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel))) * -0.01f;

        // An empty Param2 leaves Race at None; otherwise int.Parse must succeed or it throws.
        if (!string.IsNullOrEmpty(Res_Skill.Param2))
              Race = (ResCreature.eRace)(int.Parse(Res_Skill.Param2));
        else
            Race = ResCreature.eRace.None;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Targets are reviewed every 0.5 seconds.
		TickTime = 0.5f;
		TickTime_AutoAI = 0.0f;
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
	public override float GetAddCriticalStrike_Value(Unit ut)
	{
		// The value does not depend on which unit asks.
		return fDecRate;
	}

    protected override void Tick()
    {
        // Returning after clearing stops any unit from being re-added in the same tick.
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit u = GC.GetCurrentAreaUnit(i);
            // Each branch looks the unit up itself, so a unit is added only when it is not yet a
            // target and removed only when it is one.
            if (IsNoneOrSameRace(u, Race) == true && Owner.IsCanTarget(u, false, true, false, true, false))
            {
                Skill.TargetElement e = FindTarget(u);

                if (e == null)
                {
                    AddTarget(u, null, EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                // Units that stop qualifying are removed only when they are currently targets.
                Skill.TargetElement e = FindTarget(u);

                if (e != null)
                {
                    RemoveTarget(u);
                }
            }
        }
    }
}
