/*
 * Teleport strike. IsUsable picks the unit that GC.GetUnit_Far returns for the owner and caches it
 * as the target, so it must run before IsUsableAI, Action, GetLookatTarget and the knockback math,
 * which all read that cached unit. Action shows a range marker at the target's feet, scaled by the
 * attack radius, and stores that spot. Active starts a coroutine that hides the owner's model for
 * the dash time, moves the owner to the stored spot and hits every unit in the radius around it.
 * CalcSkillDamage scales each hit and applies a sideways knockback. SkillEnd stops the coroutine,
 * removes the marker and restores the model scale if the skill ends early.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Skill_BlinkExdistance : Skill
{
    private Effect effPrepare = null;
    /// <summary>
    /// Set by IsUsable and read by every later step; it stays null when no unit was found, which
    /// makes IsUsableAI fail and Action return early.
    /// </summary>
    private Unit TargetEnemy = null;
    /// <summary>
    /// Handle of the running jump coroutine. While it is non-null, Active will not start a second
    /// jump; only SkillEnd clears it, and SkillEnd also uses it to stop a jump mid-dash.
    /// </summary>
    private IEnumerator eJumpAction = null;

    private static readonly string name_DamageRate = "BlinkExdistance_DamageRate";
    private static readonly string name_DashTime = "BlinkExdistance_DashTime";
    private static readonly string name_AtkRadius = "BlinkExdistance_AtkRadius";

    /// <summary>
    /// Multiplier applied to outgoing damage; the table gives a percentage, so a value of 150
    /// becomes 1.5 in SetParameters.
    /// </summary>
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private float fDamageRate // 攻击力*N
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private CryptoFloat encryptedDashTime = new CryptoFloat(name_DashTime, 0f);
    private float fDashTime // 跳跃时间
    {
        get { return encryptedDashTime.value; }
        set { encryptedDashTime.value = value; }
    }
    private CryptoFloat encryptedAtkRadius = new CryptoFloat(name_AtkRadius, 0f);
    private float fAtkRadius // 攻击半径
    {
        get { return encryptedAtkRadius.value; }
        set { encryptedAtkRadius.value = value; }
    }

    /// <summary>
    /// Default effect ids, replaced only when Param4 or Param5 parses as an integer; a value of 0
    /// or less turns that effect off.
    /// </summary>
    private int iEffIndex_DashEndEffect = 4072;
    private int iEffIndex_Damage = 2036;
    /// <summary>
    /// Landing point, captured in Action, so the owner lands where the target stood when the marker
    /// appeared even if the target moved during the dash.
    /// </summary>
    private Vector3 vTargetPos = Vector3.zero;
    /// <summary>
    /// Owner position at jump start; used to orient knockback for the main target, because by the
    /// time damage lands the owner stands on that target's old spot.
    /// </summary>
    private Vector3 vJumpStartPos = Vector3.zero;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 to Param3 are level-dependent formulas; only the damage rate is a percentage and
        // gets the 0.01 scale.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        int val = 0;
        // A parameter that fails to parse keeps the field's default instead of zeroing it.
        if (int.TryParse(Res_Skill.Param4, out val))
        {
            iEffIndex_DashEndEffect = val;
        }
        if (iEffIndex_DashEndEffect > 0)
        {
            PrecacheEffect(iEffIndex_DashEndEffect);
        }
        if (int.TryParse(Res_Skill.Param5, out val))
        {
            iEffIndex_Damage = val;
        }
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage);
        }

        Singleton<EffectPool>.instance.ForcePrecache(23);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable() // 사용 조건인지를 판단한다.
    {
        if (!base.IsUsable())
        {
            return false;
        }
        // Side effect: the chosen target is cached here, and the later steps depend on it.
        TargetEnemy = GC.GetUnit_Far(Owner);
        if (TargetEnemy == null)
        {
            return false;
        }
        return true;
    }

    public override bool IsUsableAI()   // AI에 의한 사용 조건의 판단
    {
        if (!base.IsUsableAI())
        {
            return false;
        }
        if (TargetEnemy == null)
        {
            return false;
        }
        // When IsNoneOrSameProperty holds for the cached target, the AI uses the skill with
        // probability 0.9; otherwise the AI never uses it.
        if (IsNoneOrSameProperty(TargetEnemy))
        {
            return Utility.Math.IsInRandom(0.9f);
        }
        return false;
    }

    public override void Action()
    {
        if (TargetEnemy == null)
        {
            return;
        }

        Skill.EPlayEffectPosition posAlign = Skill.EPlayEffectPosition.AttachBone;
        vTargetPos = TargetEnemy.GetFeetPosition();
        effPrepare = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SkillRange, Owner, out posAlign);
        if (effPrepare != null)
        {
            // The x and z scale equals fAtkRadius, so the marker's footprint matches the area that
            // AttackRadius will hit on landing.
            effPrepare.PlayEffectScale(vTargetPos, new Vector3(fAtkRadius, 1f, fAtkRadius));
        }
        base.Action();
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        if (eJumpAction != null)
        {
            StopCoroutine(eJumpAction);
            eJumpAction = null;
        }
        if (effPrepare != null)
        {
            effPrepare.TurnOffEffect();
            effPrepare = null;
        }
        // Restores visibility in case the jump was cut off while the model was still at zero
        // scale.
        Owner.model.transform.localScale = Vector3.one;
    }

    private IEnumerator JumpAction()
    {
        vJumpStartPos = Owner.GetFeetPosition();
        // Scaling the model to zero hides the owner during the dash without deactivating the
        // object.
        Owner.model.transform.localScale = Vector3.zero;
        yield return null;

        yield return new WaitForSeconds(fDashTime);

        if (effPrepare != null)
        {
            effPrepare.TurnOffEffect();
            effPrepare = null;
        }
        Owner.model.transform.localScale = Vector3.one;

        // The teleport happens only after the wait. The hit area and the landing effect are both
        // centred on the owner's new feet position.
        Owner.SetPosition(vTargetPos);
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fAtkRadius);
        if (iEffIndex_DashEndEffect > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_DashEndEffect, Owner.thisGameObject);
            if (eff != null)
            {
                eff.PlayEffect(Owner.GetFeetPosition());
            }
        }
    }

    public override Unit GetLookatTarget()  // 바라보는 목표
    {
        return TargetEnemy;
    }

    public override bool Active() // 실재 스킬을 시전한다.
    {
        if (!base.Active())
        {
            return false;
        }

        Owner.unitTarget = null;
        // eJumpAction is never cleared when the coroutine finishes, so a later jump can start only
        // after SkillEnd has reset it.
        if (eJumpAction == null)
        {
            eJumpAction = JumpAction();
            StartCoroutine(eJumpAction);
        }
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Example: a base damage of 100 with a combined rate of 1.5 becomes 150. iStep is whatever
        // the property helper reports.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect effDamage = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            if (effDamage != null)
            {
                effDamage.PlayEffect(Victim.GetBip001Position());
            }
        }
        // Knockback is applied here because GetMomentum below returns 0, which suppresses the
        // generic momentum.
        CalcKnockbackMomentum(Victim);
        return true;
    }

    public override float GetMomentum(float fVictimWeight)
    {
        return 0f;
    }

    /// <summary>
    /// Pushes the victim diagonally forward and to one side of the owner's facing. In Unity's
    /// left-handed axes, Cross(forward, toVictim).y &gt;= 0 means the victim is ahead-right or
    /// straight ahead. Example: forward (0,0,1) and a victim offset (1,0,1) give y = 1*1 - 0*1 = 1,
    /// so the victim is pushed along (0.707,0,0.707) times tmp.
    /// </summary>
    private void CalcKnockbackMomentum(Unit Victim)
    {
        // The base momentum depends on the victim's weight; zero or less means no push at all.
        float tmp = base.GetMomentum(Victim.weight);
        if (tmp <= 0f)
        {
            return;
        }

        Vector3 vDirCross = Vector3.zero;
        // Other victims are measured from the owner's current position. The main target is
        // measured from the jump start, because the owner now stands on its old spot and that
        // offset would be near zero.
        if (TargetEnemy != Victim)
        {
            vDirCross = Vector3.Cross(Owner.tr.forward, (Victim.GetFeetPosition() - Owner.GetFeetPosition()));
        }
        else
        {
            vDirCross = Vector3.Cross(Owner.tr.forward, (Victim.GetFeetPosition() - vJumpStartPos));
        }

        if (vDirCross.y >= 0f)
        {
            Victim.momentum = (Owner.tr.forward + Owner.tr.right).normalized * tmp;
        }
        else
        {
            Victim.momentum = (Owner.tr.forward - Owner.tr.right).normalized * tmp;
        }
    }
}
