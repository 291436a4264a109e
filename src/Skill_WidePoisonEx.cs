/*
 * Casts an area poison at the owner's current target, with an optional falling effect. When
 * iEffIndex_Fall is positive, Active skips the projectile. It plays that effect at the target's
 * feet, waits half a second, then attacks fAtkRadius around wherever the target stands at that
 * moment. Otherwise a bullet resource sends projectile radius damage, or the attack is made
 * directly around the target's feet. CalcSkillDamage scales the hit and registers each victim.
 * Tick applies max-HP-based damage every fTickSeconds, capped by fMaxDamageVal, and removes dead
 * or expired victims. Action must set TargetEnemy before Active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill_WidePosion 에서 변형...낙하 이펙트 추가.
/// </summary>
public class Skill_WidePoisonEx : Skill
{
    /// <summary>
    /// Written by Action and read by Active, DelayAttack and GetLookatTarget.
    /// </summary>
    protected Unit TargetEnemy;

    private static readonly string name_DamageRate = "WidePoisonEx_DamageRate";
    private static readonly string name_ForSeconds = "WidePoisonEx_FS";
    private static readonly string name_HPRate = "WidePoisonEx_HPRate";
    private static readonly string name_TickSeconds = "WidePoisonEx_TS";
    private static readonly string name_MaxDamageVal = "WidePoisonEx_MaxDamageVal";
    private static readonly string name_AtkRadius = "WidePoisonEx_AtkRadius";
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);
    CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0f);
    CryptoFloat encryptedRadius = new CryptoFloat(name_AtkRadius, 0f);

    /// <summary>
    /// Neither index has a constructor default, so each stays 0 unless Param7 or Param8 parses.
    /// With a poison index of 0, victims are listed with no effect.
    /// </summary>
    private int iEffIndex_Poison;
    private int iEffIndex_Fall;

    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    protected float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }
    protected float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }
    protected float fMaxDamageVal
    {
        get { return encryptedMaxDamageVal.value; }
        set { encryptedMaxDamageVal.value = value; }
    }
    protected float fAtkRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    public Skill_WidePoisonEx()
    {

    }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

        // Percent to multiplier for the initial hit: a Param1 result of 120 gives 1.2.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        fHPRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel);
        fAtkRadius = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel);
        // A flat per-tick cap used in Tick, with no percent scaling.
        fMaxDamageVal = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param6, fSkillLevel);

        int val = 0;
        if (int.TryParse(this.Res_Skill.Param7, out val))
        {
            iEffIndex_Poison = val;
        }

        if (iEffIndex_Poison > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Poison, 3);

        val = 0;
        if (int.TryParse(this.Res_Skill.Param8, out val))
        {
            iEffIndex_Fall = val;
        }

        Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Fall, 1);
    }
    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {
        TargetEnemy = Owner.unitTarget;
        if (TargetEnemy == null)
            return;

        base.Action();
    }

	public override bool Active()
	{
		if (!base.Active()) 
            return false;

        if (TargetEnemy == null) return false;

        // The fall path takes priority over the bullet path; a skill with both set never fires its
        // projectile.
        if (iEffIndex_Fall > 0)
        {
            StartCoroutine(DelayAttack());
        }
        else if (Res_Skill.BulletResID > 0)
        {
            Projectile Projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            Projectile.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.RadiusDamage, fAtkRadius);
        }
        else
        {
            GC.AttackRadius(Owner, this, TargetEnemy.GetFeetPosition(), fAtkRadius);
        }
        return true;
    }

    IEnumerator DelayAttack()
    {
        // The effect is placed where the target stands on the cast frame; the attack point is read
        // again after the wait.
        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Fall, null);
        if (eff != null)
        {
            eff.PlayEffect(TargetEnemy.GetFeetPosition());
        }
        // The 0.5 second delay is fixed here and does not come from the resource.
        yield return new WaitForSeconds(0.5f);
        // TargetEnemy is a field, so if Action runs again during the wait, the attack lands around
        // the new target.
        if (TargetEnemy != null)
        {
            GC.AttackRadius(Owner, this, TargetEnemy.GetFeetPosition(), fAtkRadius);
        }
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        // Requires a current target because Action and Active both depend on Owner.unitTarget.
        if (Owner.unitTarget == null) return false;

        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.7f, 1f);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Scales the initial hit only; the periodic damage in Tick does not use fDamageRate.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        Effect Effect = null;
        EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
        if (iEffIndex_Poison > 0)
        {
            Effect = (Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Poison, Victim, out ePos)) as Effect;
        }
        // The victim is added even when no poison effect exists, so the periodic damage still
        // applies.
        AddTarget(Victim, Effect, ePos, true);
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count;)
        {
            // A dead victim is removed before any tick, and the same index is read again.
            if (Targets[i].Target.isDied)
            {
                RemoveTarget(Targets[i].Target);
                continue;
            }
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                Unit Victim = Targets[i].Target;
                // Worked example: max HP 8000 with fHPRate 0.1 gives 800. If fMaxDamageVal is 500,
                // the tick deals 500.
                float fDamage = (float)Targets[i].Target.GetMaxHP() * fHPRate;
                fDamage = Mathf.Min(fMaxDamageVal, fDamage);
                float fOrigDamage = fDamage;
                bool IsCritical = false;
                bool bEvasion = false;
                bool bBlock = false;
                // TickTime advances by exactly one period rather than jumping to Time.time, so
                // ticks keep a fixed spacing.
                Targets[i].TickTime += fTickSeconds;
                Targets[i].Target.TakeDamage(Owner, ref fDamage, ref IsCritical, ref bEvasion, ref bBlock, this, ref fOrigDamage, 0, true);
                // A zero result keeps i unchanged, so the same index is examined again; any other
                // result moves on.
                if (SmartIterator(Victim) == 0) continue;
            }
            ++i;
        }

        // Expiry runs after the damage pass. With fForSeconds 6, an entry started at 30 s is
        // removed on the first Tick after 36 s.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
