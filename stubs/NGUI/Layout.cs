// Stand-in for NGUI's layout and scrolling: UIGrid, UITable, UIScrollView, UIWrapContent, UITextList, springs, drag helpers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places and scrolls children at once, with no spring into place and no momentum after a drag or
/// wheel ends, whereas NGUI's scroll view and drag object glide on after release.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;
	[System.NonSerialized] bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList()
	{
		var t = transform;
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			var c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	/// Places the children in cells, row by row (or column by column), maxPerLine to a line, then shifts them by the pivot.
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (var t in list)
		{
			float depth = t.localPosition.z;
			// CellSnap is laid out here like Horizontal; NGUI's CellSnap instead rounds each
			// child's own position to the nearest cell.
			t.localPosition = arrangement == Arrangement.Vertical
				? new Vector3(cellWidth * y, -cellHeight * x, depth)
				: new Vector3(cellWidth * x, -cellHeight * y, depth);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float w = (arrangement == Arrangement.Vertical ? maxY : maxX) * cellWidth;
			float h = (arrangement == Arrangement.Vertical ? maxX : maxY) * cellHeight;
			Vector3 shift = new Vector3(-po.x * w, (1f - po.y) * h, 0f);
			foreach (var t in list) t.localPosition += shift;
		}
		if (onReposition != null) onReposition();
	}

	protected virtual void Start() { Reposition(); }
	protected virtual void Update() { if (mReposition) Reposition(); }
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	[System.NonSerialized] bool mReposition;
	[System.NonSerialized] Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList()
	{
		var t = cachedTransform;
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			var c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	/// Stacks the children by the size of their widgets: left to right in columns, rows downward (or upward).
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		var bounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < list.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
			Vector3 s = Vector3.Scale(bounds[i].size, list[i].localScale);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], s.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], s.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i >= list.Count) break;
				Bounds b = bounds[i];
				Vector3 sc = list[i].localScale;
				Vector3 p = list[i].localPosition;
				p.x = x + padding.x - b.min.x * sc.x;
				p.y = direction == Direction.Down ? -(y + padding.y) - b.max.y * sc.y : (y + padding.y) - b.min.y * sc.y;
				list[i].localPosition = p;
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
		if (onReposition != null) onReposition();
	}

	protected virtual void Start() { Reposition(); }
	protected virtual void LateUpdate() { if (mReposition) Reposition(); }
}

