/*
 * Hits all units within fDamageRadius of the owner's feet when cast, scaling the damage by
 * fDamageRate and playing a hit effect at each victim's centre. If fForSeconds is positive, each
 * victim is also registered with an optional debuff effect, and Tick removes it fForSeconds after
 * its start. The run speed and attack speed rating hooks return negative rates prepared in
 * SetParameters. IsUsable reports through Reason_CannotUse why it failed. IsUsableAI needs a
 * targetable unit whose property is none or matches.
 */
using UnityEngine;

/// <summary>
/// 범위내의 적에게 데미지 + 이동, 공속 감소
/// 일정시간 지속 
/// </summary>
public class Skill_WideFetters : Skill
{
    private static readonly string name_DamageRate = "Skill_WideFetters_DamageRate";
    private static readonly string name_DamageRadius = "Skill_WideFetters_DamageRadius";
    private static readonly string name_ForSeconds = "Skill_WideFetters_Seconds";
    private static readonly string name_DecMoveSpeed = "Skill_WideFetters_DecMoveSpeed";
    private static readonly string name_DecAtkSpeed = "Skill_WideFetters_DecAtkSpeed";
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    CryptoFloat encryptedDecMoveSpeed = new CryptoFloat(name_DecMoveSpeed, 0f);
    CryptoFloat encryptedDecAtkSpeed = new CryptoFloat(name_DecAtkSpeed, 0f);

    /// <summary>
    /// iEffectDebuff has a constructor default. iEffectDamage starts at 0 and changes only if
    /// Param7 parses.
    /// </summary>
    private int iEffectDebuff;
    private int iEffectDamage;

    private float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private float fDecMoveSpeedRate
    {
        get { return encryptedDecMoveSpeed.value; }
        set { encryptedDecMoveSpeed.value = value; }
    }
    private float fDecAtkSpeedRate
    {
        get { return encryptedDecAtkSpeed.value; }
        set { encryptedDecAtkSpeed.value = value; }
    }

    public Skill_WideFetters()
    {
        iEffectDebuff = 1018;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
        // Negated percent: a Param4 result of 30 becomes -0.3. Param5 is handled the same way for
        // attack speed.
        fDecMoveSpeedRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel) * -0.01f;
        fDecAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel) * -0.01f;

        int val = 0;

        // val is shared by both parses. Each field changes only on a successful parse, so a bad
        // Param7 leaves iEffectDamage as it was.
        if (int.TryParse(this.Res_Skill.Param6, out val))
        {
            iEffectDebuff = val;
        }
        if (int.TryParse(this.Res_Skill.Param7, out val))
        {
            iEffectDamage = val;
        }

        PrecacheEffect(iEffectDebuff, 2);
        PrecacheEffect(iEffectDamage, 2);
    }
    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        // ut is not read, so every unit gets the same rate; the same holds for the attack speed
        // hook below.
        return fDecMoveSpeedRate;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fDecAtkSpeedRate;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect Effect = null;
        // Unlike the debuff effect, there is no index check here; when GetEffect yields null,
        // nothing plays.
        Effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null);
        if (Effect != null)
        {
            Effect.PlayEffect(Victim.GetCenterPosition());
        }

        // With fForSeconds of 0 or below the victim takes only the hit and is never added, so Tick
        // has nothing to expire.
        if (fForSeconds > 0)
        {
            EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
            Effect = null;
            if (iEffectDebuff > 0)
            {
                Effect = (Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)(iEffectDebuff), Victim, out ePos)) as Effect;
            }
            AddTarget(Victim, Effect, ePos, true);
        }
        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        float fRadius = fDamageRadius;

        // Starts at NoTarget and switches to FarTarget once any targetable unit is seen. A false
        // result with FarTarget means targets exist but none is inside the radius.
        Reason_CannotUse = Reason.NoTarget;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut))
                continue;

            Reason_CannotUse = Reason.FarTarget;
            // Measured from the owner's feet, the same centre Active attacks around.
            if (ut.IsInRadius(Owner.GetFeetPosition(), fRadius))
                return true;
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // GC.GetCurrentAreaUnitNum() 으로 for check하면 영융지전에서 다른 쪽진영 유닛의 스킬을 만나는게 여기서 체크됨.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut))
                continue;


            // Units of another property are skipped. The first matching unit returns the
            // IsInRandom(0.7f, 1f) result without any distance check.
            if (!IsNoneOrSameProperty(ut))
                continue;

            return Utility.Math.IsInRandom(0.7f, 1f);
        }

        return false;
    }

	// 설정 따라 계산시간만큼 경과 체크.
    protected override void Tick()
    {
        // With fForSeconds 3, an entry started at 20 s is removed on the first Tick after 23 s. A
        // true RemoveTarget result re-reads the same index instead of advancing.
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
