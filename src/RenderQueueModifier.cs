using UnityEngine;

/// <summary>
/// Draws the renderers under it just in front of or behind an NGUI widget: their queue is the
/// widget's depth plus or minus one (kept in each material's "_RenderQueue").
/// </summary>
public class RenderQueueModifier : MonoBehaviour
{
	public enum RenderType { FRONT, BACK }

	public UIWidget m_target;
	public RenderType m_type = RenderType.FRONT;
	int lastQueue = int.MinValue;

	public static RenderQueueModifier AddComponent(GameObject go, RenderType type, UIWidget target)
	{
		RenderQueueModifier m = go.AddComponent<RenderQueueModifier>();
		m.m_type = type;
		m.m_target = target;
		return m;
	}

	void LateUpdate() { UpdateRenders(false); }

	public void UpdateRenders(bool bForce)
	{
		if (m_target == null) return;
		int queue = 3000 + m_target.raycastDepth + (m_type == RenderType.FRONT ? 1 : -1);
		if (!bForce && queue == lastQueue) return;
		lastQueue = queue;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			foreach (Material m in r.sharedMaterials)
				if (m != null) m.SetFloat("_RenderQueue", queue);
	}
}
