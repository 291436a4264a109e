/*
 * A scrolling chat view over the static ChatData.mParagraphs. Rebuild wraps each paragraph to the
 * label width and counts lines. UpdateVisibleText then writes the window of lines chosen by
 * mScroll into one label, and places each paragraph's click colliders on their row or hides them.
 * Update reruns Rebuild when the label size changes or when an earlier Rebuild was deferred
 * because the list was invalid. Colliders come from and return to the OffColliders pool, which
 * instantiates a prefab when it runs short. A mouse release that does not follow a scroll or drag
 * is raycast against the UI and forwarded to ChatManager.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Utility;

public class UITextList_Chat : MonoBehaviour
{
	protected GameObject mGo;

	public UILabel		textLabel;	   	//!< Actual label used to display the text
	public UIProgressBar scrollBar;    	//!< Optional scroll bar

	protected float		mScroll;		//!< Scroll value from 0 to 1
	protected int		mTotalLines;	//!< Total amount of lines in the raw text
	protected int		mLastWidth;		//!< Last width of the text label
	protected int		mLastHeight;	//!< Last height of the text label

	/// <summary>
	/// Set when Rebuild is called while the list is not valid. Update consumes it once the list
	/// becomes valid.
	/// </summary>
	protected bool IsWaitRebuild;

	/// <summary>
	/// Set by OnScroll and OnDrag. The next left-button release clears it instead of being treated
	/// as a click.
	/// </summary>
	protected bool IsDrag;
	/// <summary>
	/// Raycast depth of this chat area, taken in Start. CheckHitCollider cancels a click when
	/// something deeper was hit.
	/// </summary>
	protected int ChatAreaRayDepth;
	/// <summary>
	/// Idle colliders. GetColliders removes from the front, and ClearUICollider and ReturnCollider
	/// add to the back.
	/// </summary>
	public List<UIChatCollider> OffColliders = new List<UIChatCollider>();

	/// <summary>
	/// Cached version of the 'gameObject' since accessing the 'gameObject' is expensive and used quite often.
	/// </summary>

	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	/// <summary>
	/// Whether this UI TextList is valid and usable.
	/// </summary>

	public bool isValid { get { return textLabel != null && textLabel.bitmapFont != null && cachedGameObject.activeInHierarchy; } }

	/// <summary>
	/// Scroll value from 0 to 1
	/// </summary>

	public float scrollValue
	{
		get
		{
			return mScroll;
		}
		set
		{
			// With a scroll bar, only the bar's value is set, and its onChange reaches
			// OnScrollBar, which stores mScroll and redraws. Without one, the value is stored
			// directly. Nothing happens while the list is invalid or when the value is unchanged.
			value = Mathf.Clamp01(value);

			if (isValid && mScroll != value)
			{
				if (scrollBar != null)
				{
					scrollBar.value = value;
				}
				else
				{
					mScroll = value;
					UpdateVisibleText();
				}
			}
		}
	}

	/// <summary>
	/// Height of one line of text. Populated after font is assigned.
	/// </summary>

	protected float lineHeight
	{
		get
		{
			// The value 20 is used only when no label is assigned.
			return (textLabel != null) ? textLabel.fontSize + textLabel.effectiveSpacingY : 20f;
		}
	}

	protected int scrollHeight
	{
		get
		{
			if (!isValid) return 0;
			// This counts lines that do not fit. Example: a height of 100 with line height 20 fits
			// 5 lines, so 12 total lines give 7.
			int lineCount = Mathf.FloorToInt(textLabel.height / lineHeight);
			return Mathf.Max(0, mTotalLines - lineCount);
		}
	}

	public void Clear()
	{
		// Colliders are returned to the pool before ChatData.Clear, because ClearUICollider finds
		// them through ChatData.mParagraphs.
		ClearUICollider();
		ChatData.Clear();

		UpdateVisibleText();
	}

	protected virtual void OnDestroy()
	{
		// This drops this view's colliders from the static paragraphs. The next Rebuild assigns
		// colliders only where uiColliders is null, so it then takes fresh ones from its own pool.
		if (ChatData.mParagraphs != null)
		{
			for (int i = 0; i < ChatData.mParagraphs.size; i++)	
				ChatData.mParagraphs[i].uiColliders = null;
		}
	}

	protected virtual void Start()
	{
		if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();

		if (scrollBar != null)
		{
			EventDelegate.Add(scrollBar.onChange, OnScrollBar);
		}

		textLabel.overflowMethod = UILabel.Overflow.ClampContent;
		// With the bottom-left pivot and scroll 1, the view starts on the last lines. The setter
		// only acts if mScroll, which starts at 0, differs.
		textLabel.pivot = UIWidget.Pivot.BottomLeft;
		scrollValue = 1f;

		ChatAreaRayDepth = NGUITools.CalculateRaycastDepth(gameObject);
	}

	void Update()
	{
		if (isValid)
		{
			// Rebuild runs when the label size changes or a rebuild is pending, then the width and
			// height are cached.
			if (IsWaitRebuild || textLabel.width != mLastWidth || textLabel.height != mLastHeight)
			{
				mLastWidth = textLabel.width;
				mLastHeight = textLabel.height;
				IsWaitRebuild = false;
				Rebuild();
			}
			CheckHitCollider();
		}
	}

	public void OnScroll(float val)
	{
		int height = scrollHeight;

		if (height != 0)
		{
			// A positive val lowers scrollValue by val times lineHeight divided by scrollHeight,
			// clamped to 0–1.
			val *= lineHeight;
			scrollValue = mScroll - val / height;
		}

		// The flag is set even when nothing could scroll, so the release that ends this gesture is
		// never a click.
		IsDrag = true;
	}

	public void OnDrag(Vector2 delta)
	{
		int height = scrollHeight;

		if (height != 0)
		{
			// Each lineHeight of vertical drag moves one line. With line height 20 and 7 hidden
			// lines, a 20-unit drag adds 1/7.
			float sign = delta.y / lineHeight;

			scrollValue = mScroll + sign / height;
		}

		IsDrag = true;
	}

	protected void OnScrollBar()
	{
		// UIProgressBar.current is set only during the bar's onChange, so this must be called only
		// from that callback.
		mScroll = UIProgressBar.current.value;
		UpdateVisibleText();
	}

	public virtual void Rebuild()
	{
		if (isValid)
		{
			textLabel.UpdateNGUIText();

			// A huge rect height makes WrapText break by width only, so no lines are dropped.
			NGUIText.rectHeight = 1000000;

			mTotalLines = 0;
			for (int i = 0; i < ChatData.mParagraphs.size; i++)
			{
				string final;

				ChatData.Paragraph p = ChatData.mParagraphs.buffer[i];

				NGUIText.WrapText(p.text, out final);
				p.lines = final.Split('\n');
				mTotalLines += p.lines.Length;

				// Colliders are assigned once per paragraph. Later rebuilds keep them, and false
				// marks them as non-shout.
				if (p.uiColliders == null && p.colliderDatas != null)
				{
					p.uiColliders = GetColliders(p.colliderDatas.Length);
					for (int ni = 0; ni < p.uiColliders.Length; ni++)
					{
						p.uiColliders[ni].SetCollider(textLabel.bitmapFont, p.text, lineHeight, p.colliderDatas[ni], false);
					}
				}
			}

			mTotalLines = 0; 
			for (int i = 0, imax = ChatData.mParagraphs.size; i < imax; ++i) 
				mTotalLines += ChatData.mParagraphs[i].lines.Length;

			if (scrollBar != null)
			{
				UIScrollBar sb = scrollBar as UIScrollBar;

				if (sb != null)
					sb.barSize = (mTotalLines == 0) ? 1f : 1f - (float)scrollHeight / mTotalLines;
			}

			UpdateVisibleText();
		}
		else
		{
			IsWaitRebuild = true;
		}
	}

	protected virtual void UpdateVisibleText()
	{
		if (isValid)
		{
			if (mTotalLines == 0)
			{
				textLabel.text = string.Empty;
				return;
			}

			int visible = Mathf.FloorToInt(textLabel.height / lineHeight);
			int high	= visible;
			int maxScroll = Mathf.Max(0, mTotalLines - visible);
			int offset = Mathf.RoundToInt(mScroll * maxScroll);
			if (offset < 0) offset = 0;

			StringBuilder sb = new StringBuilder();

			int totalLine = 0;
			for (int i = 0; i < ChatData.mParagraphs.size; i++)
			{
				totalLine += ChatData.mParagraphs[i].lines.Length;
			}

			int curLine = 0;
			int i2 = 0;
			for (int imax = ChatData.mParagraphs.size; visible > 0 && i2 < imax; i2++)
			{
				ChatData.Paragraph p = ChatData.mParagraphs.buffer[i2];
				for (int ni = 0, nimax = p.lines.Length; visible > 0 && ni < nimax; ni++)
				{
					string line = p.lines[ni];

					if (offset > 0)
					{
						// A skipped line hides its paragraph's colliders. They are placed again
						// only when that paragraph's first line is shown, so a paragraph whose
						// first line is scrolled away keeps them hidden.
						if (p.uiColliders != null)
						{
							for (int ci = 0; ci < p.uiColliders.Length; ci++)
							{
								p.uiColliders[ci].SetLine(-1, lineHeight);
							}
						}
						offset--;
					}
					else
					{
						if (sb.Length > 0) sb.Append("\n");

						// The paragraph's colour prefix is written before every one of its lines.
						if (!string.IsNullOrEmpty(p.color))
							sb.Append(p.color);

						sb.Append(line);
						visible--;

						if (p.uiColliders != null && ni == 0)
						{
							for (int ci = 0; ci < p.uiColliders.Length; ci++)
							{
								// Rows count up from the bottom to match the pivot. With 5 rows
								// and 12 lines, the first shown line gets row 4. With 3 lines in
								// total, the first shown line gets row 2.
								p.uiColliders[ci].SetLine(Mathf.Min(totalLine, high) - curLine - 1, lineHeight);
							}
						}
						curLine++;
					}
				}
			}

			// Paragraphs after the filled window get their colliders hidden.
			for (; i2 < ChatData.mParagraphs.size; i2++)
			{
				ChatData.Paragraph p = ChatData.mParagraphs.buffer[i2];
				if (p.uiColliders != null)
				{
					for (int ci = 0; ci < p.uiColliders.Length; ci++)
					{
						p.uiColliders[ci].SetLine(-1, lineHeight);
					}
				}
			}

			textLabel.text = sb.ToString();
		}
	}

	protected virtual void ClearUICollider()
	{
		if (ChatData.mParagraphs != null)
		{
			for (int i = 0; i < ChatData.mParagraphs.size; i++)
			{
				ChatData.Paragraph p = ChatData.mParagraphs.buffer[i];
				
				if (p.uiColliders != null)
				{
					for (int ni = 0; ni < p.uiColliders.Length; ni++)
					{
						p.uiColliders[ni].Clear();
						OffColliders.Add(p.uiColliders[ni]);
					}
				}
			}
		}
	}

	public void ReturnCollider(UIChatCollider col)
	{
		col.Clear();
		OffColliders.Add(col);
	}

	protected void MakePoolCollider(int PoolCount)
	{
		// Each pooled collider is parented to the label and placed at z -5. It starts inactive.
		Object UIColliderPrefab = UIChatCollider.GetPrefab_UIChatCollider();

		for (int i = 0; i < PoolCount; i++)
		{
			GameObject go = Instantiate(UIColliderPrefab) as GameObject;
			Transform tr = go.transform;
			tr.parent = textLabel.cachedTransform;
			tr.localPosition = new Vector3(0f, 0f, -5f);
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			OffColliders.Add(go.GetComponent<UIChatCollider>());
			go.SetActive(false);
		}
	}

	protected UIChatCollider[] GetColliders(int Count)
	{
		// The pool is topped up first, so the loop below can take Count items. A Count of 0
		// returns an empty array.
		if (OffColliders.Count < Count)
		{
			int needcount = Count - OffColliders.Count;
			MakePoolCollider(needcount);
		}

		UIChatCollider[] retcol = new UIChatCollider[Count];
		for (int i = 0; i < retcol.Length; i++)
		{
			UIChatCollider uicol = OffColliders[0];
			OffColliders.RemoveAt(0);

			retcol[i] = uicol;
		}

		return retcol;
	}

	protected virtual void CheckHitCollider()
	{
		if (UICamera.currentCamera == null)
			return;

		// Only a left-button release counts, and the first release after a scroll or drag is
		// swallowed.
		if (!Input.GetMouseButtonUp(0))
			return;

		if (IsDrag)
		{
			IsDrag = false;
			return;
		}

		int layerMask = Game.GetCustomLayerMask(Game.ECustomLayer.UI);

		Vector2 MousePos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
		Ray2D ray = new Ray2D(MousePos, Vector2.zero);

		// A zero-direction ray over distance 10 acts as a point query at the mouse position on the
		// UI layer.
		RaycastHit2D[] HitInfoList = Physics2D.RaycastAll(ray.origin, ray.direction, 10.0f, layerMask);
		if (HitInfoList != null)
		{
			UIChatCollider HitCollider = null;

			for (int i = 0; i < HitInfoList.Length; i++)
			{
				GameObject HitGo = HitInfoList[i].collider.gameObject;

				// Any hit with a greater raycast depth than the chat area cancels the whole click,
				// even if a chat collider was also hit.
				if (ChatAreaRayDepth < NGUITools.CalculateRaycastDepth(HitGo))
					return;

				// Keeps the first non-shout chat collider hit. Shout colliders are skipped.
				if (HitCollider == null)
				{
					HitCollider = HitGo.GetComponent<UIChatCollider>();
					if (HitCollider != null)
					{
						if (HitCollider.bShout)
						{
							HitCollider = null;
							continue;
						}
					}
				}
			}

			if (HitCollider != null)
				Singleton<ChatManager>.instance.OnClick_Collider(HitCollider.data);
		}
	}
}
