/*
 * Implements an area skill centred on the owner's feet. SetParameters turns the skill level into a
 * radius, a damage multiplier, a linger time and a defense modifier, and it precaches up to three
 * configured effects. Active hits every unit inside the radius through GC.AttackRadius, and
 * CalcSkillDamage scales each hit and plays the hit and floor effects. When the linger time is
 * positive, CalcSkillDamage also registers the victim as a target; EnterUnit then attaches the
 * debuff effect and Tick drops the victim once its time runs out. GetAddDefense_Rating returns
 * fDefRate unconditionally.
 */
using UnityEngine;

public class Skill_Shockwave : Skill
{
    private static readonly string name_DamageRate = "Skill_Shockwave_DamageRate";
    private static readonly string name_DamageRadius = "Skill_Shockwave_DamageRadius";
    private static readonly string name_ForSeconds = "Skill_Shockwave_Seconds";
    private static readonly string name_DefRate = "Skill_Shockwave_DefRate";

    /// <summary>
    /// Every skill value is read and written through a CryptoFloat property wrapper, keyed by the
    /// matching name string, rather than through a plain float.
    /// </summary>
    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    private float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private CryptoFloat encryptedDefRate = new CryptoFloat(name_DefRate, 0);
    private float fDefRate
    {
        get { return encryptedDefRate.value; }
        set { encryptedDefRate.value = value; }
    }

    /// <summary>
    /// Effect ids taken from Param5–Param7; a value of 0 or less turns that effect off.
    /// </summary>
    private int iEffectDebuff = 0;
    private int iEffectDamage = 0;
    private int iEffectFloor = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is the raw radius in world units, and it is also the range that IsUsable and
        // IsUsableAI check.
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // The table stores percentages, so an expression that evaluates to 150 gives a multiplier
        // of 1.5.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // The sign is flipped here, so a table value of 20 becomes a defense rating of -0.2, a
        // reduction.
        fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        int iEffect = 0;
        // A parameter that does not parse leaves the field at its earlier value, which is 0 on
        // first use.
        if (int.TryParse(Res_Skill.Param5, out iEffect))
            iEffectDebuff = iEffect;
        if (int.TryParse(Res_Skill.Param6, out iEffect))
            iEffectDamage = iEffect;
        if (int.TryParse(Res_Skill.Param7, out iEffect))
            iEffectFloor = iEffect;

        // Three instances of each effect are warmed up, because a single cast can hit several
        // victims at once.
        if (iEffectDebuff > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDebuff, 3);
        if (iEffectDamage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
        if (iEffectFloor > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectFloor, 3);
    }
    
    public override float GetAddDefense_Rating(Unit ut)
    {        
        return fDefRate;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // Damage is dealt through GC.AttackRadius, which can call back into CalcSkillDamage for
        // units in the radius.
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);

        return true;
    }
    
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // GetSkillDamageRate_AddedProperty combines the rate with the victim's property and
        // reports the step through iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffectDamage > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (effect != null)
                effect.PlayEffect(Victim.GetCenterPosition());
        }
        if (iEffectFloor > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectFloor, Victim.thisGameObject, false, false, true, 0f, 0f);
            if (effect != null)
                effect.PlayEffect(Victim.GetFeetPosition());
        }

        // With a zero or negative duration no victim is registered, so no debuff effect plays and
        // Tick has nothing to expire.
        if (fForSeconds > 0f)
            AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        if (iEffectDebuff > 0)
        {
            EPlayEffectPosition epos = EPlayEffectPosition.AttachBone;
            Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectDebuff, ut, out epos);
            if (effect != null)
                effect.PlayEffect(ut, epos);
        }

        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        float fRange = fDamageRadius;

        // The reason starts as NoTarget and becomes FarTarget as soon as a targetable unit is
        // seen. A false result therefore tells whether nothing was targetable or everything
        // targetable was out of reach.
        Reason_CannotUse = Reason.NoTarget;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(ut, false, true, false, true))
                continue;

            Reason_CannotUse = Reason.FarTarget;
            // The target's own radius extends the reach: with a radius of 4 and a unit radius of
            // 0.5, a unit whose feet are up to 4.5 away qualifies.
            if (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()) <= fRange + ut.GetRadius())
                return true;
        }
        return false;
    }
    
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        float fRange = fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(ut, false, true, false, true))
                continue;

            // Unlike IsUsable, the AI version also skips units that fail IsNoneOrSameProperty.
            if (!IsNoneOrSameProperty(ut))
                continue;

            if (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()) <= fRange + ut.GetRadius())
                return Utility.Math.IsInRandom(0.7f, 1.0f);
        }
        return false;
    }

    protected override void Tick()
    {
        int i = 0;
        // After a successful RemoveTarget, i is not advanced, so the same slot is checked again. A
        // failed removal advances i, which keeps the loop from repeating one entry forever.
        while (i < Targets.Count)
        {
            // Example: with StartTime 10 and a duration of 3, the entry is dropped on the first
            // tick after time 13.
            if(Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }
    }
}
