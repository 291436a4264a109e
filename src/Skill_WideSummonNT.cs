/*
 * The same summoned-bomb skill with no grace period, so only fMinWaitSeconds and fForSeconds gate
 * each explosion.
 */
using UnityEngine;

//*************************************************************************
// Declaration Class
//*************************************************************************
public class Skill_WideSummonNT : Skill_WideSummon
{
	protected override float GetBombWaitTime()
	{
		return 0f;
	}
}
