/*
 * Taunts units in the area and reduces damage aimed at the owner. Active adds every unit the owner
 * can target as a target and starts the taunt clock. While targets remain, Tick calls
 * Owner.TryTaunt about once a second, and it drops each target once fForSeconds have passed since
 * its StartTime. When a target is dropped, LeaveUnit clears that unit's lock and target.
 * IsUsableAI allows use only when some targetable unit is at or below 70% HP.
 */
using UnityEngine;
using LitJson;

public class Skill_Provoke : Skill
{
    /// <summary>
    /// Default buff effect id. It is replaced when Param3 parses as an integer, and precaching is
    /// skipped when it is zero or below.
    /// </summary>
    int iEffIndex_Buff = 1033;

    static readonly string name_ForSeconds = "Skill_FocusHPLow_ForSeconds";
    static readonly string name_DecDamageRate = "Skill_Protecttent_D";

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    float fForSeconds
    {
        get { return (float)encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
    float fDecDamageRate
    {
        get { return (float)encryptedDecDamageRate.value; }
        set { encryptedDecDamageRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Percentage to fraction: 25 becomes 0.25.
        fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        int iTemp;
        if (int.TryParse(Res_Skill.Param3, out iTemp))
            iEffIndex_Buff = iTemp;

        if (iEffIndex_Buff > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Buff, 3);
    }

    /// <summary>
    /// Time of the last taunt. Tick moves it forward in one-second steps.
    /// </summary>
    float fTauntTime;

    public override bool Active()
    {
        if (!base.Active())
            return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit Attacker = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(Attacker, false, true, false, true))
            {
                AddTarget(Attacker, null);
            }
        }

        fTauntTime = Time.time;
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Releasing the lock and clearing unitTarget frees the departing unit from the owner.
        ut.UnLockTarget();
        ut.unitTarget = null;
    }

    /// <summary>
    /// When the owner is the victim, damage drops by a share of the original damage. For example,
    /// original 200 and rate 0.25 remove 50.
    /// </summary>
    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        // 自分が狙われているときのみ
        if (Victim == Owner)
            fDamage = fDamage - fOrigDamage * fDecDamageRate;

        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Threshold ratio: the AI uses the skill when any targetable unit has HP at or below 70%
        // of its max.
        double hp = 0.7f;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit Victim = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(Victim, true, true, false, true))
                continue;

            double rate = Victim.GetHP() / Victim.GetMaxHP();
            if (hp >= rate)
                return true;
        }

        return false;
    }

    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        if (Targets.Count > 0)
        {
            // Adding 1 to fTauntTime, instead of setting it to Time.time, keeps taunts on a steady
            // one-second grid. After a long gap, several ticks in a row can each taunt until the
            // clock catches up.
            if (fTauntTime + 1f < Time.time)
            {
                fTauntTime += 1f;

                Owner.TryTaunt();
            }
        }

        // After a successful RemoveTarget, slot i is checked again; otherwise i moves on. If
        // RemoveTarget fails, the index still advances, so the loop cannot stall.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }
            i++;
        }
    }
}
