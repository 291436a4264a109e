/*
 * Runs a lingering cold area around the owner's target. SetParameters reads the level-scaled
 * values from the skill resource. Active records the start and tick clocks, remembers the owner's
 * target as the enemy to chase, and spawns an effect at that target's feet. Update drifts the
 * effect toward the chased enemy, which may be swapped once per fMaxChangeTime. Tick keeps Targets
 * matched to the enemies inside fAtkRadius of the effect and, every fTickSeconds, splits
 * fDamageRate among them as damage over time; once fForSeconds pass or the owner dies, the targets
 * are cleared.
 */
using UnityEngine;

public class Skill_BitterCold : Skill
{
    /// <summary>
    /// Keys handed to the CryptoFloat constructors below, one distinct key per stored stat.
    /// </summary>
    private static readonly string name_DamageRate     = "BitterCold_DamageRate";
    private static readonly string name_ForSeconds      = "BitterCold_FS";
    private static readonly string name_TickSeconds     = "BitterCold_TS";
    private static readonly string name_AtkRadius       = "BitterCold_AtkRadius";
    private static readonly string name_DecAtkSpeed     = "BitterCold_DAS";
    private static readonly string name_DecMoveSpeed    = "BitterCold_DMS";
    private static readonly string name_TickDamageRate  = "BitterCold_TickDamageRate";