/// Moves its panel's content under a clip region: drag, scroll, drag amounts and spring back inside the content bounds.
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public static List<UIScrollView> list = new List<UIScrollView>();
	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	/// <summary>
	/// smoothDragStart, momentumAmount and disableDragIfFits are stored but not read by this class;
	/// NGUI's scroll view uses them to delay the first drag, build momentum and block dragging when
	/// the content fits.
	/// </summary>
	public bool smoothDragStart = true;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	/// <summary>
	/// onMomentumMove and onStoppedMoving are never raised in this class, since no momentum runs.
	/// </summary>
	public OnDragNotification onDragStarted, onDragFinished, onMomentumMove, onStoppedMoving;
	[System.NonSerialized] protected bool mPressed, mDragStarted, mCalculatedBounds;
	[System.NonSerialized] protected Bounds mBounds;
	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] protected GameObject mGo;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	public bool isDragging { get { return mPressed && mDragStarted; } }
	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

	/// Content bounds in the panel's local space.
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds) { mCalculatedBounds = true; mBounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, cachedTransform); }
			return mBounds;
		}
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	Vector4 ViewRegion() { return panel != null ? panel.finalClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height); }

	/// Moves the content by relative (local units) while the clip region stays put.
	public virtual void MoveRelative(Vector3 relative)
	{
		cachedTransform.localPosition += relative;
		if (panel != null) { Vector2 co = panel.clipOffset; co.x -= relative.x; co.y -= relative.y; panel.clipOffset = co; }
		UpdateScrollbars(false);
	}
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = cachedTransform.InverseTransformPoint(absolute);
		Vector3 b = cachedTransform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// Shows the part of the content at x (0 left .. 1 right) and y (0 top .. 1 bottom).
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		Vector4 r = ViewRegion();
		float hx = r.z * 0.5f, hy = r.w * 0.5f;
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally)
		{
			float cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
			if (b.size.x < r.z) cx = b.min.x + hx;
			move.x = r.x - cx;
		}
		if (canMoveVertically)
		{
			float cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
			if (b.size.y < r.w) cy = b.max.y - hy;
			move.y = r.y - cy;
		}
		if (move != Vector3.zero) MoveRelative(move);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	public virtual void ResetPosition()
	{
		if (!enabled || !cachedGameObject.activeInHierarchy) return;
		InvalidateBounds();
		Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(po.x, 1f - po.y, false);
		SetDragAmount(po.x, 1f - po.y, true);
	}

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	/// Moves the content back so the view stays inside it (or the content sits at the top-left when smaller).
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector4 r = ViewRegion();
		Vector3 move = Vector3.zero;
		if (horizontal && canMoveHorizontally) move.x = Constrain(r.x - r.z * 0.5f, r.x + r.z * 0.5f, b.min.x, b.max.x, false);
		if (vertical && canMoveVertically) move.y = Constrain(r.y - r.w * 0.5f, r.y + r.w * 0.5f, b.min.y, b.max.y, true);
		if (move.sqrMagnitude <= 0.01f) return false;
		if (instant || dragEffect != DragEffect.MomentumAndSpring) { MoveRelative(move); DisableSpring(); }
		else SpringPanel.Begin(cachedGameObject, cachedTransform.localPosition + move, 13f);
		return true;
	}

	static float Constrain(float vmin, float vmax, float cmin, float cmax, bool alignMax)
	{
		if (cmax - cmin <= vmax - vmin) return alignMax ? vmax - cmax : vmin - cmin;
		if (vmin < cmin) return vmin - cmin;
		if (vmax > cmax) return vmax - cmax;
		return 0f;
	}

	public void DisableSpring()
	{
		var sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }
	/// <summary>
	/// Only value is set on the bars; NGUI also sets each scroll bar's barSize from the share of
	/// the content that is visible.
	/// </summary>
	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) InvalidateBounds();
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Bounds b = bounds;
		Vector4 r = ViewRegion();
		if (horizontalScrollBar != null && b.size.x > r.z)
			horizontalScrollBar.value = Mathf.InverseLerp(b.min.x + r.z * 0.5f, b.max.x - r.z * 0.5f, r.x);
		if (verticalScrollBar != null && b.size.y > r.w)
			verticalScrollBar.value = Mathf.InverseLerp(b.max.y - r.w * 0.5f, b.min.y + r.w * 0.5f, r.y);
	}

	public void UpdatePosition() { UpdateScrollbars(true); }

	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			DisableSpring();
		}
		else if (mPressed)
		{
			mPressed = false;
			if (restrictWithinPanel) RestrictWithinBounds(dragEffect == DragEffect.None);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			mDragStarted = false;
		}
	}

	/// Moves the content by the current touch's delta along the allowed axes.
	public void Drag()
	{
		var t = UICamera.currentTouch;
		if (t == null) return;
		Drag(t.delta);
	}
	/// <summary>
	/// The content moves at once by the delta scaled by pixelSizeAdjustment; NGUI projects the
	/// touch onto the panel's plane and keeps momentum for after release.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!mDragStarted) { mDragStarted = true; if (onDragStarted != null) onDragStarted(); }
		var root = NGUITools.FindInParents<UIRoot>(cachedGameObject);
		if (root != null) delta *= root.pixelSizeAdjustment;
		Vector3 move = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (movement == Movement.Custom) move = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		MoveRelative(move);
		if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}

	/// Scrolls by a wheel delta: a quarter of the view per unit, kept within the content.
	public void Scroll(float delta)
	{
		Vector4 r = ViewRegion();
		// The move happens at once here; NGUI's scroll view adds the wheel delta to a scroll
		// amount that its per-frame update turns into momentum.
		float amount = delta * scrollWheelFactor;
		Vector3 move = canMoveVertically ? new Vector3(0f, -amount * r.w, 0f) : new Vector3(amount * r.z, 0f, 0f);
		MoveRelative(move);
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

/// Reuses a few children for a long list: lays them out itemSize apart and asks onInitializeItem to fill each for its real index.
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>
	/// cullContent is not read here; in NGUI it hides children that leave the panel's view.
	/// </summary>
	public bool cullContent = true;
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;
	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected GameObject mGo;
	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] protected UIScrollView mScroll;
	[System.NonSerialized] protected bool mHorizontal;
	[System.NonSerialized] protected List<Transform> mChildren = new List<Transform>();

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mPanel != null) mPanel.onClipMove -= OnMove;
		if (mPanel != null) mPanel.onClipMove += OnMove;
	}

	protected virtual void OnMove(UIPanel panel) { WrapContent(); }

	protected bool CacheScrollView()
	{
		mScroll = NGUITools.FindInParents<UIScrollView>(cachedGameObject);
		if (mScroll == null) { mHorizontal = false; mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject); return false; }
		mPanel = mScroll.panel;
		mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
		return true;
	}

	void CollectChildren()
	{
		mChildren.Clear();
		var t = cachedTransform;
		for (int i = 0; i < t.childCount; i++) mChildren.Add(t.GetChild(i));
	}

	[ContextMenu("Sort Based on Scroll Movement")]
	public void SortBasedOnScrollMovement()
	{
		CacheScrollView();
		CollectChildren();
		if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions();
	}

	[ContextMenu("Sort Alphabetically")]
	public void SortAlphabetically()
	{
		CacheScrollView();
		CollectChildren();
		mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		ResetChildPositions();
	}

	/// Puts child i at i * itemSize (right, or down) and fills it.
	public void ResetChildPositions()
	{
		if (mChildren.Count == 0 || mChildren.Count != cachedTransform.childCount) { CacheScrollView(); CollectChildren(); }
		for (int i = 0; i < mChildren.Count; i++)
		{
			var t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	/// Fills every child again for its current real index.
	public void UpdateDatas()
	{
		if (mChildren.Count == 0 || mChildren.Count != cachedTransform.childCount) { CacheScrollView(); CollectChildren(); }
		for (int i = 0; i < mChildren.Count; i++) UpdateItem(mChildren[i], i);
	}

	/// Moves children that left the view to the other end (within minIndex..maxIndex) and fills them again.
	public virtual void WrapContent()
	{
		if (mPanel == null || mChildren.Count == 0) return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector4 r = mPanel.finalClipRegion;
		Vector3 center = cachedTransform.InverseTransformPoint(mPanel.cachedTransform.TransformPoint(new Vector3(r.x, r.y, 0f)));
		bool limited = minIndex != maxIndex;
		for (int i = 0; i < mChildren.Count; i++)
		{
			var t = mChildren[i];
			Vector3 p = t.localPosition;
			float d = mHorizontal ? p.x - center.x : p.y - center.y;
			float shift = 0f;
			if (d < -extents) shift = extents * 2f;
			else if (d > extents) shift = -extents * 2f;
			if (shift == 0f) continue;
			Vector3 np = mHorizontal ? new Vector3(p.x + shift, p.y, p.z) : new Vector3(p.x, p.y + shift, p.z);
			int real = Mathf.RoundToInt((mHorizontal ? np.x : np.y) / itemSize);
			if (limited && (real < minIndex || real > maxIndex)) continue;
			t.localPosition = np;
			UpdateItem(t, i);
			if (mScroll != null) mScroll.InvalidateBounds();
		}
	}

	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null) return;
		int real = mHorizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : Mathf.RoundToInt(item.localPosition.y / itemSize);
		onInitializeItem(item.gameObject, index, real);
	}
}

