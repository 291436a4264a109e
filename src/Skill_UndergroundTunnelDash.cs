/*
 * A skill that dashes its owner toward the farthest targetable enemy in the current area and hits
 * enemies along the way. Action picks that enemy and makes it the owner's target. The first Active
 * call works out a stop point short of the enemy, starts the dash with update and end callbacks,
 * and plays a dash effect; later calls attack the enemy directly. During the dash,
 * DashUpdate_Callback runs AttackRadius on each area unit not yet damaged, and DashEnd_Callback
 * turns off the effect and either plays an end animation or ends the skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_UndergroundTunnelDash : Skill
{
    // 대상 데미지 percent
    private float fTargetDamageRate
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

    // 돌진 속도
    private float fSpeed
    {
        get
        {
            return encryptedSpeed.value;
        }

        set
        {
            encryptedSpeed.value = value;
        }
    }

    // 돌진 중 데미지 percent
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

    // 돌진 중 폭발 데미지 반경
    private float fRadius
    {
        get
        {
            return encryptedRadius.value;
        }

        set
        {
            encryptedRadius.value = value;
        }
    }

    private static readonly string name_ForSeconds = "UndergroundTunnelDash_ForSeconds";
    private static readonly string name_Speed = "UndergroundTunnelDash_Speed";
    private static readonly string name_DamageRate = "UndergroundTunnelDash_Damage";
    private static readonly string name_Radius = "UndergroundTunnelDash_Radius";

    string strCastingAnimName;  // 돌진 전 시전 모션
    string strEndAnimName;      // 돌진 후 종료 모션
    /// <summary>
    /// Normalized direction from the owner to the target, fixed when the dash starts and used by
    /// AttackRadius and the fallback dash point.
    /// </summary>
    Vector3 vDirection;
    Effect SprintEffect;        // 돌진 중 이펙트
    string DashSound;           // 돌진 중 사운드
    Unit TargetEnemy;

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedSpeed = new CryptoFloat(name_Speed, 0);        // 돌진 스피드
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);  // 돌진 중 몬스터 본체가 아닌 일반 유닛 데미지 percent
    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0);            // 돌진 중 폭발되는 반경

    int EffectDamage;                                   // 데미지 당했을 시 피격 이펙트
    /// <summary>
    /// Duration passed to the owner's skill action in SkillAction.
    /// </summary>
    float fSkillDuration = 10.0f;

    /// <summary>
    /// SetParameters divides Param8 by 100, and each resist override below returns this value.
    /// </summary>
    float fResistCCWhenDash;    // 돌진 중 CC면역 수치
    /// <summary>
    /// 0 before the dash starts and 1 after it, so later Active calls attack instead of dashing
    /// again.
    /// </summary>
    int ActiveCount = 0;

    int EffectIndex1 = 3037;
    int EffectDash = 4135;  // 돌진 이펙트
    int EffectRise = 4136;  // 돌진 종료 후 지상으로 올라오는 이펙트

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fTargetDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        fSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        strCastingAnimName = Res_Skill.Param5;
        strEndAnimName = Res_Skill.Param6;

        int iTempInt;
        if (int.TryParse(Res_Skill.Param7, out iTempInt))
            EffectDamage = iTempInt;

        fResistCCWhenDash = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param8, fSkillLevel) * 0.01f;

        PrecacheEffect(EffectDash, 1);
        PrecacheEffect(EffectRise, 1);
    }

    /// <summary>
    /// Clears targets, stops the dash and turns off a running dash effect, so ending early leaves
    /// no dash effect behind.
    /// </summary>
    public override void SkillEnd()
    {
        base.SkillEnd();
        RemoveAllTargets();
        Owner.DashEnd();
        if (SprintEffect != null)
        {
            SprintEffect.TurnOffEffect();
            SprintEffect = null;
        }
    }

    /// <summary>
    /// Keeps the targetable unit with the greatest distance between feet and returns null when none
    /// qualifies. On a tie the earlier unit is kept because the comparison is strict. The local
    /// TargetEnemy shadows the field, which Action then sets from the return value.
    /// </summary>
    Unit GetFarthestEnemy()
    {
        float MaxDist = float.MinValue;
        Unit TargetEnemy = null;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!owner.IsCanTarget(ut, false, true, true, true, false))
                continue;

            float fDist = Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition());
            if (fDist > MaxDist)
            {
                TargetEnemy = ut;
                MaxDist = fDist;
            }
        }

        return TargetEnemy;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {
        ActiveCount = 0;
        TargetEnemy = GetFarthestEnemy();

        if (TargetEnemy == null)
            return;

        Owner.unitTarget = null;

        Owner.unitTarget = TargetEnemy;

        base.Action();
    }

    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCCWhenDash;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;
        if (TargetEnemy == null)
            return false;

        // Once the dash has started, each further call only attacks the target.
        if (ActiveCount == 1)
        {
            GC.Attack(Owner, TargetEnemy, this);
            return true;
        }

        ActiveCount++;

        Owner.SetLookat(TargetEnemy.GetFeetPosition());

        Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        vDirection = vDir.normalized;

        // 적 타겟과 나의 거리
        float fTerm = vDir.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());

        // The dash stops short by half the attack range plus both radii. Example: 12 apart, attack
        // range 4 and radii 1 and 1 leave 8, so the point is 8 along the line.
        Vector3 vPos = Owner.GetFeetPosition() + vDir.normalized * fTerm;
        Vector3 TempVec = Vector3.zero;
        float fRange = 10.0f;
        // The point snaps to the nearest valid position within 10 units. If that is the owner's
        // own spot, the point moves to one unit past the target's feet along the dash direction.
        if (Owner.GetNearestPositionTarget(vPos, ref TempVec, fRange))
        {
            vPos = TempVec;
            if (Vector3.Distance(TempVec, Owner.GetFeetPosition()) <= Mathf.Epsilon)
            {
                vPos = vDirection + TargetEnemy.GetFeetPosition();
            }

        }

        // Cleared before each dash so that the area check can hit each unit again in the new dash.
        damageUnits.Clear();
        if (!string.IsNullOrEmpty(DashSound))
            Singleton<SoundManager>.instance.Active(Owner.thisGameObject, DashSound, eSoundType.Sounds);

        // 돌진
        Owner.Dash(vPos, 0.0f, DashController.eCurveType.Basic, fSpeed, new Unit.delegate_Dash(DashEnd_Callback)
            , new Unit.delegate_UpdateDash(DashUpdate_Callback), strCastingAnimName);
        // The owner is registered as a target, and SkillEnd and DashEnd_Callback remove it again.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);

        // 돌진 이펙트
        SprintEffect = Singleton<EffectPool>.instance.GetEffect(EffectDash, Owner.thisGameObject, true);
        if (SprintEffect != null)
            SprintEffect.PlayEffect(Owner.GetFeetPosition());

        return true;
    }

    /// <summary>
    /// Skips allies and the main target. A unit touching the owner's body is always attacked.
    /// Otherwise a unit lying within 60 degrees ahead (dot product at least 0.5) is skipped, and
    /// the rest are attacked if they are within fRadius plus their own radius.
    /// </summary>
    void AttackRadius(Unit ut)
    {
        if (Owner.GetTeamIndex() == ut.GetTeamIndex())
            return;

        if (ut == TargetEnemy)
            return;

        Vector3 vDir = ut.GetFeetPosition() - Owner.GetFeetPosition();
        float fDist = vDir.magnitude;

        // 유닛 몸에 닿았을 때
        if (fDist <= ut.GetRadius() + Owner.GetRadius())
        {
            GC.Attack(Owner, ut, this);
            return;
        }

        if (Vector3.Dot(vDirection, vDir.normalized) >= 0.5)
            return;

        if (fDist <= fRadius + ut.GetRadius())
        {
            GC.Attack(Owner, ut, this);
        }
    }

    /// <summary>
    /// Runs the owner's skill action with fSkillDuration as its duration.
    /// </summary>
    protected override void SkillAction(string AniName)
    {
        Owner.SkillAction(AniName, this, fSkillDuration);
    }

    /// <summary>
    /// Units already damaged in the current dash; only the keys are used for lookups.
    /// </summary>
    Dictionary<Unit, Unit> damageUnits = new Dictionary<Unit, Unit>();

    /// <summary>
    /// Runs for the owner's dash only and tests each area unit not yet in damageUnits; that set is
    /// filled in CalcSkillDamage.
    /// </summary>
    void DashUpdate_Callback(Unit ut, float fDeltaTime)
    {
        if (ut != Owner)
            return;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit unit = GC.GetCurrentAreaUnit(i);
            if (unit == Owner || damageUnits.ContainsKey(unit))
                continue;
            AttackRadius(unit);
        }
    }

    void DashEnd_Callback(Unit ut)
    {
        if (ut != Owner)
            return;

        // The owner's default dash end handling runs before this skill's own cleanup.
        Owner.DefaultDash_Callback(Owner);

        RemoveAllTargets();

        if (SprintEffect != null)
        {
            SprintEffect.TurnOffEffect();
            SprintEffect = null;
        }

        // With the end animation, it plays along with the rise effect; without it, the skill ends
        // at once.
        if (Owner.hasAnimation(strEndAnimName))
        {
            Owner.ExtendSkillAction(strEndAnimName, this, ECharacterAction.MAX);
            Effect ef = Singleton<EffectPool>.instance.GetEffect(EffectRise, Owner.thisGameObject, true);
            if (ef)
            {
                ef.PlayEffect(Owner.GetFeetPosition());
            }
        }
        else
        {
            Owner.SkillEnd();
        }
    }

    /// <summary>
    /// Normal momentum is suppressed here; CalcKnockbackMomentum applies the knockback instead.
    /// </summary>
    public override float GetMomentum(float fVictimWeight)
    {
        return 0;
    }

    /// <summary>
    /// Pushes the victim diagonally forward toward its own side. A victim on the owner's right, or
    /// straight ahead, gives a non-negative cross product y and goes forward-right; one on the left
    /// goes forward-left. Zero or negative base momentum leaves the victim alone.
    /// </summary>
    void CalcKnockbackMomentum(Unit Victim)
    {
        float momentum = base.GetMomentum(Victim.weight);
        if (momentum <= 0.0f)
            return;

        float fDir = Vector3.Cross(Owner.tr.forward, Victim.GetFeetPosition() - Owner.GetFeetPosition()).y;
        if (fDir >= 0)
            Victim.momentum = (Owner.tr.forward + Owner.tr.right).normalized * momentum;
        else
            Victim.momentum = (Owner.tr.forward - Owner.tr.right).normalized * momentum;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        if (Victim == TargetEnemy)
            fDamage *= GetSkillDamageRate_AddedProperty(Victim, fTargetDamageRate, out iStep);
        else
            fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);


        // Only the first damage to a unit in a dash records it and applies knockback; later hits,
        // such as direct attacks on the target, still scale the damage and play the effect.
        if (!damageUnits.ContainsKey(Victim))
        {
            damageUnits.Add(Victim, Victim);
            CalcKnockbackMomentum(Victim);
        }
        if (EffectDamage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(EffectDamage, Victim.thisGameObject, true);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetFeetPosition());
            }
        }
        return true;
    }
}
