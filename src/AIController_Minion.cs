/*
 * Runs a minion's AI as a coroutine state machine: after bStarted turns true, StartFSM repeatedly
 * takes the pending NextState and runs the coroutine whose method name matches it, until the
 * pending state is Exit. FindTarget brings back a locked target that can still be targeted, or
 * else asks GC for the best enemy, or drops to Wait when no enemy exists. MoveNextArea keeps the
 * minion trailing its owner and switches to Wait once the owner's AI leaves MoveNextArea.
 */
using UnityEngine;
using System.Collections;

public class AIController_Minion: AIController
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
		
			// StartCoroutine with a string looks the method up by name, so every State value
			// reached here needs a coroutine method spelled the same way.
			yield return StartCoroutine(state.ToString());
			
			OnExitState(state);
		}

		Owner.MoveStop();		
	}

	protected override IEnumerator FindTarget()
	{
		yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));

		Unit Target = Owner.unitTarget;
		bool bLockTarget = Owner.isLockTarget;
		Owner.unitTarget = null;

		while (IsContinue(State.FindTarget))
		{
			if (Target != null && bLockTarget == true)
			{
				Owner.unitTarget = Target;
				if (Owner.IsCanTarget(Target, false, true, true,true,false))
				{
					ChangeState(State.HuntTarget);
					continue;
				}
				else
				{
					// set null
					Target = null;
					bLockTarget = false;
				}
			}

			if (GC.IsExistEnemy(Owner) == false)
			{
				Owner.MoveStop();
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

	protected override IEnumerator MoveNextArea()
	{
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));

		// The destination is half a unit behind the owner's feet along its facing: an owner at the
		// origin facing +Z gives (0, 0, -0.5).
		Vector3 vDest = Owner.GetOwner().GetFeetPosition() + (Owner.GetOwner().tr.forward * -0.5f);
		
		Owner.MoveTo(vDest);
		
		while (IsContinue(State.MoveNextArea))
		{
			vDest = Owner.GetOwner().GetFeetPosition() + (Owner.GetOwner().tr.forward * -0.5f);

			if( Owner.GetOwner().GetAIState() != State.MoveNextArea )
			{
				Owner.MoveTo(vDest);
				ChangeState(State.Wait);
			}
			else
			{
				Owner.MoveTo(vDest);
				
				yield return new WaitForSeconds(Random.Range(0.5f, 1f));
			}
		}
	}
}
