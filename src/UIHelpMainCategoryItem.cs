/*
 * Top-level help category that owns a Grid of child entries. InitMainCategory stores the data,
 * scroll view and table and starts collapsed; it must run before any click, since ReverseExpand
 * uses what it stores. Each click flips the Grid's visibility and opens the category's help page.
 * It then lays out the grid and the table again and moves the scroll view so the category stays
 * inside the clip area.
 */
using UnityEngine;

public class UIHelpMainCategoryItem : MonoBehaviour
{
	#region Cached
	
	private UnityEngine.Transform		mTrans;
	protected UnityEngine.GameObject	mGo;
	
	[UnityEngine.HideInInspector]
	public UnityEngine.Transform cachedTransform
	{
		get { if(mTrans == null) mTrans = transform; return mTrans; }
	}
	
	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject cachedGameObject
	{
		get { if(mGo == null) mGo = gameObject; return mGo; }
	}
	#endregion


	public UISprite SpBG;
	public UILabel LbName;

	public UIGrid Grid;
	
	ResHelpData ResHelp;
	
	static readonly string SelectBG = "he_50";
	static readonly string UnSelectBG = "he_19";
	
	static readonly Color32 SelectColorTop = new Color32(255,245,104,255);
	static readonly Color32 SelectColorBottom = new Color32(204,154,98,255);
	static readonly Color32 UnSelectColorTop = new Color32(255,235,212,255);
	static readonly Color32 UnSelectColorBottom = new Color32(204,154,98,255);

	private UIScrollView ScrollParent;
	private UITable TableParent;

	/// <summary>
	/// Start scale for the grid tween: x and z at 1 and y at 0, so the grid unfolds vertically to
	/// full size.
	/// </summary>
	private Vector3 fromVec;

	bool bExpandList;
	
	public void InitMainCategory(ResHelpData Res,UIScrollView Scroll, UITable Table)
	{
		ResHelp = Res;
		ScrollParent = Scroll;
		TableParent = Table;
		LbName.text = ResHelp.strCategoryName;

		bExpandList = false;
		
		Grid.gameObject.SetActive(bExpandList);

		fromVec = new Vector3(1.0f,0.0f,1.0f);
	}
	
	public void UpdateColor(bool bSelect)
	{
		SpBG.spriteName = bSelect ? SelectBG : UnSelectBG;
		LbName.gradientTop = bSelect ? SelectColorTop : UnSelectColorTop;
		LbName.gradientBottom = bSelect ? SelectColorBottom : UnSelectColorBottom;
	}
	
	void OnClick()
	{
		ReverseExpand();

		Singleton_AssetUI<Popup_Help>.instance.OpenHelp(ResHelp.iIndex);
	}

	public void ReverseExpand()
	{
		bExpandList = !bExpandList;

		Grid.gameObject.SetActive(bExpandList);
		Grid.Reposition();
		// Both grid and table are laid out again before measuring, so the bounds below reflect the
		// new expanded or collapsed size.
		TableParent.Reposition();

		Bounds uiBounds = NGUIMath.CalculateRelativeWidgetBounds(ScrollParent.gameObject.transform, cachedTransform);

		// Top and Bottom are the lower and upper y edges of the clip region (centre minus and plus
		// half the height), each pulled in by 4 units. Example: centre 0 and height 400 give -196
		// and 196.
		float Top = (ScrollParent.panel.finalClipRegion.y - ScrollParent.panel.finalClipRegion.w * 0.5f);
		float Bottom = (ScrollParent.panel.finalClipRegion.y + ScrollParent.panel.finalClipRegion.w * 0.5f);

		Top+=4.0f;
		Bottom-=4.0f;

		Vector3 limit = Vector3.zero;

		// limit.y is the shift that brings the item back inside: bounds below the lower edge move
		// it up, bounds above the upper edge move it down.
		if(uiBounds.min.y < Top)
			limit.y+=(Top - uiBounds.min.y);

		if(uiBounds.max.y > Bottom)
			limit.y-=(uiBounds.max.y - Bottom);
		

		TweenScale.Begin(Grid.gameObject,0.2f, Vector3.one).from = fromVec;


		// Shifts under about 0.32 units (squared length 0.1) are ignored, and the press on the
		// scroll view is released instead.
		if (limit.sqrMagnitude > 0.1f)
		{
			Vector3 curpos = ScrollParent.transform.localPosition + limit;			
			// The target is rounded to whole units before the spring moves the panel there.
			curpos.x = Mathf.Round(curpos.x);
			curpos.y = Mathf.Round(curpos.y);

			SpringPanel.Begin(ScrollParent.panel.gameObject, curpos, 13f).strength = 8f;
			
		}
		
		else
		{
			ScrollParent.Press(false);
		}
	}

}
