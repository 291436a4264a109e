// Stand-in for the A* Pathfinding plug-in's paths: Path, ABPath, PathPool, nodes and the search
// bookkeeping. A path's graph is its start node joined straight to its end node and to the scene's lattice around
// it, so a found path is the straight line [start, end]; derived paths (NewABPath) run their own search step over it.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);
	public delegate void NodeDelegate(Node node);
	public enum PathCompleteState { NotCalculated, Error, Complete, Partial }

	public class Node
	{
		public Vector3 position;
		public bool walkable = true;
		public int tags;
		public readonly List<Node> connections = new List<Node>();
		internal AstarPath graph;
		internal int x, z;

		public Node(Vector3 position) { this.position = position; }

		IEnumerable<Node> Neighbours()
		{
			if (graph != null)
				for (int dx = -1; dx <= 1; dx++)
					for (int dz = -1; dz <= 1; dz++)
						if (dx != 0 || dz != 0) yield return graph.NodeAt(x + dx, z + dz, position.y);
			foreach (Node c in connections) yield return c;
		}

		public void GetConnections(NodeDelegate del)
		{
			foreach (Node c in Neighbours()) del(c);
		}

		/// <summary>Expands this node in a search: each neighbour the path may cross and that is not
		/// reached yet joins the open list.</summary>
		public void Open(NodeRunData runData, NodeRun nodeR, Vector3 targetPosition, Path path)
		{
			foreach (Node c in Neighbours())
			{
				if (runData.reached.Contains(c) || !path.CanTraverse(c)) continue;
				runData.reached.Add(c);
				runData.open.Add(new NodeRun { node = c, parent = nodeR, g = nodeR.g + Vector3.Distance(position, c.position), h = Vector3.Distance(c.position, targetPosition) });
			}
		}
	}

	public class NodeRun
	{
		public Node node;
		public NodeRun parent;
		public float g, h;
		public float f => g + h;
	}

	/// <summary>Open list, lowest f first. numberOfItems counts from 1 (slot 0 of a heap is unused),
	/// so 1 means empty.</summary>
	public class OpenList
	{
		readonly List<NodeRun> items = new List<NodeRun>();
		public int numberOfItems => items.Count + 1;
		public void Add(NodeRun r) => items.Add(r);
		public NodeRun Remove()
		{
			int best = 0;
			for (int k = 1; k < items.Count; k++) if (items[k].f < items[best].f) best = k;
			NodeRun r = items[best];
			items.RemoveAt(best);
			return r;
		}
	}

	public class NodeRunData
	{
		public readonly OpenList open = new OpenList();
		public readonly HashSet<Node> reached = new HashSet<Node>();
	}

	public abstract class Path
	{
		public OnPathDelegate callback;
		public int enabledTags = -1;
		public List<Node> path = new List<Node>();
		public List<Vector3> vectorPath = new List<Vector3>();
		public string errorLog = string.Empty;
		public int searchedNodes;
		public NodeRunData runData = new NodeRunData();
		protected NodeRun currentR, partialBestTarget;
		protected Vector3 hTarget;

		public PathCompleteState CompleteState { get; protected set; }
		public bool error => CompleteState == PathCompleteState.Error;

		public virtual bool CanTraverse(Node node) => node.walkable && ((enabledTags >> node.tags) & 1) != 0;

		public virtual void Reset()
		{
			callback = null;
			enabledTags = -1;
			path.Clear();
			vectorPath.Clear();
			errorLog = string.Empty;
			searchedNodes = 0;
			runData = new NodeRunData();
			currentR = partialBestTarget = null;
			CompleteState = PathCompleteState.NotCalculated;
		}

		public void Error() => CompleteState = PathCompleteState.Error;
		protected void LogError(string msg) => errorLog += msg + "\n";

		protected virtual void Trace(NodeRun from)
		{
			path.Clear();
			for (NodeRun r = from; r != null; r = r.parent) path.Insert(0, r.node);
			vectorPath.Clear();
			foreach (Node n in path) vectorPath.Add(n.position);
		}

		protected abstract void Prepare();
		public abstract void CalculateStep(long targetTick);
		protected abstract void Recycle();

		internal void Calculate()
		{
			Prepare();
			CalculateStep(long.MaxValue);
			if (CompleteState == PathCompleteState.NotCalculated) Error();
		}

		internal void Release() => Recycle();
	}

	public class ABPath : Path
	{
		public Vector3 startPoint, endPoint;
		public Node startNode, endNode;
		public bool calculatePartial;

		public ABPath() { }

		public override void Reset()
		{
			base.Reset();
			startNode = endNode = null;
			calculatePartial = false;
		}

		protected void UpdateStartEnd(Vector3 start, Vector3 end)
		{
			startPoint = start;
			endPoint = end;
		}

		protected override void Prepare()
		{
			// The start also joins the scene's lattice, so a search whose end is shut off (a crowded target) goes round
			// over the lattice and, if partial, ends at the nearest node it could reach.
			AstarPath graph = AstarPath.active;
			startNode = new Node(startPoint) { graph = graph, x = Mathf.RoundToInt(startPoint.x / graph.nodeSize), z = Mathf.RoundToInt(startPoint.z / graph.nodeSize) };
			endNode = new Node(endPoint);
			startNode.connections.Add(endNode);
			hTarget = endPoint;
			runData = new NodeRunData();
			runData.reached.Add(startNode);
			currentR = partialBestTarget = new NodeRun { node = startNode, h = Vector3.Distance(startPoint, endPoint) };
		}

		public override void CalculateStep(long targetTick)
		{
			while (CompleteState == PathCompleteState.NotCalculated)
			{
				searchedNodes++;
				if (currentR.node == endNode) { CompleteState = PathCompleteState.Complete; break; }
				if (partialBestTarget.h > currentR.h) partialBestTarget = currentR;
				currentR.node.Open(runData, currentR, hTarget, this);
				if (runData.open.numberOfItems <= 1)
				{
					if (calculatePartial) { CompleteState = PathCompleteState.Partial; Trace(partialBestTarget); }
					else { Error(); LogError("No open points, whole area searched"); }
					return;
				}
				currentR = runData.open.Remove();
				if (System.DateTime.UtcNow.Ticks >= targetTick) return;
			}
			Trace(currentR);
		}

		protected override void Recycle() => PathPool<ABPath>.Recycle(this);
	}

	public static class PathPool<T> where T : Path, new()
	{
		static readonly Stack<T> pool = new Stack<T>();

		public static T GetPath()
		{
			T p = pool.Count > 0 ? pool.Pop() : new T();
			p.Reset();
			return p;
		}

		public static void Recycle(T path) => pool.Push(path);
	}

	public struct NNInfo
	{
		public Node node;
		public Vector3 clampedPosition;
	}
}
