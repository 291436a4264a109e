/*
 * Drives a battle camera between preset stage poses, with three viewing angles (Low, Medium, High)
 * and three modes (Static, Static_Far, Dynamic). Setting NextIndex only records a target. On the
 * next FixedUpdate, UpdateNormal sees CurrentIndex differ from NextIndex, calls StartMove, and
 * interpolates until EndMove commits the index and enables that stage's frustum colliders and
 * area-control objects. FixedUpdate then runs any pending angle transition, followed by one spring
 * behaviour: easing back to the origin, following a unit, or pulling up to a ground plane. Player
 * input through Drag, Zoom and ChangeCameraMode changes the rigidbody velocity or the follow
 * distance. The chosen mode is saved per battle mode in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraMover : MonoBehaviour
{
	/// <summary>
	/// Setting this does not change the angle at once. ChangeCameraAngle records a target that
	/// UpdateAngle eases toward, and the getter reports the new angle only after EndMoveAngle
	/// commits it.
	/// </summary>
	public CameraMover.eCameraAngle cameraAngle
	{
		get
		{
			return this.CameraAngle;
		}
		set
		{
			this.ChangeCameraAngle(value);
		}
	}

	public CameraMover.eCameraMode cameraMode
	{
		get
		{
			return this.CameraMode;
		}
		set
		{
			this.CameraMode = value;
		}
	}

	public bool isFinish
	{
		get
		{
			return this.bFinishCamera;
		}
	}

	/// <summary>
	/// Takes effect only when area controls exist. Afterwards ChangeCameraMode and SetFollower
	/// refuse to act, and UpdateSpringCamera follows the target whatever the mode.
	/// </summary>
	public void FinishMode()
	{
		if (this.AreaControlInfos.Count > 0)
		{
			this.bFinishCamera = true;
			this.CloseFrustumColliders();
		}
	}

	/// <summary>
	/// Cycles Dynamic to Static to Static_Far and back to Dynamic, returning false when blocked.
	/// Static springs to the forward-shifted stage point, and Static_Far to the raw stage position.
	/// Without area controls the last branch resets the origin but leaves the mode at Static_Far.
	/// </summary>
	public bool ChangeCameraMode()
	{
		if (this.bFinishCamera || GameController.gc == null || !GameController.gc.IsChangeCameraMode)
		{
			return false;
		}
		if (this.CameraMode == CameraMover.eCameraMode.Dynamic)
		{
			this.vOriginPosition = this.vAppliedForwardDistance;
			this.vMaxOriginPosition = this.vOriginPosition;
			this.CameraMode = CameraMover.eCameraMode.Static;
			this.returnToOrigin = true;
		}
		else if (this.CameraMode == CameraMover.eCameraMode.Static)
		{
			this.vOriginPosition = this.vSettingPos;
			this.vMaxOriginPosition = this.vOriginPosition;
			this.CameraMode = CameraMover.eCameraMode.Static_Far;
			this.returnToOrigin = true;
		}
		else
		{
			this.vOriginPosition = this.vAppliedForwardDistance;
			this.vMaxOriginPosition = this.vOriginPosition;
			if (this.AreaControlInfos.Count > 0)
			{
				this.CameraMode = CameraMover.eCameraMode.Dynamic;
				this.CloseFrustumColliders();
			}
		}
		return true;
	}

	public bool isExistAreaControl
	{
		get
		{
			return this.AreaControlInfos.Count > 0;
		}
	}

	/// <summary>
	/// Writes are ignored unless drag is enabled. Setting it to true zeroes the rigidbody velocity
	/// so physics does not fight SpringOriginPosition.
	/// </summary>
	public bool returnToOrigin
	{
		get
		{
			return this.bReturnToOrigin;
		}
		set
		{
			if (!this.bEnableDrag)
			{
				return;
			}
			this.bReturnToOrigin = value;
			if (this.bReturnToOrigin)
			{
				this.velocity = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Reads false while springing back to the origin, so Drag and Zoom do nothing during that
	/// return. The setter also turns the rigidbody kinematic whenever drag is off.
	/// </summary>
	public bool enableDrag
	{
		get
		{
			return this.bEnableDrag && !this.bReturnToOrigin;
		}
		set
		{
			this.bEnableDrag = value;
			if (!this.bEnableDrag)
			{
				this.velocity = Vector3.zero;
				this.returnToOrigin = false;
			}
			this.rigidBody.isKinematic = !this.bEnableDrag;
		}
	}

	/// <summary>
	/// Write-only. It relies on rigidBody having been fetched by InitFrustumColliders.
	/// </summary>
	public Vector3 velocity
	{
		set
		{
			this.rigidBody.velocity = value;
		}
	}

	/// <summary>
	/// Indices 1 to 3 use their own cameraTransforms1 pose only when that position is non-zero. Any
	/// other case falls back to entry 0. The camera is not moved here; UpdateNormal starts the move
	/// once CurrentIndex differs.
	/// </summary>
	public int NextIndex
	{
		get
		{
			return this.nextIndex;
		}
		set
		{
			this.nextIndex = value;
			Quaternion qRot;
			if (this.nextIndex == 3 && this.cameraTransforms1[3].vPos != Vector3.zero)
			{
				this.vSettingPos = this.cameraTransforms1[3].vPos;
				qRot = this.cameraTransforms1[3].qRot;
			}
			else if (this.nextIndex == 2 && this.cameraTransforms1[2].vPos != Vector3.zero)
			{
				this.vSettingPos = this.cameraTransforms1[2].vPos;
				qRot = this.cameraTransforms1[2].qRot;
			}
			else if (this.nextIndex == 1 && this.cameraTransforms1[1].vPos != Vector3.zero)
			{
				this.vSettingPos = this.cameraTransforms1[1].vPos;
				qRot = this.cameraTransforms1[1].qRot;
			}
			else
			{
				this.vSettingPos = this.cameraTransforms1[0].vPos;
				qRot = this.cameraTransforms1[0].qRot;
			}
			// Rotates to the stage rotation only to read its forward vector, then restores the
			// rotation. For example, a setting position (0,10,0) with forward (0,-0.5,0.866) and
			// ForwardDistance 6 gives (0,7,5.196).
			Quaternion rotation = this.tr.rotation;
			this.tr.rotation = qRot;
			this.vAppliedForwardDistance = this.vSettingPos + this.tr.forward * this.ForwardDistance;
			this.tr.rotation = rotation;
			// Static and Dynamic spring back to the forward-shifted point, and Static_Far to the
			// stage position itself. The result matches the choice made in ChangeCameraMode.
			this.vOriginPosition = ((this.CameraMode == CameraMover.eCameraMode.Static || this.CameraMode == CameraMover.eCameraMode.Dynamic) ? this.vAppliedForwardDistance : this.vSettingPos);
			this.vMaxOriginPosition = this.vOriginPosition;
		}
	}

	public bool isNextBossView
	{
		get
		{
			return this.bIsNextBossView;
		}
		set
		{
			this.bIsNextBossView = value;
		}
	}

	public bool isPrevBossView
	{
		get
		{
			return this.bIsPrevBossView;
		}
		set
		{
			this.bIsPrevBossView = value;
		}
	}

	private void Awake()
	{
		// Cached here because InitCamera, which may run before Start, uses tr.
		this.tr = base.transform;
	}

	private void Start()
	{
		// InitCamera can be called from outside before Start; bInit stops a second initialisation.
		if (this.bInit)
		{
			return;
		}
		this.InitCamera();
	}

	/// <summary>
	/// The ints are cast to eCameraMode by declaration order: 0 is Static, 1 is Static_Far, and 2
	/// is Dynamic.
	/// </summary>
	private int GetDefaultCameraMode(eBattleMode bm)
	{
		switch (bm)
		{
		case eBattleMode.STAR_AWAKEN_DUNGEON:
		case eBattleMode.STAR_HERO_DUNGEON:
		case eBattleMode.GUILDWAR:
			return 1;
		case eBattleMode.GUILDRAID:
		case eBattleMode.GUILDRAID_PRACTICE:
		case eBattleMode.TREASURE:
			return 0;
		default:
			return 2;
		}
	}

	private void Load()
	{
		this.battleMode = SceneController.Mode;
		int iMode = 0;
		// The shared builder is cleared both before and after use, because other code reuses it.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, (int)this.battleMode);
		string key = Utility.Game.sharedSB.ToString();
		if (PlayerPrefs.HasKey(key))
		{
			iMode = PlayerPrefs.GetInt(key);
		}
		else
		{
			// Used when no preference has been saved yet for this battle mode.
			iMode = this.GetDefaultCameraMode(this.battleMode);
		}
		Utility.Game.sharedSB.Length = 0;
		this.CameraMode = (CameraMover.eCameraMode)iMode;
	}

	private void Save()
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, (int)this.battleMode);
		// Stored under the same per-battle-mode key that Load reads.
		PlayerPrefs.SetInt(Utility.Game.sharedSB.ToString(), (int)this.CameraMode);
		Utility.Game.sharedSB.Length = 0;
	}

	private void OnDestroy()
	{
		// Saving on destroy keeps the last mode the player chose for the next battle of the same
		// mode.
		this.Save();
	}

	public void InitCamera()
	{
		// These are static, so every instance shares them. They are reset so a previous curve's
		// state does not carry into this battle.
		CameraMover.bezierFixedT = 0f;
		CameraMover.prevBezier = Vector4.zero;
		for (int i = 0; i < CameraMover.sampleVec.Length; i++)
		{
			CameraMover.sampleVec[i] = Vector3.zero;
		}
		// Assigned before CurrentIndex so that both are 0 and no move starts. The setter computes
		// origins using the mode in place before Load runs.
		this.NextIndex = 0;
		this.CurrentIndex = 0;
		this.fElapsedTime = 0f;
		this.speed = 0.15f;
		this.bIsNextBossView = false;
		this.bIsPrevBossView = false;
		base.transform.rotation = this.cameraTransforms1[this.CurrentIndex].qRot;
		base.transform.position = this.cameraTransforms1[this.CurrentIndex].vPos;
		this.InitCameraAngle();
		// Must run before any velocity write, since it is where rigidBody is fetched.
		this.InitFrustumColliders();
		this.fRadius = base.GetComponent<SphereCollider>().radius;
		for (int j = 0; j < this.AreaControlInfos.Count; j++)
		{
			CameraMover.AreaControlInfo areaControlInfo = this.AreaControlInfos[j];
			BoxCollider boxCollider = areaControlInfo.CameraBound.GetComponent<BoxCollider>();
			// vScales gains one entry per area, in the same order as AreaControlInfos, for
			// ClampCameraPosition.
			this.vScales.Add(boxCollider.size);
		}
		this.Load();
		if (this.AreaControlInfos.Count <= 0)
		{
			// Without area controls the saved mode is overridden: only Static is used.
			this.CameraMode = CameraMover.eCameraMode.Static;
		}
		else
		{
			// Layer 13 is the layer given to the frustum plane objects.
			Physics.IgnoreLayerCollision(13, 12, true);
			Physics.IgnoreLayerCollision(13, 10, true);
		}
		this.CloseAreaControlInfo();
		this.bInit = true;
	}

	/// <summary>
	/// Jumps straight to a stage. StartMove computes the end pose and EndMove applies it at once,
	/// so no interpolation happens, but the colliders and area objects still switch over.
	/// </summary>
	public void ForceCameraIndex(int i)
	{
		this.CurrentIndex = i;
		this.NextIndex = this.CurrentIndex;
		base.transform.rotation = this.cameraTransforms1[this.CurrentIndex].qRot;
		base.transform.position = this.cameraTransforms1[this.CurrentIndex].vPos;
		this.StartMove();
		this.EndMove();
	}

	public float GetRadius()
	{
		return this.fRadius;
	}

	public bool IsInFrustum(Vector3 v, float fEpsilon)
	{
		// Frustums are indexed by stage minus one. Stage 0 has none, so any point counts as
		// inside; for example, NextIndex 2 checks listFrustums[1].
		int frustumIndex = this.NextIndex - 1;
		return frustumIndex < 0 || this.listFrustums[frustumIndex].IsInFrustum(v, fEpsilon);
	}

	private void InitFrustumColliders()
	{
		this.rigidBody = base.GetComponent<Rigidbody>();
		if (this.listFrustums.Count == 0)
		{
			return;
		}
		for (int i = 0; i < this.listFrustums.Count; i++)
		{
			// Each frustum becomes a disabled parent holding four large plane primitives built
			// from its first four planes. OpenFrustumCollider enables one parent at a time.
			GameObject frustumObject = new GameObject("Frustum" + i);
			for (int j = 0; j < 4; j++)
			{
				Plane plane = this.listFrustums[i].GetPlane(j);
				GameObject planeObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
				planeObject.layer = 13;
				planeObject.name = "Plane " + j;
				// -normal*distance is the point of the plane nearest the world origin.
				// FromToRotation turns the primitive's up face to match the plane normal.
				planeObject.transform.position = -plane.normal * plane.distance;
				planeObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, plane.normal);
				planeObject.transform.localScale = new Vector3(100f, 100f, 100f);
				planeObject.transform.parent = frustumObject.transform;
			}
			frustumObject.SetActive(false);
			this.listFrustumColliders.Add(frustumObject);
		}
	}

	private void SpringOriginPosition()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		Vector3 vTarget = this.vMaxOriginPosition;
		// The strength is 10 times returnToOriginSpeed, so the 0.3 set by EndMove gives a slower
		// ease of 3, and the default 1 gives 10.
		this.tr.position = NGUIMath.SpringLerp(this.tr.position, vTarget, 10f * this.returnToOriginSpeed, fixedDeltaTime);
		// Snaps once within a squared distance of 0.005, about 0.07 units, and restores the
		// default speed.
		if (0.005f >= (vTarget - this.tr.position).sqrMagnitude)
		{
			this.tr.position = vTarget;
			this.returnToOrigin = false;
			this.returnToOriginSpeed = 1f;
			if (this.CameraMode != CameraMover.eCameraMode.Dynamic)
			{
				// Outside Dynamic mode, the current stage's frustum planes are enabled only after
				// the camera has settled.
				this.OpenFrustumCollider(-1);
			}
		}
	}

	private void SpringMaxDistance()
	{
		int frustumIndex = this.NextIndex - 1;
		if (frustumIndex < 0)
		{
			return;
		}
		CameraMover.FrustumInfo frustumInfo = this.listFrustums[frustumIndex];
		float fixedDeltaTime = Time.fixedDeltaTime;
		Vector3 vHitPoint = Vector3.zero;
		Vector3 vOrigin = this.vMaxOriginPosition;
		// Acts only when the camera has dropped more than 5 units below the origin, e.g. below y 5
		// for an origin at y 10.
		if (this.tr == null || this.tr.position.y >= vOrigin.y - 5f)
		{
			return;
		}
		this.velocity = Vector3.zero;
		Vector3 vDirection = (this.tr.position - vOrigin).normalized;
		Ray ray = new Ray(vOrigin, vDirection);
		float fDistance = 0f;
		// Plane 5 is the horizontal plane MakeFrustum places 5 units below the captured camera
		// position. The ray from the origin through the camera finds where to lift the camera back
		// to.
		if (frustumInfo.GetPlane(5).Raycast(ray, out fDistance))
		{
			vHitPoint = ray.GetPoint(fDistance);
		}
		// A zero hit point is treated as no hit, and the camera is left alone.
		if (vHitPoint == Vector3.zero)
		{
			return;
		}
		this.tr.position = NGUIMath.SpringLerp(this.tr.position, vHitPoint, 10f, fixedDeltaTime);
		if (0.01f >= (vHitPoint - this.tr.position).sqrMagnitude)
		{
			this.tr.position = vHitPoint;
		}
	}

	private void UpdateSpringCamera()
	{
		// The return to origin takes priority. Following applies in Dynamic mode or after
		// FinishMode, and every other case uses the ground-plane limit.
		if (this.returnToOrigin)
		{
			this.SpringOriginPosition();
		}
		else if (this.CameraMode == CameraMover.eCameraMode.Dynamic || this.isFinish)
		{
			this.SpringFollowTarget();
		}
		else
		{
			this.SpringMaxDistance();
		}
	}

	public Unit follower
	{
		get
		{
			return this.Follower;
		}
	}

	public float followDistance
	{
		get
		{
			return this.fFollowDistance;
		}
		set
		{
			this.fFollowDistance = value;
		}
	}

	/// <summary>
	/// Projects the point fFollowDistance ahead of the camera into the bound box's local space.
	/// Only x and z are clamped, to half the BoxCollider size, and y is free. A clamped point is
	/// mapped back and stepped back along forward. For half extents (5,_,5), a local x of 7 becomes
	/// 5. When nothing is clamped it returns false with vResult unchanged.
	/// </summary>
	private bool ClampCameraPosition(Vector3 vPosition, out Vector3 vResult)
	{
		vResult = vPosition;
		int areaIndex = this.NextIndex - 1;
		if (areaIndex < 0)
		{
			return false;
		}
		if (this.AreaControlInfos.Count > areaIndex)
		{
			Transform boundTransform = this.AreaControlInfos[areaIndex].CameraBound.transform;
			float distance = this.fFollowDistance;
			Matrix4x4 worldToLocal = boundTransform.localToWorldMatrix;
			worldToLocal = worldToLocal.inverse;
			Vector3 vWorld = vPosition + this.tr.forward * distance;
			Vector3 vLocal = worldToLocal.MultiplyPoint(vWorld);
			Vector3 vHalfExtents = this.vScales[areaIndex] * 0.5f;
			bool bClampedX = true;
			bool bClampedZ = true;
			if (vLocal.x > vHalfExtents.x)
			{
				vLocal.x = vHalfExtents.x;
			}
			else if (vLocal.x < -vHalfExtents.x)
			{
				vLocal.x = -vHalfExtents.x;
			}
			else
			{
				bClampedX = false;
			}
			if (vLocal.z > vHalfExtents.z)
			{
				vLocal.z = vHalfExtents.z;
			}
			else if (vLocal.z < -vHalfExtents.z)
			{
				vLocal.z = -vHalfExtents.z;
			}
			else
			{
				bClampedZ = false;
			}
			if (bClampedX || bClampedZ)
			{
				Matrix4x4 localToWorldMatrix = boundTransform.localToWorldMatrix;
				vWorld = localToWorldMatrix.MultiplyPoint(vLocal);
				vWorld -= this.tr.forward * distance;
				vResult = vWorld;
				return true;
			}
		}
		return false;
	}

	public void ActionUltimateSkill(Unit ut)
	{
		// Only units with a real team index of 0 or below that are not summons get the focus.
		if (ut == null || ut.GetRealTeamIndex() > 0 || ut.isSummon)
		{
			return;
		}
		if (this.CameraMode != CameraMover.eCameraMode.Dynamic)
		{
			return;
		}
		if (PlayerController.pc == null || GameController.gc == null)
		{
			return;
		}
		if (GameController.gc.battleState != GameController.BattleState.BattleBegin)
		{
			return;
		}
		PlayerController.pc.SetSelectUnit(ut, true);
		// A zoom already running is not restarted, though the unit is still selected.
		if (!this.bZooming)
		{
			base.StartCoroutine(this.ZoomInZoomOut());
		}
	}

	public bool isUltimateSkillFocusing
	{
		get
		{
			return this.bZooming;
		}
	}

	private IEnumerator ZoomInZoomOut()
	{
		this.bZooming = true;
		// Follow distance is forced to 7 for one second of game time from the start, then
		// restored.
		float SavedCameraLength = this.fFollowDistance;
		this.fFollowDistance = 7f;
		float SavedTimeScale = Time.timeScale;
		float SavedFixedDeltaTime = Time.fixedDeltaTime;
		float WantedTimeScale = 0.2f;
		float FixedDeltaTime = SavedFixedDeltaTime;
		float fChangeTime = 0.5f;
		float fStartTime = Time.time;
		float fCurrentTimeScale = Time.timeScale;
		float fFollowEndTime = Time.time + 1f;
		for (;;)
		{
			// While paused, the start and end times slide forward so the paused time does not
			// count toward the transition.
			while (GameController.gc.isPause)
			{
				fStartTime += Time.deltaTime;
				fFollowEndTime += Time.deltaTime;
				yield return null;
			}
			// Time.time is itself scaled, so the 0.5 s ramp takes longer in real time as the scale
			// drops.
			float fFactor = (Time.time - fStartTime) / fChangeTime;
			if (fFollowEndTime < Time.time)
			{
				this.fFollowDistance = SavedCameraLength;
			}
			if (fFactor >= 1f)
			{
				Time.timeScale = WantedTimeScale;
				// Scaling fixedDeltaTime with timeScale keeps physics steps per scaled second
				// unchanged. For example, 0.02 at scale 0.2 becomes 0.004, and the Min keeps it
				// from growing when the scale exceeds 1.
				Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
				break;
			}
			Time.timeScale = Mathf.Lerp(fCurrentTimeScale, WantedTimeScale, fFactor);
			Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
			yield return null;
		}
		// The second loop eases time scale from 0.2 back to the value saved before the zoom.
		WantedTimeScale = SavedTimeScale;
		FixedDeltaTime = SavedFixedDeltaTime;
		fStartTime = Time.time;
		fCurrentTimeScale = Time.timeScale;
		for (;;)
		{
			while (GameController.gc.isPause)
			{
				fStartTime += Time.deltaTime;
				fFollowEndTime += Time.deltaTime;
				yield return null;
			}
			float fFactor = (Time.time - fStartTime) / fChangeTime;
			if (fFollowEndTime < Time.time)
			{
				this.fFollowDistance = SavedCameraLength;
			}
			if (fFactor >= 1f)
			{
				Time.timeScale = WantedTimeScale;
				Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
				break;
			}
			Time.timeScale = Mathf.Lerp(fCurrentTimeScale, WantedTimeScale, fFactor);
			Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
			yield return null;
		}
		// The final scale comes from the game's current speed, not from the saved value.
		Time.timeScale = GameController.currentGameSpeed;
		this.fFollowDistance = SavedCameraLength;
		this.bZooming = false;
		yield break;
	}

	private void SpringFollowTarget()
	{
		if (this.bMoveStarted)
		{
			return;
		}
		if (this.Follower == null)
		{
			return;
		}
		if (this.NextIndex < 1)
		{
			return;
		}
		if (GameController.gc == null)
		{
			return;
		}
		// No following happens before the battle begins or while it is moving between stages.
		if (GameController.gc.battleState == GameController.BattleState.BattleReady || GameController.gc.battleState == GameController.BattleState.BattleMoving || (GameController.gc.battleState == GameController.BattleState.BattleBegin && GameController.gc.BattleBeginStartTime <= 0f))
		{
			return;
		}
		float fTimeFactor = 1f;
		// While time is slowed below game speed, the spring strength and snap threshold shrink by
		// the same factor.
		if (Time.timeScale < GameController.currentGameSpeed)
		{
			fTimeFactor = Time.timeScale;
		}
		float distance = this.fFollowDistance;
		Vector3 vTarget = this.Follower.tr.position - this.tr.forward * distance;
		float fixedDeltaTime = Time.fixedDeltaTime;
		float fSpringStrength = Vector3.Distance(this.tr.position, vTarget);
		// Strength falls with distance: 8 units gives 2.5, while 2 units gives 10, which is capped
		// at 5. At zero distance the division yields infinity, which Min also caps at 5.
		fSpringStrength = Mathf.Min(5f, 20f / fSpringStrength);
		fSpringStrength *= fTimeFactor;
		this.tr.position = NGUIMath.SpringLerp(this.tr.position, vTarget, fSpringStrength, fixedDeltaTime);
		// Clamping is skipped in slow motion and after FinishMode.
		if (fTimeFactor >= 1f && !this.isFinish)
		{
			Vector3 vClamped;
			this.ClampCameraPosition(this.tr.position, out vClamped);
			this.tr.position = vClamped;
		}
		if (0.001f * fTimeFactor >= (vTarget - this.tr.position).sqrMagnitude)
		{
			this.tr.position = vTarget;
			this.velocity = Vector3.zero;
		}
	}

	public void CloseAreaControlInfo()
	{
		for (int i = 0; i < this.AreaControlInfos.Count; i++)
		{
			CameraMover.AreaControlInfo areaControlInfo = this.AreaControlInfos[i];
			areaControlInfo.CameraBound.SetActive(false);
			areaControlInfo.Barrier.SetActive(false);
			areaControlInfo.Pickable.SetActive(false);
		}
	}

	public void OpenAreaControlInfo(int iIndex = -1)
	{
		// A negative index means the current stage's area, NextIndex minus one. Stage 0 has no
		// area.
		if (iIndex < 0)
		{
			iIndex = this.NextIndex - 1;
		}
		if (iIndex < 0)
		{
			return;
		}
		// Only the chosen area's three objects stay active; all others are switched off.
		for (int i = 0; i < this.AreaControlInfos.Count; i++)
		{
			CameraMover.AreaControlInfo areaControlInfo = this.AreaControlInfos[i];
			if (iIndex == i)
			{
				areaControlInfo.CameraBound.SetActive(true);
				areaControlInfo.Barrier.SetActive(true);
				areaControlInfo.Pickable.SetActive(true);
			}
			else
			{
				areaControlInfo.CameraBound.SetActive(false);
				areaControlInfo.Barrier.SetActive(false);
				areaControlInfo.Pickable.SetActive(false);
			}
		}
	}

	public void SetFollower(Unit follow)
	{
		// After FinishMode the follower is frozen.
		if (this.bFinishCamera)
		{
			return;
		}
		this.Follower = follow;
	}

	public void Zoom(float fStrength)
	{
		if (!this.enableDrag)
		{
			return;
		}
		if (this.CameraMode == CameraMover.eCameraMode.Dynamic)
		{
			this.fFollowDistance -= fStrength;
			// Limited to between 5 and fMaxFollowDistance, which EndMove derives the first time a
			// stage is reached.
			this.fFollowDistance = Mathf.Clamp(this.fFollowDistance, 5f, this.fMaxFollowDistance);
		}
		else
		{
			// In static modes a zoom pushes the rigidbody along the view direction at 10 times the
			// strength.
			this.velocity = this.tr.forward * fStrength * 10f;
		}
	}

	public void DragStop()
	{
		this.velocity = Vector3.zero;
	}

	public void Drag(Vector3 vDelta)
	{
		if (this.CameraMode == CameraMover.eCameraMode.Dynamic)
		{
			return;
		}
		if (!this.enableDrag)
		{
			return;
		}
		// The drag delta is applied as a rigidbody velocity, doubled.
		this.velocity = vDelta * 2f;
	}

	public void MakeFrustum(int index)
	{
		// On first use, three empty frustums are created, so index must be 0 to 2 in that case.
		if (this.listFrustums.Count == 0)
		{
			this.listFrustums.Add(new CameraMover.FrustumInfo());
			this.listFrustums.Add(new CameraMover.FrustumInfo());
			this.listFrustums.Add(new CameraMover.FrustumInfo());
		}
		Camera cam = base.transform.GetComponentInChildren<Camera>();
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
		// Copies the six planes of the child camera's frustum, then replaces slot 5 with a
		// horizontal plane 5 units below this camera.
		for (int i = 0; i < planes.Length; i++)
		{
			this.listFrustums[index].SetPlane(i, planes[i]);
		}
		Vector3 position = base.transform.position;
		position.y -= 5f;
		Plane p = new Plane(Vector3.up, position);
		this.listFrustums[index].SetPlane(5, p);
	}

	private void InitCameraAngle()
	{
		this.fElapsedTime_ForAngle = 0f;
		this.NextCameraAngle = CameraMover.eCameraAngle.Low;
		this.CameraAngle = CameraMover.eCameraAngle.Low;
	}

	public bool IsReachedTarget(int iTargetIndex)
	{
		return this.CurrentIndex == iTargetIndex;
	}

	private void FixedUpdate()
	{
		// Order matters: stage travel first, then angle transition, then the spring, which is
		// skipped while a stage move is running.
		this.UpdateNormal();
		this.UpdateAngle();
		this.UpdateSpringCamera();
	}

	private void ChangeCameraAngle(CameraMover.eCameraAngle WantedAngle)
	{
		// Angle changes are refused while a stage move runs, since StartMove sets its own end
		// pose.
		if (this.bMoveStarted)
		{
			return;
		}
		this.NextCameraAngle = WantedAngle;
		this.vStartPos_ForAngle = this.tr.position;
		this.qStartRot_ForAngle = this.tr.rotation;
		switch (this.NextCameraAngle)
		{
		case CameraMover.eCameraAngle.Low:
			this.vEndPos_ForAngle = this.cameraTransforms1[this.CurrentIndex].vPos;
			this.qEndRot_ForAngle = this.cameraTransforms1[this.CurrentIndex].qRot;
			break;
		case CameraMover.eCameraAngle.Medium:
			this.vEndPos_ForAngle = this.cameraTransforms2[this.CurrentIndex].vPos;
			this.qEndRot_ForAngle = this.cameraTransforms2[this.CurrentIndex].qRot;
			break;
		case CameraMover.eCameraAngle.High:
			// In High angle with a boss view next, the target comes from the boss table at
			// NextIndex instead of CurrentIndex.
			if (this.isNextBossView)
			{
				this.vEndPos_ForAngle = this.cameraTransformsBoss[this.NextIndex].vPos;
				this.qEndRot_ForAngle = this.cameraTransformsBoss[this.NextIndex].qRot;
			}
			else
			{
				this.vEndPos_ForAngle = this.cameraTransforms3[this.CurrentIndex].vPos;
				this.qEndRot_ForAngle = this.cameraTransforms3[this.CurrentIndex].qRot;
			}
			break;
		}
	}

	private void EndMoveAngle(bool bSetPos = true)
	{
		this.fElapsedTime_ForAngle = 0f;
		// With bSetPos false, only the angle is committed. StartMove uses this to cancel an angle
		// tween without moving the camera.
		this.CameraAngle = this.NextCameraAngle;
		if (bSetPos)
		{
			this.tr.rotation = this.qEndRot_ForAngle;
			this.tr.position = this.vEndPos_ForAngle;
		}
	}

	private void UpdateAngleView()
	{
		// fSpeed_ForAngle is 1, so an angle transition lasts one second of fixed steps.
		float fFactor = this.fElapsedTime_ForAngle * this.fSpeed_ForAngle;
		if (fFactor > 1f)
		{
			this.EndMoveAngle(true);
			// prevBezier is shared curve state passed by reference, so it is cleared once each
			// curve finishes.
			CameraMover.prevBezier = Vector4.zero;
			return;
		}
		this.tr.rotation = Quaternion.Slerp(this.qStartRot_ForAngle, this.qEndRot_ForAngle, fFactor);
		CameraMover.BezierCurveInfo bezierInfo = this.GetBezierInfo(this.CurrentIndex);
		if (bezierInfo == null)
		{
			this.tr.position = Vector3.Lerp(this.vStartPos_ForAngle, this.vEndPos_ForAngle, fFactor);
		}
		else
		{
			this.tr.position = Utility.Math.ConstBezier3(this.vStartPos_ForAngle, bezierInfo.vPositions[0], bezierInfo.vPositions[1], this.vEndPos_ForAngle, fFactor, ref CameraMover.prevBezier, 5);
		}
	}

	private void UpdateAngle()
	{
		if (this.NextCameraAngle == this.CameraAngle)
		{
			return;
		}
		this.fElapsedTime_ForAngle += Time.fixedDeltaTime;
		this.UpdateAngleView();
	}

	private void StartMove()
	{
		this.bMoveStarted = true;
		this.vStartPos = this.tr.position;
		this.qStartRot = this.tr.rotation;
		// A boss High view uses the boss pose directly, without the forward offset.
		if (this.NextCameraAngle == CameraMover.eCameraAngle.High && this.isNextBossView)
		{
			this.vOriginEndPos = this.cameraTransformsBoss[this.NextIndex].vPos;
			this.qEndRot = this.cameraTransformsBoss[this.NextIndex].qRot;
			this.vEndPos = this.vOriginEndPos;
		}
		else
		{
			switch (this.NextCameraAngle)
			{
			case CameraMover.eCameraAngle.Low:
				this.vOriginEndPos = this.cameraTransforms1[this.NextIndex].vPos;
				this.qEndRot = this.cameraTransforms1[this.NextIndex].qRot;
				break;
			case CameraMover.eCameraAngle.Medium:
				this.vOriginEndPos = this.cameraTransforms2[this.NextIndex].vPos;
				this.qEndRot = this.cameraTransforms2[this.NextIndex].qRot;
				break;
			case CameraMover.eCameraAngle.High:
				this.vOriginEndPos = this.cameraTransforms3[this.NextIndex].vPos;
				this.qEndRot = this.cameraTransforms3[this.NextIndex].qRot;
				break;
			}
			Quaternion rotation = this.tr.rotation;
			this.tr.rotation = this.qEndRot;
			// Only Static mode shifts the end point ForwardDistance along the end rotation's
			// forward.
			if (this.CameraMode == CameraMover.eCameraMode.Static)
			{
				this.vEndPos = this.vOriginEndPos + this.tr.forward * this.ForwardDistance;
			}
			else
			{
				this.vEndPos = this.vOriginEndPos;
			}
			this.tr.rotation = rotation;
		}
		// Any angle tween in progress is committed without moving, so both transitions never drive
		// the transform together.
		this.EndMoveAngle(false);
		this.CloseFrustumColliders();
		// Colliders and area objects stay off during travel; EndMove turns on the new stage's set.
		this.CloseAreaControlInfo();
	}

	private void CloseFrustumColliders()
	{
		for (int i = 0; i < this.listFrustumColliders.Count; i++)
		{
			this.listFrustumColliders[i].SetActive(false);
		}
	}

	private void OpenFrustumCollider(int index = -1)
	{
		if (index < 0)
		{
			index = this.NextIndex - 1;
			if (index < 0)
			{
				return;
			}
		}
		for (int i = 0; i < this.listFrustumColliders.Count; i++)
		{
			if (index == i)
			{
				// activeSelf is checked so SetActive is called only when the state actually
				// changes.
				if (!this.listFrustumColliders[i].activeSelf)
				{
					this.listFrustumColliders[i].SetActive(true);
				}
			}
			else if (this.listFrustumColliders[i].activeSelf)
			{
				this.listFrustumColliders[i].SetActive(false);
			}
		}
	}

	private void EndMove()
	{
		this.fElapsedTime = 0f;
		// Committing CurrentIndex is what stops UpdateNormal from moving the camera again.
		this.CurrentIndex = this.NextIndex;
		CameraMover.bezierFixedT = 0f;
		this.tr.rotation = this.qEndRot;
		this.tr.position = this.vEndPos;
		this.bMoveStarted = false;
		// fFollowDistance starts at -1, so this runs only the first time a stage is reached. It
		// measures the distance to the Navi layer along the view, falling back to 7 when nothing
		// is hit, and caps zooming at that value.
		if (this.fFollowDistance < 0f)
		{
			Vector3 position = this.vOriginEndPos + this.tr.forward * this.ForwardDistance;
			int customLayerMask = Utility.Game.GetCustomLayerMask(Utility.Game.ECustomLayer.Navi);
			Ray ray = new Ray(position, this.tr.forward);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, customLayerMask))
			{
				Vector3 vOffset = position - raycastHit.point;
				this.fFollowDistance = vOffset.magnitude;
			}
			else
			{
				this.fFollowDistance = 7f;
			}
			this.fMaxFollowDistance = this.fFollowDistance;
		}
		if (this.CameraMode != CameraMover.eCameraMode.Dynamic)
		{
			this.OpenFrustumCollider(-1);
			// Written directly rather than through returnToOrigin, so the slow return starts even
			// when drag is disabled.
			this.bReturnToOrigin = true;
			this.returnToOriginSpeed = 0.3f;
		}
		this.OpenAreaControlInfo(-1);
	}

	/// <summary>
	/// Eases over the first and last tenth of progress with sine and cosine, never dropping below
	/// 0.1. For example, speed 0.15 and elapsed 0.2 give progress 0.03 and phase 0.15. The sine of
	/// 0.47 is about 0.454, so the speed becomes 0.1 + 0.9 × 0.068, about 0.161. Without a curve it
	/// is then scaled by 0.8 to about 0.129.
	/// </summary>
	private float CalcDeltaTime(float fDelta)
	{
		float fProgress = this.fElapsedTime * this.speed;
		float fSpeed = this.speed;
		if (fProgress < 0.1f)
		{
			float fPhase = fProgress / 0.1f * 0.5f;
			fSpeed *= Mathf.Sin(3.1415927f * fPhase);
			fSpeed = 0.1f + fSpeed * 0.9f;
		}
		else if (fProgress > 0.9f)
		{
			float fPhase2 = (fProgress - 0.9f) / 0.1f * 0.5f;
			fSpeed *= Mathf.Cos(3.1415927f * fPhase2);
			fSpeed = 0.1f + fSpeed * 0.9f;
		}
		fSpeed = ((this.GetBezierInfo(this.CurrentIndex) == null) ? (fSpeed * 0.8f) : fSpeed);
		return fSpeed * fDelta;
	}

	private void UpdateNomalView()
	{
		float fT = this.speed;
		CameraMover.BezierCurveInfo bezierInfo = this.GetBezierInfo(this.CurrentIndex);
		// Straight-line moves run at 0.8 of the speed. With InitCamera's 0.15, a curve-free move
		// takes about 8.3 seconds without slowdown.
		fT = ((bezierInfo != null) ? fT : (fT * 0.8f));
		// For moves over 5 units, speed drops within 1 unit of the start (down to 0.1 times) and
		// within 3 units of the end (down to 0.05 times).
		if (Vector3.Distance(this.vStartPos, this.vEndPos) > 5f)
		{
			float fStartDistance = Vector3.Distance(this.vStartPos, base.transform.localPosition);
			if (fStartDistance < 1f)
			{
				float fStartRatio = fStartDistance / 1f;
				fT *= Mathf.Lerp(0.1f, 1f, fStartRatio);
			}
			else
			{
				float fEndDistance = Vector3.Distance(this.vEndPos, base.transform.localPosition);
				if (fEndDistance < 3f)
				{
					float fEndRatio = fEndDistance / 3f;
					fT *= Mathf.Lerp(0.05f, 1f, fEndRatio);
				}
			}
		}
		this.fElapsedTime += fT * this.fDeltaTime;
		fT = this.fElapsedTime;
		// The curve parameter runs at 0.75 of elapsed time. A curved move therefore finishes when
		// bezierFixedT reaches 1 or elapsed passes 1.6, which is where 0.75 × elapsed exceeds 1.2.
		float fBezierT = fT * 0.75f;
		if (fT > 1f)
		{
			if (bezierInfo == null)
			{
				this.EndMove();
				return;
			}
			if (CameraMover.bezierFixedT >= 1f || fBezierT > 1.2f)
			{
				this.EndMove();
				CameraMover.prevBezier = Vector4.zero;
				return;
			}
		}
		// Slerp and Lerp clamp t to 1, so once elapsed passes 1 on a curve the rotation holds at
		// the end pose.
		this.tr.rotation = Quaternion.Slerp(this.qStartRot, this.qEndRot, fT);
		if (bezierInfo == null)
		{
			this.tr.position = Vector3.Lerp(this.vStartPos, this.vEndPos, fT);
		}
		else if (!this.isUltimateSkillFocusing)
		{
			this.tr.position = Utility.Math.ConstBezier3(this.vStartPos, bezierInfo.vPositions[0], bezierInfo.vPositions[1], this.vEndPos, fBezierT, ref CameraMover.prevBezier, 5);
		}
	}

	private void UpdateNormal()
	{
		if (this.CurrentIndex == this.NextIndex)
		{
			return;
		}
		if (!this.bMoveStarted)
		{
			// The first fixed step after NextIndex changes captures the start pose.
			this.StartMove();
		}
		this.fDeltaTime = Time.fixedDeltaTime;
		this.UpdateNomalView();
	}

	/// <summary>
	/// Returns the first curve registered for the index, or null when that stage moves in a
	/// straight line.
	/// </summary>
	public CameraMover.BezierCurveInfo GetBezierInfo(int iIndex)
	{
		for (int i = 0; i < this.BezierCurves.Count; i++)
		{
			if (this.BezierCurves[i].TransformIndex == iIndex)
			{
				return this.BezierCurves[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Sets control point BezierIndex (0 or 1) for the current stage's curve, adding the curve if
	/// none exists yet.
	/// </summary>
	public void AddBezierCurvePoint(Vector3 Point)
	{
		for (int i = 0; i < this.BezierCurves.Count; i++)
		{
			if (this.BezierCurves[i].TransformIndex == this.CurrentIndex)
			{
				this.BezierCurves[i].vPositions[this.BezierIndex] = Point;
				return;
			}
		}
		this.BezierCurves.Add(new CameraMover.BezierCurveInfo());
		this.BezierCurves[this.BezierCurves.Count - 1].TransformIndex = this.CurrentIndex;
		this.BezierCurves[this.BezierCurves.Count - 1].vPositions[this.BezierIndex] = Point;
	}

	/// <summary>
	/// Only cleared, by InitCamera.
	/// </summary>
	public static Vector3[] sampleVec = new Vector3[20];

	public static Vector4 prevBezier;

	public static float bezierFixedT;

	/// <summary>
	/// Low-angle stage poses, one per stage index. The Medium and High tables follow with the same
	/// indexing.
	/// </summary>
	public CameraMover.CameraTransform[] cameraTransforms1 = new CameraMover.CameraTransform[5];

	public CameraMover.CameraTransform[] cameraTransforms2 = new CameraMover.CameraTransform[5];

	public CameraMover.CameraTransform[] cameraTransforms3 = new CameraMover.CameraTransform[5];

	/// <summary>
	/// Poses used instead of the High table when isNextBossView is set.
	/// </summary>
	public CameraMover.CameraTransform[] cameraTransformsBoss = new CameraMover.CameraTransform[5];

	public List<CameraMover.BezierCurveInfo> BezierCurves = new List<CameraMover.BezierCurveInfo>();

	public int BezierIndex;

	private float fSpeed_ForAngle = 1f;

	private CameraMover.eCameraAngle NextCameraAngle;

	private CameraMover.eCameraAngle CameraAngle;

	private float fElapsedTime_ForAngle;

	private Vector3 vStartPos_ForAngle;

	private Vector3 vEndPos_ForAngle;

	private Quaternion qStartRot_ForAngle;

	private Quaternion qEndRot_ForAngle;

	/// <summary>
	/// The stage the camera last arrived at; it differs from NextIndex only while a move is pending
	/// or running.
	/// </summary>
	public int CurrentIndex;

	/// <summary>
	/// How far Static mode's origin sits in front of the stage position along its view.
	/// </summary>
	public float ForwardDistance = 6f;

	private float returnToOriginSpeed = 1f;

	private CameraMover.eCameraMode CameraMode = CameraMover.eCameraMode.Dynamic;

	private bool bFinishCamera;

	/// <summary>
	/// Entry i belongs to stage i+1, the same mapping as listFrustums.
	/// </summary>
	[SerializeField]
	private List<CameraMover.AreaControlInfo> AreaControlInfos = new List<CameraMover.AreaControlInfo>();

	private int nextIndex;

	public float speed = 1f;

	public List<CameraMover.FrustumInfo> listFrustums = new List<CameraMover.FrustumInfo>();

	[NonSerialized]
	public List<GameObject> listFrustumColliders = new List<GameObject>();

	private Vector3 vAppliedForwardDistance;

	private Vector3 vSettingPos;

	private Vector3 vOriginPosition;

	/// <summary>
	/// The spring target for the return to origin and the ground-plane limit; it is reset whenever
	/// the origin changes.
	/// </summary>
	private Vector3 vMaxOriginPosition;

	private bool bReturnToOrigin;

	private Rigidbody rigidBody;

	private Transform tr;

	private bool bEnableDrag;

	public float fElapsedTime;

	private float fDeltaTime;

	private bool bIsNextBossView;

	private bool bIsPrevBossView;

	private float fMaxFollowDistance = -1f;

	/// <summary>
	/// -1 marks the distance as not yet measured, which EndMove checks.
	/// </summary>
	private float fFollowDistance = -1f;

	private List<Vector3> vScales = new List<Vector3>();

	private bool bInit;

	private Vector3 vStartPos;

	private Vector3 vEndPos;

	private Quaternion qStartRot;

	private Quaternion qEndRot;

	private bool bMoveStarted;

	private float fRadius;

	private eBattleMode battleMode;

	private Unit Follower;

	private bool bZooming;

	private Vector3 vOriginEndPos;

	public enum eCameraAngle
	{
		Low,
		Medium,
		High
	}

	/// <summary>
	/// Order matters: these are stored as ints in PlayerPrefs and returned as ints by
	/// GetDefaultCameraMode.
	/// </summary>
	public enum eCameraMode
	{
		Static,
		Static_Far,
		Dynamic
	}

	[Serializable]
	public class CameraTransform
	{
		public Vector3 vPos;

		public Quaternion qRot;
	}

	[Serializable]
	public class BezierCurveInfo
	{
		public int TransformIndex;

		/// <summary>
		/// The two inner control points of a cubic curve whose ends are the move's start and end.
		/// </summary>
		public Vector3[] vPositions = new Vector3[2];
	}

	[Serializable]
	public class FrustumInfo
	{
		public void SetPlane(int iIndex, Plane p)
		{
			// Normal and nearest point are kept in serialized arrays, because the planes array is
			// not serialized.
			this.vNormals[iIndex] = p.normal;
			this.vPositions[iIndex] = -p.normal * p.distance;
			this.planes[iIndex] = p;
		}

		public Plane GetPlane(int iIndex)
		{
			// A zero normal means the plane was lost after deserialization, so it is rebuilt from
			// the stored normal and point.
			if (this.planes[iIndex].normal == Vector3.zero)
			{
				this.planes[iIndex].SetNormalAndPosition(this.vNormals[iIndex], this.vPositions[iIndex]);
			}
			return this.planes[iIndex];
		}

		public bool IsInFrustum(Vector3 vPos, float fEpsilon)
		{
			// Only the four side planes are tested. A point is inside only when it lies more than
			// fEpsilon on the positive side of each.
			for (int i = 0; i < 4; i++)
			{
				if (this.planes[i].GetDistanceToPoint(vPos) <= fEpsilon)
				{
					return false;
				}
			}
			return true;
		}

		public Vector3[] vNormals = new Vector3[6];

		public Vector3[] vPositions = new Vector3[6];

		[NonSerialized]
		private Plane[] planes = new Plane[6];
	}

	[Serializable]
	public class AreaControlInfo
	{
		/// <summary>
		/// A box bounding where the follow camera may look. Its size is captured into vScales at
		/// init.
		/// </summary>
		public GameObject CameraBound;

		public GameObject Barrier;

		public GameObject Pickable;
	}
}
