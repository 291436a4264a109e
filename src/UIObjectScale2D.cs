/*
 * Scales a UI transform in X and Y from one value to another over fMaxTime in fixed steps, either
 * linearly or with timing reshaped by an AnimationCurve, then disables itself and runs
 * OnFinishedScale. Z scale is always written as 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIObjectScale2D : MonoBehaviour
{
	protected Transform mTr;
	
	public enum ScaleType
	{
		Linear,
		Graph
	}
	
	public float fMaxTime = 0.8f;
	public Vector2 to;
	public Vector2 from;

	[HideInInspector]
	public float fCurTime;
	
	Vector2 vel;
	
	ScaleType eScaleType;
	
	public AnimationCurve[] animCurve;
	public int animIndex = 0;

	public List<EventDelegate> OnFinishedScale = new List<EventDelegate>();

	[HideInInspector]
	public new Transform cachedTransform
	{
		get	{
			if (mTr == null)
				mTr = transform;
			return mTr;
		}
	}
	
	public void SetScale(Vector2 InScale)
	{
		cachedTransform.localScale = new Vector3(InScale.x, InScale.y, 0f);
		enabled = false;
	}
	
	public void ScaleTo(ScaleType InType, Vector2 InFrom, Vector2 InTo, float InMaxTime = 0f, int InAnimIndex = 0)
	{
		to = InTo;
		from = InFrom;
		
		// A time of zero keeps the previous fMaxTime, so the velocities below divide by zero only
		// if fMaxTime itself was set to 0.
		if (InMaxTime != 0)
			fMaxTime = InMaxTime;
		
		eScaleType = InType;
		
		vel.x = (to.x - from.x) / fMaxTime;
		vel.y = (to.y - from.y) / fMaxTime;
		
		ResetPostion();
	}
	
	public void ResetPostion()
	{
		to = from;
		fCurTime = 0f;

		enabled = true;
	}
	
	
	void FixedUpdate()
	{
		fCurTime = Mathf.Min(fCurTime + Time.fixedDeltaTime, fMaxTime);
		
		float tTime = fCurTime;
		
		if (eScaleType == ScaleType.Graph)
		{
			
			float ratio = animCurve[animIndex].Evaluate(fCurTime/fMaxTime);
			
			// As in the mover, the target scale is reached only if the curve gives 1 at the end.
			tTime = fCurTime * ratio;
		}
		
		to.x = from.x + vel.x * tTime;
		to.y = from.y + vel.y * tTime;
		
		cachedTransform.localScale = new Vector3(to.x, to.y, 0f);
		
		if (fCurTime >= fMaxTime)
		{
			enabled = false;
			for (int i = 0; i < OnFinishedScale.Count; i++) OnFinishedScale[i].Execute();
		}
		
	}
}
