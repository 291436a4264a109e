/*
 * Boss passive that strikes back at attackers with flat damage that grows while the owner lives.
 * The owner's own target entry, added in StartSkill, times the growth in Tick: every fTickSeconds,
 * fAddDamageVal rises by fStartDamageVal times fIncDamageRate. PostTakeDamage deals the current
 * fAddDamageVal to the attacker of each non-evaded hit it is told of. Death resets the value to
 * fStartDamageVal.
 */
using UnityEngine;
using Utility;

public class Skill_BossFightbackdamageup : Skill
{
    private static readonly string name_TickSeconds = "Skill_BossFightbackdamageup_TS";
    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0.0f);
    private float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }

    private static readonly string name_StartDamageVal = "Skill_BossFightbackdamageup_SDV";
    private CryptoFloat encryptedStartDamageVal = new CryptoFloat(name_StartDamageVal, 0.0f);
    private float fStartDamageVal { get { return encryptedStartDamageVal.value; } set { encryptedStartDamageVal.value = value; } }

    private static readonly string name_IncDamageRate = "Skill_BossFightbackdamageup_IDR";
    private CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0.0f);
    private float fIncDamageRate { get { return encryptedIncDamageRate.value; } set { encryptedIncDamageRate.value = value; } }

    private static readonly string name_AddDamageVal = "Skill_BossFightbackdamageup_ADV";
    private CryptoFloat encryptedAddDamageVal = new CryptoFloat(name_AddDamageVal, 0.0f);
    private float fAddDamageVal { get { return encryptedAddDamageVal.value; } set { encryptedAddDamageVal.value = value; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fStartDamageVal = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        fTickSeconds = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        // Percent to factor, so the growth per period is a fixed share of the start value and does
        // not compound.
        fIncDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;
        fAddDamageVal = fStartDamageVal;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.3f;
        TickTime_AutoAI = 0.0f;
    }

    public override void Action()
    {
    }

    public override bool IsUsable()
    {
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (bEvasion == false)
        {
            // Fresh locals are used because TakeDamage takes them by ref, so fAddDamageVal itself
            // is not changed by the hit.
            float fTempDamage = fAddDamageVal;
            float fTempOrigDamage = fTempDamage;
            bool IsCritical_Temp = false;
            bool IsEvasion_Temp = false;
            bool bPiercing_Temp = false;

            Attacker.TakeDamage(Owner, ref fTempDamage, ref IsCritical_Temp, ref bPiercing_Temp, ref IsEvasion_Temp, this, ref fTempOrigDamage);
        }

        return true;
    }

    protected override void Tick()
    {
        if (Owner.isDied)
        {
            if (Targets.Count > 0)
            {
                // Holding the timestamp at the current time while dead means growth restarts a
                // full period after the owner is alive again, instead of catching up on the time
                // spent dead.
                Targets[0].TickTime = Time.time;
            }
            fAddDamageVal = fStartDamageVal;
            return;
        }

        for (int i = 0; i < Targets.Count; i++)
        {
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                // 공격력 증가
                fAddDamageVal += (fStartDamageVal * fIncDamageRate);
                Targets[i].TickTime += fTickSeconds;
            }
        }
    }
}
