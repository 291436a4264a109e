using UnityEngine;

/// <summary>
/// A piercing shot that flies out through a turn point to a side point, then turns back to its
/// owner, hitting each enemy once on the way out and once on the way back.
/// </summary>
public class Projectile_BoomerangPiercing : Projectile_TargetPiercing
{
	Vector3 vReOrigin, vMove;
	int iLeg;
	float fReturnTime;

	public bool isTurning { get { return iLeg >= 2; } }

	public void SetBoomerangValues(Vector3 reOriginPos, Vector3 movePos)
	{
		vReOrigin = reOriginPos;
		vMove = movePos;
		iLeg = 0;
	}

	protected override void Begin(float fValue)
	{
		fReturnTime = fValue;
		iLeg = 0;
		base.Begin(fValue);
		vReOrigin = vMove = vPos + vDir * 5f;
	}

	protected override float GetSpeed(float fValue)
	{
		return res != null && res.fSpeed > 0f ? res.fSpeed : DefaultSpeed;
	}

	protected override void Update()
	{
		if (!bPlaying || bPause) return;
		Vector3 goal = iLeg == 0 ? vReOrigin : iLeg == 1 ? vMove : (Owner != null && !Owner.isDied ? Owner.GetCenterPosition() : vReOrigin);
		if (iLeg == 2 && fReturnTime > 0f)
			fSpeed = Mathf.Max(fSpeed, (goal - vPos).magnitude / fReturnTime);
		bool arrived = MoveTo(goal);
		HitPassing();
		if (!arrived) return;
		if (++iLeg == 2) HitUnits.Clear();
		else if (iLeg > 2) Finish();
	}
}
