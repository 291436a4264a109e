/*
 * Runs a timed aura around the owner that damages nearby enemies at a fixed interval.
 * SetParameters evaluates the duration, radius, tick interval, max-HP damage rate and damage cap
 * from the skill resource's formulas, and reads two effect ids. Active registers the owner as a
 * tracked target with the body effect at its feet. From then on, Tick drives the skill: for each
 * entry it calls TickDamage once per interval and drops the entry when its duration has passed.
 * TickDamage hits every unit in the current area that is not on the entry's team and lies inside
 * the radius.
 */
using UnityEngine;

public class Skill_FuryAttack : Skill
{
    /// <summary>
    /// Each tuning value is kept in a CryptoFloat and is read and written only through the float
    /// property next to it.
    /// </summary>
    protected CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_FuryAttack_ForSeconds", 0.0f);
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    protected CryptoFloat encryptedRadius = new CryptoFloat("Skill_FuryAttack_Radius", 0.0f);
    protected float fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    protected CryptoFloat encryptedDamageTickTime = new CryptoFloat("Skill_FuryAttack_TickTime", 0.0f);
    protected float fDamageTickTime
    {
        get { return encryptedDamageTickTime.value; }
        set { encryptedDamageTickTime.value = value; }
    }

    protected CryptoFloat encryptedDamage = new CryptoFloat("Skill_FuryAttack_Damage", 0.0f);
    /// <summary>
    /// This is the fraction of the victim's max HP dealt per tick. SetParameters has already
    /// divided it by 100.
    /// </summary>
    protected float fDamageRateMaxHP
    {
        get { return encryptedDamage.value; }
        set { encryptedDamage.value = value; }
    }

    protected CryptoFloat encryptedDamageMax = new CryptoFloat("Skill_FuryAttack_Damage", 0.0f);
    protected float fDamageMax
    {
        get { return encryptedDamageMax.value; }
        set { encryptedDamageMax.value = value; }
    }

    /// <summary>
    /// These are the effect ids from Param6 and Param7. They start at 0.
    /// </summary>
    int iEffectBody = 0;
    int iEffectDamage = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Each value is the resource formula evaluated at the skill level. Param4 is a percentage,
        // so it is scaled by 0.01; for example, 5 becomes 0.05.
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDamageTickTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fDamageRateMaxHP = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fDamageMax = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

        int tempData = 0;
        // When a parameter is not an integer, TryParse fails and the previous effect id is kept.
        if (int.TryParse(Res_Skill.Param6, out tempData))
        {
            iEffectBody = tempData;
        }
        if (int.TryParse(Res_Skill.Param7, out tempData))
        {
            iEffectDamage = tempData;
        }
        PrecacheEffect(iEffectBody, 1);
        PrecacheEffect(iEffectDamage, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim,
        Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }

    public override bool Active()
    {
        if (!base.Active()) { return false; }

        // This only runs after base.Active succeeds. It makes the owner the tracked entry that
        // Tick later uses as the aura's centre.
        Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectBody, Owner.thisGameObject, true);
        AddTarget(Owner, effect, EPlayEffectPosition.Feet);

        return true;
    }

    /// <summary>
    /// The centre is the Target's feet. Units on the Target's team are skipped, so when the Target
    /// is the owner, only units of other teams take damage.
    /// </summary>
    void TickDamage(Unit Target)
    {
        bool bIsHeavyAttack = false;
        bool IsCritical = false;
        bool bEvasion = false;

        float fDmgRadius = fRadius;

        for (int iv = 0; iv < GC.GetCurrentAreaUnitNum(); ++iv)
        {
            Unit V = GC.GetCurrentAreaUnit(iv);
            if (V.GetTeamIndex() == Target.GetTeamIndex()) { continue; }

            if (V.IsInRadius(Target.GetFeetPosition(), fDmgRadius))
            {
                // The damage is the smaller of maxHP × rate and the cap. For example, with maxHP
                // 10000 and rate 0.05 the result is 500, which a cap of 300 lowers to 300.
                float fDamage = Mathf.Min((float)V.GetMaxHP() * fDamageRateMaxHP, fDamageMax);

                float fOrigDamage = fDamage;
                // The three flags are declared once per TickDamage call and are not reset between
                // victims. Any value TakeDamage writes into them through ref is passed on to the
                // next victim.
                V.TakeDamage(Target, ref fDamage, ref bIsHeavyAttack, ref IsCritical, ref bEvasion, this, ref fOrigDamage);

                // The damage effect plays only for a positive id. It is placed at the victim's
                // centre position.
                if (iEffectDamage > 0)
                {
                    Effect effectDamage = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, V.thisGameObject, true);
                    if (effectDamage != null)
                    {
                        effectDamage.PlayEffect(V.GetCenterPosition());
                    }
                }
            }
        }
    }


    protected override void Tick()
    {
        // If the owner is dead, every entry is removed and nothing is ticked.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        // The index is advanced by hand so that removing an entry does not skip the one that
        // slides into its slot.
        for (int i = 0; i < Targets.Count; )
        {
            // TickTime moves forward by exactly one interval, not to the current time. If three
            // intervals passed in one frame, one hit lands now and the others land on the
            // following frames. For example, with a 1s interval, TickTime 0 and Time 3.2, the hit
            // applies and TickTime becomes 1.
            if (Targets[i].TickTime + fDamageTickTime <= Time.time)
            {
                TickDamage(Targets[i].Target);
                Targets[i].TickTime += fDamageTickTime;
            }

            // An entry expires once the time is strictly past StartTime plus the duration. If
            // RemoveTarget reports a removal, the same index is checked again.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }

            ++i;
        }
    }
}
