// Stand-in for NGUI's UILabel: holds text and lays it out with NGUIText (wrap, clamp, shrink, resize), nothing renders.
using UnityEngine;

/// <summary>
/// Lays text out only through NGUIText and builds no geometry, so the gradient and effect settings
/// are stored but never read by this class, whereas in NGUI they change how the glyphs are drawn.
/// </summary>
public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[System.NonSerialized] UIFont mFont = UIFont.placeholder;
	[System.NonSerialized] string mProcessedText;
	[System.NonSerialized] Vector2 mPrintedSize;
	[System.NonSerialized] float mScale = 1f;
	[System.NonSerialized] bool mChanged = true;

	public string text
	{
		get { return mText; }
		set { value = value ?? ""; if (mText == value) return; mText = value; MarkAsChanged(); }
	}
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; MarkAsChanged(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); MarkAsChanged(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; MarkAsChanged(); } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; MarkAsChanged(); } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; MarkAsChanged(); } }
	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; MarkAsChanged(); } }
	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; MarkAsChanged(); } }
	public float effectiveSpacingY { get { return mSpacingY * mScale; } }
	public float effectiveSpacingX { get { return mSpacingX * mScale; } }
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; MarkAsChanged(); } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public bool isValid { get { return mFont != null; } }

	public override int width { get { if (mChanged) ProcessText(); return mWidth; } set { base.width = value; } }
	public override int height { get { if (mChanged) ProcessText(); return mHeight; } set { base.height = value; } }

	/// The text as laid out: wrapped to the width, clamped or shrunk to the height.
	public string processedText { get { if (mChanged) ProcessText(); return mProcessedText; } }
	public Vector2 printedSize { get { if (mChanged) ProcessText(); return mPrintedSize; } }

	public override void MarkAsChanged() { mChanged = true; }

	/// Loads this label's settings into NGUIText.
	public void UpdateNGUIText()
	{
		NGUIText.bitmapFont = mFont;
		NGUIText.fontSize = mFontSize;
		NGUIText.fontScale = mScale;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.encoding = mEncoding;
		// Automatic always becomes Left here; NGUI picks left, center or right from the widget's
		// pivot.
		NGUIText.alignment = mAlignment == NGUIText.Alignment.Automatic ? NGUIText.Alignment.Left : mAlignment;
		NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000f : mWidth;
		NGUIText.rectHeight = (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ? 1000000f : mHeight;
	}

	void ProcessText()
	{
		mChanged = false;
		mScale = 1f;
		UpdateNGUIText();
		string final;
		bool fits = NGUIText.WrapText(mText, out final);
		if (mOverflow == Overflow.ShrinkContent && !fits)
		{
			for (int size = mFontSize - 1; size > 1 && !fits; size--)
			{
				mScale = (float)size / mFontSize;
				NGUIText.fontScale = mScale;
				fits = NGUIText.WrapText(mText, out final);
			}
		}
		mProcessedText = final;
		mPrintedSize = NGUIText.CalculatePrintedSize(final);
		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(minWidth, Mathf.CeilToInt(mPrintedSize.x));
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(mPrintedSize.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(mPrintedSize.y));
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}
}
