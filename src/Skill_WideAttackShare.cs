/*
 * A shared-damage burst: Active collects every enemy within fDamageRadius plus that unit's radius
 * around the owner's feet, and divides the skill's damage rate evenly among them. Each one is then
 * attacked through GC.Attack, and CalcSkillDamage applies the shared rate and plays a hit effect
 * on the victim. IsUsableAI lets the AI use the skill only when at least one targetable unit is in
 * that range.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_WideAttackShare : Skill
{
    static readonly string name_DamageRate = "WideAttackShare_Damage";
    static readonly string name_DamageRadius = "WideAttackShare_Radius";
    
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0.0f);
    float fDamageRadius {
        get { return encryptedDamageRadius.value;   }
        set { encryptedDamageRadius.value = value;  }
    }

    int iEffectDamage;

    /// <summary>
    /// The damage rate for one victim, rewritten before each burst; CalcSkillDamage reads it.
    /// </summary>
    float fRealDamageRate = 1.0f;

    /// <summary>
    /// Reused between bursts and cleared at the start of AttackRadius.
    /// </summary>
    List<Unit> units = new List<Unit>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f))*0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel*1.0f);
        int iParam;
        if( int.TryParse(Res_Skill.Param3, out iParam )) {
            iEffectDamage = iParam;
        }
        // If Param3 does not parse, iEffectDamage stays 0, and CalcSkillDamage then plays no hit
        // effect.
        PrecacheEffect(iEffectDamage, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.0f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        float fDist = fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if( Owner.IsCanTarget(ut) == false ) 
                continue;

            // The victim's own radius is added, so a large unit counts as in range once its edge
            // is within fDamageRadius.
            if (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()) <= fDist + ut.GetRadius())
            {
                return true;
            }
        }
        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        AttackRadius();
        return true;
    }

    void AttackRadius()
    {
        units.Clear();

        Vector3 feet = Owner.GetFeetPosition();
        float fDist = fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // Team index and IsCanTarget are both checked, matching the units the AI check counts.
            if (Owner.GetTeamIndex() == ut.GetTeamIndex() || Owner.IsCanTarget(ut) == false) 
                continue;
            
            if(Mathf.Abs(Vector3.Distance(feet, ut.GetFeetPosition())) > fDist + ut.GetRadius())
                continue;
            
            units.Add(ut);
        }

        // The rate is set before the attack loop because each GC.Attack call reaches
        // CalcSkillDamage, which reads it.
        fRealDamageRate = fDamageRate;           
        // Splits the rate evenly: an evaluated 300 gives 3.0, and three victims get 1.0 each. Max
        // with 1 keeps an empty list from dividing by zero.
        fRealDamageRate /= Mathf.Max(1.0f, (float)units.Count);
        for( int i=0; i< units.Count; ++i ) 
        {
            GC.Attack(Owner, units[i], this);
        }
    }


    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fRealDamageRate, out iStep);
        // Only a positive effect index plays a hit effect, at the victim's centre.
        if( iEffectDamage > 0 )
        {
            Effect fx = EffectPool.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);

            if (fx != null)
            {
                fx.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }
}
