/*
 * An attack skill that targets the unit returned by GC.FindTarget_HighestAttackPower, chosen in
 * Action, and deals radius damage around it. Active either fires a projectile from the owner's
 * skill bone with fRadius as its blast radius, or plays an optional effect on the target and calls
 * GC.AttackRadius at the target's center. That call happens at once or after fDelayAttackTime
 * through a coroutine. CalcSkillDamage scales each hit by fDamageRate and plays an optional hit
 * effect. Action has to run before Active, because Active fails while Target is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class Skill_BugEnergy : Skill
{
    /// <summary>
    /// Set by Action and read by Active, the delayed coroutine and GetLookatTarget. It keeps its
    /// last value between uses.
    /// </summary>
    Unit Target = null;
    private float fDelayAttackTime = 0.0f;

    private float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }
    private float fRadius { get { return encrypted_Radius.value; } set { encrypted_Radius.value = value; } }
    CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0);   // 공격력 증가량 (%)
    CryptoFloat encrypted_Radius = new CryptoFloat(strRadius, 0);             // 폭발 반경
    static readonly string strDamageRate = "Skill_BugEnergy_DamageRate";
    static readonly string strRadius = "Skill_BugEnergy_Radius";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is the blast radius as given. Param2 is a percentage scaled to a fraction, e.g.
        // 150 becomes 1.5.
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        // Params 3 to 5 are optional: text that fails to parse leaves the previous value, which is
        // 0 on first load. An effect index of 0 or less turns that effect off.
        float fParamVal = 0.0f;
        if (float.TryParse(Res_Skill.Param3, NumberStyles.Float, CultureInfo.InvariantCulture, out fParamVal))
        {
            fDelayAttackTime = fParamVal;
        }
        Int32 iEffIndex = 0;
        if (Int32.TryParse(Res_Skill.Param4, out iEffIndex))
        {
            iEffIndex_Damage = iEffIndex;
        }
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 3);
        }
        if (Int32.TryParse(Res_Skill.Param5, out iEffIndex))
        {
            iEffIndex_Skill = iEffIndex;
        }
        if (iEffIndex_Skill > 0)
        {
            PrecacheEffect(iEffIndex_Skill, 1);
        }
    }

    // AI 활성화 조건 ///////////////////////////////////////////////////
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Even when the base rules allow use, the AI is further gated by
        // Utility.Math.IsInRandom(0.9f, 1.0f).
        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }
    public override Unit GetLookatTarget()
    {
        return Target;
    }

    // 버튼조작 //////////////////////////////////////////////////////////
    public override void Action()
    {
        base.Action();

        Target = GC.FindTarget_HighestAttackPower(Owner, false, true);
    }

    // 발동 ///////////////////////////////////////////////////////////
    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        if (Target == null)
            return false;

        // A configured bullet takes precedence, and in that case neither the skill effect nor a
        // direct AttackRadius runs here.
        if (Res_Skill.BulletResID > 0)
        {
            Projectile bullet = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
            bullet.Play(Owner, Target, Owner.GetSkillEventBoneLocation(0), this,
                Projectile.EDamageType.RadiusDamage, fRadius, 0.0f, 1.0f);
        }
        else
        {
            if(iEffIndex_Skill > 0)
            {
                Effect obj = EffectPool.instance.GetEffect(iEffIndex_Skill, Target.thisGameObject);
                if (obj)
                {
                    obj.PlayEffect(Target.GetFeetPosition());
                }
            }
            // 동시에 실행해도 되는 경우와 대미지를 순차적으로 주어야 할 경우 처리
            if (fDelayAttackTime > 0.0f)
            {
                StartCoroutine(DelayAttackRadius());
            }
            else
            {
                GC.AttackRadius(Owner, this, Target.GetCenterPosition(), fRadius);
            }
        }
        return true;
    }

    private int iEffIndex_Skill = 0;
    private int iEffIndex_Damage = 0;
    private System.Collections.IEnumerator DelayAttackRadius()
    {
        // Waits one frame and then the delay. The target's center is read only when the wait ends,
        // so the blast lands wherever the target is at that moment.
        yield return null;
        yield return new WaitForSeconds(fDelayAttackTime);
        GC.AttackRadius(Owner, this, Target.GetCenterPosition(), fRadius);
    }
    // 피해 계산/////////////////////////////////////////////////////
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep,
                                         ref float fOrigDamage)
    {
        // Replaces fDamage with fDamage times the rate as adjusted by
        // GetSkillDamageRate_AddedProperty for this victim, which also sets iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            // The hit effect is attached to the victim's game object but played at the owner's
            // Bip001 position.
            Effect obj = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
            if (obj)
            {
                obj.PlayEffect(Owner.GetBip001Position());
            }
        }

        return true;
    }
}
