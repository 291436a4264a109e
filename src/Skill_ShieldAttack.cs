/*
 * Hits in two stages. The first Active call after Action attacks everything within fDamageRadius
 * of the owner's feet, and every later call attacks in front of the owner within fDamageRadius2.
 * iActiveCount links Active to CalcSkillDamage, which picks the matching damage rate, adds
 * knockback only in the second stage and plays the hit effect on each victim. The AI casts only
 * when a targetable unit is already inside the first radius.
 */
using UnityEngine;
using Utility;


public class Skill_ShieldAttack : Skill
{
    private static readonly string name_DamageRate = "Skill_ShieldAttack_Damage";
    private static readonly string name_DamageRate2 = "Skill_ShieldAttack_Damage2";
    private static readonly string name_DamageRadius = "Skill_ShieldAttack_Radius";
    private static readonly string name_DamageRadius2 = "Skill_ShieldAttack_Radius2";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedDamageRate2 = new CryptoFloat(name_DamageRate2, 0);
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    CryptoFloat encryptedDamageRadius2 = new CryptoFloat(name_DamageRadius2, 0);

    float fDamageRate  
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    float fDamageRate2
    {
        get { return encryptedDamageRate2.value; }
        set { encryptedDamageRate2.value = value; }
    }
    float fDamageRadius  
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }
    float fDamageRadius2
    {
        get { return encryptedDamageRadius2.value; }
        set { encryptedDamageRadius2.value = value; }
    }


    /// <summary>
    /// Counts Active calls since the last Action. A value of 1 means the radius stage, and any
    /// higher value means the frontal stage.
    /// </summary>
    int iActiveCount = 0;
    int iEffectDamage = 0;


    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Rates are percentages, so a Param1 of 120 becomes 1.2. The radii are used as evaluated.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDamageRate2 = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fDamageRadius2 = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

        int temp = 0;
        bool check = int.TryParse( Res_Skill.Param5, out temp );
        if( check == true )
        {
            iEffectDamage = temp;
        }

		if (iEffectDamage > 0) {
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
		}
    }
   
    public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
    }
    

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;
        
        float fRadius = fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            
            if (Owner.IsCanTarget(ut, false, true, false, true, false) == false)
            {
                continue;
            }

            // The unit's own radius extends the reach: with fDamageRadius 3, a unit of radius 0.5
            // whose feet are 3.4 away counts as in range.
            if (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()) <= fRadius + ut.GetRadius())
            {
                return true;
            }
        }

        return false;
    }

    public override void Action()
    {
        // Resetting the counter before base.Action makes every cast start again with the radius
        // stage.
        iActiveCount = 0;

        base.Action();
    }
    
    public override void SkillEnd()
    {
        base.SkillEnd();

        // 캐릭터 이펙트 종료
        Owner.acController.StopCharacterEffect();
    }

    public override float GetMomentum( float fVictimWeight )
    {
        // This override returns 0 for any weight, while the frontal stage in CalcSkillDamage calls
        // base.GetMomentum directly to compute its push.
        return 0;
    }

    public override bool Active()
    {
        if (base.Active() == false) return false;

        iActiveCount++;

        if (iActiveCount == 1)
        {
            GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
        }
        else
        {
            GC.AttackFrontDirection(Owner, this, fDamageRadius2);            
        }

        return true;
    }

    override public bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        if (iActiveCount == 1)
        {
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        }
        else
        {
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate2, out iStep);

            float fSkillMomentum = Res_Skill.momentum;
            // Knockback applies only if the skill resource has positive momentum and the base
            // value for the victim's weight is positive. It points along the attacker's forward
            // direction with y set to 0.
            if (fSkillMomentum > 0)
            {
                float fMomentum = base.GetMomentum(Victim.weight);
                if (fMomentum > 0.0f)
                {
                    Vector3 vMomentum = Attacker.transform.forward;
                    vMomentum.y = 0f;
                    vMomentum = vMomentum.normalized * fMomentum;
                    Victim.momentum = vMomentum;
                }
            }
        }

        // The hit effect plays in both stages whenever its index is positive.
        if (iEffectDamage > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
            if (effect != null)
            {
                effect.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }


}
