/*
 * A skill that lunges at the owner's current target and lowers the defense of each unit it hits.
 * Action stores the target and resets the hit count. Active launches a projectile or a direct
 * attack on that target. CalcSkillDamage scales the damage, plays an optional effect, adds the
 * victim as a target and counts the hit. EnterUnit plays a defense-down effect on an accepted
 * target, GetAddDefense_Rating supplies the reduction, and Tick removes targets after fForSeconds.
 */
using UnityEngine;

public class Skill_Triplelunge : Skill
{
    private static readonly string name_DamageRate = "TarBleeding_DamageRate";
    private static readonly string name_Count = "TarBleeding_Count";
    private static readonly string name_DecDefRate = "TarBleeding_DecDefRate";
    private static readonly string name_ForSeconds = "TarBleeding_FS";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);
    CryptoFloat encryptedDecDefRate = new CryptoFloat(name_DecDefRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }

        set
        {
            encryptedDamageRate.value = value;
        }
    }

    /// <summary>
    /// Hit count from which GetMomentum returns base knockback, from Param2 truncated to an
    /// integer.
    /// </summary>
    private int iMaxCount
    {
        get
        {
            return (int)encryptedCount.value;
        }

        set
        {
            encryptedCount.value = value;
        }
    }

    /// <summary>
    /// Defense change returned for targets; SetParameters negates Param4 and divides it by 100, so
    /// 20 becomes -0.2.
    /// </summary>
    private float fDecDefRate
    {
        get
        {
            return encryptedDecDefRate.value;
        }

        set
        {
            encryptedDecDefRate.value = value;
        }
    }

    /// <summary>
    /// Seconds each registered victim keeps the defense change before Tick removes it.
    /// </summary>
    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }

        set
        {
            encryptedForSeconds.value = value;
        }
    }


    Unit TargetEnemy;
    int iEffIndex_Damage;   //공격할 때 추가로 출력할 이펙트 인덱스
    /// <summary>
    /// Hits counted in the current use; reset by Action and raised in CalcSkillDamage.
    /// </summary>
    int iCurCount;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fDecDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        int iTempInt;
        // A Param5 that fails to parse keeps the previous effect index; a positive index is
        // precached with one instance.
        if (int.TryParse(Res_Skill.Param5, out iTempInt))
            iEffIndex_Damage = iTempInt;

        if (iEffIndex_Damage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 1);
    }

    public override void Action()
    {
        if (Owner.unitTarget == null)
            return;

        TargetEnemy = Owner.unitTarget;

        iCurCount = 0;
        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        // A missing target makes Active report failure and skips the attack.
        if (TargetEnemy == null) return false;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile pj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            pj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetBip001Position());
            }
        }

        // The victim is added as a target with no effect of its own passed here.
        AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);

        iCurCount++;

        return true;
    }

    /// <summary>
    /// The defense-down effect is created and played only when the base accepts the unit.
    /// </summary>
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        EPlayEffectPosition ePosition = EPlayEffectPosition.AttachBone;
        Effect ef = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffDef, ut, out ePosition);
        if (ef != null)
        {
            ef.PlayEffect(ut, ePosition);
        }

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }



    /// <summary>
    /// The same value is returned whichever unit is passed in.
    /// </summary>
    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDecDefRate;
    }

    protected override void Tick()
    {
        // The index moves on only when nothing was removed, because a removal shifts the next
        // entry into slot i.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            i++;
        }
    }

    /// <summary>
    /// Example: with iMaxCount 3, knockback stays zero until the third counted hit.
    /// </summary>
    public override float GetMomentum(float fVictimWeight)
    {
        if (iCurCount >= iMaxCount)
            return base.GetMomentum(fVictimWeight);

        return 0;
    }
}
