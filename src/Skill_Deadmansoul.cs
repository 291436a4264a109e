/*
 * Attacks every targetable unit in the current area and puts a debuff on each unit it hits. Active
 * calls GC.Attack per unit, and CalcSkillDamage scales the damage, plays the hit effect, creates
 * the debuff effect and registers the victim through AddTarget. While registered, a unit gets
 * negative defense, debuff-resistance, run-speed and attack-speed values, and EnterUnit disables
 * its HP regen for fForSeconds. PreHeal zeroes any heal amount passed to it. Tick drops each
 * target after fForSeconds.
 */
using UnityEngine;

// Data

// Param1: 데미지율
// Param2: Debuff 지속시간
// Param3: 방어력 감소율
// Param4: 디버프 저항 감소치
// Param5: 공격 속도 감소율
// Param6: 이동 속도 감소율
// Param7: 데미지 이펙트의 인덱스
// Param8: 디버프 이펙트의 인덱스

// 8개

public class Skill_Deadmansoul : Skill
{
    private static readonly string name_DamageRate = "Skill_Deadmansoul_DamageRate";
    private static readonly string name_ForSeconds = "Skill_Deadmansoul_FS";
    private static readonly string name_DecDefRate = "Skill_Deadmansoul_DecDefRate";
    private static readonly string name_DecResistDebuffVal = "Skill_Deadmansoul_DecResistDebuffVal";
    private static readonly string name_DecAttackSpeedRate = "Skill_Deadmansoul_DecAttackSpeedRate";
    private static readonly string name_DecMoveSpeedRate = "Skill_Deadmansoul_DecMoveSpeedRate";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedDecDefRate = new CryptoFloat(name_DecDefRate, 0.0f);
    private float fDecDefRate
    {
        get { return encryptedDecDefRate.value; }
        set { encryptedDecDefRate.value = value; }
    }

    private CryptoFloat encryptedDecResistDebuffVal = new CryptoFloat(name_DecResistDebuffVal, 0.0f);
    private float fDecResistDebuffVal
    {
        get { return encryptedDecResistDebuffVal.value; }
        set { encryptedDecResistDebuffVal.value = value; }
    }

    private CryptoFloat encryptedDecAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0.0f);
    private float fDecAttackSpeedRate
    {
        get { return encryptedDecAttackSpeedRate.value; }
        set { encryptedDecAttackSpeedRate.value = value; }
    }

    private CryptoFloat encryptedDecMoveSpeedRate = new CryptoFloat(name_DecMoveSpeedRate, 0.0f);
    private float fDecMoveSpeed
    {
        get { return encryptedDecMoveSpeedRate.value; }
        set { encryptedDecMoveSpeedRate.value = value; }
    }

    /// <summary>
    /// These default effect indices are kept when Param7 or Param8 fail to parse. A parsed value of
    /// 0 or less turns off that effect.
    /// </summary>
    int iEffIndex_Damage = 2014;
    int iEffIndex_Debuff = 1036;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        // The sign is flipped, so a Param3 of 25 becomes -0.25 on the defense rating. The next
        // three values are flipped the same way.
        fDecDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fDecResistDebuffVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
        fDecAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
        fDecMoveSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * -0.01f;

        int iVal = 0;
        if (int.TryParse(Res_Skill.Param7, out iVal))
            iEffIndex_Damage = iVal;
        if (iEffIndex_Damage > 0) PrecacheEffect(iEffIndex_Damage, 2);

        if (int.TryParse(Res_Skill.Param8, out iVal))
            iEffIndex_Debuff = iVal;
        if (iEffIndex_Debuff > 0) PrecacheEffect(iEffIndex_Debuff, 2);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // 모든 적에게 하는 스킬로 바껴버렸다.
        int Num = GC.GetCurrentAreaUnitNum();
        for (int i = 0; i < Num; ++i)
        {
            Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(tmpEnemy))
            {
                // Each targetable unit is attacked once per activation with a multiplier of 1.0.
                GC.Attack(Owner, tmpEnemy, this, 1.0f);
            }
        }

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Param1 데미지 관련
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect DamageEffect = null;
        if (iEffIndex_Damage > 0)
        {
            DamageEffect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            // The hit effect is taken for the victim's object but plays at the attacker's Bip001
            // position.
            if (DamageEffect)
                DamageEffect.PlayEffect(Owner.GetBip001Position());
        }

        // AttachBone is the fallback position type when no debuff effect is created.
        EPlayEffectPosition eEffPosType = EPlayEffectPosition.AttachBone;
        DamageEffect = null;
        if (iEffIndex_Debuff > 0)
        {
            DamageEffect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Debuff, Victim, out eEffPosType);
        }
        // The victim is registered even when no effect was created, so the debuff still applies
        // without a visual.
        AddTarget(Victim, DamageEffect, eEffPosType, true);

        return true;
    }

    public override bool IsDisableHPRegen(Unit ut)
    {
        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        // HP regen is blocked for the same length as the debuff.
        ut.SetDisableHPRegen(fForSeconds);

        return true;
    }

    public override bool PreHeal(Unit Healer, Unit Target, ref double fHealAmount, bool bIsCritical, Skill sk, Unit BloodSuckTarget)
    {
        // The incoming heal amount is forced to 0 and the heal is allowed to go through.
        fHealAmount = 0;

        return true;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDecDefRate;
    }

    public override float GetAddResistDebuff_Value(Unit ut)
    {
        return fDecResistDebuffVal;
    }

    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fDecMoveSpeed;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fDecAttackSpeedRate;
    }

    protected override void Tick()
    {
        // 나머지 유닛들은 유지시간을 체크해서 스킬 제거
        for (int i = 0; i < Targets.Count; )
        {
            // Unlike the other two timed skills, this Tick never checks whether the owner is dead,
            // so the debuffs run their full duration.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            ++i;
        }
    }
}
