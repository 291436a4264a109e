/*
 * Counter-attack for the owner. When the owner is hit by a non-skill attack while the skill is
 * usable, it dashes backwards away from the attacker and summons a marionette that taunts that
 * attacker. When the skill later activates, LaunchSlash stops the back dash, picks the
 * lowest-defence enemy and dashes through it. During that dash, UpdateSlash attacks each queued
 * enemy that comes within fDamageRadius of the owner. EnemyUnit and SlashTargets carry state
 * between these steps, and SkillEnd resets them. Each SetParameters call spawns the marionette
 * that every later counter reuses.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_CounterAttack : Skill
{
    private const int iDamageEffect = 2036;
    private static readonly string name_DamageRate = "DamageRate_CA";
    private static readonly string name_DamageRadius = "DamageRadius_CA";
    private static readonly string name_BackDistance = "BackDistance_CA";
    private static readonly string name_ForSeconds = "ForSeconds_CA";

    /// <summary>
    /// This is created in SetParameters. SummonMinion uses it without a null check, so
    /// SetParameters must have run before the first counter.
    /// </summary>
    private Minion_Marionette Marionette;
    /// <summary>
    /// This is the unit to back away from and taunt. PostTakeDamage sets it, and LaunchSlash
    /// replaces it with the slash target.
    /// </summary>
    private Unit EnemyUnit = null;

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    private CryptoFloat encryptedBackDistance = new CryptoFloat(name_BackDistance, 0f);
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

    /// <summary>
    /// These are the enemies still waiting to be hit by the current slash. Each entry is removed
    /// once it is attacked or found dead.
    /// </summary>
    List<Unit> SlashTargets = new List<Unit>();

    private float fDamageRate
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

    private float fDamageRadius
    {
        get
        {
            return encryptedDamageRadius.value;
        }
        set
        {
            encryptedDamageRadius.value = value;
        }
    }

    private float fBackDistance
    {
        get
        {
            return encryptedBackDistance.value;
        }
        set
        {
            encryptedBackDistance.value = value;
        }
    }

    protected float fForSeconds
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

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage (150 becomes 1.5). Param2 to Param4 are used as evaluated.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
        fBackDistance = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel);

        // int.Parse throws on text that is not an integer, so Param5 must hold the marionette's
        // creature ID. The spawn reads Owner and GC, so both must already be set.
        int iMarionetteID = int.Parse(Res_Skill.Param5);
        Marionette = (Minion_Marionette)GC.Spawn(iMarionetteID, Owner.GetTeamIndex(), ResCreature.eType.Minion_Marionette, Vector3.zero, Quaternion.identity, Owner, this);
        Marionette.Spawn(); 
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.0f;
        TickTime = 0.0f;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Dash를 멈추게 함
        SlashTargets.Clear();
        Owner.DashEnd();
        EnemyUnit = null;
    }

    public override bool IsUsable()
    {
        // 게임 시작 시, 대사중이던가 하면, 스킬이 돌수가 있음.
        // 1초 딜레이를 준다. 
        Reason_CannotUse = Reason.Normal;
        
        // Any one of these blocks the counter: the battle has not begun or began less than 1 s
        // ago, the owner is dead or dashing or cannot use skills, it is on unit cooldown or
        // already in a skill state, the skill is on cooldown, or the owner is silenced.
        // Reason_CannotUse stays Normal for all of them.
        if (GC.battleState != GameController.BattleState.BattleBegin ||
            GC.BattleBeginStartTime + 1.0f > Time.time ||
            Owner.isDied || 
            Owner.isDashing == true ||
            Owner.IsCanSkillControl() == false || 
            Owner.endTime_UnitCoolDown > Time.time ||
            Owner.aiController.IsUsingSkillState() == true || 
            IsUsableCoolTime() == false || 
            Owner.isSilence == true)
            return false;

        return true;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // This always returns true. Only hits on the owner itself can trigger a counter.
        if (Victim != Owner)
            return true;

        if (IsUsable() == false)
            return true;

        // 구조물이 쓴 스킬은 제외, 또는 스킬로 공격 당한건 제외하고
        if(sk == null || sk.IsSkillAttack() == false)
        {
            EnemyUnit = Attacker;
            Action();
        }

        return true;
    }

    public override void Action()
    {
        base.Action();

        // BackDash runs before SummonMinion, and both read EnemyUnit. The marionette is summoned
        // at the owner's feet at the moment of this call.
        BackDash();
        SummonMinion();
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;
        
        LaunchSlash();

        return true;
    }

    /// <summary>
    /// 꼭두각시 인형 소환
    /// </summary>
    private void SummonMinion()
    {
        Marionette.Summon(Owner.GetFeetPosition(), GetSummonTime(fForSeconds), Minion_Marionette.eSummonType.Normal, Minion_Marionette.eSummonLocation.Forward);

        // 공격한 적에게 도발
        if (EnemyUnit != null)
            Marionette.TryTauntUnit(EnemyUnit);
    }

    /// <summary>
    /// 적이 날 공격한 경우, 적의 반대방향으로 버틈함.
    /// </summary>
    private void BackDash()
    {
        if (EnemyUnit == null)
            return;

        Owner.SetLookat(EnemyUnit.GetFeetPosition());

        // Example: with the owner at (0,0,0), the enemy at (3,0,4) and fBackDistance 5, dir is
        // (0.6,0,0.8) and the goal is (-3,0,-4). If both stand on the same spot, Unity normalizes
        // the zero vector to zero and the goal is the owner's own position.
        Vector3 dir = (EnemyUnit.GetFeetPosition() - Owner.GetFeetPosition()).normalized;

        float fCurDistance = fBackDistance;
        Vector3 vNewDir = Owner.GetFeetPosition() + dir * -fCurDistance;

        // 해당 위치가 갈수 없는 곳이면.. 트라이 한번     
        Vector3 vNewPos = Vector3.zero;
        // If a reachable point is found within 2.0 of the goal, it replaces the goal; otherwise
        // the raw goal is kept.
        if(Owner.GetNearestPositionTarget(vNewDir, ref vNewPos, 2.0f) == true)
        {
            vNewDir = vNewPos;
        }

        // 백스텝이니, 얼마나 뒤로 갈지 고려
        Owner.UnLockTarget();
        // The fourth argument scales with the intended distance (5 gives 20), and no callbacks are
        // passed.
        Owner.Dash(vNewDir, 0.1f, DashController.eCurveType.Custom1, fCurDistance * 4, null, null, null);
    }

    /// <summary>
    /// 다시 돌아오면서 공격
    /// </summary>
    private void LaunchSlash()
    {
        // 벽꿍
        Owner.DashEnd();

        SlashTargets.Clear();

        EnemyUnit = GC.FindTarget_LowestDef(Owner, false, true);
        if(EnemyUnit == null)
        {
            return;
        }

        // Every living unit on another team is queued, not only those on the path. UpdateSlash
        // decides by distance who is actually hit.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit target = GC.GetCurrentAreaUnit(i);

            // 적만
            if (target.GetTeamIndex() == Owner.GetTeamIndex())
                continue;

            if (target.isDied == true)
                continue;

            // 일단 넣음. Update에서 체크해서 데미지 넣어줌
            SlashTargets.Add(target);
        }

        Vector3 dir = (EnemyUnit.GetFeetPosition() - Owner.GetFeetPosition()).normalized;
        // The goal lies 1.5 units past the enemy along the owner-to-enemy line, so the dash goes
        // through it: with the owner at (0,0,0) and the enemy at (0,0,4), the goal is (0,0,5.5).
        Vector3 vNewPos = EnemyUnit.GetFeetPosition() + (dir * 1.5f);

        // 해당 위치가 갈수 없는 곳이면.. 트라이 한번
        Vector3 outPos = Vector3.zero;
        if (Owner.GetNearestPositionTarget(vNewPos, ref outPos, 2.0f) == true)
        {
            vNewPos = outPos;
        }

        // This is measured after any nearest-point correction. It feeds the dash's fourth argument
        // as in BackDash.
        float movedDistance = Vector3.Distance(vNewPos, Owner.tr.position);

        Owner.SetLookat(EnemyUnit.GetFeetPosition());
        Owner.UnLockTarget();

        Owner.unitTarget = EnemyUnit;
        // UpdateSlash is passed as the update callback and SlashEnd_Callback as the end callback.
        Owner.Dash(vNewPos, 0.0f, DashController.eCurveType.Custom1, movedDistance * 4, new Unit.delegate_Dash(SlashEnd_Callback), new Unit.delegate_UpdateDash(UpdateSlash), null);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The multiplier comes from GetSkillDamageRate_AddedProperty applied to fDamageRate, which
        // also fills iStep. The hit effect plays on every damage calculation.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect e = Singleton<EffectPool>.instance.GetEffect(iDamageEffect, Victim.thisGameObject, true, false);
        if (e != null)
            e.PlayEffect(Victim.GetBip001Position());

        return true;
    }

    private void UpdateSlash(Unit ut, float fDeltaTime)
    {
        if (SlashTargets.Count <= 0)
            return;

        // The index advances only when the current entry stays. Removed entries are not stepped
        // over.
        for(int i=0; i<SlashTargets.Count; )
        {
            Unit target = SlashTargets[i];

            if(target.isDied)
            {
                SlashTargets.RemoveAt(i);
                continue;
            }

            // 데미지 반경 안에 있으면 도착한걸로 간주
            if (Utility.Math.IsInRadius(target, Owner.tr.position, fDamageRadius) == true)
            {                
                // Each queued enemy is attacked once with a 1.0 factor and then dropped, so it
                // cannot be hit again in the same slash.
                GC.Attack(Owner, target, this, 1.0f);
                SlashTargets.Remove(target);
            }
            else
            {
                i++;
            }
        }

    }

    private void SlashEnd_Callback(Unit ut)
    {
        // After the slash, the dashing unit is left unable to move or search. The list is cleared
        // so that no one is hit once the dash is over.
        ut.canMove = false;
        ut.canSearch = false;
        SlashTargets.Clear();
    }
}
