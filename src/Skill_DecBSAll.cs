/*
 * Keeps a blood-suck change on every unit the owner can target that passes IsNoneOrSameRace with
 * Race, and reviews the list every half second. Tick adds units that now qualify and removes
 * targets that no longer do. It clears every target once the owner is dead. GetAddBloodSuck_Value
 * returns the same value for any unit.
 */
using System;
using Utility;

public class Skill_DecBSAll : Skill
{
	private static readonly string name_Blood = "DecBSAll";
	private CryptoFloat encryptedBlood = new CryptoFloat (name_Blood, 0f);
	private float fBlood {
		get {
			return encryptedBlood.value;
		}
		set {
			encryptedBlood.value = value;
		}
	}
    /// <summary>
    /// Set from Param2 in SetParameters.
    /// </summary>
    ResCreature.eRace Race = ResCreature.eRace.None;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage turned negative, so 25 becomes -0.25.
        fBlood = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel))) * -0.01f;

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

	public override float GetAddBloodSuck_Value(Unit ut)
	{
		return fBlood;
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

            // Fetched once so each branch acts only when the unit's target state has to change.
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
