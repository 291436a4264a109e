/*
 * Deals damage in a circle around the owner and can grant timed invincibility. SetParameters reads
 * the damage multiplier, radius, effect id and an invincibility switch from the skill table. When
 * the switch is on, Action adds the owner as a target, makes it invincible and records the start
 * time. IsInvincible reports the flag for 10 seconds from that time, and SkillEnd removes the
 * owner from the targets. Active passes the circle to GC.AttackRadius, and each of the seven
 * GetAddResist overrides returns 2 while the switch is on.
 */
using UnityEngine;

public class Skill_Lorddignity : Skill
{
    static readonly string name_DamageRate = "Skill_Lorddignity_Damage";
    static readonly string name_DamageRadius = "Skill_Lorddignity_Radius";
    
    int iEffectDamage = 0;
    bool bInvincible = false;
    float fActionStartTime = 0f;

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage turned into a multiplier, so 150 becomes 1.5. Param2 is the
        // radius around the owner's feet.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int iTemp = 0;
        if (int.TryParse(Res_Skill.Param3, out iTemp))
            iEffectDamage = iTemp;

        if (iEffectDamage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);

        // A null or empty Param4 leaves the switch off. Any other value is read with int.Parse, so
        // it must be an integer string, and only 1 turns the switch on.
        bInvincible = string.IsNullOrEmpty(Res_Skill.Param4) == false ? int.Parse(Res_Skill.Param4) == 1 ? true : false : false;
    }


    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        
        TickTime = 0f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        float fRange = fDamageRadius;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, false, true))
                continue;

            if (!IsNoneOrSameProperty(ut))
                continue;

            float fDist = Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition());
            // Only distance matters here, with no facing check. The unit's radius widens the
            // reach, so a radius of 4 and a unit radius of 1 accept feet 5 apart.
            if (fDist <= fRange + ut.GetRadius())
                return Utility.Math.IsInRandom(0.7f, 1f);
        }
        return false;
    }

    public override void Action()
    {
        base.Action();

        if (bInvincible)
        {
            // Adds the owner to the skill's targets; RemoveAllTargets in SkillEnd takes it off
            // again.
            AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
            Owner.SetInvincible();
            fActionStartTime = Time.time;
        }
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        RemoveAllTargets();
    }

    public override bool IsInvincible(Unit ut)
    {
        // Example: with the switch on, an Action at time 20 keeps this true until time 30. Before
        // any Action the start time is 0, so the window covers only the first 10 seconds of game
        // time.
        if (fActionStartTime + 10f < Time.time)
            return false;

        return bInvincible;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
        
        return true;
    }
    
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage,
                                            ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffectDamage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }

    public override float GetAddResistFreezing_Value(Unit ut)
    {
        // The resistance bonuses follow only the switch, not the 10-second window, so they apply
        // whenever bInvincible is set.
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        if (bInvincible)
            return 2f;
        else
            return 0f;
    }
}
