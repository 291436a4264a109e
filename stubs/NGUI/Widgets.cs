// Stand-in for NGUI's widgets (UIWidget, sprites, labels, textures), panels, roots and anchors; they hold values, nothing renders.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[System.NonSerialized] public UIDrawCall drawCall;
	[System.NonSerialized] protected GameObject mGo;
	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected UIPanel mPanel;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public virtual Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public float finalAlpha { get { var p = panel; return mColor.a * (p != null ? p.alpha : 1f); } }
	public bool isVisible { get { return enabled && cachedGameObject.activeInHierarchy && finalAlpha > 0.001f; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; MarkAsChanged(); } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, minWidth); MarkAsChanged(); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, minHeight); MarkAsChanged(); } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int raycastDepth { get { var p = panel; return p != null ? p.depth * 1000 + mDepth : mDepth; } }
	public UIPanel panel { get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject); return mPanel; } set { mPanel = value; } }

	/// Corners in local space: bottom-left, top-left, top-right, bottom-right.
	public virtual Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}
	public Vector3[] worldCorners
	{
		get
		{
			var c = localCorners;
			for (int i = 0; i < 4; i++) c[i] = cachedTransform.TransformPoint(c[i]);
			return c;
		}
	}

	public void SetDimensions(int w, int h) { mWidth = Mathf.Max(w, minWidth); mHeight = Mathf.Max(h, minHeight); MarkAsChanged(); }
	/// <summary>
	/// Empty here, so no geometry is marked for rebuild; in NGUI it flags the widget for its panel
	/// to rebuild. The setters that call it only store their value.
	/// </summary>
	public virtual void MarkAsChanged() { }
	public virtual void MakePixelPerfect()
	{
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
	public void RemoveFromPanel() { mPanel = null; drawCall = null; }

	protected virtual void Awake() { mGo = gameObject; mTrans = transform; }
	protected virtual void OnEnable() { mPanel = null; }
	protected virtual void OnDisable() { RemoveFromPanel(); }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert = false;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

	public virtual Type type { get { return mType; } set { mType = value; MarkAsChanged(); } }
	public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; MarkAsChanged(); } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
	public bool invert { get { return mInvert; } set { mInvert = value; MarkAsChanged(); } }
	public Flip flip { get { return mFlip; } set { mFlip = value; MarkAsChanged(); } }
	public Vector4 drawRegion { get { return mDrawRegion; } set { mDrawRegion = value; MarkAsChanged(); } }
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
	public int borderLeft, borderRight, borderTop, borderBottom;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;
	public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
}

/// A sprite atlas: its sprite list. The shared placeholder knows every sprite name asked of it (art is not loaded).
[System.Serializable]
public class UIAtlas
{
	/// <summary>
	/// GetSprite on this placeholder makes and caches a zero-sized entry for any non-empty name it
	/// lacks, so isValid is true and AdjustBaseSize leaves the size as it is. NGUI's atlas gives
	/// null for a sprite it does not have.
	/// </summary>
	public static readonly UIAtlas placeholder = new UIAtlas { name = "Atlas", isPlaceholder = true };
	public string name = "Atlas";
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	[System.NonSerialized] bool isPlaceholder;
	readonly Dictionary<string, UISpriteData> mLoose = new Dictionary<string, UISpriteData>();

	public UISpriteData GetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName)) return null;
		foreach (var s in spriteList) if (s.name == spriteName) return s;
		if (!isPlaceholder) return null;
		if (!mLoose.TryGetValue(spriteName, out var d)) mLoose[spriteName] = d = new UISpriteData { name = spriteName };
		return d;
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;
	[System.NonSerialized] UIAtlas mAtlas;

	/// <summary>
	/// With no atlas set, this gives the shared placeholder, whereas NGUI's UISprite gives null.
	/// </summary>
	public UIAtlas atlas { get { return mAtlas ?? UIAtlas.placeholder; } set { mAtlas = value; MarkAsChanged(); } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
	public bool isValid { get { return GetAtlasSprite() != null; } }
	public UISpriteData GetAtlasSprite() { return atlas.GetSprite(mSpriteName); }

	/// Sets the widget to its sprite's size when the atlas knows the size.
	public void AdjustBaseSize()
	{
		var sd = GetAtlasSprite();
		if (sd == null || sd.width <= 0 || sd.height <= 0) return;
		SetDimensions(sd.width + sd.paddingLeft + sd.paddingRight, sd.height + sd.paddingTop + sd.paddingBottom);
	}

	/// Fits the sprite's aspect inside a square of the given size.
	public void AdjustBaseSizeOnAspect(int size)
	{
		var sd = GetAtlasSprite();
		if (sd == null || sd.width <= 0 || sd.height <= 0) { SetDimensions(size, size); return; }
		if (sd.width >= sd.height) SetDimensions(size, Mathf.RoundToInt(size * (float)sd.height / sd.width));
		else SetDimensions(Mathf.RoundToInt(size * (float)sd.width / sd.height), size);
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType == Type.Simple || mType == Type.Filled) AdjustBaseSize();
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
	public virtual Material material { get { return mMat; } set { mMat = value; MarkAsChanged(); } }
	public Rect uvRect { get { return mRect; } set { mRect = value; MarkAsChanged(); } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		var tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0) SetDimensions(tex.width, tex.height);
	}
}

