/*
 * Chooses the unit returned by GC.FindTarget_HighestAttackPower for the owner, marks it as a
 * target, and then strikes an area of fRadius around each marked target every fTickSeconds. The
 * strikes stop once iAttackMaxCount have been dealt, or when the owner dies or is no longer
 * spawned. Action stores TargetEnemy and Active registers it and resets the strike count.
 * EnterUnit pulls the first strike earlier, and CalcSkillDamage scales each hit and plays the hit
 * effect.
 */
using UnityEngine;

public class Skill_Deviljudge : Skill {

    private static readonly string name_DamageRate = "Deviljudge";
    private static readonly string name_TickSeconds = "Deviljudge_TS";
    private static readonly string name_Radius = "Deviljudge_Radius";
    private static readonly string name_AttackMaxCount = "Deviljudge_AMC";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    protected float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    protected float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }

    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
    float fRadius { get { return encryptedRadius.value; } set { encryptedRadius.value = value; } }


    Unit MoveTargetUnit;
    int EffectIndex1;
    Effect WhirlEffect;

    protected int iAttackMaxCount;
    protected int iAttackCount;

    Unit TargetEnemy = null;


    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage: 200 gives fDamageRate 2.0.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        iAttackMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

        // Param5 holds an effect index; text that does not parse leaves 0, which CalcSkillDamage
        // treats as no hit effect.
        if (int.TryParse(Res_Skill.Param5, out EffectIndex1) == false)
        {
            EffectIndex1 = 0;
        }

        Singleton<EffectPool>.instance.ForcePrecache(EffectIndex1, 1);
    }
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override void SkillEnd()
    {
        base.SkillEnd();
    }
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

    }
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        Skill.TargetElement tempElement = FindTarget(ut);
        // Moving TickTime back by half a period makes the first strike come half a period sooner;
        // with fTickSeconds 2, it fires 1 second earlier.
        if (tempElement != null)
            tempElement.TickTime -= fTickSeconds * 0.5f;

        return true;
    }
    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }
    public override void Action()
    {
        TargetEnemy = GC.FindTarget_HighestAttackPower(Owner, false, true);
        if (TargetEnemy == null)
            return;
        base.Action();
    }
    public override bool Active()
    {
        // Without the target chosen in Action, activation fails before base.Active runs.
        if (TargetEnemy == null)
            return false;
        if (!base.Active())
            return false;
        AddTarget(TargetEnemy, null, EPlayEffectPosition.Feet, true);
        // The strike count is reset on every activation, so the iAttackMaxCount budget applies per
        // cast.
        iAttackCount = 0;
        return true;
    }
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        if (EffectIndex1 > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(EffectIndex1, Victim.thisGameObject);
            if (eff != null)
                eff.PlayEffect(Victim.GetBip001Position());
        }

        return true;
    }
    protected override void Tick()
    {
        if (Owner.isDied || !Owner.isSpawn)
        {
            RemoveAllTargets();
            return;
        }
        // iAttackCount is shared by all targets, so with several targets the budget is split among
        // them rather than given to each.
        if (iAttackMaxCount <= iAttackCount)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            // Advancing TickTime by one period instead of setting it to Time.time keeps the
            // schedule fixed. With TickTime 10, fTickSeconds 2 and Time.time 15, the target
            // strikes now and TickTime becomes 12. The next Tick strikes again (14), then waits
            // until 16.
            if (Targets[i].TickTime + fTickSeconds <= Time.time)
            {
                Targets[i].TickTime += fTickSeconds;

                Unit enemyUnit = Targets[i].Target;

                GC.AttackRadius(Owner, this, Targets[i].Target.tr.position, fRadius);

                iAttackCount++;

                // When SmartIterator returns 0, i is not advanced and the same index is examined
                // again; any other value moves on to the next element.
                if (SmartIterator(enemyUnit) == 0)
                    continue;
            }
            ++i;
        }
    }
}
