/*
 * On click, springs the nearest clipping parent panel so this object moves to the panel's origin
 * plus padding, on the axes the scroll view allows.
 */
using UnityEngine;

/// <summary>
/// Move the object to a centered position on the panel when clicked
/// </summary>

public class UICustomMoveOnClick : MonoBehaviour
{
	[SerializeField]
	private Vector3 padding = Vector3.zero;

	public void SetPadding( Vector3 InPadding )
	{
		padding = InPadding;
	}

	void OnClick ()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			UIScrollView sv = panel.GetComponent<UIScrollView>();

			// Negating the object's position in panel space gives the panel offset that brings it
			// to the origin; an item at (120, 0) gives (-120, 0), plus padding.
			Vector3 constraint = -panel.cachedTransform.InverseTransformPoint(transform.position);
			constraint += padding;

			// A locked axis keeps the panel's current position.
			if (!sv.canMoveHorizontally) constraint.x = panel.cachedTransform.localPosition.x;
			if (!sv.canMoveVertically) constraint.y = panel.cachedTransform.localPosition.y;

			SpringPanel.Begin(panel.cachedGameObject, constraint, 6f);
		}
	}
}
