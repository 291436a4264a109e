using System;
using UnityEngine;
using Utility;

/// <summary>
/// 아사신무브업 스킬
/// 이동속도 및 공격속도 버프
/// </summary>
public class Skill_Asmoveup : Skill
{
    /// <summary>
    /// Each buff value is held in a CryptoFloat keyed by the name below and is only read or written
    /// through the f-prefixed properties.
    /// </summary>
    private CryptoFloat encryptedForSecond = new CryptoFloat(strForSecond, 0); // DecodedFloat 변환
    private CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(strAttackSpeedRate, 0); // DecodedFloat 변환
    private CryptoFloat encryptedMoveSpeedRate = new CryptoFloat(strMoveSpeedRate, 0); // DecodedFloat 변환
    private static readonly string strForSecond = "Skill_Asmoveup_strForSecond"; // 지속시간
    private static readonly string strAttackSpeedRate = "Skill_Asmoveup_strAttackSpeedRate"; // 공격속도
    private static readonly string strMoveSpeedRate = "Skill_Asmoveup_strMoveSpeedRate"; // 이동속도

    /// <summary>
    /// 지속시간 복호화값
    /// </summary>
    private float fForSecond { get { return encryptedForSecond.value; } set { encryptedForSecond.value = value; } }
    /// <summary>
    /// 공격속도 복호화값
    /// </summary>
    private float fAttackSpeedRate { get { return encryptedAttackSpeedRate.value; } set { encryptedAttackSpeedRate.value = value; } }
    /// <summary>
    /// 이동속도 복호화값
    /// </summary>
    private float fMoveSpeedRate { get { return encryptedMoveSpeedRate.value; } set { encryptedMoveSpeedRate.value = value; } }    

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is the duration in seconds; Param2 and Param3 are percentages, so an evaluated 30
        // becomes a 0.3 rate.
        fForSecond = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fAttackSpeedRate = ((float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
        fMoveSpeedRate = ((float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;

        PrecacheEffect(1502, 4);
        PrecacheEffect(1047, 4);
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Even when the base check passes, the AI only fires this skill when the roll lands in the
        // top tenth of the range.
        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override void Action()
    {
        base.Action();
    }

    /// <summary>
    /// 버프효과
    /// </summary>
    /// <returns></returns>
    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        // 아군에게 이동속도 및 공격속도 상승 버프
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit target = GC.GetCurrentAreaUnit(i);
            // Every unit in the current area that passes this target check gets the buff, so the
            // flag pattern here decides ally versus enemy.
            if (Owner.IsCanTarget(target, true, true, false, true, false) == false)
                continue;

            EPlayEffectPosition ePlayEffectPosition = EPlayEffectPosition.AttachBone;
            Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.MoveSpeedUp, target, out ePlayEffectPosition);
            // Each target's StartTime is recorded here, and Tick measures the buff duration from
            // it.
            AddTarget(target, eff, ePlayEffectPosition, true);
        }
        return true;
    }

    /// <summary>
    /// 버프이펙트
    /// </summary>
    /// <param name="ut"></param>
    /// <returns></returns>
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // 공격속도 상승 이펙트
        EPlayEffectPosition ePlayEffectPosition = EPlayEffectPosition.AttachBone;
        // The effect is created for display only; no handle to it is kept.
        Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttackSpeed, ut, out ePlayEffectPosition);
        return true;
    }

    /// <summary>
    /// 버프효과 해제 시 설정된 시간에 다다르면 발동되는 틱 타임
    /// </summary>
    protected override void Tick()
    {
        // The index only advances when nothing was removed, because a successful RemoveTarget
        // shifts the next entry into this slot.
        for (int iIndex = 0; iIndex < Targets.Count;)
        {
            // 시전 후 송출 시간이 경과했다면 버프효과 연출 비활성화
            if (Targets[iIndex].StartTime + fForSecond <= Time.time)
            {
                if (RemoveTarget(Targets[iIndex].Target) == true)
                    continue;
            }
            ++iIndex;
        }
    }

    /// <summary>
    /// 공격속도 버프에 대한 수치 반환
    /// </summary>
    /// <param name="ut"></param>
    /// <returns></returns>
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        // The same rate is returned for every unit, whatever the argument.
        return fAttackSpeedRate;
    }

    /// <summary>
    /// 이동속도 버프에 대한 수치 반환
    /// </summary>
    /// <param name="ut"></param>
    /// <returns></returns>
    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fMoveSpeedRate;
    }

}
