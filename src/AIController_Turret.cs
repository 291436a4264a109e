/*
 * Runs a turret's AI with the same wait-then-loop state machine as the minion. Its MoveNextArea
 * only waits and returns to Wait. HuntTarget fires in place at whatever unit Owner.unitTarget
 * holds and checks again every 0.1 to 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AIController_Turret : AIController
{
	protected override IEnumerator StartFSM()
	{		
		state = State.None;
		
		while( bStarted == false )
		{
			yield return null;
		}
		
		ChangeState(State.FindTarget);
		while ( NextState != State.Exit )
		{
			state = NextState;
			NextState = State.None;
			
			OnEnterState(state);
			
			yield return StartCoroutine(state.ToString());
			
			OnExitState(state);
		}
		
		Owner.MoveStop();		
	}
	
	protected override IEnumerator MoveNextArea()
	{
		// UnityEngine.Random is written out in full because the System using also brings
		// System.Random into scope, which would make a bare Random ambiguous.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
		ChangeState(State.Wait);
	}

	protected override IEnumerator HuntTarget()
	{
		Unit Target = Owner.unitTarget;

		if (Target == null)
		{
			ChangeState(State.FindTarget);
		}
		
		while (IsContinue(State.HuntTarget))
		{
			while (Owner.PauseState != Unit.EPauseState.None)
			{
				yield return null;
			}

			// This picks up a target that was swapped in elsewhere on Owner.unitTarget; a swap to
			// null sends the turret back to FindTarget.
			if (Target != Owner.unitTarget)
			{
				Target = Owner.unitTarget;

				if (Target == null)
				{
                    ChangeState(State.FindTarget);
					continue;
				}
			}

			if (GC.IsValidEnemy(Owner, Target) == false)
			{
				ChangeState(State.FindTarget);
			}
			else
			{
				if (Owner.IsCanAttack())
				{
					Owner.AttackAction();
				}

				yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
			}
		}
	}
}