    /// <summary>
    /// Each tunable stat is held in a CryptoFloat and read or written only through the private
    /// float properties below, so SetParameters and Tick never touch these fields directly.
    /// </summary>
    private CryptoFloat     encryptedDamageRate     = new CryptoFloat(name_DamageRate,  0);
    private CryptoFloat     encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0);
    private CryptoFloat     encryptedForSeconds     = new CryptoFloat(name_ForSeconds, 0);
    private CryptoFloat     encryptedTickSeconds    = new CryptoFloat(name_TickSeconds, 0);
    private CryptoFloat     encryptedAtkRadius      = new CryptoFloat(name_AtkRadius, 0);
    private CryptoFloat     encryptedDecAtkSpd      = new CryptoFloat(name_DecAtkSpeed, 0);
    private CryptoFloat     encryptedDecMovSpd      = new CryptoFloat(name_DecMoveSpeed, 0);

    /// <summary>
    /// Total damage multiplier for the whole area per tick; Tick divides it by the current target
    /// count to get fTickDamageRate.
    /// </summary>
    private float           fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }

        set
        {
            encryptedDamageRate.value = value;
        }
    }

    private float fTickDamageRate
    {
        get
        {
            return encryptedTickDamageRate.value;
        }

        set
        {
            encryptedTickDamageRate.value = value;
        }
    }

    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }

        set
        {
            encryptedForSeconds.value = value;
        }
    }

    private float fTickSeconds
    {
        get
        {
            return encryptedTickSeconds.value;
        }

        set
        {
            encryptedTickSeconds.value = value;
        }
    }

    private float fAtkRadius
    {
        get
        {
            return encryptedAtkRadius.value;
        }

        set
        {
            encryptedAtkRadius.value = value;
        }
    }

    private float fDecAtkSpeed
    {
        get
        {
            return encryptedDecAtkSpd.value;
        }

        set
        {
            encryptedDecAtkSpd.value = value;
        }
    }

    private float fDecMoveSpeed
    {
        get
        {
            return encryptedDecMovSpd.value;
        }

        set
        {
            encryptedDecMovSpd.value = value;
        }
    }

    /// <summary>
    /// Defaults that SetParameters replaces when Param8 and Param7 parse as integers; an index of
    /// zero or less disables that effect.
    /// </summary>
    int     iEffIndex_Damage       = 2101;
    int     iEffIndex_Skill        = 4101;

    /// <summary>
    /// -1 marks the area as inactive. Tick only works while this is positive, Action resets it to
    /// -1, and Active sets it to Time.time.
    /// </summary>
    float   fStartTime      = -1f;

    /// <summary>
    /// Time of the last damage tick. It advances by exactly fTickSeconds per tick rather than being
    /// reset to Time.time, so ticks stay on a fixed schedule from activation.
    /// </summary>
    float   fTickTime       = -1f;

    Effect  effSkill             = null;
    /// <summary>
    /// Drift speed in world units per second for Update's MoveTowards; at 60 fps the effect moves
    /// at most 1.5 / 60 = 0.025 units per frame.
    /// </summary>
    float   fEffMoveSpeed        = 1.5f;
    Unit    TargetEnemy          = null;

    /// <summary>
    /// Accumulates frame time; when it reaches fMaxChangeTime (1 second), Update may pick a new
    /// enemy for the effect to drift toward.
    /// </summary>
    float   fCurChangeTime       = 0f;
    float   fMaxChangeTime       = 1f;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percent turned into a rate (50 gives 0.5). Param2, Param4, Param5 and Param6
        // are truncated to whole numbers first. Param5 and Param6 become negative rates, e.g. 20.7
        // gives 20 * -0.01 = -0.2.
        fDamageRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fForSeconds = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)); // 시간 얼려진 시간 
        fTickSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel));     // 1초 마다
        fAtkRadius = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel));     // 반경
        fDecAtkSpeed = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * -0.01f;   // 퍼센트 감소
        fDecMoveSpeed = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel)) * -0.01f;  // 퍼센트 감소

        // Effect
        int iIndex = 0;
        // Param7 overrides the skill effect index only when it parses; otherwise the field default
        // stays.
        if (int.TryParse(Res_Skill.Param7, out iIndex))
        {
            iEffIndex_Skill = iIndex;
        }
        // Positive indices are precached: one instance for the single area effect and three for
        // the per-hit damage effect.
        if (iEffIndex_Skill > 0)   PrecacheEffect(iEffIndex_Skill, 1);

        if (int.TryParse(Res_Skill.Param8, out iIndex))
        {
            iEffIndex_Damage = iIndex;
        }
        if (iEffIndex_Damage > 0)   PrecacheEffect(iEffIndex_Damage, 3);
    }

    /// <summary>
    /// Usable only when the owner has a target and at least one unit in the area passes
    /// IsCanTarget(pUnit, false, true); the loop returns at the first match.
    /// </summary>
    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        if (Owner.unitTarget == null)
        {
            Reason_CannotUse = Reason.NoTarget;
            return false;
        }

        // 주변에 적들이 있나 검사한다.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(pUnit, false, true))
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        // After the base AI checks pass, a 0.9-out-of-1 random roll decides.
        float fProb = 0.9f;
        return Utility.Math.IsInRandom(fProb, 1f);
    }

    /// <summary>
    /// Does nothing without a target. Otherwise it starts the base action and marks the area
    /// inactive, so Tick ignores it until Active runs.
    /// </summary>
    public override void Action()
    {
        if (Owner.unitTarget == null) return;

        base.Action();

        fStartTime = -1;
    }

    /// <summary>
    /// Resets the retarget timer and both clocks to now, so the first damage tick comes
    /// fTickSeconds later. It also snapshots the owner's target as the chased enemy. The old effect
    /// is turned off before a new one spawns, so effSkill tracks only one.
    /// </summary>
    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (Owner.unitTarget == null)
            return false;

        fCurChangeTime = 0f;
        fStartTime = Time.time;
        fTickTime = Time.time;
        TargetEnemy = Owner.unitTarget;

        TurnOffEffect();
        TurnOnEffect();

        return true;
    }

    /// <summary>
    /// Both rating overrides ignore the unit passed in and return the same negative rate for any
    /// unit.
    /// </summary>
    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fDecMoveSpeed;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fDecAtkSpeed;
    }

    /// <summary>
    /// Runs only while the area effect exists. Every fMaxChangeTime seconds it walks the living
    /// units of other teams. Each one that is not the current chase target wins a 0.5 roll to
    /// become it, so the last unit to win its roll is kept. The effect then moves toward
    /// TargetEnemy by at most fEffMoveSpeed * deltaTime.
    /// </summary>
    protected override void Update()
    {
        if (effSkill != null)
        {
            fCurChangeTime += Time.deltaTime;
            if (fCurChangeTime >= fMaxChangeTime)
            {
                // 타겟 변경 로직
                for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
                {
                    Unit pUnit = GC.GetCurrentAreaUnit(i);
                    if (pUnit.isDied) continue;

                    if (Owner.GetTeamIndex() != pUnit.GetTeamIndex())
                    {
                        if (pUnit != TargetEnemy && Utility.Math.IsInRandom(0.5f, 1f))
                        {
                            TargetEnemy = pUnit;
                        }
                    }
                }

                // The timer is reset to zero rather than reduced, so time past the threshold is
                // dropped.
                fCurChangeTime = 0f;
            }

            if (TargetEnemy != null)
                effSkill.cachedTransform.position = Vector3.MoveTowards(effSkill.cachedTransform.position, TargetEnemy.tr.position, fEffMoveSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// On owner death all targets are cleared at once. Otherwise, once fStartTime + fForSeconds is
    /// behind Time.time, targets are cleared, the area is marked inactive and the effect is turned
    /// off.
    /// </summary>
    protected override void Tick()
    {
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }


        // E.g. with fStartTime 10 and fForSeconds 5, the area stays live until Time.time passes
        // 15.
        if (fStartTime > 0f)
        {
            if (fStartTime + fForSeconds < Time.time)
            {
                RemoveAllTargets();
                fStartTime = -1;

                TurnOffEffect();
            }
            else
            {
                // 적 검출 및 타겟 삭제
                for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
                {
                    Unit pUnit = GC.GetCurrentAreaUnit(i);
                    // A living unit of another team is added once while it is within fAtkRadius of
                    // the effect, or of TargetEnemy when no effect exists. Any unit failing that
                    // test, allies included, is removed if registered, so the list follows the
                    // moving effect.
                    if (pUnit.isDied) continue;

                    // 반경 안에 있는 적
                    if (Owner.GetTeamIndex() != pUnit.GetTeamIndex() && TargetEnemy != null && pUnit.IsInRadius(effSkill != null ? effSkill.cachedTransform.position : TargetEnemy.tr.position, fAtkRadius))
                    {
                        TargetElement te = FindTarget(pUnit);
                        if (te == null)
                        {
                            // 없으면 등록
                            AddTarget(pUnit, null, EPlayEffectPosition.Feet, false, false);
                        }
                    }
                    else
                    {
                        TargetElement te = FindTarget(pUnit);
                        if (te != null)
                        {
                            // 있으면 삭제
                            RemoveTarget(pUnit);
                        }
                    }
                }

                // 데미지 체크
                if (fTickTime + fTickSeconds < Time.time)
                {
                    // At most one tick fires per call, and any backlog is paid on later calls.
                    // E.g. with fTickTime 10, fTickSeconds 1 and Time.time 12.5, this call deals
                    // damage and moves fTickTime to 11, so the next call can fire again.
                    fTickTime += fTickSeconds;

                    if( Targets.Count > 0 )
                    {
                        // The total rate is shared among the targets: fDamageRate 0.6 against 3
                        // targets gives 0.2 each, so more enemies in the area means less damage
                        // per enemy.
                        fTickDamageRate = fDamageRate / Targets.Count;
                        float fDamage = 0f;
                        float fOriDamage = 0f;
                        bool IsCritical = false;
                        bool bEvasion = false;
                        bool bPiercing = false;

                        // The index is advanced by SmartIterator(pUnit) rather than i++. pUnit is
                        // captured before TakeDamage, so the step is decided for the unit just
                        // hit.
                        for (int i = 0; i < Targets.Count;)
                        {
                            Unit pUnit = Targets[i].Target;
                            // Each target's damage is the controller's DoT value scaled by the
                            // shared rate. fOriDamage carries that value into TakeDamage, and the
                            // flags are reset for each target.
                            fDamage = GC.GetDoT(Owner, Targets[i].Target) * fTickDamageRate;
                            fOriDamage = fDamage ;
                            IsCritical = false;
                            bEvasion = false;
                            bPiercing = false;
                   
                            if (iEffIndex_Damage > 0)
                            {
                                // 타격 이펙트
                                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Targets[i].Target.thisGameObject, true, false, true, 0f, 0f);
                                if (eff) eff.PlayEffect(Targets[i].Target.GetBip001Position());
                            }

                            Targets[i].Target.TakeDamage(Owner, ref fDamage, ref IsCritical, ref bPiercing, ref bEvasion, this, ref fOriDamage, 0, true);

                            i += SmartIterator(pUnit);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the area effect attached to the owner and plays it at the feet of the owner's current
    /// target, after which Update moves it. Nothing spawns if the index is not positive or the pool
    /// returns nothing.
    /// </summary>
    void TurnOnEffect()
    {
        if (iEffIndex_Skill > 0)
        {
            effSkill = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false, false, true, 0f, 0f);
            if (effSkill)
                effSkill.PlayEffect(Owner.unitTarget.GetFeetPosition());
        }
    }

    /// <summary>
    /// Clearing effSkill also stops Update's drift and makes Tick measure the radius around
    /// TargetEnemy instead.
    /// </summary>
    void TurnOffEffect()
    {
        if (effSkill != null)
        {
            effSkill.TurnOffEffect(0.01f, false);
            effSkill = null;
        }
    }
}
