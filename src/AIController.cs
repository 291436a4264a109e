/*
 * Drives a unit's behaviour as a coroutine state machine. StartFSM waits until Start has found the
 * GameController, then repeatedly moves the queued NextState into state and runs the coroutine
 * whose method name matches that enum value. Each state coroutine loops while IsContinue holds and
 * leaves by calling ChangeState, which only queues a request; the switch happens when the
 * coroutine returns. Owner, set through SetOwner, and GC are read by almost every state. The IsCan
 * queries let other code allow or refuse control and skills based on the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController : MonoBehaviour
{

    /// <summary>
    /// StartFSM starts a state by passing the value's name as a string, so each value that gets run
    /// must have a coroutine method of exactly that spelling. Exit is never run: queuing it ends
    /// the loop.
    /// </summary>
    public enum State
    {
        None,

        Wait,
        Ready,
        FindTarget,
        MoveTo,
        HuntTarget,
        UsingSkill,
        UsingMoveSkill,
        Died,
        MoveNextArea,
        MoveToBattleArea,
        CrowdControl,
        DisableNormalAction,
		Exit,
    };

    /// <summary>
    /// Set by Start. StartFSM spins until it is true, so GC is assigned before any state runs.
    /// </summary>
    protected bool bStarted = false;

    protected State state = State.None;
    /// <summary>
    /// Pending request written by ChangeState. None means nothing is queued, and StartFSM consumes
    /// the request each cycle.
    /// </summary>
    protected State NextState = State.None;

    public State currentState { get { return state; } }
    public State nextState { get { return NextState; } }

    protected Unit Owner = null;
    protected GameController GC = null;

    void Start()
    {
        // Needs an object carrying GameController.tagName with a GameController component in the
        // scene.
        GC = GameObject.FindGameObjectWithTag(GameController.tagName).GetComponent<GameController>();

        bStarted = true;
    }

    public void SetOwner(Unit ut)
    {
        Owner = ut;
    }

    void OnEnable()
    {
        // Each enable starts a fresh StartFSM, which resets state to None and queues Wait.
        StartCoroutine(StartFSM());
    }

    /// <summary>
    /// True while cmpState is running and nothing is queued, so any queued request ends a state
    /// loop at its next check.
    /// </summary>
    protected bool IsContinue(State cmpState)
    {
        return state == cmpState && NextState == State.None;
    }

    /// <summary>
    /// The first queued request wins. Later ones are dropped unless bForceChange is set, and a
    /// queued Died can't be replaced even by force. Example: ChangeState(FindTarget) then
    /// ChangeState(Wait) leaves FindTarget queued, while ChangeState(Wait, true) replaces it.
    /// </summary>
    public virtual void ChangeState(State WantedState, bool bForceChange = false)
    {
        if (NextState != State.None && bForceChange == false)
            return;

        if (NextState == State.Died)
            return;

        NextState = WantedState;
    }

    protected void OnEnterState(State InState)
    {

    }

    protected void OnExitState(State InState)
    {
        // Ends a skill that is still running, when Owner.isUsingSkill_ExceptDash is set, unless
        // the next state is a skill state, so chained skills aren't cut off at the switch.
        if (Owner.isUsingSkill_ExceptDash && NextState != State.UsingSkill && NextState != State.UsingMoveSkill)
        {
            Owner.SkillEnd();
        }
    }

    public bool IsUsingSkillState()
    {
        // Also counts a queued skill state, so it reports true in the gap between the request and
        // the switch.
        if (state == State.UsingSkill || state == State.UsingMoveSkill || nextState == State.UsingSkill || nextState == State.UsingMoveSkill)
        {
            return true;
        }

        return false;
    }

    public bool IsCanUseUltimateSkill()
    {
        // Refused while idle, travelling, under crowd control or dead, and while an ultimate is
        // already running. A running non-ultimate skill doesn't block it.
        if (state == State.None || state == State.Ready || state == State.Wait || state == State.MoveNextArea || state == State.MoveToBattleArea || state == State.CrowdControl || state == State.Died)
            return false;

        if (Owner.isUsingSkill && Owner.CurrentSkill != null && Owner.CurrentSkill.Type == Skill.ESkillType.Ultimate)
        {
            return false;
        }

        return true;
    }

    public bool IsCanControl()
    {
        // Same list as IsCanSkillControl plus DisableNormalAction.
        if (state == State.None || state == State.Ready || state == State.Wait || state == State.MoveNextArea || state == State.MoveToBattleArea || state == State.CrowdControl || state == State.UsingSkill || state == State.UsingMoveSkill || state == State.DisableNormalAction || state == State.Died)
            return false;

        return true;
    }

    public bool IsCanSkillControl()
    {
        // Leaves out DisableNormalAction, so skills can still be ordered while normal actions are
        // disabled.
        if (state == State.None || state == State.Ready || state == State.Wait || state == State.MoveNextArea || state == State.MoveToBattleArea || state == State.CrowdControl || state == State.UsingSkill || state == State.UsingMoveSkill || state == State.Died)
            return false;

        return true;
    }

    public bool IsCanSelect()
    {
        if (state == State.Died || state == State.Exit)
            return false;

        return true;
    }

    protected virtual IEnumerator MoveNextArea()
    {
        // Spreads departures over 0.1–1.5 s.
        yield return new WaitForSeconds(Random.Range(0.1f, 1.5f));

        float fRepathTime = Time.time + 5.0f;
        
        SpawnPoint NextSP = null;
        NextSP = GC.FindSpawnPointAreaBySlot(Owner.GetRealTeamIndex(), GC.currentArea, Owner.playerStartSlot);

        // vDest is read after MoveToSpawnPoint has set the owner's destination.
        Owner.MoveToSpawnPoint(NextSP);
        Vector3 vDest = Owner.destination;

        while (IsContinue(State.MoveNextArea))
        {
            // Copying the feet height turns the 1.0 test into a horizontal distance, so a height
            // difference at the spawn point can't stop arrival.
            vDest.y = Owner.GetFeetPosition().y;
            if (Owner.isTargetReached && Vector3.Distance(vDest, Owner.GetFeetPosition()) < 1.0f)
            {
                ChangeState(State.Wait);
                break;
            }

            // The first repath comes after 5 s, then one every 3 s.
            if (fRepathTime < Time.time)
            {
                Owner.MoveTo(vDest, false);
                fRepathTime = Time.time + 3.0f;
            }

            yield return new WaitForSeconds(Random.Range(0.5f, 1f));
        }
    }

    /// <summary>
    /// Nothing here leaves Wait; another caller must queue a state.
    /// </summary>
    protected virtual IEnumerator Wait()
    {
        while (IsContinue(State.Wait))
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Clears the target and travels to the destination already set on Owner, reissuing the path
    /// each second until it is reached, then queues FindTarget.
    /// </summary>
    protected virtual IEnumerator MoveTo()
    {
        float fRepathTime = Time.time + 1.0f;
        Owner.unitTarget = null;

        while (IsContinue(State.MoveTo))
        {
            yield return new WaitForSeconds(0.1f);

            if (Owner.isTargetReached)
            {
                ChangeState(State.FindTarget);
            }
            else if (fRepathTime < Time.time)
            {
                Owner.MoveTo(Owner.destination, false);
                fRepathTime = Time.time + 1.0f;
            }
        }
    }

    protected virtual IEnumerator MoveToBattleArea()
    {
        float fStartTime = Time.time;
        float fRepathTime = Time.time + 3.0f;
        Vector3 vDest = GC.vCurrentAreaTriggerPos;
        // Jitters the goal by up to ±1 on x and z, and rolls a new jitter at each 3 s repath.
        vDest.x += Random.Range(-1f, 1f);
        vDest.z += Random.Range(-1f, 1f);
        Owner.MoveTo(vDest, false);

        while (IsContinue(State.MoveToBattleArea))
        {
            // The 20 s limit moves on to FindTarget even if the unit never arrives.
            if (Owner.isTargetReached || (Time.time - fStartTime > 20.0f) )
            {
                ChangeState(State.FindTarget);
                break;
            }

            if (fRepathTime < Time.time)
            {
                vDest = GC.vCurrentAreaTriggerPos;
                vDest.x += Random.Range(-1f, 1f);
                vDest.z += Random.Range(-1f, 1f);
                Owner.MoveTo(vDest, false);
                fRepathTime = Time.time + 3.0f;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    protected virtual IEnumerator StartFSM()
    {
        state = State.None;

        while (bStarted == false)
        {
            yield return null;
        }

        ChangeState(State.Wait);

		while (NextState != State.Exit)
		{
            state = NextState;
            // Clearing before the coroutine starts is what lets the state's own ChangeState calls
            // be accepted.
            NextState = State.None;
            OnEnterState(state);
            yield return StartCoroutine(state.ToString());
            // Runs after the state's coroutine has queued NextState, which OnExitState needs to
            // decide whether to end a skill.
            OnExitState(state);
		}

        Owner.MoveStop(true);
    }

    protected virtual IEnumerator Ready()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

        // The loop repeats the request every 0.1 s, but while one is queued ChangeState ignores
        // repeats and IsContinue fails at the next check.
        while (IsContinue(State.Ready))
        {
            ChangeState(State.FindTarget);
            yield return new WaitForSeconds(0.1f);
        }
    }

    protected virtual IEnumerator Died()
    {
        // The guard in ChangeState only protects Died while it is still queued. Once it is
        // running, any request ends it.
        while (IsContinue(State.Died))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Ticks every 0.1–0.2 s: attack when able; in range, stop or re-penetrate; otherwise repath
    /// every 1–2 s. On ticks with no repath due, it checks progress toward the target, first after
    /// 2 s, then every 1 s.
    /// </summary>
    protected virtual IEnumerator HuntTarget()
    {
        float fRepathTime = 1.5f;

        float fRepenetrateTime = Time.time + 2.0f;
        Unit Target = Owner.unitTarget;

        float fCheckPointTime = Time.time + 2.0f;
        fRepathTime = Time.time + 0.1f;

        float fTargetDist = 0;

        // With no target, FindTarget is queued and the loop below never runs because IsContinue is
        // false.
        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }
        else
        {
            Owner.CheckPenetrateAndMove();
            fTargetDist = Vector3.Distance(Target.GetFeetPosition(), Owner.GetFeetPosition());
        }
        
        while (IsContinue(State.HuntTarget))
        {
            while (Owner.PauseState != Unit.EPauseState.None)
            {
                yield return null;
            }

            // Other code can change Owner.unitTarget during a hunt. A new target resets the
            // distance baseline and makes a repath due at once.
            if (Target != Owner.unitTarget)
            {
                Target = Owner.unitTarget;

                if(Target == null)
                {
                    ChangeState(State.FindTarget);
                    // continue re-tests IsContinue, which now fails, so the coroutine ends without
                    // yielding.
                    continue;
                }
                fTargetDist = Vector3.Distance(Target.GetFeetPosition(), Owner.GetFeetPosition());
                fCheckPointTime = Time.time + 2.0f;
                fRepathTime = Time.time;
            }

            if (!GC.IsValidEnemy(Owner, Target, true))
            {
                ChangeState(State.FindTarget);
                continue;
            }
            else
            {
                if (Owner.IsCanAttack())
                {
                    Owner.AttackAction();
                }
                else if (Owner.IsInAttackRange(Target))
                {
                    // A unit that is moving or still on its path is stopped so it can attack. A
                    // stopped unit re-penetrates at most every 2 s, and no earlier than 0.5 s
                    // before endTime_Attack.
                    if (Owner.canMove || !Owner.isTargetReached)
                    {
                        Owner.MoveStop(true);
                    }
                    else if (fRepenetrateTime < Time.time && Owner.endTime_Attack - 0.5f < Time.time)
                    {
                        Owner.CheckPenetrateAndMove();
                        fRepenetrateTime = Time.time + 2.0f;
                    }
                }
                else if (fRepathTime <= Time.time)
                {
                    if (!Owner.isFindingPath)
                    {
                        Owner.MoveToTarget(false);
                    }
                    fRepathTime = Time.time + Random.Range(1.0f, 2.0f);
                }
                else if (fCheckPointTime < Time.time)
                {
                    float fTempDist = Vector3.Distance(Target.GetFeetPosition(), Owner.GetFeetPosition());

                    // Example: with a baseline of 8, a reading of 8 or more drops the target
                    // unless isLockTarget is set; a reading of 6 becomes the new baseline.
                    if (fTempDist >= fTargetDist && !Owner.isLockTarget)
                    {
                        ChangeState(State.FindTarget);
                        continue;
                    }

                    fTargetDist = fTempDist;
                    fCheckPointTime = Time.time + 1.0f;
                }

                yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            }
        }
    }

    /// <summary>
    /// Drops the current target, then polls GC.FindBestTarget every 0.1–0.2 s. It queues HuntTarget
    /// when a target is found, or stops and queues Wait if no enemy exists.
    /// </summary>
    protected virtual IEnumerator FindTarget()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));

        Unit Target = Owner.unitTarget;
        Owner.unitTarget = null;

        while (IsContinue(State.FindTarget))
        {
            if (!GC.IsExistEnemy(Owner))
            {
                Owner.MoveStop(true);
                ChangeState(State.Wait);
            }
            else
            {
                Target = GC.FindBestTarget(Owner);
                if (Target != null)
                {
                    Owner.unitTarget = Target;
                    ChangeState(State.HuntTarget);
                }
                else
                {
                    yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
                }
            }
        }
    }

    protected virtual IEnumerator UsingSkill()
    {
        while (IsContinue(State.UsingSkill))
        {
            while (Owner.PauseState == Unit.EPauseState.Pause)
            {
                yield return null;
            }

            // Stays while isUsingSkill is set and the unit cool-down end time, when positive,
            // hasn't passed. Only Pause halts the check; other pause states don't.
            if (!Owner.isUsingSkill || (Owner.endTime_UnitCoolDown > 0 && Owner.endTime_UnitCoolDown < Time.time))
            {
                if (Owner.unitTarget != null)
                {
                    ChangeState(State.HuntTarget);
                }
                else
                {
                    ChangeState(State.FindTarget);
                }

                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Also reached when another state was queued mid-skill. The skill ends unless the next
        // state is also a skill state.
        if (NextState != State.UsingSkill && NextState != State.UsingMoveSkill)
        {
            Owner.SkillEnd();
        }
    }

    /// <summary>
    /// Repeats UsingSkill's loop and exit rules for the UsingMoveSkill state.
    /// </summary>
    protected virtual IEnumerator UsingMoveSkill()
    {
        while (IsContinue(State.UsingMoveSkill))
        {
            while (Owner.PauseState == Unit.EPauseState.Pause)
            {
                yield return null;
            }

            if (!Owner.isUsingSkill || (Owner.endTime_UnitCoolDown > 0 && Owner.endTime_UnitCoolDown < Time.time))
            {
                if (Owner.unitTarget != null)
                {
                    ChangeState(State.HuntTarget);
                }
                else
                {
                    ChangeState(State.FindTarget);
                }

                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (NextState != State.UsingSkill && NextState != State.UsingMoveSkill)
        {
            Owner.SkillEnd();
        }
    }

    /// <summary>
    /// Stops the unit and checks every frame until CC_EndTime passes.
    /// </summary>
    protected virtual IEnumerator CrowdControl()
    {
        Owner.MoveStop(false);
        while (IsContinue(State.CrowdControl))
        {
            yield return null;

            if (Owner.CC_EndTime < Time.time)
            {
                break;
            }
        }

        // A timeout or any queued request other than these three gets a forced FindTarget. A
        // queued Died still survives, because ChangeState keeps it even against force.
        if (NextState != State.CrowdControl && NextState != State.Exit && NextState != State.DisableNormalAction)
        {
            ChangeState(State.FindTarget, true);
        }
    }

    /// <summary>
    /// Freezes the owner by clearing canMove and canSearch, stopping it and setting the animation
    /// speed to 0, then waits until isIceMan is false.
    /// </summary>
    protected virtual IEnumerator DisableNormalAction()
    {
        Owner.canMove = false;
        Owner.canSearch = false;

        Owner.MoveStop(false);

        if (Owner.currentAnimState != null)
        {
            Owner.currentAnimState.speed = 0;
        }

        while (IsContinue(State.DisableNormalAction))
        {
            yield return null;

            if (Owner.isIceMan == false)
            {
                break;
            }
        }

        if (Owner.currentAnimState != null)
        {
            Owner.currentAnimState.speed = 1;
        }

        // A queued skill is re-queued unchanged. Any other request except DisableNormalAction,
        // Exit or CrowdControl, or no request at all, becomes FindTarget.
        if (NextState == State.UsingMoveSkill || NextState == State.UsingSkill)
        {
            ChangeState(NextState, true);
        }
        else if(NextState != State.DisableNormalAction && NextState != State.Exit && NextState != State.CrowdControl)
        {
            ChangeState(State.FindTarget,true);
        }
    }
}