/// A batch of geometry sent to the GPU; nothing renders here, so widgets carry none unless given one.
public class UIDrawCall
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
	public Material baseMaterial;
	public Material dynamicMaterial;
	public int depthStart, depthEnd;
}

public class UIPanel : MonoBehaviour
{
	public delegate void OnClippingMoved(UIPanel panel);
	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	public int sortingOrder;
	public bool widgetsAreStatic;
	public OnClippingMoved onClipMove;
	[System.NonSerialized] GameObject mGo;
	[System.NonSerialized] Transform mTrans;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public float finalAlpha { get { var p = parentPanel; return p != null ? p.finalAlpha * mAlpha : mAlpha; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
	public UIPanel parentPanel { get { var t = cachedTransform.parent; return t != null ? NGUITools.FindInParents<UIPanel>(t.gameObject) : null; } }

	/// Visible region in local space (center x, y, width, height); an unclipped panel shows the whole screen.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				var root = NGUITools.FindInParents<UIRoot>(cachedGameObject);
				float adj = root != null ? root.pixelSizeAdjustment : 1f;
				return new Vector4(0f, 0f, Screen.width * adj, Screen.height * adj);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}
	public Vector2 GetViewSize() { var r = finalClipRegion; return new Vector2(r.z, r.w); }

	/// Whether a widget's rectangle lies inside the clip region.
	public bool IsInBox(UIWidget w)
	{
		if (w == null) return false;
		var r = finalClipRegion;
		Vector3[] c = w.worldCorners;
		for (int i = 0; i < 4; i++)
		{
			Vector3 p = cachedTransform.InverseTransformPoint(c[i]);
			// All four corners must lie inside the region, so a widget partly outside counts as
			// not visible here. NGUI's panel counts a widget as visible when it overlaps the
			// region at all.
			if (p.x < r.x - r.z * 0.5f || p.x > r.x + r.z * 0.5f || p.y < r.y - r.w * 0.5f || p.y > r.y + r.w * 0.5f) return false;
		}
		return true;
	}
	public bool IsVisible(UIWidget w) { return w != null && w.isVisible && (!hasClipping || IsInBox(w)); }

	public void Refresh() { foreach (var w in GetComponentsInChildren<UIWidget>()) w.MarkAsChanged(); }

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }
	public static List<UIRoot> list = new List<UIRoot>();
	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>
	/// Both constrained styles give manualHeight here, whereas NGUI uses the flexible rule for
	/// ConstrainedOnMobiles off mobile devices.
	/// </summary>
	public int activeHeight { get { return scalingStyle == Scaling.Flexible ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; } }
	public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

/// Keeps its object at a side of the screen (or of a container widget).
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
	public Camera uiCamera = null;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	/// <summary>
	/// uiCamera is ignored here, and the position is an offset from the screen centre scaled by the
	/// root; NGUI's anchor works from the camera's view rectangle. For example, side Right on a
	/// 1280-wide screen with adjustment 1 gives x = (1 - 0.5) * 1280 = 640.
	/// </summary>
	protected virtual void Update()
	{
		float x = (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) ? 0f :
			(side == Side.TopRight || side == Side.Right || side == Side.BottomRight) ? 1f : 0.5f;
		float y = (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) ? 0f :
			(side == Side.TopLeft || side == Side.Top || side == Side.TopRight) ? 1f : 0.5f;
		var root = NGUITools.FindInParents<UIRoot>(gameObject);
		float adj = root != null ? root.pixelSizeAdjustment : 1f;
		float w = Screen.width * adj, h = Screen.height * adj;
		Vector3 p = transform.localPosition;
		p.x = (x - 0.5f + relativeOffset.x) * w + pixelOffset.x;
		p.y = (y - 0.5f + relativeOffset.y) * h + pixelOffset.y;
		transform.localPosition = p;
		if (runOnlyOnce) enabled = false;
	}
}
