/*
 * A skill that makes its owner strike one chosen target several times, with its tuning values read
 * from the skill resource parameters for each level. Action stores the owner's current target,
 * resets the hit counter and hands off to the base skill. Each Active call that has a target
 * counts a hit and launches a projectile or a direct attack. If the target is outside the range
 * checked with 0.6, the owner also dashes in. CalcSkillDamage scales the damage and may register
 * the victim as a bleeding target, which Tick removes once its time runs out.
 */
using UnityEngine;

public class Skill_TripleAttack : Skill
{
    /// <summary>
    /// Names passed to the CryptoFloat fields below; the properties read and write their values
    /// only through those fields.
    /// </summary>
    private static readonly string name_DamageRate = "Skill_TripleAttack_DamageRate";
    private static readonly string name_ForSeconds = "Skill_TripleAttack_Seconds";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    /// <summary>
    /// Per-hit damage multiplier as a fraction: a Param1 result of 150 becomes 1.5 in
    /// SetParameters.
    /// </summary>
    protected float fDamageRate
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
    /// Seconds a victim stays registered as a target before Tick removes it.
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

    /// <summary>
    /// Hit number from which GetMomentum starts passing on base knockback; 2 unless Param2 parses
    /// as an integer.
    /// </summary>
    int MomentumStartCount = 2;
    /// <summary>
    /// Fraction of another hit's original damage that TakeDamage adds; zero or less also stops
    /// CalcSkillDamage from registering blood targets.
    /// </summary>
    float fBleedRate;
    /// <summary>
    /// Effect pool index played at the victim's centre on each hit; zero or less means no extra
    /// effect.
    /// </summary>
    protected int iEffectDamage;

    protected Unit TargetEnemy;
    /// <summary>
    /// Hits counted in the current use; reset by Action and raised by each Active call that has a
    /// target.
    /// </summary>
    protected int iCount;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }

    /// <summary>
    /// Percent values from the evaluator are divided by 100; integer parameters that fail to parse
    /// keep their previous value.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        int iTempInt;
        if (int.TryParse(Res_Skill.Param2, out iTempInt))
            MomentumStartCount = iTempInt;
        if (int.TryParse(Res_Skill.Param3, out iTempInt))
            iEffectDamage = iTempInt;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fBleedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The damage is multiplied rather than replaced, so modifiers already applied to fDamage
        // are kept.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // Victims are added as targets with a blood effect so that Tick can expire them after
        // fForSeconds.
        if (fBleedRate > 0)
        {
            EPlayEffectPosition ePosition = EPlayEffectPosition.AttachBone;
            Effect ef = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Blood, Victim, out ePosition);
            AddTarget(Victim, ef, ePosition, true, false);
        }

        if (iEffectDamage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }

    /// <summary>
    /// Hits from this skill itself pass unchanged; any other hit gets fOriDamage times fBleedRate
    /// added, e.g. 200 original damage at a 0.1 rate adds 20.
    /// </summary>
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        if (sk == this)
            return true;

        fDamage += fOriDamage * fBleedRate;
        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        if (!CheckUsable())
            return false;

        return true;
    }

    protected virtual bool CheckUsable()
    {
        if (Owner.unitTarget == null)
            return false;

        // The reason is set before the range check so that a failure there reports a far target; a
        // missing target returns earlier without setting it.
        Reason_CannotUse = Reason.FarTarget;
        if (!Owner.IsInAttackRange(Owner.unitTarget))
            return false;

        return true;
    }

    /// <summary>
    /// Needs a target whose property is none or the same, then uses the skill on 90% of checks.
    /// </summary>
    protected virtual bool CheckUsableAI()
    {
        if (Owner.unitTarget == null)
            return false;

        if (!IsNoneOrSameProperty(Owner.unitTarget))
            return false;

        return Utility.Math.IsInRandom(0.9f);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;
        return CheckUsableAI();
    }

    /// <summary>
    /// Without a target the base action never starts, so no hits follow.
    /// </summary>
    public override void Action()
    {
        if (!SelectTarget())
            return;

        iCount = 0;
        base.Action();
    }

    public virtual bool SelectTarget()
    {
        if (Owner.unitTarget == null)
            return false;

        TargetEnemy = Owner.unitTarget;

        return true;
    }

    /// <summary>
    /// Runs when the dash finishes and leaves the unit unable to move or search.
    /// </summary>
    void DashEnd_Callback(Unit ut)
    {
        ut.canMove = false;
        ut.canSearch = false;
    }

    /// <summary>
    /// Aims for the point where the two units' radii meet along the line between their feet, then
    /// snaps to the nearest valid position within 5 units if one is found. Example: feet 10 apart
    /// with radii 1 and 1.5 put the point 7.5 along the line.
    /// </summary>
    void DashToTarget()
    {
        Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        float fTerm = vDir.magnitude - (Owner.GetRadius() + TargetEnemy.GetRadius());
        Vector3 vPos = Owner.GetFeetPosition() + vDir.normalized * fTerm;
        Vector3 TempVec = Vector3.zero;
        float fRange = 5.0f;
        if (Owner.GetNearestPositionTarget(vPos, ref TempVec, fRange))
        {
            vPos = TempVec;
        }

        Owner.Dash(vPos, 0.0f, DashController.eCurveType.Basic, 10.0f, new Unit.delegate_Dash(DashEnd_Callback));
    }

    /// <summary>
    /// With the default MomentumStartCount of 2, the first hit has no knockback and every hit from
    /// the second on uses the base momentum.
    /// </summary>
    public override float GetMomentum(float fVictimWeight)
    {
        if (iCount >= MomentumStartCount)
            return base.GetMomentum(fVictimWeight);

        return 0;
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        // A missing target still reports success, so the base skill goes on without an attack.
        if (TargetEnemy == null) return true;

        // Counted before the attack so that GetMomentum sees the current hit number.
        iCount++;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile pj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            pj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }

        // The dash starts after the attack has been launched.
        if (!Owner.IsInAttackRange(TargetEnemy, 0.6f))
        {
            DashToTarget();
        }

        return true;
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
}
