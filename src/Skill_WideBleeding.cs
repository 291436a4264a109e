/*
 * A bleeding burst: Active damages every unit within fDamageRadius of the owner's feet.
 * CalcSkillDamage scales each hit by fDamageRate, plays a hit effect, and when fForSeconds is
 * positive it adds the victim as a target with a debuff effect. While a victim is listed,
 * TakeDamage adds fBleedRate of the original damage to the damage passed in. Tick removes victims
 * after fForSeconds, and IsUsable sets Reason_CannotUse to report why the skill cannot fire.
 */
using System;
using UnityEngine;

public class Skill_WideBleeding : Skill {

    static readonly string name_DamageRate      = "WideBleeding_DamageRate";
    static readonly string name_DamageRadius    = "WideBleeding_DamageRadius";
    static readonly string name_ForSeconds      = "WideBleeding_Seconds";
    static readonly string name_BleedRate       = "WideBleeding_BleedRate";

    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0.0f);
    float fDamageRadius {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    float fDamageRate {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
    float fForSeconds {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedBleedRate = new CryptoFloat(name_BleedRate, 0.0f);
    float fBleedRate {
        get { return encryptedBleedRate.value;  }
        set { encryptedBleedRate.value = value; }
    }

    /// <summary>
    /// Effect indices read from Param5 and Param6; each stays 0 when its parameter does not parse
    /// as an integer.
    /// </summary>
    int iEffectDebuff;
    int iEffectDamage;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRadius = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f));
        // Param2 and Param4 are percentages: 150 becomes 1.5 and 20 becomes 0.2.
        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel*1.0f))*0.01f;
        fForSeconds = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel*1.0f));
        fBleedRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel*1.0f))*0.01f;

        int iParam;

        if( int.TryParse(Res_Skill.Param5, out iParam) ) {
            iEffectDebuff = iParam;
        }

        if( int.TryParse(Res_Skill.Param6, out iParam) ) {
            iEffectDamage = iParam;
        }

        PrecacheEffect(iEffectDebuff, 1);
        PrecacheEffect(iEffectDamage, 1);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // The burst centres on the owner's feet, the same point IsUsable measures from.
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Adds a share of the original damage: with fBleedRate 0.2 and an original 500, 100 is
        // added on top of fDamage.
        fDamage += fOriDamage * fBleedRate;
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect fx = EffectPool.instance.GetEffect(iEffectDamage, null, false, false, true, 0.0f, 0.0f);
        if (fx != null)
        {
            fx.PlayEffect(Victim.GetCenterPosition());
        }

        // With a duration of zero or below no victim is added, so the bleeding bonus never
        // applies.
        if (fForSeconds > 0.0f)
        {
            Skill.EPlayEffectPosition pos = Skill.EPlayEffectPosition.AttachBone;
            fx = null;
            if (iEffectDebuff > 0)
            {
                // CreateEffect sets pos; if no debuff effect is configured, the AttachBone default
                // is used with a null effect.
                fx = EffectPool.instance.CreateEffect((EffectNumber.eFX)iEffectDebuff, Victim, out pos);
            }

            AddTarget(Victim, fx, pos);
        }

        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        float fDist = fDamageRadius;

        // The reason starts as NoTarget and turns to FarTarget once any targetable unit is seen,
        // so a false result tells the two cases apart.
        Reason_CannotUse = Skill.Reason.NoTarget;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if( Owner.IsCanTarget(ut) == false ) 
                continue;

            Reason_CannotUse = Skill.Reason.FarTarget;
            if (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()) <= fDist + ut.GetRadius())
            {
                return true;
            }
        }
        return false;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // RemoveTarget changes the list, so on success the index stays put and the entry that
            // moved into slot i is checked next.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue ;
            }

            ++i;
        }
    }
}
