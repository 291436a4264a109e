/*
 * Deals a one-off area attack centered on the owner's feet. Action shows a range effect scaled to
 * fDamageRadius, replacing any earlier one, and then calls base.Action. Active calls AttackRadius,
 * which either passes the area to GC.AttackRadius or, when iActiveCount is not zero, collects
 * every unit of another team in range and attacks each. CalcSkillDamage scales damage by
 * fDamageRate and plays a hit effect, and SkillEnd removes the range effect. IsUsableAI approves
 * with 90% odds when a targetable unit of matching property is in range.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using eFX = EffectNumber.eFX;

public class Skill_RadiusAttack : Skill
{
    static readonly string name_DamageRate = "Skill_RadiusAttack_DamageRate";
    static readonly string name_DamageRadius = "Skill_RadiusAttack_DamageRadius";

    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    float fDamageRadius
    {
        get { return (float)encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return (float)encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        // Param3 selects the path in AttackRadius: 0 uses GC.AttackRadius, and any other value
        // uses the team-based loop.
        iActiveCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        int iTemp;
        if (int.TryParse(Res_Skill.Param4, out iTemp))
            iEffectDamage = iTemp;
        if (int.TryParse(Res_Skill.Param5, out iTemp))
            iEffectSkillRange = iTemp;

        Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
        Singleton<EffectPool>.instance.ForcePrecache(iEffectSkillRange, 1);
    }

    Effect effSkillRange;
    /// <summary>
    /// Defaults to 1, the team-based loop, until SetParameters sets it.
    /// </summary>
    int iActiveCount = 1;
    int iEffectDamage;
    int iEffectSkillRange;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
    }

    /// <summary>
    /// Reused between activations and cleared at the start of each pass in the team-based loop.
    /// </summary>
    List<Unit> units = new List<Unit>();

    void AttackRadius()
    {
        if (iActiveCount == 0)
        {
            GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), this.fDamageRadius);
            return;
        }

        units.Clear();

        Vector3 feetPos = Owner.GetFeetPosition();
        float fDamageRadius = this.fDamageRadius;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // Filtering is by team only, so every unit on another team within range is collected.
            if (Owner.GetTeamIndex() == ut.GetTeamIndex())
                continue;

            // The reach includes the unit's radius. With radius 3 and a unit radius of 0.5, feet
            // up to 3.5 away are hit.
            if (Vector3.Distance(feetPos, ut.GetFeetPosition()) <= fDamageRadius + ut.GetRadius())
                units.Add(ut);
        }   
        
        // Units are collected first and attacked afterwards, so the area list is not being walked
        // while the attacks run.
        for(int i=0; i<units.Count; ++i)
        {
            GC.Attack(Owner, units[i], this);
        }
    }

    public override void Action()
    {
        if (iEffectSkillRange > 0)
        {
            // A range effect left from an earlier Action is turned off first, so only one shows.
            if (effSkillRange != null)
            {
                effSkillRange.TurnOffEffect();
                effSkillRange = null;
            }

            EPlayEffectPosition pos;
            effSkillRange = Singleton<EffectPool>.instance.CreateEffect((eFX)iEffectSkillRange, Owner, out pos);
            if (effSkillRange != null)
            {
                // Scaled on X and Z only, a flat circle matching the damage radius.
                effSkillRange.PlayEffect(Owner, pos, new Vector3(fDamageRadius, 1f, fDamageRadius));
            }
        }

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        AttackRadius();

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        if (effSkillRange != null)
        {
            effSkillRange.TurnOffEffect();
            effSkillRange = null;
        }
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // Plays once per victim hit, at the victim's center.
        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, false);
        if (eff != null)
        {
            eff.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        float fDamageRadius = this.fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit Victim = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(Victim, false, true, false, true))
                continue;

            // Units that fail IsNoneOrSameProperty are ignored for this decision.
            if (!IsNoneOrSameProperty(Victim))
                continue;

            // The first unit in range decides the result: true with 90% probability, otherwise
            // false, and no further units are checked.
            if (Vector3.Distance(Owner.GetFeetPosition(), Victim.GetFeetPosition()) <= fDamageRadius + Victim.GetRadius())
                return Utility.Math.IsInRandom(0.9f);
        }

        return false;
    }
}
