/*
 * Keeps a damage aura on the units of the current area. On every tick it adds each unit that
 * passes the race filter and Owner.IsCanTarget, called with false where the other auras here pass
 * true, and removes listed units that fail. TakeDamage adds a share of the original damage to the
 * running damage. The skill always reports itself usable and not an attack, and its Action does
 * nothing.
 */
using UnityEngine;
using System;
using Utility;

public class Skill_IncDamAll : Skill
{
    static readonly string name_DamageRate = "IncDamAll";
    float fDamageRate { 
        get { return encryptedDamageRate.value; } 
        set { encryptedDamageRate.value = value; }
    }
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);

    ResCreature.eRace	Race;
    //-------------------------------------------------------------------------------------------------------
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 10 gives 0.1.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // An empty Param2 leaves Race at None. Otherwise Param2 must be an integer, or int.Parse
        // throws.
        if (System.String.IsNullOrEmpty(Res_Skill.Param2))
            Race = ResCreature.eRace.None;
        else
            Race = (ResCreature.eRace)int.Parse( Res_Skill.Param2 );

    }
    //-------------------------------------------------------------------------------------------------------
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.5f;
        TickTime_AutoAI = 0;
    }

    //-------------------------------------------------------------------------------------------------------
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
    public override bool IsSkillAttack()
    {
        return false;
    }
    /// <summary>
    /// The bonus is taken from fOriDamage, not from the running fDamage. With fOriDamage 200,
    /// fDamageRate 0.1 and fDamage already 230, the result is 250. The critical, evasion, piercing
    /// and direct flags are ignored, and the method always returns true.
    /// </summary>
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        fDamage += fOriDamage * fDamageRate;
        return true;
    }

    protected override void Tick()
    {
        if (owner.isDied)
        {
            // A dead owner drops every target, and the area is not scanned.
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, false))
            {
                TargetElement te = FindTarget(ut);
                if (te == null)
                {
                    // A unit is added only once, even though it is checked on every tick.
                    AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                TargetElement te = FindTarget(ut);
                // A failing unit is removed only if it is currently a target.
                if (te != null) RemoveTarget(ut);
            }
        }
    }
}
