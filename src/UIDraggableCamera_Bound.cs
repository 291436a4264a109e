/*
 * Keeps a dragged NGUI camera inside a rectangle set by two corner transforms, and widens that
 * rectangle on screens that are taller relative to their width than the reference ratio. Start
 * shifts the corners and the camera once, then freezes the rectangle as a Bounds that
 * CalculateBounds returns on every call. Drag and Update move the camera by touch delta and by
 * spring-damped momentum. After each move they set the Y rotation from the X position and clamp
 * the camera to the bounds. AutoScroll instead springs the camera to a given world X.
 */
using UnityEngine;

public class UIDraggableCamera_Bound : UIDraggableCamera {
	[SerializeField] private Transform BoundTopLeft = null;// 여기서있으면 월드에선 제일 좌측위
	[SerializeField] private Transform BoundBottomRight = null;// 월드서는 제일 우측아래
	private Vector3 vMin = Vector3.zero;
	private Vector3 vMax = Vector3.zero;
	private Bounds bound;
	public float fRotScale = 0;
	public float fRotBasic = 1050;

	public float fScreenRatioValue = 700f;
	public float fScreenRatioMaxValue = 250;
	public bool isDisableDrag = false;

	protected override void Start() {
		base.Start();
		// This must run before the corners are read below, because it moves them.
		RepositionCameraByScreenRatio();
		// vMin takes X from the top-left corner and Y from the bottom-right, and vMax the reverse,
		// so vMin is the low corner and vMax the high one; a zero-size Bounds at vMin that
		// encapsulates vMax then spans both.
		vMin = new Vector3(BoundTopLeft.position.x, BoundBottomRight.position.y, BoundTopLeft.position.z);
		vMax = new Vector3(BoundBottomRight.position.x, BoundTopLeft.position.y, BoundBottomRight.position.z);
		bound = new Bounds(vMin, Vector3.zero);
		bound.Encapsulate(vMax);
	}

	void RepositionCameraByScreenRatio() {
		float standardRatio = 0.5625f;
		float currentRatio = (float)Utility.Screen.currentHeight / (float)Utility.Screen.currentwidth;

		float ratio = currentRatio / standardRatio;
		// Example: a 2048x1536 screen gives 0.75/0.5625 ≈ 1.333, and with the default 700 add is
		// about 233, under the 250 cap; a wider screen gives a negative add, which narrows the
		// bounds because only the upper side is capped.
		float add = (ratio - 1) * fScreenRatioValue;
		
		add = Mathf.Min(fScreenRatioMaxValue, add);

		Vector3 pos = BoundTopLeft.localPosition;
		pos.x -= add;
		BoundTopLeft.localPosition = pos;

		pos = BoundBottomRight.localPosition;
		pos.x += add;
		BoundBottomRight.localPosition = pos;

		pos = transform.localPosition;
		pos.x -= add;
		transform.localPosition = pos;
	}

	protected override Bounds CalculateBounds() {
		return bound;
	}
	
	public override void Drag (Vector2 delta)
	{
		if (isDisableDrag) {
			if (mPressed) {
				Press(false);
			}
			return;
		}

		
		if (smoothDragStart && !mDragStarted)
		{
			mDragStarted = true;
			return;
		}
		
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		
		if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;
		
		Vector2 offset = Vector2.Scale(delta, -scale);

		mTrans.localPosition += (Vector3)offset;
		UpdateRotation();
	
		// Momentum grows by a fraction of each drag offset; unless the effect is
		// MomentumAndSpring, hitting the bounds also zeroes momentum and scroll so the camera
		// stops gliding at the edge.
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		
		if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true))
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
		}
	}
	
	protected override void Update ()
	{
		float delta = RealTime.deltaTime;
		
		if (mPressed)
		{
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
			mScroll = 0f;
		}
		else
		{
			mMomentum += scale * (mScroll * 20f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
			
			// Below this magnitude the momentum counts as spent, and the code falls through to
			// only damp it further.
			if (mMomentum.magnitude > 0.01f)
			{
				mTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
				UpdateRotation();
				mBounds = CalculateBounds();
				
				if (!ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None))
				{
					SpringPosition sp = GetComponent<SpringPosition>();
					if (sp != null) sp.enabled = false;
				}
				return;
			}
			else mScroll = 0f;
		}
		
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}

	void UpdateRotation() {
		if (fRotScale > 0) {
			Vector3 euler = mTrans.localEulerAngles;
			// Example: with fRotBasic 1050, X at -1000 and fRotScale 0.02, the Y angle is 50 ×
			// 0.02 = 1.
			float eulerY =  fRotBasic+mTrans.localPosition.x;
			euler.y = eulerY * fRotScale;
			mTrans.localEulerAngles = euler;
		}
		else {
			mTrans.localEulerAngles = Vector3.zero;

		}

	}
	
	public void AutoScroll(Vector3 world_position) {
		world_position.y = 0;
		world_position.z = 0;
		world_position.x = Mathf.Clamp(world_position.x , vMin.x+0.5f, vMax.x+0.5f);
		SpringPosition sp = SpringPosition.Begin(gameObject, world_position, 13);
		sp.ignoreTimeScale = true;
		sp.worldSpace = true;
	}
	public Camera GetCamera() {
		return mCam;
	}
}
