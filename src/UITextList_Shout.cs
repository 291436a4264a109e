/*
 * The same view driven by ChatData.mParagraphShout, showing the newest entries first. The label
 * pivots top-left and scroll starts at 0. UpdateVisibleText walks paragraphs from the last index
 * backward and places colliders by row from the top with a negative line height. Colliders are
 * built with the shout flag, and only shout colliders respond to clicks, the reverse of the base
 * filter. The pool, the flags and the scroll and drag handlers come from the base class.
 */
using System.Text;
using UnityEngine;
using Utility;

public class UITextList_Shout : UITextList_Chat 
{
	/// <summary>
	/// This clears only the shout paragraphs' collider references; the base paragraphs are left
	/// untouched.
	/// </summary>
	protected override void OnDestroy()
	{
		if (ChatData.mParagraphShout != null)
		{
			for (int i = 0; i < ChatData.mParagraphShout.size; i++)
				ChatData.mParagraphShout[i].uiColliders = null;
		}
	}

	protected override void Start()
	{
		if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();

		if (scrollBar != null)
		{
			EventDelegate.Add(scrollBar.onChange, OnScrollBar);
		}

		textLabel.overflowMethod	= UILabel.Overflow.ClampContent;
		textLabel.pivot				= UIWidget.Pivot.TopLeft;
		// mScroll already starts at 0, so this setter call draws nothing. The first draw comes
		// from the size check in Update.
		scrollValue = 0f;

		ChatAreaRayDepth = NGUITools.CalculateRaycastDepth(gameObject);
	}

	void Update()
	{
		if (isValid)
		{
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

	public override void Rebuild()
	{
		if (isValid)
		{
			textLabel.UpdateNGUIText();

			NGUIText.rectHeight = 1000000;

			mTotalLines = 0;

			for (int i = 0; i < ChatData.mParagraphShout.size; i++)
			{
				string final;

				ChatData.Paragraph p = ChatData.mParagraphShout[i];

				NGUIText.WrapText(p.text, out final);
				p.lines = final.Split('\n');
				mTotalLines += p.lines.Length;

				if (p.uiColliders == null && p.colliderDatas != null)
				{
					// The colliders are set up before being stored on the paragraph. true marks
					// them as shout colliders.
					UIChatCollider[] uicols = GetColliders(p.colliderDatas.Length);
					for (int ni = 0; ni < uicols.Length; ni++)
					{
						uicols[ni].SetCollider(textLabel.bitmapFont, p.text, lineHeight, p.colliderDatas[ni], true);
					}
					p.uiColliders = uicols;
				}
			}

			mTotalLines = 0; 
			for (int i = 0, imax = ChatData.mParagraphShout.size; i < imax; i++)
				mTotalLines += ChatData.mParagraphShout[i].lines.Length;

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

	protected override void UpdateVisibleText()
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
			// Skipped lines are counted from the newest paragraph, so scroll 0 shows the latest
			// entries.
			int offset = Mathf.RoundToInt(mScroll * maxScroll);
			if (offset < 0) offset = 0;

			StringBuilder sb = new StringBuilder();

			int totalLine = 0;
			for (int i = 0; i < ChatData.mParagraphShout.size; i++)
			{
				totalLine += ChatData.mParagraphShout[i].lines.Length;
			}

			int curLine = 0;
			// Walks from the newest paragraph to the oldest.
			int i2 = ChatData.mParagraphShout.size - 1;
			for (; visible > 0 && i2 >= 0; i2--)
			{
				ChatData.Paragraph p = ChatData.mParagraphShout.buffer[i2];
				for (int ni = 0, nimax = p.lines.Length; visible > 0 && ni < nimax; ni++)
				{
					string line = p.lines[ni];

					if (offset > 0)
					{
						if (p.uiColliders != null)
						{
							for (int ci = 0; ci < p.uiColliders.Length; ci++)
							{
								p.uiColliders[ci].SetLine(-1, -lineHeight);
							}
						}
						offset--;
					}
					else
					{
						if (sb.Length > 0) sb.Append("\n");

						if (!string.IsNullOrEmpty(p.color))
							sb.Append(p.color);

						sb.Append(line);
						visible--;
						if (p.uiColliders != null && ni == 0)
						{
							for (int ci = 0; ci < p.uiColliders.Length; ci++)
							{
								// Rows count down from the top, starting at 1 for the first shown
								// line.
								p.uiColliders[ci].SetLine(curLine + 1, -lineHeight);
							}
						}
						curLine++;
					}
				}
			}

			// Older paragraphs past the window are hidden. This pass passes a positive line
			// height, unlike the hiding inside the loop.
			for (; i2 >= 0; i2--)
			{
				ChatData.Paragraph p = ChatData.mParagraphShout.buffer[i2];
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

	protected override void ClearUICollider()
	{
		if (ChatData.mParagraphShout != null)
		{
			for (int i = 0; i < ChatData.mParagraphShout.size; i++)
			{
				ChatData.Paragraph p = ChatData.mParagraphShout[i];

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

	protected override void CheckHitCollider()
	{
		if (UICamera.currentCamera == null)
			return;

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

		RaycastHit2D[] HitInfoList = Physics2D.RaycastAll(ray.origin, ray.direction, 10.0f, layerMask);
		if (HitInfoList != null)
		{
			UIChatCollider HitCollider = null;

			for (int i = 0; i < HitInfoList.Length; i++)
			{
				GameObject HitGo = HitInfoList[i].collider.gameObject;

				if (ChatAreaRayDepth < NGUITools.CalculateRaycastDepth(HitGo))
					return;

				if (HitCollider == null)
				{
					HitCollider = HitGo.GetComponent<UIChatCollider>();
					// Keeps only colliders marked as shout. Non-shout chat colliders are skipped.
					if(HitCollider != null && !HitCollider.bShout)
					{
						HitCollider = null;
						continue;
					}
				}
			}

			if (HitCollider != null)
				Singleton<ChatManager>.instance.OnClick_Collider(HitCollider.data);
		}
	}
}
