/*
 * Dashes the owner at the enemy with the highest attack power, hits that enemy when the dash ends
 * and knocks aside other enemies passed on the way. Action picks the target and Active starts the
 * dash through DashStart, which fills TargetEnemyList with the enemies lying ahead. Each dash
 * update hits and removes listed enemies within fKnockbackRadius, so each side enemy is hit at
 * most once. The end callback clears the list and attacks the main target. CalcSkillDamage sets
 * bMainTarget, which the property-rate and momentum overrides read to give side victims zero.
 */
using UnityEngine;
using System.Collections.Generic;

// Data

// Param1 : 공격력의 몇%로 맞히나
// Param2 : 대시하는 시간
// Param3 : 맞으면 튕겨나가는 데미지로 계산되는 비율
// Param4 : 튕겨나가는 힘
// Param5 : 튕겨날 때 검사하는 범위

public class Skill_DashLineAttack : Skill
{
    /// <summary>
    /// These names key the CryptoFloat holders below. Each property only forwards to the holder's
    /// value.
    /// </summary>
    private static readonly string name_DamageRate = "DashLineAttack_DamageRate";
    private static readonly string name_DashTime = "DashLineAttack_DashTime";
    private static readonly string name_KnockBackDamageRate = "DashLineAttack_KnockbackDamageRate";
    private static readonly string name_KnockBackVal = "DashLineAttack_KnockbackVal";
    private static readonly string name_KnockBackRadius = "DashLineAttack_KnockbackRadius";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedDashTime = new CryptoFloat(name_DashTime, 0f);
    private float fDashTime
    {
        get { return encryptedDashTime.value; }
        set { encryptedDashTime.value = value; }
    }

    private CryptoFloat encryptedKnockBackDaamageRate = new CryptoFloat(name_KnockBackDamageRate, 0f);
    private float fKnockbackDamageRate
    {
        get { return encryptedKnockBackDaamageRate.value; }
        set { encryptedKnockBackDaamageRate.value = value; }
    }

    private CryptoFloat encryptedKnockBackVal = new CryptoFloat(name_KnockBackVal, 0f);
    private float fKnockbackVal
    {
        get { return encryptedKnockBackVal.value; }
        set { encryptedKnockBackVal.value = value; }
    }

    private CryptoFloat encryptedKnockbackRadius = new CryptoFloat(name_KnockBackRadius, 0f);
    private float fKnockbackRadius
    {
        get { return encryptedKnockbackRadius.value; }
        set { encryptedKnockbackRadius.value = value; }
    }

    /// <summary>
    /// Index of the hit effect, taken from Param6. The field is written only when Param6 parses as
    /// an int, and 0 or less plays no effect.
    /// </summary>
    protected int iEffectDamage;

    protected Unit TargetEnemy;
    /// <summary>
    /// Enemies still waiting to be checked by the dash update. It is refilled in DashStart and
    /// cleared when the dash ends.
    /// </summary>
    List<Unit> TargetEnemyList = new List<Unit>();

    /// <summary>
    /// Extra distance the dash runs past the target. It is 0.3 when Param7 is empty.
    /// </summary>
    float fAddBackLength;

    // Param3을 위한 변수
    bool bMainTarget = false;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // The percent values become fractions, so a Param1 of 150 makes a 1.5 damage multiplier.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        fKnockbackDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fKnockbackVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fKnockbackRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

        // Param 6
        int iVal = 0;
        if (int.TryParse(Res_Skill.Param6, out iVal))
            iEffectDamage = iVal;

