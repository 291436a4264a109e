/*
 * Grants its owner a timed bonus, returned by GetAddBloodSuck_Value, and shows effects on both
 * hand bones while the bonus lasts. SetParameters turns the skill data into a duration, a
 * fractional rate and an effect index. Active adds the owner as the only target. EnterUnit and
 * LeaveUnit switch the hand effects on and off. Tick drops the target once its duration has
 * passed, or drops every target when the owner dies. Init must find the hand bones before
 * EnterUnit runs, or no effect appears.
 */
using UnityEngine;
using Utility;

public class Skill_IncBSTime : Skill
{
    static readonly string name_IncRate = "Skill_IncBSTime";
    float fIncRate { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

    float fForSeconds;

    /// <summary>
    /// This is the default effect index, kept when Param3 is not an integer. A value of zero or
    /// less turns both hand effects off.
    /// </summary>
    int BuffEffectIndex = 1025;
    /// <summary>
    /// Slot 0 holds the effect for the left-hand bone in transforms[0], and slot 1 the effect for
    /// the right-hand bone in transforms[1].
    /// </summary>
    Effect[] effects = new Effect[2];
    Transform[] transforms = new Transform[2];
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is read as a percentage, so an evaluated 20 becomes a rate of 0.2.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int bufftype;
        if (int.TryParse(Res_Skill.Param3, out bufftype))
            BuffEffectIndex = bufftype;
        
        // Two copies are precached, one for each hand.
        PrecacheEffect(BuffEffectIndex, 2);
    }
    //-------------------------------------------------------------------------------------------------------
    public override bool IsUsableAI()
    {
		if (!base.IsUsableAI()) return false;
        // The random check runs only after the base test passes, so there is no draw when the base
        // refuses.
        return Math.IsInRandom(0.9f, 1.0f);
    }
    public override bool Active()
    {
		if (! base.Active()) return false;
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);

        return true;
    }
    public override float GetAddBloodSuck_Value(Unit ut)
    {
        return fIncRate;
    }
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		if (InOwner.model != null)
		{
			transforms[0] = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_LHand);
			transforms[1] = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_RHand);
		}
		else
		{
			// Without a model both bones stay null, and TurnOnEffect skips both hands.
			transforms[0] = null;
			transforms[1] = null;
		}
	}
    void TurnOnEffect()
    {
        if (BuffEffectIndex <= 0)
            return;

        for (int i = 0; i < 2; i++)
        {
            if (transforms[i] == null)
                continue;

            effects[i] = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, Owner.gameObject);
            if (effects[i] != null)
                effects[i].PlayEffect(transforms[i], Vector3.zero, Vector3.zero, Vector3.zero);
        }
    }

    void TurnOffEffect()
    {
        if (BuffEffectIndex <= 0)
            return;

        for (int i = 0; i < 2; i++)
        {
            if (effects[i] != null)
                effects[i].TurnOffEffect();
            // Each slot is cleared even when it held no effect, so a later TurnOnEffect starts
            // from empty slots.
            effects[i] = null;
        }
            
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut)) return false;

        TurnOnEffect();

        return true;
    }
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        TurnOffEffect();
    }

    protected override void Tick()
    {
        // A dead owner loses all its targets at once, and the expiry pass is skipped for this
        // tick.
        if (Owner.isDied && Targets.Count > 0)
        {
            RemoveAllTargets();
            return;
        }

        //대상 삭제.
        for (int i = 0; i < Targets.Count;/* NULL*/ )
        {
            // A target expires strictly after its duration: with StartTime 10 and fForSeconds 5 it
            // is kept through Time.time 15 and removed on the first tick after that. After
            // RemoveTarget returns true the index is not advanced, so the same slot is tested
            // again.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }


}
