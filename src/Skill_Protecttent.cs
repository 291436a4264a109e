/*
 * Creates a protective tent around the owner that lasts a fixed time. While the tent is up,
 * targetable units within the radius around the owner's feet are tracked as targets, each resist
 * override returns fResistCC, and TakeDamage lowers incoming damage. SetParameters must run first,
 * because it fills the radius, duration, rates and effect ids. Active starts the timer and spawns
 * the tent effect. Tick then adds units that enter the radius and drops those that leave, and it
 * tears everything down when the time runs out or the owner dies.
 */
using UnityEngine;
using LitJson;
using eFX = EffectNumber.eFX;

public class Skill_Protecttent : Skill
{
    static readonly string name_Radius = "Skill_Protecttent";
    static readonly string name_ForSeconds = "Skill_Protecttent_Se";
    static readonly string name_Resist = "Skill_Protecttent_R";
    static readonly string name_DecDamageRate = "Skill_Protecttent_D";

    /// <summary>
    /// Radius from Param1, in the same units as IsInRadius. Active also uses it as the uniform
    /// scale of the tent effect.
    /// </summary>
    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
    float fRadius
    {
        get { return (float)encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    float fForSeconds
    {
        get { return (float)encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedResist = new CryptoFloat(name_Resist, 0f);
    float fResistCC
    {
        get { return (float)encryptedResist.value; }
        set { encryptedResist.value = value; }
    }

    CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
    float fDecDamageRate
    {
        get { return (float)encryptedDecDamageRate.value; }
        set { encryptedDecDamageRate.value = value; }
    }

    float fEndTime;
    int iEffectCC;
    int iEffectTent;
    Effect effTent;

    /// <summary>
    /// Before the first Active, and again after TurnOffEffect, fEndTime is 0, so this reads true as
    /// soon as Time.time is above zero.
    /// </summary>
    bool isEnd { get { return fEndTime < Time.time; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Params 3 and 4 are percentages: for example, 20 becomes 0.2.
        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        int iTemp;
        // If the param is not an integer, TryParse fails and the previous effect id stays as it
        // was.
        if (int.TryParse(Res_Skill.Param5, out iTemp))
            iEffectCC = iTemp;
        if (int.TryParse(Res_Skill.Param6, out iTemp))
            iEffectTent = iTemp;

        PrecacheEffect(iEffectCC, 3);
        PrecacheEffect(iEffectTent, 1);
    }

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // Tick interval for this skill. Units entering or leaving the radius are noticed at this
        // spacing rather than every frame.
        TickTime = 0.5f;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // The cut is taken from the original damage, not the current value. For example,
        // fOriDamage 100, fDamage 80 and rate 0.3 give 80 - 30 = 50. No clamp is applied here.
        fDamage = fDamage - fOriDamage * fDecDamageRate;
        return true;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // The duration counts from activation: Time.time 10 and 8 seconds give fEndTime 18.
        fEndTime = Time.time + fForSeconds;
        effTent = Singleton<EffectPool>.instance.GetEffect(iEffectTent, Owner.thisGameObject, true, false, false);
        // The tent effect is scaled equally on all axes by the radius value.
        effTent.transform.localScale = new Vector3(fRadius, fRadius, fRadius);
        effTent.PlayEffect(Owner.GetFeetPosition());

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
    }

    private void TurnOffEffect()
    {
        // Zeroing fEndTime marks the tent as already torn down, so the fEndTime > 0 check in Tick
        // does not repeat the cleanup.
        fEndTime = 0.0f;

        if (effTent != null)
        {
            effTent.TurnOffEffect();
            effTent = null;
        }
    }

    protected override void Tick()
    {
        // When the owner dies, all targets and the tent are removed at once, whatever time is
        // left.
        if (owner.isDied)
        {
            RemoveAllTargets();
            TurnOffEffect();
            return;
        }

        if (isEnd)
        {
            // Only the first Tick after expiry finds fEndTime above zero. TurnOffEffect then
            // zeroes it, so later ticks return straight away.
            if (fEndTime > 0)
            {
                RemoveAllTargets();
                TurnOffEffect();
            }
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit Victim = GC.GetCurrentAreaUnit(i);
            Skill.TargetElement te = FindTarget(Victim);

            if (Owner.IsCanTarget(Victim, true, true, false, true)
                && Victim.IsInRadius(Owner.GetFeetPosition(), fRadius))
            {
                // A unit in range gets a CC effect and a target entry only once. Units already
                // listed are left as they are.
                if (te == null)
                {
                    Effect eff = null;
                    EPlayEffectPosition pos = EPlayEffectPosition.Feet;
                    // The owner can be one of its own targets. It gets a target entry at feet
                    // position but no CC effect.
                    if (Owner != Victim)
                        eff = Singleton<EffectPool>.instance.CreateEffect((eFX)iEffectCC, Victim, out pos);

                    AddTarget(Victim, eff, pos, false);
                }
            }
            else
            {
                // Units that left the radius or can no longer be targeted are dropped.
                if (te != null)
                    RemoveTarget(Victim);
            }
        }
    }

    /// <summary>
    /// Each resist override returns the same fraction, whichever unit asks.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