        // Param 7
        if (string.IsNullOrEmpty(Res_Skill.Param7))
            fAddBackLength = 0.3f;
        else
            fAddBackLength = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);

        // 데미지 이펙트 캐싱
        Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 2);
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        return true;
    }


    public override void Action()
    {
        // If no target is found, the method returns without calling base.Action.
        TargetEnemy = GC.FindTarget_HighestAttackPower(Owner, false, true);

        if (TargetEnemy == null)
            return;

        base.Action();
    }

    // 스킬이 실행되면
    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (TargetEnemy == null)
            return false;

        // The owner's target is set to the chosen enemy before the dash begins.
        Owner.unitTarget = TargetEnemy;

        // 돌진 시작
        DashStart();

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        Owner.DashEnd();
    }

    private void DashStart()
    {
        // 대시로 가야할 곳
        Vector3 vecFinal = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // Unit direction from the owner toward the target. It is used for the half-plane test
        // below and for the dash line.
        Vector3 vecSearch = vecFinal.normalized;

        {
            TargetEnemyList.Clear();

            int Num = GC.GetCurrentAreaUnitNum();
            for (int i = 0; i < Num; ++i)
            {
                Unit tmp = GC.GetCurrentAreaUnit(i);

                if (Owner.IsCanTarget(tmp))
                {
                    // The main target is left out of the list because the dash-end callback hits
                    // it.
                    if (tmp == TargetEnemy) continue;

                    Vector3 vecTmp = tmp.GetFeetPosition() - Owner.GetFeetPosition();
                    vecTmp.Normalize();

                    // A negative dot product means the unit lies more than 90 degrees off the dash
                    // direction, so only the half-plane ahead is kept. The radius test in the
                    // update decides which of those are actually hit.
                    if (Vector3.Dot(vecSearch, vecTmp) < 0.0f)
                        continue;

                    TargetEnemyList.Add(tmp);
                }
            }
        }

        // For example, a distance of 5, radii of 0.5 and 0.5, an attack range of 1 and an add-back
        // of 0.3 give 7.3, so the dash ends past the target.
        float fLength = vecFinal.magnitude + (Owner.GetRadius() + TargetEnemy.GetRadius() + Owner.GetAttackRange()) + fAddBackLength;
        Vector3 vecEnd = Owner.GetFeetPosition() + vecFinal.normalized * fLength;

        Vector3 vecOut = Vector3.zero;
        float fSearchRange = 10.0f;
		// If a valid position is found within 10 units, the end point snaps to it. Otherwise the
		// raw point is kept.
		if (Owner.GetNearestPositionTarget(vecEnd, ref vecOut, fSearchRange, true, false))
        {
            vecEnd = vecOut;
        }

        // The length is measured again after snapping so the speed covers the real path: 7.3 over
        // a 0.5 s dash gives a speed of 14.6.
        fLength = Vector3.Distance(Owner.GetFeetPosition(), vecEnd);
        float fSpd = fLength / fDashTime;

        Owner.Dash(vecEnd, fDashTime, DashController.eCurveType.Basic, fSpd,
            new Unit.delegate_Dash(UppercutDashEnd_Callback),
            new Unit.delegate_UpdateDash(UppercutDashUpdate_Callback));
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Param3 데미지 관련
        if (TargetEnemy == Victim)
        {
            // This flag records which branch ran for the current victim. GetSkillPropertyRate and
            // GetMomentum read it afterward.
            bMainTarget = true;
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        }
        else
        {
            bMainTarget = false;
            // Side victims use the Param3 rate in place of the Param1 rate.
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fKnockbackDamageRate, out iStep);
        }

        if (iEffectDamage > 0)
        {
            // The effect plays at the victim's center on every hit, main or side.
            Effect DamageEffect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
            if (DamageEffect != null)
                DamageEffect.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }

    public override float GetSkillPropertyRate()
    {
        if (bMainTarget)
            return base.GetSkillPropertyRate();

        return 0.0f;
    }

    public override float GetMomentum(float fVictimWeight)
    {
        if (bMainTarget)
            return base.GetMomentum(fVictimWeight);

        return 0.0f;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    private void UppercutDashEnd_Callback(Unit ut)
    {
        // Clearing the list means enemies the dash never came close to are not hit later.
        TargetEnemyList.Clear();

        ut.canMove = false;
        ut.canSearch = false;

        // The main target is attacked only when bActioned is set.
        if (bActioned)
        {
            GC.Attack(Owner, TargetEnemy, this, 1.0f);
        }
    }

    private void UppercutDashUpdate_Callback(Unit ut, float fDeltaTime)
    {
        // Each hit slot is overwritten by the unchecked entry at the current tail, and the tail is
        // removed in one RemoveRange at the end. For example, with [A,B,C] and only A in range,
        // slot 0 becomes C, giving [C,B,C], and B is checked. The removal then leaves [C,B]. C was
        // moved into an already-checked slot, so it waits for the next update.
        int Num = TargetEnemyList.Count;
        int Del = 0;

        for (int i = 0; i < Num; ++i)
        {
            if (Owner.IsInRadius(TargetEnemyList[i].GetFeetPosition(), fKnockbackRadius))
            {
                CalcKnockbackMomentum(TargetEnemyList[i]);

                GC.Attack(Owner, TargetEnemyList[i], this, 1.0f);

                ++Del;
                TargetEnemyList[i] = TargetEnemyList[TargetEnemyList.Count - Del];
                --Num;
            }
        }

        if (Del > 0)
        {
            TargetEnemyList.RemoveRange(TargetEnemyList.Count - Del, Del);
        }
    }

    private void CalcKnockbackMomentum(Unit Victim)
    {
        // Units of weight 1000 or more are still attacked but are never pushed.
        if (Victim.weight >= 1000)
            return;

        // The push scales with the weight ratio, clamped to the range 0 to 2. An owner of weight
        // 50 against a victim of weight 100 gives 0.5 times fKnockbackVal.
        float fRate = Mathf.Clamp(((float)Owner.weight / (float)Victim.weight), 0.0f, 2.0f);
        float fPower = fRate * fKnockbackVal;

        if (fPower <= 0.0f)
            return;

        Vector3 vecDir = Victim.GetFeetPosition() - Owner.GetFeetPosition();

        // A non-negative y on the cross product means the victim is to the right of, or straight
        // ahead of, the owner's forward. That victim is pushed diagonally forward-right, and all
        // others are pushed forward-left.
        Vector3 vecCross = Vector3.Cross(Owner.tr.forward, vecDir);

        if (vecCross.y >= 0)
        {
            Victim.momentum = (Owner.tr.forward + Owner.tr.right).normalized * fPower;
        }
        else
        {
            Victim.momentum = (Owner.tr.forward - Owner.tr.right).normalized * fPower;
        }
    }
}