/// A label showing the newest lines of a list of paragraphs.
public class UITextList : MonoBehaviour
{
	public enum Style { Text, Chat }
	protected class Paragraph { public string text; public string[] lines; }

	public UILabel textLabel;
	/// <summary>
	/// scrollBar and style are not read here, so the label always shows the newest lines that fit;
	/// NGUI's text list lets the bar or the wheel scroll back through older lines.
	/// </summary>
	public UIProgressBar scrollBar;
	public Style style = Style.Text;
	public int paragraphHistory = 100;
	protected BetterList<Paragraph> mParagraphs = new BetterList<Paragraph>();
	[System.NonSerialized] protected GameObject mGo;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public bool isValid { get { return textLabel != null; } }

	public void Clear() { mParagraphs.Clear(); UpdateVisibleText(); }
	public void Add(string text)
	{
		if (mParagraphs.size >= paragraphHistory && mParagraphs.size > 0) mParagraphs.RemoveAt(0);
		mParagraphs.Add(new Paragraph { text = text ?? "" });
		Rebuild();
	}

	protected void Rebuild()
	{
		if (!isValid) return;
		textLabel.UpdateNGUIText();
		NGUIText.rectHeight = 1000000f;
		for (int i = 0; i < mParagraphs.size; i++)
		{
			NGUIText.WrapText(mParagraphs[i].text, out string final);
			mParagraphs[i].lines = final.Split('\n');
		}
		UpdateVisibleText();
	}

