/*
 * Boss passive that drains nearby enemies with damage that grows over time. StartSkill registers
 * the owner as a target. Each Tick first syncs the target list with units the owner can target
 * within fMaxDistVal of its feet, then walks Targets. Enemy entries take fCurDamageVal every
 * fTickSeconds_Damage. The owner's own entry raises fCurDamageVal by fIncDamageVal every
 * fTickSeconds_IncDamageRate. fCurDamageVal starts at fStartDamageVal and returns to it when the
 * owner dies. While the owner is dead, Tick clears all targets.
 */
using UnityEngine;
using Utility;

public class Skill_BossBloodsuckdamageup : Skill
{
    private static readonly string name_TickSeconds_Damage = "Skill_Bloodsuckdamageup_TSD";
    private CryptoFloat encryptedTickSeconds_Damage = new CryptoFloat(name_TickSeconds_Damage, 0.0f);
    private float fTickSeconds_Damage { get { return encryptedTickSeconds_Damage.value; } set { encryptedTickSeconds_Damage.value = value; } }

    private static readonly string name_StartDamageVal = "Skill_Bloodsuckdamageup_StartDamageVal";
    private CryptoFloat encryptedStartDamageVal = new CryptoFloat(name_StartDamageVal, 0.0f);
    private float fStartDamageVal { get { return encryptedStartDamageVal.value; } set { encryptedStartDamageVal.value = value; } }

    private static readonly string name_IncDamageVal = "Skill_Bloodsuckdamageup_IncDamageVal";
    private CryptoFloat encryptedIncDamageVal = new CryptoFloat(name_IncDamageVal, 0.0f);
    private float fIncDamageVal { get { return encryptedIncDamageVal.value; } set { encryptedIncDamageVal.value = value; } }

    private static readonly string name_CurDamageVal = "Skill_Bloodsuckdamageup_CurDamageVal";
    private CryptoFloat encryptedCurDamageVal = new CryptoFloat(name_CurDamageVal, 0.0f);
    private float fCurDamageVal { get { return encryptedCurDamageVal.value; } set { encryptedCurDamageVal.value = value; } }

    // 적 대미지 증가
    private static readonly string name_TickSeconds_IncDamageRate = "Skill_Bloodsuckdamageup_TSID";
    private CryptoFloat encryptedTickSeconds_IncDamageRate = new CryptoFloat(name_TickSeconds_IncDamageRate, 0.0f);
    private float fTickSeconds_IncDamageRate { get { return encryptedTickSeconds_IncDamageRate.value; } set { encryptedTickSeconds_IncDamageRate.value = value; } }

    // 최대 거리
    private static readonly string name_MaxDistVal = "Skill_Bloodsuckdamageup_MDV";
    private CryptoFloat encryptedMaxDistVal = new CryptoFloat(name_MaxDistVal, 0.0f);
    private float fMaxDistVal { get { return encryptedMaxDistVal.value; } set { encryptedMaxDistVal.value = value; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fTickSeconds_Damage = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        fStartDamageVal = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        fIncDamageVal = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
        fTickSeconds_IncDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel);
        fMaxDistVal = (float)MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel);
        // Re-applying parameters also resets the running damage to its start, discarding any
        // growth.
        fCurDamageVal = fStartDamageVal;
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
        // The owner's entry serves as the timer for damage growth in Tick.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Victim == Owner)
        {
            // Growth is lost on death, and the next life starts again from fStartDamageVal.
            fCurDamageVal = fStartDamageVal;
        }
    }

    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        int i = 0;
        // i is advanced by hand on both paths because a unit that stays in range skips the removal
        // step with continue.
        while (i < GC.GetCurrentAreaUnitNum())
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            TargetElement target = FindTarget(ut);
            // A unit already listed is kept only while it is targetable and within fMaxDistVal.
            // Failing either check removes it below.
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
            {
                float dist = (Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition()));
                
                if (dist <= fMaxDistVal)
                {
                    if (target == null)
                    {
                        AddTarget(ut, null, EPlayEffectPosition.Feet, false);
                    }
                    ++i;
                    continue;
                }
            }

            if (target != null)
            {
                // GC.GetCurrentAreaUnit(i) ut가 리스트에 등록되어 있다.
                RemoveTarget(ut);
            }
            ++i;
        }

        float fDamage = fCurDamageVal;
        float fOrigDamage = fDamage;
        bool IsCritical = false;
        bool IsEvasion = false;
        bool bPiercing = false;
        int j = 0;
        while (j < Targets.Count)
        {
            Unit target = Targets[j].Target;
            if (Owner != Targets[j].Target)
            {
                // Example: with fTickSeconds_Damage 2 and an entry TickTime of 10, the first hit
                // lands on the first Tick after time 12 and moves TickTime to 12. Hits stay on a
                // 2-second grid, and after a long gap each Tick makes up only one interval.
                if (Targets[j].TickTime + fTickSeconds_Damage < Time.time)
                {
                    Targets[j].TickTime += fTickSeconds_Damage;

                    // TakeDamage takes these by ref and may change them, so each hit starts from
                    // fresh values.
                    fDamage = fCurDamageVal;
                    fOrigDamage = fDamage;
                    IsCritical = false;
                    IsEvasion = false;
                    bPiercing = false;
                    Targets[j].Target.TakeDamage(Owner, ref fDamage, ref IsCritical, ref IsEvasion, ref bPiercing, this, ref fOrigDamage);
                }
            }
            else
            {
                if (Targets[j].TickTime + fTickSeconds_IncDamageRate < Time.time)
                {
                    Targets[j].TickTime += fTickSeconds_IncDamageRate;
                    // Example: a start of 10 and an increment of 5 give 15 after the first period
                    // and 20 after the second, for every enemy hit after that.
                    fCurDamageVal += fIncDamageVal;
                }
            }
            // target is read before TakeDamage runs, so SmartIterator is given the unit this pass
            // handled. The step it returns is used in place of a fixed 1.
            j += SmartIterator(target);
        }
    }
}
