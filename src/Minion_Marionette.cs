/*
 * Runs a summoned unit whose behaviour depends on the summon type passed to Summon. Normal summons
 * act like an ordinary minion. The other types refuse targeting, knockback and crowd control, and
 * ActionDisappear and Stay also stand still and stop instead of attacking. Summon places the unit
 * by location mode, spawns it, copies the owner's max HP, starts the life timer and builds only
 * the skills one requested action needs. Update takes animation names queued by PushCommend one at
 * a time and forces the matching skill. EndLife plays an effect and despawns; it is reached from
 * the life timer, the action-disappear deadline, animation end and a teammate check started in
 * OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Minion_Marionette : Minion
{
	/// <summary>
	/// Only Normal can be targeted, touched, knocked back or crowd-controlled. NoneTarget still
	/// moves and keeps its AI. ActionDisappear and Stay count as objects that cannot move and
	/// report Wait. ActionDisappear alone skips the life timer and ends through
	/// fWaitActionDisappear instead.
	/// </summary>
	public enum eSummonType
	{
		Normal,
		NoneTarget,
		ActionDisappear,
		Stay,
	}

    /// <summary>
    /// UpdateSpawnPosition handles None, Forward and AttachBehindTop; Custom matches no case, so
    /// the position is left as it was. AttachBehindTop also keeps tracking the owner every frame in
    /// Update.
    /// </summary>
    public enum eSummonLocation
    {
        None,
        Forward,
        AttachBehindTop,
        Custom
    }

    eSummonType SummonType;

    eSummonLocation SummonLocation;

    /// <summary>
    /// Seconds that WaitLife waits before calling EndLife; it is held in a CryptoFloat and read and
    /// written through fLifeTime.
    /// </summary>
    CryptoFloat LifeTime = new CryptoFloat("MarionetteLifeTime", 0f);

    /// <summary>
    /// FIFO of animation names from PushCommend. A name is dequeued only while CurrentAction is
    /// empty, so queued actions run strictly one after another.
    /// </summary>
    Queue<string> ActionCommends = new Queue<string>();

    /// <summary>
    /// Empty means no action is in progress. A name that ProcessAction cannot complete stays here
    /// and is retried every frame, and the queue waits behind it.
    /// </summary>
    string CurrentAction = string.Empty;

    /// <summary>
    /// Set after the first InitNeedSkills run, so a later Summon on the same component adds no
    /// skills.
    /// </summary>
    bool isInitSkills;

    public override bool isImpossibleTargeting
    {
        get
        {
            return SummonType != eSummonType.Normal;
        }
    }

    public override bool canTouchType
    {
        get
        {
            return SummonType == eSummonType.Normal;
        }
    }

    /// <summary>
    /// True for ActionDisappear and Stay. UpdateSummonType disables movement, the character
    /// controller and the AI for these, and CheckPosition and GetAIState short-circuit on it.
    /// </summary>
    bool isObject
    {
        get
        {
            return (SummonType != eSummonType.Normal) && (SummonType != eSummonType.NoneTarget);
        }
    }

    /// <summary>
    /// Non-Normal summons discard every push: stored momentum is zeroed and the knockback end time
    /// is reset, so knockback can never move them.
    /// </summary>
    public override Vector3 momentum
    {
        set
        {
            if (SummonType != eSummonType.Normal)
            {
                Momentum = Vector3.zero;
                EndTime_KnockBack = 0f;
            }
            else
            {
                base.momentum = value;
            }
        }
    }

    /// <returns><c>true</c>, if the unit can be crow control, <c>false</c> otherwise.</returns>
    /// <param name="sk">Sk.</param>
    public override bool TryCrowdControl(Skill sk)
    {
        if (SummonType != eSummonType.Normal)
        {
            return false;
        }

        return base.TryCrowdControl(sk);
    }

    public float fLifeTime 
    {
        get
        {
            return LifeTime.value;
        }

        set
        {
            LifeTime.value = value;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Runs on every enable, so the teammate check restarts when the object is reactivated.
        StartCoroutine("MyTeamCheckTick");
    }

    /// <summary>
    /// Factory that adds the component to the given GameObject and then runs the instance Create;
    /// `new` hides the base static factory.
    /// </summary>
    public new static Unit Create(GameObject go, int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
    {
        Minion_Marionette mm = go.AddComponent<Minion_Marionette>();
        mm.Create(iResIndex, InGC, InOwner, skSummon);
        return mm;
    }


    public override bool Create(int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
    {
        base.Create(iResIndex, InGC, InOwner, skSummon);
        // Reset to zero here; the real duration arrives with Summon.
        fLifeTime = 0f;
        return true;
    }

    /// <summary>
    /// Only yields one frame; placement and skill setup for this class happen in Summon instead.
    /// </summary>
    protected override IEnumerator DelayStart()
    {
        yield return null;
    }

    /// <summary>
    /// Stamps spawn and regen times with the current time, enables acController (with its effect
    /// cache and shadow) and daController when present, clears the death state and activates the
    /// GameObject. It then registers an info HUD only for targetable summons and fires the spawn
    /// delegate.
    /// </summary>
    public override void PostSpawn()
    {
        fSpawnedTime = Time.time;
        fRegenTime = Time.time;
        if (null != acController)
        {
            acController.enabled = true;
            acController.CachedEffect();
            acController.SetActiveShadow(true);
        }
        if (null != daController)
        {
            daController.enabled = true;
        }

        bIsDied = false;
        DiedTime = 0f;
        thisGameObject.SetActive(true);

        if (isImpossibleTargeting == false)
        {
            UnitInfoHUDManager.instance.Active(this);
        }

        if (null != delegate_Spawn)
            delegate_Spawn(this);
    }

    /// <summary>
    /// Base skill setup is skipped; skills are built lazily by InitNeedSkills during Summon.
    /// </summary>
    protected override void InitSkills()
    {
        // 아무것도 하지 않음.
    }

    /// <summary>
    /// Builds Skill components for one action. The ultimate is added only when SkillAction is
    /// "Ultimate" and the creature has a positive ultimate index. Every hero skill the hero has a
    /// level for is added whatever the action. A common skill is added only when its SkillAnims
    /// entry equals the action. Each skill gets its own new GameObject, and the component type is
    /// resolved by name from ClassName. Example: with "SkillB" in slot 1 of SkillAnims, only that
    /// common skill and the leveled hero skills are built.
    /// </summary>
    void InitNeedSkills(string SkillAction)
    {
        if (isInitSkills)
        {
            return;
        }

        // UltimateSkill reads -1 when the creature has none, so the 0 < test also skips that case.
        int skillIndex = res_Creature.UltimateSkill; //0 - 궁극기
        if (0 < skillIndex && string.Equals("Ultimate", SkillAction))
        {
            ResSkill resskill_0 = ResourceManager.instance.GetResSkill(skillIndex);
            GameObject go = new GameObject(Skill.name + resskill_0.Index.ToString());
            UltimateSkill = go.AddComponent(Type.GetType(resskill_0.ClassName)) as Skill;
            UltimateSkill.Init(resskill_0, Skill.ESkillType.Ultimate, res_Creature.UltimateSkill_Anim, this, GC, heroInfo.GetSkillLevel(skillIndex));
            Skills.Add(UltimateSkill);
            if (GetTeamIndex() != 0 || Utility.Game.IsAutoPlayMode(SceneController.Mode) || isFirend)
                UltimateSkill.SetAutoAI(true);
        }

        for (int i = 0; i < ResCreature.HeroSkillNum; ++i) //1,2 - 히어로 전용
        {
            skillIndex = res_Creature.GetHeroSkill(i);
            int curHeroSkillLv = heroInfo.GetSkillLevel(skillIndex);
            // Hero skills need a level above zero but are not filtered by the action name.
            if (curHeroSkillLv > 0)
            {
                if (skillIndex > 0)
                {
                    ResSkill resskill_2 = ResourceManager.instance.GetResSkill(skillIndex);
                    GameObject go = new GameObject(Skill.name + resskill_2.Index.ToString());
                    HeroSkill = go.AddComponent(Type.GetType(resskill_2.ClassName)) as Skill;
                    HeroSkill.Init(resskill_2, Skill.ESkillType.Hero, res_Creature.HeroSkill_Anim, this, GC, curHeroSkillLv);
                    Skills.Add(HeroSkill);
                    HeroSkill.SetAutoAI(true);
                }
            }
        }

        for (int i = 0; i < ResCreature.SkillNum; ++i)//3,4,5,6 - 공용스킬
        {
            skillIndex = res_Creature.GetSkill(i);
            int curHeroSkillLv = heroInfo.GetSkillLevel(skillIndex);
            if (curHeroSkillLv > 0 && skillIndex > 0)
            {
                // Matches by slot position: SkillAnims[i] belongs to the skill returned by
                // GetSkill(i).
                if (string.Equals(res_Creature.SkillAnims[i], SkillAction))
                {
                    ResSkill resskill_3 = ResourceManager.instance.GetResSkill(skillIndex);
                    GameObject go = new GameObject(Skill.name + resskill_3.Index.ToString());
                    Skill skill = go.AddComponent(Type.GetType(resskill_3.ClassName)) as Skill;
                    skill.Init(resskill_3, Skill.ESkillType.Normal, res_Creature.SkillAnims[i], this, GC, curHeroSkillLv);
                    Skills.Add(skill);
                    skill.SetAutoAI(true);
                }
            }
        }

        // Final pass: auto AI is switched off for every Ultimate and Normal skill in the list,
        // overriding the SetAutoAI calls above; Hero skills added here keep it on.
        for (int i = 0; i < Skills.Count; ++i)
        {
            if (Skills[i].Type == Skill.ESkillType.Ultimate || Skills[i].Type == Skill.ESkillType.Normal)
            {
                Skills[i].SetAutoAI(false);
            }
        }

        isInitSkills = true;
    }

    /// <summary>
    /// ActionDisappear and Stay summons never attack; each attack attempt only stops movement and
    /// reports Normal.
    /// </summary>
    public override AttackActionResult AttackAction(Unit InTarget = null)
    {
        if (SummonType == eSummonType.ActionDisappear || SummonType == eSummonType.Stay)
        {            
            MoveStop(true);
            return AttackActionResult.Normal;
        }
        else
        {
            return base.AttackAction(InTarget);
        }
    }

    /// <summary>
    /// The order matters. Type and location must be set before UpdateSpawnPosition and
    /// UpdateSummonType read them. Placement happens before Spawn. The lifetime must be stored
    /// before UpdateSummonType starts WaitLife, which reads it.
    /// </summary>
    public void Summon(Vector3 vOwnerPos, float life, eSummonType InSummonType, eSummonLocation InSummonLoc, string NeedSkillAction = null, bool InUseOwnerAttackPower = false)
    {
        base.bUseOwnerAttackPower = InUseOwnerAttackPower;

        SummonLocation = InSummonLoc;
        SummonType = InSummonType;

        UpdateSpawnPosition();

        Spawn(true);

        MoveStop(false);

        SetHP(GetOwner().GetMaxHP());

        fLifeTime = life;

        UpdateSummonType();

        InitNeedSkills(NeedSkillAction);
    }

    /// <summary>
    /// The duration is read once when the coroutine starts, so changing fLifeTime later does not
    /// affect a running timer.
    /// </summary>
    IEnumerator WaitLife()
    {
        yield return new WaitForSeconds(fLifeTime);

        EndLife();
    }

    /// <summary>
    /// 만료시간 종료
    /// </summary>
    public void EndLife()
    {
        // An already-dead summon returns at once, so repeated calls from the timer, the team check
        // and AnimEnd do not replay the effect or despawn twice.
        if (isDied)
            return;

        // Clearing the deadline stops Update and AnimEnd from calling EndLife again.
        fWaitActionDisappear = 0f;

        // The pooled effect may be unavailable; a null result simply skips playback.
        Effect ef = EffectPool.instance.GetEffect(3108, null, false, false, true, 0f, 0f);
        if (ef != null)
        {
            ef.PlayEffect(GetFeetPosition());
        }

        Spawn(false);
    }

    /// <summary>
    /// Sets the position from the owner's feet plus offsets along the owner's tr vectors. Example,
    /// with the owner at (0,0,0), facing +z and up +y: None gives (0,0,-1). Forward with no nearby
    /// target gives (0,0.2,1.5). AttachBehindTop gives (0,0.5,-0.5).
    /// </summary>
    void UpdateSpawnPosition()
    {
        switch (SummonLocation)
        {
            case eSummonLocation.None:
                {
                    Vector3 vOwnerPos = GetOwner().GetFeetPosition() + (GetOwner().tr.forward * -1f);

                    SetPosition(vOwnerPos);
                    tr.rotation = GetOwner().tr.rotation;
                    ResetScale();
                }
                break;
            case eSummonLocation.Forward:
                {
                    Vector3 vOwnerPos = GetOwner().GetFeetPosition() + (GetOwner().tr.forward * 1.5f);

                    Vector3 vNearPos = Vector3.zero ;
                    float fdist = 10f;
                    // A nearest position found within 10 units of the forward point replaces it;
                    // otherwise the forward point is kept.
                    if( GetOwner().GetNearestPositionTarget(vOwnerPos, ref vNearPos, fdist, true, true) == true )
                    {
                        vOwnerPos = vNearPos ;
                    }
                    else
                    {
                        vOwnerPos = GetOwner().GetFeetPosition() + (GetOwner().tr.forward * 1.5f);
                    }

                    vOwnerPos.y += 0.2f;
                    SetPosition(vOwnerPos);
                    tr.rotation = GetOwner().tr.rotation;
                    ResetScale();
                }
                break;
            case eSummonLocation.AttachBehindTop:
                {
                    Vector3 vOwner = Vector3.zero;
                    vOwner = GetOwner().GetFeetPosition() + (GetOwner().tr.forward * -0.5f) + (GetOwner().tr.up * 0.5f);
                    SetPosition(vOwner);
                    // RotateTowards turns at most 5·deltaTime radians per call, so at spawn the
                    // summon only starts turning; Update finishes the turn over later frames.
                    tr.rotation = Quaternion.LookRotation(Vector3.RotateTowards(tr.forward, GetOwner().tr.forward, 5f * Time.deltaTime, 0f));
                }
                break;
        }
    }

    /// <summary>
    /// Starts the life timer for every type except ActionDisappear and switches movement, the
    /// character controller and the AI off for object types. If the battle has already begun, it
    /// also joins the current area unit list, and it starts searching for a target only when that
    /// add succeeds.
    /// </summary>
    void UpdateSummonType()
    {
        if (SummonType != eSummonType.ActionDisappear)
        {
            StartCoroutine(WaitLife());
        }

        canMove = !isObject;

        characterCtrl.enabled = canMove;
        aiController.enabled = canMove;

        if (GC.battleState == GameController.BattleState.BattleBegin)
        {
            if (GC.AddCurrentAreaUnit(this) == true)
                ChangeAIState(AIController.State.FindTarget, false);
        }
    }

    /// <summary>
    /// Null or empty names are dropped; duplicates are kept and each runs separately.
    /// </summary>
    public void PushCommend(string AnimName)
    {
        if (string.IsNullOrEmpty(AnimName))
        {
            return;
        }

        ActionCommends.Enqueue(AnimName);
    }

    public override void Update()
    {
        base.Update();
        UpdateMarionetteAction();

        // Zero means no deadline is armed; once an armed deadline passes, the summon ends.
        if (fWaitActionDisappear > 0f && fWaitActionDisappear <= Time.time)
        {
            EndLife();
        }

        // 위치만 변경하는 소환수 중 갑자기 시점이 변경되면 이상하게 보이기에 갱신하도록 한다.
        if(SummonLocation == eSummonLocation.AttachBehindTop)
        {
            Vector3 vOwner = Vector3.zero;
            vOwner = GetOwner().GetFeetPosition() + (GetOwner().tr.forward * -0.5f) + (GetOwner().tr.up * 0.5f);

            // Speed is twice the remaining distance per second, so the summon eases in and slows
            // near the target. Example: 1 unit away at 60 fps gives 2 × 1/60 ≈ 0.033 units this
            // frame.
            if (tr.position != vOwner)
            {
                // 부드럽게 이동하도록
                float fDist = Vector3.Distance(tr.position, vOwner) * 2.0f;
                tr.position = Vector3.MoveTowards(tr.position, vOwner, fDist * Time.deltaTime);
            }
            tr.rotation = Quaternion.LookRotation(Vector3.RotateTowards(tr.forward, GetOwner().tr.forward, 5f * Time.deltaTime, 0f));
        }
    }

    /// <summary>
    /// Does one step per frame: it either processes the current action or dequeues the next one,
    /// never both. A newly dequeued action therefore first runs on the following frame.
    /// </summary>
    void UpdateMarionetteAction()
    {
        if (!string.IsNullOrEmpty(CurrentAction))
        {
            if (ProcessAction() == true)
            {
                if (SummonType == eSummonType.ActionDisappear)
                {
                    // Each successful action re-arms the deadline 10 seconds ahead; AnimEnd can
                    // end the summon sooner.
                    fWaitActionDisappear = Time.time + 10f;
                }
                CurrentAction = string.Empty;
            }
        }
        else
        {
            if (ActionCommends.Count > 0)
            {
                CurrentAction = ActionCommends.Dequeue();
            }
        }
    }

    /// <summary>
    /// Only these five animation names can complete; any other name returns false and stays
    /// current.
    /// </summary>
    bool ProcessAction()
    {
        switch (CurrentAction)
        {
            case "SkillA":
            case "SkillB":
            case "SkillC":
            case "Ultimate":
            case "Leader":
                return ForceUseSkill(CurrentAction);
        }

        return false;
    }

    /// <summary>
    /// Triggers the first skill whose AniName matches. It returns false when none match, for
    /// example when InitNeedSkills built no skill for that action.
    /// </summary>
    bool ForceUseSkill(string AnimName)
    {
        for (int i = 0; i < Skills.Count; ++i)
        {
            if (string.Equals(Skills[i].AniName, AnimName))
            {
                Skills[i].Action();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns to idle unless dead. Once an ActionDisappear deadline is armed, the next animation
    /// end ends the summon immediately.
    /// </summary>
    protected override void AnimEnd()
    {
        if (!isDied)
        {
            PlayIdle();
        }

        if (fWaitActionDisappear > 0f)
        {
            EndLife();
        }
    }

    /// <summary>
    /// Time.time deadline set in UpdateMarionetteAction and cleared in EndLife; zero means none.
    /// </summary>
    float fWaitActionDisappear;

    /// <summary>
    /// Every 0.2 seconds, scans the current area units for a living, non-summon unit on this team
    /// other than itself. If the scan runs past the last unit, EndLife is called; an empty area
    /// count ends the summon the same way.
    /// </summary>
    IEnumerator MyTeamCheckTick()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            int AliveIndex = 0;
            while (AliveIndex < GC.GetCurrentAreaUnitNum())
            {
                Unit ut = GC.GetCurrentAreaUnit(AliveIndex);
                if (ut.isSummon == false && ut != this)
                {
                    if (GetTeamIndex() == ut.GetTeamIndex())
                    {
                        if (ut.isDied == false)
                        {
                            break;
                        }
                    }
                }

                ++AliveIndex;
            }

            if (AliveIndex >= GC.GetCurrentAreaUnitNum())
            {
                // case..더이상 팀원 없음! 
                EndLife();
            }
        }
    }

#region Normal Minion에서 가상함수 override.
    protected override void CheckPosition(int iCheck = 0)
    {
        // Object-type summons never move, so the base position check is skipped for them.
        if (isObject)
            return;
        base.CheckPosition(iCheck);
    }

    public override AIController.State GetAIState()
    {
        // Object-type summons always report Wait, whatever the base AI state is.
        if (isObject)
            return AIController.State.Wait;
        return base.GetAIState();
    }
#endregion
}
