/*
 * Moves a UI transform in local XY from one point to another over fMaxTime in fixed steps. The
 * path is a straight line, a gravity arc, or a line whose timing is reshaped by an AnimationCurve.
 * When time runs out it disables itself and runs OnFinishedMove.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIObjectMover2D : MonoBehaviour
{
	protected Transform mTr;
	
	public enum MoveType
	{
		Linear,
		Parabola,
		Graph
	}
		
	public float fMaxTime = 0.8f;
	public Vector2 to;
	public Vector2 from;
	public float fGR = 300f;
	[HideInInspector]
	public float fCurTime;
	Vector2 vel;

	MoveType eMoveType;

	public AnimationCurve[] animCurve;
	public int animIndex = 0;

	public List<EventDelegate> OnFinishedMove = new List<EventDelegate>();

	[HideInInspector]
	public new Transform cachedTransform
	{
		get	{
			if (mTr == null)
				mTr = transform;
			return mTr;
		}
	}
	public void SetPos(Vector2 InPos)
	{
		cachedTransform.localPosition = new Vector3(InPos.x, InPos.y, 0f);
		enabled = false;
	}

	public void MoveTo(MoveType InType, Vector2 InFrom, Vector2 InTo, float InMaxTime = 0f, int InAnimIndex = 0)
	{
		if (InType == MoveType.Graph)
			animIndex = InAnimIndex;

		to = InTo;
		from = InFrom;

		if (InMaxTime != 0)
			fMaxTime = InMaxTime;

		eMoveType = InType;

		// Parabola adds 0.5·fGR·T² to the vertical velocity so that gravity brings Y back to the
		// target at time T. Example: from (0,0) to (100,0) in 0.8 s with fGR 300 gives a velocity
		// of (125, 120), and at 0.8 s Y is 96 − 96 = 0.
		vel.x = (to.x - from.x) / fMaxTime;
		
		if (eMoveType == MoveType.Parabola)
			vel.y = ((to.y - from.y) + 0.5f * fGR * fMaxTime * fMaxTime) / fMaxTime;
		else
			vel.y = (to.y - from.y) / fMaxTime;
			
		ResetPostion();
	}

	public void ResetPostion()
	{
		// From here on, to is only a scratch position; FixedUpdate rewrites it on every step.
		to = from;
		fCurTime = 0f;
		enabled = true;
	}


	void FixedUpdate()
	{
		fCurTime = Mathf.Min(fCurTime + Time.fixedDeltaTime, fMaxTime);
		
		float tTime = fCurTime;
		
		if (eMoveType == MoveType.Graph)
		{

			float ratio = animCurve[animIndex].Evaluate(fCurTime/fMaxTime);
			
			// The end point is reached only when the curve evaluates to 1 at 1.
			tTime = fCurTime * ratio;
		}

		to.x = from.x + vel.x * tTime;

		if (eMoveType == MoveType.Parabola)
			to.y = from.y + vel.y * tTime - 0.5f * fGR * tTime*tTime;
		else	
			to.y = from.y + vel.y * tTime;
			
		cachedTransform.localPosition = new Vector3(to.x, to.y, 0f);
		
		if (fCurTime >= fMaxTime)
		{
			enabled = false;
			for (int i = 0; i < OnFinishedMove.Count; i++) OnFinishedMove[i].Execute();
		}

	}
}
