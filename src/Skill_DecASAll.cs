/*
 * Keeps an attack-speed change on every unit the owner can target that passes IsNoneOrSameRace
 * with Race, and reviews the list every half second. Tick adds units that now qualify and removes
 * targets that no longer do. It drops every target once the owner is dead.
 * GetAddAttackSpeed_Rating returns the same rate whichever unit asks.
 */
using System;
using Utility;

public class Skill_DecASAll : Skill
{
	private static readonly string name_DecRate = "DecASAll";
	private CryptoFloat encryptedDecRate = new CryptoFloat (name_DecRate, 0.0f);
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

        // Param1 is a percentage turned negative, so 15 becomes -0.15.
        fDecRate = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel))) * -0.01f;

        // An empty Param2 leaves Race at None; a non-empty one must be an integer, since int.Parse
        // throws otherwise.
        if (!string.IsNullOrEmpty(Res_Skill.Param2))
            Race = (ResCreature.eRace)(int.Parse(Res_Skill.Param2));
        else
            Race = ResCreature.eRace.None;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0.0f;
		// Targets are reviewed every 0.5 seconds.
		TickTime = 0.5f;
	}

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fDecRate;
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

    protected override void Tick()
    {
        // Returning right after clearing stops the loop below from adding units again in the same
        // tick.
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit u = GC.GetCurrentAreaUnit(i);

            // Looked up before the check so both branches know whether the unit is already a
            // target, which stops adds and removals from repeating every tick.
            Skill.TargetElement e = FindTarget(u);

            if (IsNoneOrSameRace(u,Race) == true && Owner.IsCanTarget(u, false, true, false, true, false))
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