	protected void UpdateVisibleText()
	{
		if (!isValid) return;
		var lines = new List<string>();
		for (int i = 0; i < mParagraphs.size; i++) if (mParagraphs[i].lines != null) lines.AddRange(mParagraphs[i].lines);
		float lineHeight = textLabel.fontSize + textLabel.effectiveSpacingY;
		int visible = lineHeight > 0f ? Mathf.Max(1, Mathf.FloorToInt(textLabel.height / lineHeight)) : lines.Count;
		int start = Mathf.Max(0, lines.Count - visible);
		textLabel.text = string.Join("\n", lines.GetRange(start, lines.Count - start));
	}

	protected virtual void Start() { if (textLabel == null) textLabel = GetComponentInChildren<UILabel>(); }
}

/// Springs a scroll panel's content to a target position, keeping the clip region in place.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
	public static SpringPanel current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] UIScrollView mDrag;

	protected virtual void Start() { mPanel = GetComponent<UIPanel>(); mDrag = GetComponent<UIScrollView>(); }

	protected virtual void Update() { AdvanceTowardsPosition(); }

	protected virtual void AdvanceTowardsPosition()
	{
		if (mPanel == null) Start();
		var t = transform;
		float delta = RealTime.deltaTime;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		t.localPosition = after;
		Vector3 offset = after - before;
		if (mPanel != null) { Vector2 co = mPanel.clipOffset; co.x -= offset.x; co.y -= offset.y; mPanel.clipOffset = co; }
		if (mDrag != null) mDrag.UpdateScrollbars(false);
		if (done)
		{
			enabled = false;
			if (onFinished != null) { current = this; onFinished(); current = null; }
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// Springs a transform to a target position.
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();
	public static SpringPosition current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	/// <summary>
	/// updateScrollView is not read here; in NGUI it makes the spring refresh the enclosing scroll
	/// view as it moves.
	/// </summary>
	public bool updateScrollView = false;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		var t = transform;
		Vector3 before = worldSpace ? t.position : t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		if (worldSpace) t.position = after; else t.localPosition = after;
		if (done)
		{
			enabled = false;
			if (onFinished != null) { current = this; onFinished(); current = null; }
		}
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public Transform target;
	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	/// <summary>
	/// The scaled delta is added at once and dragEffect is ignored; NGUI's UIDragObject projects
	/// the drag onto a plane, keeps momentum and can keep the target within a panel.
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		var t = target != null ? target : transform;
		t.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// This must be assigned, because this class does not look one up; NGUI's UIDragScrollView
	/// finds the scroll view in its parents when the field is empty.
	/// </summary>
	public UIScrollView scrollView;
	protected virtual void OnPress(bool pressed) { if (enabled && scrollView != null) scrollView.Press(pressed); }
	protected virtual void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.Drag(delta); }
	protected virtual void OnScroll(float delta) { if (enabled && scrollView != null) scrollView.Scroll(delta); }
}

