/*
 * Displays one page of wiki comments using a fixed pool of viewCnt rows, built in Awake from a
 * prefab. UpdateWindow copies WikiInfo's comment.ListCommentItem onto the pool and hides unused
 * rows. It then sets the prev/next buttons and re-lays out the grid, table and scroll view. Paging
 * only changes currentPage in the shared WikiInfo state and calls loadPageDele; the rows are
 * redrawn when UpdateWindow runs again. isUpdateList_MoveBottom carries a request from
 * MovePrevPage to that next UpdateWindow.
 */
using UnityEngine;

public class UICommentList : MonoBehaviour
{
	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	[SerializeField]
	private UIScrollView ScrollList;
	[SerializeField]
	private UITable WikiTable;
	[SerializeField]
	private UIGrid WikiItemParents;
	[SerializeField]
	private GameObject PrevButton;
	[SerializeField]
	private GameObject NextButton;

	private UICommentItem[] CommentItems;

	private bool isUpdateList_MoveBottom = false;

	void Awake()
	{
		PrecacheCommentItem() ;
	}

	public void UpdateWindow()
	{
		// Rows past the list's count are hidden. If the list held more than viewCnt entries, the
		// extra entries would get no row.
		for( int i=0; i<CommentItems.Length; i++ )
		{
            if (Singleton<WikiInfo>.instance.comment.ListCommentItem.Count <= i)
			{
				CommentItems[i].cachedGameObject.SetActive(false) ;
			}else
			{
				CommentItems[i].cachedGameObject.SetActive(true) ;
                CommentItems[i].SetData(Singleton<WikiInfo>.instance.comment.ListCommentItem[i]);
			}
		}

		WikiItemParents.Reposition() ;
		PrevButton.SetActive(MovablePrevPage()) ;
		NextButton.SetActive(MovableNextPage()) ;
		WikiTable.Reposition() ;
		ScrollList.ResetPosition();
		// After moving to a previous page, a vertical drag amount of 1 scrolls the view to its
		// bottom. The flag is cleared below, so this happens for one redraw only.
		if(isUpdateList_MoveBottom)
		{
			ScrollList.SetDragAmount(0.0f,1.0f, false);
		}
		ScrollList.DisableSpring();
		isUpdateList_MoveBottom = false;
	}

	public void MovePrevPage()
	{
		if(MovablePrevPage())
		{
			ScrollList.DisableSpring();
			isUpdateList_MoveBottom = true;
            --Singleton<WikiInfo>.instance.comment.currentPage ;
            if (Singleton<WikiInfo>.instance.comment.loadPageDele != null)
                Singleton<WikiInfo>.instance.comment.loadPageDele();
		}
	}

	public void MoveNextPage()
	{
		if(MovableNextPage())
		{
			ScrollList.DisableSpring();
            ++Singleton<WikiInfo>.instance.comment.currentPage;
            if (Singleton<WikiInfo>.instance.comment.loadPageDele != null)
                Singleton<WikiInfo>.instance.comment.loadPageDele();
		}
	}

	bool MovablePrevPage()
    {
        // Pages are 1-based, so going back is allowed only from page 2 onward.
        if (1 < Singleton<WikiInfo>.instance.comment.currentPage) return true;
		return false;
	}

	bool MovableNextPage()
	{
		int calculate = Singleton<WikiInfo>.instance.GetCalculateCommentPage() ;
        // Next is allowed while currentPage is below the page count from GetCalculateCommentPage.
        if (calculate > Singleton<WikiInfo>.instance.comment.currentPage) return true;
		return false;
	}

    // private
    
    void PrecacheCommentItem()
    {
        // The pool holds exactly one page's worth of rows, viewCnt, so no page needs more.
        CommentItems = new UICommentItem[ WikiInfo.CommentInfo.viewCnt ];

        Transform t = WikiItemParents.transform;
        Object prefab = GetPrefab_CommentItem();

        for (int i = 0; i < CommentItems.Length; ++i)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            go.name = Utility.Game.AppendString(typeof(UICommentItem).Name, i.ToString());

            Transform tr = go.transform;
            // Each row gets an identity local transform under the grid so that the grid alone
            // decides where it sits.
            tr.parent = t;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            CommentItems[i] = go.GetComponent< UICommentItem >();
            go.SetActive(false);
        }

        // Asks the grid to lay out its new children on its next update.
        WikiItemParents.repositionNow = true ;
    }

    Object GetPrefab_CommentItem() { return ResourceManager.LoadData<Object>(AssetBundleNames.UIHeroMng, typeof(UICommentItem).Name); }
}
