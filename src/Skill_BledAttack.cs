/*
 * Applies a bleeding strike. Action stores the owner's target. Active then either fires the
 * resource's projectile at it or attacks it directly. CalcSkillDamage scales the hit by
 * fDamageRate, registers the victim with a blood effect and plays the hit effect. The TakeDamage
 * override adds fTickDamageRate of the original damage onto the damage passed to it, and Tick
 * drops each victim once fForSeconds have passed since it was added.
 */
using UnityEngine;

public class Skill_BledAttack : Skill
{
    private static readonly string name_DamageRate      = "Skill_BledAttack_DamageRate";
    private static readonly string name_TickSeconds     = "Skill_BledAttack_TickSeconds";
    private static readonly string name_ForSeconds      = "Skill_BledAttack_Seconds";
    private static readonly string name_TickDamageRate  = "Skill_BledAttack_TickDamageRate";

    private CryptoFloat     encryptedDamageRate     = new CryptoFloat(name_DamageRate,  0);

    private CryptoFloat     encryptedForSeconds     = new CryptoFloat(name_ForSeconds, 0);
    private CryptoFloat     encryptedTickSeconds    = new CryptoFloat(name_TickSeconds, 0);
    private CryptoFloat     encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0);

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

    private float fTickSeconds
    {
        get
        {
            return encryptedTickSeconds.value;
        }

        set
        {
            encryptedTickSeconds.value = value;
        }
    }

    private float fTickDamageRate
    {
        get
        {
            return encryptedTickDamageRate.value;
        }

        set
        {
            encryptedTickDamageRate.value = value;
        }
    }

    int         iEffectDamage   = 0;

    Unit    TargetEnemy = null;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 and Param3 are percents turned into rates; Param3 is truncated first, so 25.9
        // becomes 0.25. Param2 is the bleed duration in seconds.
        fDamageRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fForSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)); //지속시간
        fTickDamageRate = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;

        int iEffIndex = 0;
        // Param4 replaces the hit effect index only when it parses as an integer; otherwise it
        // stays 0. That index is precached once, along with the fixed pool entry 1016.
        if (int.TryParse(Res_Skill.Param4, out iEffIndex))
        {
            iEffectDamage = iEffIndex;
        }


        PrecacheEffect(iEffectDamage, 1);

        Singleton<EffectPool>.instance.ForcePrecache(1016, 1);
    }

    /// <summary>
    /// Captures the target at cast time, because Active reads TargetEnemy rather than the owner's
    /// current target.
    /// </summary>
    public override void Action()
    {
        if (Owner.unitTarget == null) return;
        
        TargetEnemy = Owner.unitTarget;
        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetEnemy == null)
            return false;

        // 발사체
        if (Res_Skill.BulletResID > 0)
        {
            // With a positive BulletResID, a projectile carries the hit from the skill event bone
            // to the stored target; otherwise GC.Attack resolves it at once.
            Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

            proj.Play(Owner, TargetEnemy,
                Owner.GetSkillEventBoneLocation(),
                this,
                Projectile.EDamageType.NormalDamage,
                0f, 0.0f);
        }
        else
        {
            // 즉시 타격 이펙트
            GC.Attack(Owner, TargetEnemy, this);
        }

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // E.g. a base hit of 200 with fDamageRate 1.5 becomes 300 when the property helper leaves
        // the rate unchanged.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);           // attack damage 퍼센트 만큼이 스킬 데미지. 

        Skill.EPlayEffectPosition mePos = Skill.EPlayEffectPosition.AttachBone;
        Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Blood, Victim, out mePos);
        // The victim is registered with its blood effect; Tick later compares the entry's
        // StartTime against fForSeconds.
        AddTarget(Victim, eff, mePos, true);

        // 효과
        Effect eff2 = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, true, 0f, 0f);
        if (eff2 != null)
            eff2.PlayEffect(Victim.GetCenterPosition());

        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // E.g. fOriDamage 100 with fTickDamageRate 0.25 adds 25 to fDamage.
        fDamage = fDamage + (fOriDamage * fTickDamageRate );

        return true;
    }

    protected override void Tick()
    {
        // When RemoveTarget reports success, i is not advanced, so the entry now in slot i is
        // checked next.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target)) continue;
            }

            i++;
        }
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        if (Owner.unitTarget == null)
            return false;

        // Beyond having a target, the owner must have it in attack range and within its sight
        // angle; then a 0.9 roll decides.
        if (Owner.unitTarget != null && Owner.IsInAttackRange(Owner.unitTarget) && Owner.IsInSightAngle(Owner.unitTarget))
        {
            float fProb = 0.9f;
            return Utility.Math.IsInRandom(fProb, 1f);
        }

        return false;
    }
}
