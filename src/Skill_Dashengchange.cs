/*
 * Buffs the owner for fForSeconds: activation adds the owner as the skill's target, and while a
 * unit is in, the overrides return fixed rates for attack power, attack speed, run speed and
 * critical rate. They also return one shared value for seven crowd-control resistances. Init finds
 * two bones on the owner's model, and EnterUnit and LeaveUnit turn buff effects attached to those
 * bones on and off. Tick ends the buff after its duration, or at once when the owner dies.
 * PreAttack puts this skill on any attack that has none, and IsSkillAttack returns false.
 */
using UnityEngine;

// Data

// Param1 : 지속시간
// Param2 : 공증
// Param3 : 공속
// Param4 : 이속
// Param5 : 치명타 
// Param6 : 기절 저항
// Param7 : 버프 이펙트 인덱스 발 밑
// Param8 : 버프 이펙트 인덱스 아래 배

// 8개

public class Skill_Dashengchange : Skill
{
    public static readonly string name_ForSeconds = "Dashengchange_ForSeconds";
    public static readonly string name_AtkPower = "Dashengchange_atkpwr";
    public static readonly string name_AtkSpeed = "Dashengchange_atkspd";
    public static readonly string name_MoveSpeed = "Dashengchange_movespd";
    public static readonly string name_CritRate = "Dashengchange_critrate";
    public static readonly string name_ResistCC = "Dashengchange_resistCC";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0f);
    private float fAttackPower
    {
        get { return encryptedAtkPower.value; }
        set { encryptedAtkPower.value = value; }
    }

    private CryptoFloat encryptedAtkSpeed = new CryptoFloat(name_AtkSpeed, 0f);
    private float fAttackSpeed
    {
        get { return encryptedAtkSpeed.value; }
        set { encryptedAtkSpeed.value = value; }
    }

    private CryptoFloat encryptedMoveSpeed = new CryptoFloat(name_MoveSpeed, 0f);
    private float fMoveSpeed
    {
        get { return encryptedMoveSpeed.value; }
        set { encryptedMoveSpeed.value = value; }
    }

    private CryptoFloat encryptedCriticalRate = new CryptoFloat(name_CritRate, 0f);
    private float fCriticalRate
    {
        get { return encryptedCriticalRate.value; }
        set { encryptedCriticalRate.value = value; }
    }

    private CryptoFloat encryptedResistCC = new CryptoFloat(name_ResistCC, 0f);
    private float fResistCC
    {
        get { return encryptedResistCC.value; }
        set { encryptedResistCC.value = value; }
    }

    /// <summary>
    /// Slot 0 pairs Param7 with the pelvis bone, and slot 1 pairs Param8 with the dummy bone. The
    /// three arrays share these indices.
    /// </summary>
    int[] iBuffEffects = new int[2];
    Effect[] effects = new Effect[2];       // 생성된 이펙트
    Transform[] transforms = new Transform[2];       // 이펙트가 파티클 신일 경우 신도 함께 끌어준다.

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

        // Percentages become fractions, so a Param2 of 20 gives an attack-power rating of 0.2.
        fAttackPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fAttackSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fMoveSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fCriticalRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
        // One converted value serves all seven resistance overrides below.
        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;

        // Param7
        int iVal = 0;
        if (int.TryParse(Res_Skill.Param7, out iVal))
            iBuffEffects[0] = iVal;

        // Param8
        if (int.TryParse(Res_Skill.Param8, out iVal))
            iBuffEffects[1] = iVal;

        PrecacheEffect(iBuffEffects[0]);
        PrecacheEffect(iBuffEffects[1]);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);

        return true;
    }

    public override bool IsSkillAttack()
    {
        // 일반 공격이 될 수 없애야 한다. 

        return false;
    }

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        if (sk == null)
        {
            // An attack that already carries a skill keeps it. Nothing else is changed, and the
            // method returns true.
            sk = this;  // 스킬을 강제로 넣어줘서 일반 공격으로 취급되지 않게 한다.
        }

        return true;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // The bones are looked up once here, so Init must run before EnterUnit. A missing model or
        // bone leaves its slot null, and TurnOnEffect then skips that slot.
        if (InOwner.model != null)
        {
            transforms[0] = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_Pelvis);
            transforms[1] = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_Dummy);
        }
        else
        {
            transforms[0] = null;
            transforms[1] = null;
        }
    }

    private void TurnOnEffect()
    {
        for (int i = 0; i < 2; ++i)
        {
            // A slot plays only when it has both a bone and an effect index above 0.
            if (transforms[i] == null)
                continue;

            if (iBuffEffects[i] <= 0)
                continue;

            effects[i] = Singleton<EffectPool>.instance.GetEffect(iBuffEffects[i], Owner.gameObject, false);
            if (effects[i] != null)
            {
                // The effect follows the bone with zero position, rotation and scale offsets.
                effects[i].PlayEffect(transforms[i], Vector3.zero, Vector3.zero, Vector3.zero);
            }
        }
    }

    private void TurnOffEffect()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (effects[i] != null)
            {
                effects[i].TurnOffEffect();
            }

            // The slot is cleared even if the effect was null, so TurnOnEffect always starts from
            // empty slots.
            effects[i] = null;
        }
    }

	public override bool EnterUnit(Unit ut)
	{
        if (!base.EnterUnit(ut))
            return false;

        // The effects are attached to the Owner's bones whatever unit enters. Active adds only the
        // Owner.
        TurnOnEffect();

        return true;
	}

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        TurnOffEffect();
    }

    protected override void Tick()
    {
        // When the owner dies, every target is removed before any duration check.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            // A target expires once more than fForSeconds has passed since its start time. The
            // index advances only when nothing was removed.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            ++i;
        }
    }

    /// <summary>
    /// Each rating override ignores its unit argument and returns the same value for any unit
    /// asked.
    /// </summary>
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAttackPower;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fAttackSpeed;
    }

    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fMoveSpeed;
    }

    public override float GetAddCriticalStrikeRate_Rating(Unit ut)
    {
        return fCriticalRate;
    }

    /// <summary>
    /// A Param6 of 30 adds 0.3 to each of the seven resistances.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
