/*
 * Keeps an attack-power change on every unit the owner can target that passes IsNoneOrSameRace
 * with Race, and reviews the list every half second. Tick adds units that now qualify and removes
 * targets that no longer do. It clears every target once the owner is dead.
 * GetAddAttackPower_Rating returns the same rate for any unit.
 */
using System;
using Utility;

public class Skill_DecAtkAll : Skill
{

	private static readonly string name_Rate = "DecAtkAll";
	private CryptoFloat encryptedDecRate = new CryptoFloat (name_Rate, 0f);
	private float fDecRate {
		get {
			return encryptedDecRate.value;
		}
		set {
			encryptedDecRate.value = value;
		}
	}
    ResCreature.eRace Race = ResCreature.eRace.None;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage turned negative, so 10 becomes -0.1.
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


	public override float GetAddAttackPower_Rating(Unit ut)
	{
		// The rate does not depend on which unit asks.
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

            // Fetched once so each branch acts only when the unit's target state actually has to
            // change.
            Skill.TargetElement e = FindTarget(u);

            if (IsNoneOrSameRace(u, Race) == true && Owner.IsCanTarget(u, false, true, false, true, false))
            {
                if (e == null)
                {
                    AddTarget(u, null, EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                if (e != null)
                {
                    RemoveTarget(u);
                }
            }
        }
    }
}
