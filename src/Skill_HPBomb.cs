/*
 * Lets a unit plant a timed bomb on the enemy with the lowest HP rate and detonate it after a
 * delay. Action picks the target and clears the plant flag. Active then fires a projectile or a
 * direct attack at that target. On the first damage calculation, CalcSkillDamage plants the bomb
 * and registers the victim as a timed target. Tick detonates each target whose timer has run out,
 * attacking everything within fBombRadius of its feet. Because the plant flag persists between
 * calls, every later damage calculation in the same activation uses the bomb rate instead of the
 * first-hit rate.
 */
using UnityEngine;

public class Skill_HPBomb : Skill
{
    static readonly string name_DamageRate = "Skill_HPBomb_DamageRate";
    static readonly string name_ForSeconds = "Skill_HPBomb_Seconds";
    static readonly string name_BombDamageRate = "Skill_HPBomb_BombDamageRate";
    static readonly string name_BombRadius = "Skill_HPBomb_BombRadius";

    /// <summary>
    /// Level-dependent values are kept in CryptoFloat holders and are read only through the private
    /// properties below, never stored as plain floats.
    /// </summary>
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedBombDamageRate = new CryptoFloat(name_BombDamageRate, 0);
    CryptoFloat encryptedBombRadius = new CryptoFloat(name_BombRadius, 0);

    private float fDamageRate
    {
        set
        {
            encryptedDamageRate.value = value;
        }

        get
        {
            return encryptedDamageRate.value;
        }
    }
    private float fForSeconds
    {
        set
        {
            encryptedForSeconds.value = value;
        }

        get
        {
            return encryptedForSeconds.value;
        }
    }
    private float fBombDamageRate
    {
        set
        {
            encryptedBombDamageRate.value = value;
        }

        get
        {
            return encryptedBombDamageRate.value;
        }
    }
    private float fBombRadius
    {
        set
        {
            encryptedBombRadius.value = value;
        }

        get
        {
            return encryptedBombRadius.value;
        }
    }

    /// <summary>
    /// These effect indices come from Param5 to Param8. When a parameter is not an integer,
    /// TryParse fails and the field keeps its previous value, which is 0 on first use.
    /// </summary>
    private int iEffectPlantBomb;
    private int iEffectBombing;
    private int iEffectExplosionBomb;
    private int iEffectDamage;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so an evaluated 150 becomes a multiplier of 1.5.
        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Param3 is truncated to an int before scaling, so 87.9 becomes 87 and then 0.87.
        fBombDamageRate = ((int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;
        fBombRadius = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel));

        int iEffect = 0;
        if (int.TryParse(Res_Skill.Param5, out iEffect))
        {
            iEffectPlantBomb = iEffect;
        }
        if (int.TryParse(Res_Skill.Param6, out iEffect))
        {
            iEffectBombing = iEffect;
        }

        if (int.TryParse(Res_Skill.Param7, out iEffect))
        {
            iEffectExplosionBomb = iEffect;
        }
        if (int.TryParse(Res_Skill.Param8, out iEffect))
        {
            iEffectDamage = iEffect;
        }

        PrecacheEffect(iEffectPlantBomb, 1);
        PrecacheEffect(iEffectBombing, 1);

        PrecacheEffect(iEffectExplosionBomb, 1);
        PrecacheEffect(iEffectDamage, 1);
    }

    /// <summary>
    /// TargetEnemy is chosen in Action and used by Active and GetLookatTarget. bPlantBomb tells
    /// CalcSkillDamage whether this activation has already planted its bomb.
    /// </summary>
    Unit TargetEnemy;
    bool bPlantBomb;

    public override void Action()
    {
        // The flag is cleared before the target search, so the next damage calculation plants a
        // new bomb.
        bPlantBomb = false;

        TargetEnemy = GC.FindTarget_LowestHPRate(Owner, false, true, true);
        // With no target, base.Action is skipped and nothing further happens.
        if (TargetEnemy == null)
            return;

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (false == base.Active())
        {
            return false;
        }

        if (TargetEnemy == null)
        {
            return false;
        }


        // A positive BulletResID sends a pooled projectile from skill bone 0; otherwise the attack
        // goes through GC.Attack at once.
        if (Res_Skill.BulletResID > 0)
        {
            Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            projectile.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }


        return true;
    }


    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // This defaults to the first-hit rate and is replaced by fBombDamageRate once the bomb has
        // been planted.
        var DamageRateValue = fDamageRate;

        if (false == bPlantBomb)
        {
            // Plant Bomb
            Effect eft_bomb = Singleton<EffectPool>.instance.GetEffect(iEffectPlantBomb, Victim.gameObject);
            if (eft_bomb != null)
            {
                eft_bomb.PlayEffect(Victim.GetFeetPosition());
            }
            eft_bomb = Singleton<EffectPool>.instance.GetEffect(iEffectBombing, Victim.gameObject);
            // The victim joins Targets carrying the bombing effect at its feet. Tick uses this
            // entry's StartTime to decide when it explodes.
            AddTarget(Victim, eft_bomb, EPlayEffectPosition.Feet);

            bPlantBomb = true;
        }
        else
        {
            // Bombing
            DamageRateValue = fBombDamageRate;

            // The hit effect is fetched without a parent object and played at the victim's centre.
            Effect eft = Singleton<EffectPool>.instance.GetEffect(iEffectDamage);

            if (eft != null)
            {
                eft.PlayEffect(Victim.GetCenterPosition());
            }
        }


        // Both branches end here, so the chosen rate and iStep always come from
        // GetSkillDamageRate_AddedProperty.
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, DamageRateValue, out iStep);

        return true;
    }

    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            // The comparison is strict. With StartTime 10 and fForSeconds 3, the bomb explodes on
            // the first Tick after time 13.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                // 폭파
                Effect eft = Singleton<EffectPool>.instance.GetEffect(iEffectExplosionBomb);
                if (eft != null)
                {
                    eft.PlayEffect(Targets[i].Target.GetBip001Position());
                }

                // The unit is cached before the radius attack so the checks that follow still
                // refer to it if the entry at i changes.
                Unit tgt = Targets[i].Target;
                GC.AttackRadius(Owner, this, Targets[i].Target.GetFeetPosition(), fBombRadius);


                // When SmartIterator returns 0, i is not advanced and the same slot is examined
                // again.
                if (0 == SmartIterator(tgt))
                {
                    continue;
                }

                // After a successful removal i also stays put. Only a target that is neither at 0
                // nor removed moves the loop on through i++.
                if (RemoveTarget(tgt))
                {
                    continue;
                }
            }
            i++;
        }
    }


    public override bool IsUsable()
    {
        if (false == base.IsUsable())
        {
            return false;
        }

        // Even after the base checks pass, use is further gated by Utility.Math.IsInRandom(0.9f,
        // 1).
        return Utility.Math.IsInRandom(0.9f, 1);
    }

}
