/*
 * Casts an area poison at the owner's current target. Action captures that target, and Active
 * either fires a projectile carrying radius damage of fAtkRadius or attacks that radius around the
 * target's feet directly. CalcSkillDamage scales the hit by fDamageRate and registers the victim
 * with a poison effect. Tick then deals damage every fTickSeconds as a share of the victim's max
 * HP, capped at fMaxDamageVal, and drops victims that died or whose fForSeconds window has passed.
 * TargetEnemy is shared by Action, Active and GetLookatTarget, so Action must run before Active.
 */
using System;
using UnityEngine;

/// <summary>
/// 범위내의 적에게 주기적으로 독데미지를 준다.
/// </summary>
public class Skill_WidePoison : Skill
{
    /// <summary>
    /// Set in Action from Owner.unitTarget and read by Active and GetLookatTarget. Nothing here
    /// clears it after the cast.
    /// </summary>
    protected Unit TargetEnemy;

    private static readonly string name_DamageRate = "Skill_WidePoison_DamageRate";
    private static readonly string name_ForSeconds = "Skill_WidePoison_FS";
    private static readonly string name_HPRate = "Skill_WidePoison_HPRate";
    private static readonly string name_TickSeconds = "Skill_WidePoison_TS";
    private static readonly string name_MaxDamageVal = "Skill_WidePoison_MaxDamageVal";
    private static readonly string name_AtkRadius = "Skill_WidePoison_AtkRadius";
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);
    CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0f);
    CryptoFloat encryptedRadius = new CryptoFloat(name_AtkRadius, 0f);

    private int iEffIndex_Poison;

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

    public Skill_WidePoison()
    {
        iEffIndex_Poison = 1017;
    }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        // Max HP share per tick: a Param3 result of 5 gives 0.05.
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
    }
    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {
        TargetEnemy = Owner.unitTarget;
        // Without a target, base.Action is skipped entirely.
        if (TargetEnemy == null)
            return;

        base.Action();
    }

	public override bool Active()
	{
		if (!base.Active()) 
            return false;

        // Stops Active when Action found no target.
        if (TargetEnemy == null) return false;

        // With a bullet resource, the radius damage travels by projectile from skill event bone 0.
        // Without one, the attack is centred on the target's feet right away.
        if (Res_Skill.BulletResID > 0)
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

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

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
        // Scales the initial hit only. The periodic damage in Tick is computed from max HP and
        // ignores fDamageRate.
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
                // Worked example: max HP 10000 with fHPRate 0.05 gives 500. If fMaxDamageVal is
                // 300, the tick deals 300.
                float fDamage = (float)Targets[i].Target.GetMaxHP() * fHPRate;
                fDamage = Mathf.Min(fMaxDamageVal, fDamage);
                float fOrigDamage = fDamage;
                bool IsCritical = false;
                bool bEvasion = false;
                bool bBlock = false;
                // TickTime moves forward by one period rather than jumping to Time.time, which
                // keeps ticks on a fixed schedule.
                Targets[i].TickTime += fTickSeconds;
                Targets[i].Target.TakeDamage(Owner, ref fDamage, ref IsCritical, ref bEvasion, ref bBlock, this, ref fOrigDamage, 0, true);
                // A zero result keeps i unchanged, so the same index is examined again; any other
                // result moves on.
                if (SmartIterator(Victim) == 0) continue;
            }
            ++i;
        }

        // Expiry runs after the damage pass, so an entry that is due a tick and expiry in the same
        // frame takes its tick first.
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