public class UIDragCamera : MonoBehaviour
{
	/// <summary>
	/// This must be assigned; NGUI's UIDragCamera looks the camera up in its parents when the field
	/// is empty.
	/// </summary>
	public UIDraggableCamera draggableCamera;
	protected virtual void OnPress(bool pressed) { if (enabled && draggableCamera != null) draggableCamera.Press(pressed); }
	protected virtual void OnDrag(Vector2 delta) { if (enabled && draggableCamera != null) draggableCamera.Drag(delta); }
	protected virtual void OnScroll(float delta) { if (enabled && draggableCamera != null) draggableCamera.Scroll(delta); }
}

/// A camera moved by dragging, kept within the widget bounds of rootForBounds.
public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public float scrollWheelFactor = 0f;
	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
	public bool smoothDragStart = true;
	public float momentumAmount = 35f;
	[System.NonSerialized] protected Camera mCam;
	[System.NonSerialized] protected Transform mTrans;
	protected bool mPressed = false;
	protected Vector2 mMomentum = Vector2.zero;
	protected Bounds mBounds;
	protected float mScroll = 0f;
	[System.NonSerialized] protected UIRoot mRoot;
	protected bool mDragStarted = false;

	public Vector2 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	protected virtual void Start()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}

	protected virtual Bounds CalculateBounds() { return NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds); }

	/// Keeps the camera's position inside the bounds; true when it had to move.
	public bool ConstrainToBounds(bool immediate)
	{
		if (mTrans == null) return false;
		Vector3 pos = mTrans.position;
		Vector3 min = mBounds.min, max = mBounds.max;
		Vector3 clamped = new Vector3(Mathf.Clamp(pos.x, min.x, max.x), Mathf.Clamp(pos.y, min.y, max.y), pos.z);
		Vector3 offset = clamped - pos;
		if (offset.sqrMagnitude <= 0f) return false;
		if (immediate) mTrans.position = clamped;
		else { var sp = SpringPosition.Begin(gameObject, clamped, 13f); sp.ignoreTimeScale = true; sp.worldSpace = true; }
		return true;
	}

	public void Press(bool isPressed)
	{
		if (isPressed) mDragStarted = false;
		if (rootForBounds != null || mBounds.size != Vector3.zero)
		{
			mPressed = isPressed;
			if (isPressed)
			{
				mBounds = CalculateBounds();
				mMomentum = Vector2.zero;
				mScroll = 0f;
				var sp = GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;
			}
			else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring) ConstrainToBounds(false);
		}
	}

	public virtual void Drag(Vector2 delta)
	{
		if (smoothDragStart && !mDragStarted) { mDragStarted = true; return; }
		if (UICamera.currentTouch != null) UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;
		Vector2 offset = Vector2.Scale(delta, -scale);
		mTrans.localPosition += (Vector3)offset;
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true))
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
		}
	}

	public void Scroll(float delta)
	{
		if (enabled && gameObject.activeInHierarchy)
		{
			if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
			mScroll += delta * scrollWheelFactor;
		}
	}

	protected virtual void Update()
	{
		if (mTrans == null) return;
		float delta = RealTime.deltaTime;
		if (mPressed)
		{
			var sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
			mScroll = 0f;
		}
		else
		{
			mMomentum += scale * (mScroll * 20f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
			if (mMomentum.magnitude > 0.01f)
			{
				mTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
				mBounds = CalculateBounds();
				if (!ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None))
				{
					var sp = GetComponent<SpringPosition>();
					if (sp != null) sp.enabled = false;
				}
				return;
			}
			mScroll = 0f;
		}
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}
}
