/*
 * Deals a frontal cone strike. SetParameters turns the skill table's Param1 to Param4 into a
 * damage multiplier, a reach, a half-angle and an effect id for the current level. Active runs
 * AttackRadius, which sends every unit of another team inside the cone through GC.Attack.
 * CalcSkillDamage then scales that damage and plays the hit effect. IsUsableAI checks against the
 * same cone and reach before the AI casts it.
 */
using UnityEngine;

public class Skill_LanceBlow : Skill
{
    private static readonly string name_DamageRate = "Skill_LanceBlow_Damage";
    private static readonly string name_DamageRadius = "Skill_LanceBlow_Radius";
    private static readonly string name_DamageAngle = "Skill_LanceBlow_Angle";

    private Unit TargetEnemy;

    /// <summary>
    /// The three tuning values are held in CryptoFloat fields and are read and written only through
    /// the properties that wrap them.
    /// </summary>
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
    
    CryptoFloat encryptedDamageAngle = new CryptoFloat(name_DamageAngle, 0f);
    float fDamageAngle
    {
        get { return encryptedDamageAngle.value; }
        set { encryptedDamageAngle.value = value; }
    }

    int iEffectDamage = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage formula evaluated at the skill level, so 150 becomes a multiplier
        // of 1.5. Param2 is a distance in world units, and Param3 is an angle in degrees compared
        // against Vector3.Angle.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDamageAngle = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        int iTemp = 0;
        // Param4 replaces the effect id only if it parses as an integer. Otherwise the id stays 0,
        // and no hit effect is precached or played.
        if (int.TryParse(Res_Skill.Param4, out iTemp))
            iEffectDamage = iTemp;

        if (iEffectDamage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
    }


    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        return true;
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

            Vector3 vDist = ut.GetFeetPosition() - Owner.GetFeetPosition();

            // Vector3.Angle returns 0 to 180 degrees from facing, so fDamageAngle is a half-angle:
            // 60 means a 120-degree cone. Reach adds the unit's radius, so a radius of 3 and a
            // unit radius of 0.5 accept feet 3.5 apart. The first unit that qualifies decides the
            // result.
            float fAngle = Vector3.Angle(Owner.tr.forward, vDist.normalized);
            if (fAngle < fDamageAngle && vDist.magnitude <= fRange + ut.GetRadius())
                return Utility.Math.IsInRandom(0.7f, 1f);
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
        Vector3 vPos = Owner.GetFeetPosition();
        Vector3 vLook = Owner.tr.forward;
        float fRadius = fDamageRadius;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit enemy = GC.GetCurrentAreaUnit(i);

            // Only the team index filters here; IsCanTarget and the property are not checked. An
            // angle exactly equal to fDamageAngle still hits, while IsUsableAI needs the angle to
            // be strictly smaller.
            if (Owner.GetTeamIndex() == enemy.GetTeamIndex())
                continue;

            Vector3 vDist = enemy.GetFeetPosition() - vPos;
            float fAngle = Vector3.Angle(vLook, vDist.normalized);
            if (fAngle > fDamageAngle)
                continue;

            if(vDist.magnitude <= fRadius + enemy.GetRadius())
            {
                GC.Attack(Owner, enemy, this);
            }
        }
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage,
                                            ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The level multiplier is adjusted for the victim by GetSkillDamageRate_AddedProperty, and
        // the result scales the incoming damage in place.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if(iEffectDamage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }
}
