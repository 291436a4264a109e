/*
 * Gives a unit a two-mode skill. Used while its owner is not in the skill's target list, it adds
 * the owner, which hides it for the level-scaled time and sends it after the unit
 * GC.FindTarget_LowestHPRate returns. Used again while the owner is still listed, it strikes the
 * owner's current target with a bullet or a direct attack, scaled in CalcSkillDamage. SkillAction
 * picks the mode once per use into bIsAttack, and PlayShakeCamera, ProxyAttackAction and Active
 * all branch on it. Tick drops the owner once the hide time runs out, which returns the skill to
 * hide mode.
 */
using UnityEngine;

public class Skill_HideAttack : Skill
{
    /// <summary>
    /// The static name strings below are set when the type initializes, before any instance field
    /// initializer runs, so these can use them though they are declared later.
    /// </summary>
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedMoveSpeed = new CryptoFloat(name_MoveSpeed, 0f);

    private static readonly string name_ForSeconds  = "Skill_HideAttack_Seconds";
    private static readonly string name_DamageRate  = "Skill_HideAttack_DamageRate";
    private static readonly string name_MoveSpeed   = "Skill_HideAttack_MoveSpeed";

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private float fMoveSpeedRate
    {
        get { return encryptedMoveSpeed.value; }
        set { encryptedMoveSpeed.value = value; }
    }

    private int iEffectDamage;
    private bool bIsAttack;
    private Unit TargetEnemy;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is used as seconds; Param2 and Param3 are percentages turned into fractions, so a
        // Param2 of 150 gives a damage rate of 1.5.
        fForSeconds    = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        fDamageRate     = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
        fMoveSpeedRate  = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;

        int iTempIdx;
        // If Param4 does not parse, iEffectDamage keeps its earlier value, which starts at 0 and
        // then skips the hit effect in CalcSkillDamage.
        if (int.TryParse(Res_Skill.Param4, out iTempIdx))
        {
            iEffectDamage = iTempIdx;
        }

        Singleton<EffectPool>.instance.ForcePrecache((int)Effect.type.Hiding_01, 1);
    }

    protected override void SkillAction(string AniName)
    {
        // The owner still being in Targets means an earlier use put it there and its time has not
        // run out, so this use attacks.
        bIsAttack = (FindTarget(Owner) != null);

        TargetEnemy = null;
        if (bIsAttack)
        {
            // The target is captured now so Active hits the unit chosen at cast time even if the
            // owner's target changes during the animation.
            TargetEnemy = Owner.unitTarget;
            Owner.SkillAction(AniName, this);
        }
        else
        {
            Active();
        }
    }

    public override void PlayShakeCamera(ResSkill.eShakeType InType)
    {
        if (bIsAttack)
        {
            base.PlayShakeCamera(InType);
        }
    }

    public override bool ProxyAttackAction(Unit Actor)
    {
        if (!bIsAttack)
        {
            Action();
            return true;
        }
        return false;
    }

    public override bool Active()
    {
        if (!base.Active()) { return false; }

        if (bIsAttack)
        {
            if (TargetEnemy == null)
            {
                return true;
            }

            if (Res_Skill.BulletResID > 0)
            {
                Projectile AppliedProjectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                AppliedProjectile.Play(  Owner
                                        , TargetEnemy
                                        , Owner.GetSkillEventBoneLocation(0)
                                        , this
                                        , Projectile.EDamageType.NormalDamage
                                        , 0f, 0f, 1f
                                        , null
                                        , 0.0f);
            }
            else
            {
                GC.Attack(Owner, TargetEnemy, this);
            }

            // Unlocking after the hit frees the owner to pick a new target; the hide branch does
            // not unlock.
            Owner.UnLockTarget();
        }
        else
        {
            // Hide mode puts the owner in Targets, which also turns the next SkillAction into an
            // attack until Tick expires the entry.
            AddTarget(Owner);        
        }

        return true;
    }

    /// <summary>
    /// The run speed bonus is returned for any unit passed in, hidden or not.
    /// </summary>
    public override float GetAddRunSpeed_Rating(Unit ut) { return fMoveSpeedRate; }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage
        , ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The incoming damage is multiplied by what GetSkillDamageRate_AddedProperty returns for
        // the Param2 fraction, which also fills iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffectDamage > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true);

            if (eff != null)
            {
                eff.PlayEffect(Victim.GetCenterPosition());
            }
        }

        return true;
    }


    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
        {
            return false;
        }

        // The hide lasts fForSeconds, the same span Tick uses to drop the owner from Targets.
        ut.SetHide(fForSeconds);

        Unit TargetUnit = GC.FindTarget_LowestHPRate(ut, false, true, false);
        if (TargetUnit != null)
        {
            ut.HuntTarget(TargetUnit, true);
        }

        return true;
    }

    override protected void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        // The index only advances when nothing was removed, because a removal shifts the next
        // entry into the current slot; with fForSeconds 5, an entry started at time 10 goes at the
        // first Tick after time 15.
        for (int Index = 0; Index < Targets.Count;)
        {
            if (Targets[Index].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[Index].Target))
                {
                    continue;
                }
            }

            ++Index;
        }
    }
}
