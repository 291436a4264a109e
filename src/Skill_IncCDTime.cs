/*
 * Grants its owner a timed rate, returned by GetAddCriticalStrike_Value, with one optional effect
 * on the Prop1 bone. SetParameters reads the duration, rate and effect index. Active adds the
 * owner as the only target. EnterUnit and LeaveUnit start and stop the effect. Tick removes the
 * target when its time runs out, or removes all targets when the owner dies.
 */
using UnityEngine;
using Utility;

public class Skill_IncCDTime : Skill
{
    static readonly string name_IncRate = "Skill_IncCDTime";
    float fIncRate 
    { 
        get { return encryptedIncRate.value; } 
        set { encryptedIncRate.value = value; }
    }
    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);

	float fForSeconds;

    /// <summary>
    /// The index is zero on a fresh instance, which means no effect, until Param3 parses as an
    /// integer.
    /// </summary>
    int BuffEffectIndex;
    /// <summary>
    /// This field holds the one live effect, so that TurnOffEffect can stop it.
    /// </summary>
    Effect eff;
    Transform tr_eff;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage, so an evaluated 12 gives 0.12.
        fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int bufftype;
        if (int.TryParse(Res_Skill.Param3, out bufftype))
            BuffEffectIndex = bufftype;

        // One copy is precached, to match the single effect slot.
        PrecacheEffect(BuffEffectIndex, 1);
    }
    //-------------------------------------------------------------------------------------------------------
    public override bool IsUsableAI()
    {
		if (!base.IsUsableAI()) return false;
        return Math.IsInRandom(0.9f, 1.0f);
    }
    public override bool Active()
    {
		if (! base.Active()) return false;
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);

        return true;
    }
    public override float GetAddCriticalStrike_Value(Unit ut)
    {
        return fIncRate;
    }
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Init reads BuffEffectIndex, so the bone is looked up only if a positive index is already
        // stored when Init runs. That path needs InOwner.model to be non-null.
        if (BuffEffectIndex > 0)
            tr_eff = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_Prop1);
	}
    void TurnOnEffect()
    {

        // An effect is made only when both the index and the bone are present. Otherwise nothing
        // is created and eff keeps its earlier value.
        if (BuffEffectIndex > 0 && tr_eff != null)
        {
            //효과 생성.
            eff = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, Owner.gameObject);
            if (eff != null)
                eff.PlayEffect(tr_eff, Vector3.zero, Vector3.zero, Vector3.zero);
        }
    }

    void TurnOffEffect()
    {
        if (eff != null)
        {
            eff.TurnOffEffect();
            // eff is reset so that a second call to TurnOffEffect does nothing.
            eff = null;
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
        // A dead owner clears all targets at once, and the expiry pass waits for a later tick.
        if(Owner.isDied && Targets.Count > 0)
        {
            RemoveAllTargets();
            return;
        }

        //대상 삭제.
        for (int i = 0; i < Targets.Count;/* NULL*/ )
        {
            // The target is removed strictly after StartTime + fForSeconds. After RemoveTarget
            // returns true the index is not advanced.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }


}
