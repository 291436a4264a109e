/*
 * Silence skill that, after a short delay, hits every unit in the current area passing the owner's
 * target filter and silences each victim for a set time. Active starts the DelayStart coroutine,
 * which waits one frame, plays a cast effect at the owner's feet, waits fDelayEffectTime and then
 * attacks. SkillEnd stops that coroutine and turns off the cast effect, so ending the skill before
 * the delay cancels the attack. CalcSkillDamage scales each hit and registers the victim,
 * EnterUnit applies SetSilence, and Tick removes victims after fForSeconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

//침묵 - 스킬 사용 못함
public class Skill_AllSilence : Skill
{
    /// <summary>
    /// Default cast effect index, used unless Param4 parses as an integer.
    /// </summary>
    int iEffIndex_Skill = 4074;
    int iEffIndex_Damage = 0;
    Effect effSkill = null;
    /// <summary>
    /// Default delay before the attack, replaced only when Param3 parses.
    /// </summary>
    float fDelayEffectTime = 0.7f;
    /// <summary>
    /// Handle of the running DelayStart coroutine, kept so SkillEnd can stop it. effSkill holds the
    /// cast effect that the coroutine started.
    /// </summary>
    System.Collections.IEnumerator eDelayStart = null;
    static readonly private string name_DamageRate = "AllSilence_DamageRate";
    static readonly private string name_ForSeconds = "AllSilence_FS";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        {
            float fDE = 0.0f;
            // Param3 is parsed with the invariant culture, so a value such as 0.5 reads the same
            // under any device locale. A failed parse keeps the current delay.
            if (float.TryParse(Res_Skill.Param3, NumberStyles.Float, CultureInfo.InvariantCulture, out fDE))
            {
                fDelayEffectTime = fDE;
            }
        }

        {
            int iEff = 0;
            // A Param4 of 0 disables the cast effect, while a failed parse keeps the current
            // index.
            if (int.TryParse(Res_Skill.Param4, out iEff))
            {
                iEffIndex_Skill = iEff;
            }
        }

        if (iEffIndex_Skill > 0)
        {
            PrecacheEffect(iEffIndex_Skill, 1);
        }
        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param5, out iEff))
            {
                iEffIndex_Damage = iEff;
            }
        }
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 3);
        }

        Singleton<EffectPool>.instance.ForcePrecache(1034, 3);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // This runs after base.Init, so the 0.3 value replaces whatever Init set.
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            // This is the same filter DelayStart uses, so the skill is usable when at least one
            // unit would be attacked at the time of the check.
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.8f, 1.0f);
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;
        // The handle is stored before the coroutine starts, so SkillEnd can stop this exact run.
        eDelayStart = DelayStart();
        StartCoroutine(eDelayStart);
        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Because the coroutine is stopped here, units are attacked only if the delay finishes
        // while the skill is still running.
        if (eDelayStart != null)
        {
            StopCoroutine(eDelayStart);
            eDelayStart = null;
        }

        if (effSkill != null)
        {
            effSkill.TurnOffEffect();
            effSkill = null;
        }
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        {
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
            AddTarget(Victim, null, Skill.EPlayEffectPosition.Feet, true, false);
            if (iEffIndex_Damage > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
                if (eff != null)
                {
                    eff.PlayEffect(Victim.GetBip001Position());
                }
            }
        }

        return true;
    }

    private IEnumerator DelayStart()
    {
        // The first yield pushes the cast effect to the next frame.
        yield return null;

        if (iEffIndex_Skill > 0)
        {
            effSkill = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject);
            if (effSkill != null)
                effSkill.PlayEffect(Owner.GetFeetPosition());
        }

        yield return new WaitForSeconds(fDelayEffectTime);

        // Targets are chosen after the delay, so each unit is judged by its state when the wait
        // ends, not when the skill was activated.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit tmpEnemy = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(tmpEnemy, false, true, false, true, false))
            {
                GC.Attack(Owner, tmpEnemy, this);
            }
        }
    }

    /// <summary>
    /// Every unit is reported as silenced, and the argument is not checked.
    /// </summary>
    public override bool IsSilence(Unit ut) { return true; }

    //effect
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // SetSilence is applied only when base.EnterUnit succeeds.
        ut.SetSilence();
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // The same expiry rule as the other skills applies: a victim is removed on the first
            // Tick after StartTime + fForSeconds, and the index stays put after a successful
            // removal.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target) == true)
                    continue;
            }

            ++i;
        }
    }
}
