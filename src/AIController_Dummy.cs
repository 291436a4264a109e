/*
 * Runs the base state machine but accepts only CrowdControl, Wait, Died and Exit, so the unit
 * idles in Wait until crowd control arrives, and that ends with the unit dying.
 */
using UnityEngine;
using System.Collections;

public class AIController_Dummy : AIController
{
    protected override IEnumerator StartFSM()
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
            NextState = State.None;
            OnEnterState(state);
            yield return StartCoroutine(state.ToString());
            OnExitState(state);
        }

        Owner.MoveStop(true);
    }

    public override void ChangeState(State WantedState, bool bForceChange = false)
    {
        // Filtering here drops the inherited states' own FindTarget and HuntTarget requests.
        if (WantedState == State.CrowdControl || WantedState == State.Wait || WantedState == State.Died || WantedState == State.Exit)
        {
            base.ChangeState(WantedState, bForceChange);
        }
    }

    protected override IEnumerator CrowdControl()
    {
        Owner.MoveStop(false);
        while (IsContinue(State.CrowdControl))
        {
            yield return new WaitForSeconds(0.1f);

            // Polls every 0.1 s. When time runs out, or when any request other than CrowdControl
            // or Exit is queued, Owner.Died is called instead of resuming.
            if (Owner.CC_EndTime < Time.time)
            {
                break;
            }
        }

        if (NextState != State.CrowdControl && NextState != State.Exit)
        {
            Owner.Died();
        }
    }
}
