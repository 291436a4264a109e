// Stand-in for the A* Pathfinding plug-in's AstarPath: the scene's graph, an open lattice of nodes
// (nodeSize apart on the ground plane) made as they are asked for.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	static AstarPath current;
	public float nodeSize = 0.5f;
	readonly Dictionary<(int, int), Node> nodes = new Dictionary<(int, int), Node>();

	/// <summary>The scene's pathfinder; one is made when the scene holds none.</summary>
	public static AstarPath active
	{
		get
		{
			if (current == null) current = new GameObject("AstarPath").AddComponent<AstarPath>();
			return current;
		}
	}

	protected virtual void Awake() { current = this; }

	public void Scan() => nodes.Clear();

	public NNInfo GetNearest(Vector3 position)
	{
		Node n = NodeAt(Mathf.RoundToInt(position.x / nodeSize), Mathf.RoundToInt(position.z / nodeSize), position.y);
		return new NNInfo { node = n, clampedPosition = n.position };
	}

	internal Node NodeAt(int x, int z, float y)
	{
		if (!nodes.TryGetValue((x, z), out Node n))
			nodes[(x, z)] = n = new Node(new Vector3(x * nodeSize, y, z * nodeSize)) { graph = this, x = x, z = z };
		return n;
	}
}
