/*
 * Variant of the dash chain that attacks the nearest enemies from farthest to nearest, then dashes
 * back to where it started before ending. During the chain the owner's model is scaled to zero and
 * the skill animation is frozen. SkillEnd restores both.
 */
using UnityEngine;

public class Skill_DeathblowEx : Skill_Deathblow
{
	private float fPrevAnimSpeed;
    /// <summary>
    /// Saved in MakeSequence so the final dash can return here.
    /// </summary>
    private Vector3 StartPos = Vector3.zero;

	protected override void SkillAction(string AniName)
	{
		Owner.SkillAction(AniName, this, 0.0f);
	}

	public override bool Active()
	{
		if (!base.Active())		return false;

		AnimationState state = Owner.UnitAnim[AniName];
		if (state == null)		return false;

		// The animation speed is kept so SkillEnd can restore it after freezing it at zero.
		fPrevAnimSpeed = state.speed;
		state.speed = 0;

		Owner.model.transform.localScale = Vector3.zero;

		return true;
	}

	protected override void Raid(bool bNeedRetarget = false)
	{
		if (bIsDisable)		return;

		// This always reads the entry at iAttackCount, including on the first raid, where it is
		// entry 0.
		TargetEnemy = listSequence[iAttackCount];

		Owner.UnLockTarget();
		Owner.unitTarget = TargetEnemy;

		StartCoroutine(Fire());
	
		Owner.SetImpossibleTargeting(3.0f);
	}


	public override void SkillEnd()
	{
		base.SkillEnd();

		Owner.UnitAnim[AniName].speed = fPrevAnimSpeed;

		Owner.model.transform.localScale = Vector3.one;
		Owner.PlayIdle();
	}

	/// <summary>
	/// Comparison for List.Sort that orders units by distance from the owner, nearest first.
	/// </summary>
	private int SortDistance(Unit ut1, Unit ut2)
	{
		float fDist1 = Vector3.Distance(ut1.GetFeetPosition(), Owner.GetFeetPosition()); 
		float fDist2 = Vector3.Distance(ut2.GetFeetPosition(), Owner.GetFeetPosition()); 
		if (fDist1 < fDist2) return -1;
		else if (fDist1 > fDist2) return 1;
		return 0;
	}

    protected override void Projectile_Callback(Unit Attacker, Unit Victim)
    {
        GC.Attack(Owner, TargetEnemy, this);
        if (iAttackCount < iMaxCount)
        {
            Raid(true);
        }
        else
        {
			// Instead of ending at once, the owner travels back to StartPos, and the skill ends
			// when that trip completes.
			ToOriginalPosition();
        }
    }

	/// <summary>
	/// Takes the nearest targetable enemies, up to iOrigMaxCount, and lowers iMaxCount to how many
	/// were found. The order is reversed so the farthest of them is hit first. With six enemies and
	/// a count of 4, the four nearest are hit from the fourth-nearest down to the nearest.
	/// </summary>
	protected override void MakeSequence()
	{	
        StartPos = Owner.GetFeetPosition();

        iAttackCount = 0;
		listSequence.Clear();

		enemies.Clear();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit Unit = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(Unit, false, true, true, true, false))	continue;

			enemies.Add(Unit);
		}

		enemies.Sort(new System.Comparison<Unit>(SortDistance));

		iMaxCount = Mathf.Min(iOrigMaxCount, enemies.Count);
		for (int i = 0; i < iMaxCount; ++i)
		{
			listSequence.Add(enemies[i]);
		}
		listSequence.Reverse();

		// With no enemies the list stays empty, and the base Active then fails.
		if (listSequence.Count <= 0)	return;

		Owner.UnLockTarget();
		Owner.unitTarget	= listSequence[0];
		TargetEnemy		= Owner.unitTarget;
	}

    private void Projectile_Callback_OriginalPosition(Unit Attacker, Unit Victim)
    {
        Owner.SkillEnd();
    }

	private void DashEnd_Callback_OriginalPosition(Unit ut)
	{
		ut.canMove		= false;
		ut.canSearch	= false;

		if (Res_Skill.BulletResID <= 0)
		{
			Projectile_Callback_OriginalPosition(Owner, Owner);
		}
	}


	/// <summary>
	/// With a projectile resource, the trip back also fires a projectile whose callback ends the
	/// skill. Otherwise the dash end does so, and the speed stays as last set by Fire.
	/// </summary>
	private void ToOriginalPosition()
	{
		if (Res_Skill.BulletResID > 0)
		{
	        float fEnemyDist = Vector3.Distance(StartPos, Owner.GetFeetPosition());
	        if (fEnemyDist > 5.0f)
	        {
	            fCurrentSpeed = fProjectileSpeed * (fEnemyDist / 5.0f);
	        }
	        else
	        {
	            fCurrentSpeed = fProjectileSpeed;
	        }
			Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
			proj.Play(Owner, TargetEnemy, Owner.GetFeetPosition(), this, Projectile.EDamageType.Callback, 0, 0, 1.0f, new Projectile.Callback(Projectile_Callback_OriginalPosition), fCurrentSpeed);
		}
        DashToOriginalPosition();
	}

	private void DashToOriginalPosition()
	{
        Owner.Dash(StartPos, 0.0f, DashController.eCurveType.Basic, fCurrentSpeed, new Unit.delegate_Dash(DashEnd_Callback_OriginalPosition));
	}
}
