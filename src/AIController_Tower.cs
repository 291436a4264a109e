/*
 * Gives a tower an AI that never moves. HuntTarget attacks in place while GC still counts the
 * target a valid enemy and falls back to FindTarget when the target is lost; MoveNextArea only
 * waits and then switches to Wait.
 */
using UnityEngine;
using System.Collections;

public class AIController_Tower : AIController
{	
	protected override IEnumerator HuntTarget()
	{
		Unit Target = Owner.unitTarget;

		if (Target == null)
		{
			ChangeState(State.FindTarget);
		}
		
		while (IsContinue(State.HuntTarget))
		{
			// The hunt holds here, with no attack, for as long as the unit is paused.
			while (Owner.PauseState != Unit.EPauseState.None)
			{
				yield return null;
			}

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

				yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
			}
		}
	}

	protected override IEnumerator MoveNextArea()
	{
		yield return new WaitForSeconds(Random.Range(0.1f, 1.5f));
		ChangeState(State.Wait);
	}
}
