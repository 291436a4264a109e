// Stand-in for the A* Pathfinding plug-in's AIPath: follows the last path its Seeker delivered,
// giving the velocity toward the next waypoint and reporting the end of the path.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AIPath : MonoBehaviour
{
	public float speed = 3f;
	public float turningSpeed = 5f;
	public float endReachedDistance = 0.2f;
	public float pickNextWaypointDist = 0.5f;
	public bool canMove = true;
	public bool canSearch = true;
	public bool targetReached;
	public Vector3 destination;
	public Vector3 targetDirection;
	public Seeker seeker;
	public Transform tr;
	public CharacterController controller;
	public MonoBehaviour navController;
	public Rigidbody rigid;
	protected readonly List<Vector3> waypoints = new List<Vector3>();
	protected int currentWaypoint;

	protected virtual void Awake()
	{
		tr = transform;
		seeker = GetComponent<Seeker>();
		if (seeker == null) seeker = gameObject.AddComponent<Seeker>();
		seeker.pathCallback += OnPathComplete;
		controller = GetComponent<CharacterController>();
		rigid = GetComponent<Rigidbody>();
	}

	protected virtual void Start() { }
	protected virtual void OnEnable() { }

	public virtual void OnDestroy()
	{
		if (seeker != null) seeker.pathCallback -= OnPathComplete;
	}

	public virtual void OnPathComplete(Path p)
	{
		waypoints.Clear();
		currentWaypoint = 0;
		if (p.error || p.vectorPath.Count == 0) return;
		waypoints.AddRange(p.vectorPath);
		currentWaypoint = waypoints.Count > 1 ? 1 : 0;
		destination = waypoints[waypoints.Count - 1];
		targetReached = false;
	}

	public virtual Vector3 GetFeetPosition() => tr.position;

	/// <summary>Moves along the path (a derived unit may move itself instead).</summary>
	public virtual void Update()
	{
		if (!canMove) return;
		Vector3 v = CalculateVelocity(GetFeetPosition());
		if (targetDirection != Vector3.zero) RotateTowards(targetDirection);
		if (controller != null) controller.SimpleMove(v);
		else tr.Translate(v * Time.deltaTime, Space.World);
	}

	public virtual void OnTargetReached() { }

	/// <summary>Velocity on the ground plane toward the current waypoint at speed, never passing the
	/// last one within a frame; within endReachedDistance of it, targetReached is set and
	/// OnTargetReached called.</summary>
	protected Vector3 CalculateVelocity(Vector3 currentPosition)
	{
		targetDirection = Vector3.zero;
		if (waypoints.Count == 0 || targetReached) return Vector3.zero;
		int last = waypoints.Count - 1;
		Vector3 dir = Flat(waypoints[currentWaypoint] - currentPosition);
		while (currentWaypoint < last && dir.magnitude < pickNextWaypointDist)
			dir = Flat(waypoints[++currentWaypoint] - currentPosition);
		float dist = dir.magnitude;
		if (currentWaypoint == last && dist <= endReachedDistance)
		{
			targetReached = true;
			OnTargetReached();
			return Vector3.zero;
		}
		targetDirection = dir;
		float step = speed;
		if (currentWaypoint == last && Time.deltaTime > 0f) step = Mathf.Min(speed, dist / Time.deltaTime);
		return dir / dist * step;
	}

	static Vector3 Flat(Vector3 v) { v.y = 0f; return v; }

	public virtual void RotateTowards(Vector3 dir)
	{
		dir.y = 0f;
		if (dir == Vector3.zero) return;
		tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(turningSpeed * Time.deltaTime));
	}
}
