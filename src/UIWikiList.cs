/*
 * Shows one page of hero wiki posts using a fixed pool of UIWikiItem rows built in Awake. Paging
 * and the best/hot checkboxes change currentPage and eLastType on the shared Singleton<WikiInfo>,
 * then call loadPageDele to fetch data. UpdateWindow then copies WikiInfo.ListWikiItem into the
 * rows and refreshes the page buttons and scroll position. loadPageDele and resultDele must be
 * assigned before Awake, because PrecacheWikiItem copies them into each row.
 */
using System;
using UnityEngine;

// 공략 View 페이지 전환 리스트 
public class UIWikiList : MonoBehaviour
{
	/// <summary>
	/// Holds WikiInfo.viewCnt rows, created once; rows beyond the received data count are hidden,
	/// never destroyed.
	/// </summary>
	private UIWikiItem[] WikiItems;

	[SerializeField]
	private UIScrollView ScrollList;	 
	[SerializeField]
	private UITable WikiTable;
	[SerializeField]
	private UIGrid	WikiItemParents;

	[SerializeField]
	private GameObject PrevButton;
	[SerializeField]
	private GameObject NextButton;

	/// <summary>
	/// Set only by MovePrevPage, read and cleared by the next UpdateWindow, so only backward paging
	/// lands at the bottom of the list.
	/// </summary>
	private bool isUpdateList_MoveBottom;

	protected GameObject mGo;

	public OnVoidDelegate loadPageDele;
	public ResultDelegate resultDele;

	public UIHeroInfo uiHeroInfo;

	public UIGrid BtnGrid;
	public ButtonConstellation BtConstellation;

	public UIButton BtWikiWrite;	// 글 쓰기 버튼

	public GameObject OnlyBestView;
	public GameObject OnlyHotView;

	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if( mGo == null )
			{
				mGo = gameObject;
			}
			
			return mGo;
		}
	}

	void Awake()
	{
		PrecacheWikiItem();
	}

	/// <summary>
	/// Only the first OpenUI clears both checkboxes and requests data; later opens keep the current
	/// list and page.
	/// </summary>
	bool bOpen = true;


	// 공략 UI 활성/비활성 처리
	public void OpenUI()
	{
		if( cachedGameObject.activeSelf == false )
		{
			cachedGameObject.SetActive(true);
		}

		if( uiHeroInfo != null )
		{
			uiHeroInfo.SetData( Singleton<WikiInfo>.instance.HeroIndex);
		}

		BtConstellation.cachedGameObject.SetActive( false );
		BtnGrid.Reposition();

		if( bOpen )
		{
			if( OnlyBestView != null)OnlyBestView.SetActive( false );
			if( OnlyHotView != null)OnlyHotView.SetActive( false );

			RequestChangeWikiType();

			bOpen = false;
		}
	}

	public void CloseUI()
	{
		BtConstellation.cachedGameObject.SetActive( true );
		BtnGrid.Reposition();

		if( cachedGameObject.activeSelf == true )
		{
			cachedGameObject.SetActive(false);
		}
	}

	// 베스트 토글 체크 버튼 클릭시
	public void OnClickBestCheckbox()
	{
		OnlyBestView.SetActive( !OnlyBestView.activeSelf );
		if( OnlyBestView.activeSelf )
		{
			OnlyHotView.SetActive( false );
		}

		RequestChangeWikiType();
	}

	// 핫 토글 체크 버튼 클릭시
	public void OnClickHotCheckbox()
	{
		OnlyHotView.SetActive( !OnlyHotView.activeSelf );
		if( OnlyHotView.activeSelf )
		{
			OnlyBestView.SetActive( false );
		}

		RequestChangeWikiType();
	}

	// 전체,베스트 토글 체크박스 바뀔 때의 처리
	public void RequestChangeWikiType()
	{
		if( OnlyHotView == null || OnlyBestView == null )
		{
			return;
		}

		// The starting value is always overwritten below. Hot wins if both views are active, and
		// neither active means New.
		WikiInfo.eWikiType eWikiType = Singleton<WikiInfo>.instance.eLastType;

		if( OnlyHotView.activeSelf == true )
		{
			eWikiType =  WikiInfo.eWikiType.Hot;
		}
		else if( OnlyBestView.activeSelf == true )
		{
			eWikiType =  WikiInfo.eWikiType.Best;
		}
		else
		{
			eWikiType = WikiInfo.eWikiType.New;
		}

		switch( eWikiType )
		{
			case WikiInfo.eWikiType.New:
			case WikiInfo.eWikiType.Best:
			case WikiInfo.eWikiType.Hot:

				// Reset before loadPageDele runs, so the request asks for the first page of the
				// newly chosen type.
				Singleton<WikiInfo>.instance.currentPage = 1;	// 페이지 처음으로 이동

				Singleton<WikiInfo>.instance.eLastType = eWikiType;

				// 데이타 요청
				if( loadPageDele != null )
				{
					loadPageDele();
				}

				if( BtWikiWrite.cachedGameObject.activeSelf == false ) 
				{
					BtWikiWrite.cachedGameObject.SetActive(true);
				}

				break;
			default:
				break;
		}
	}

	// 받은 데이타 리스트 창 반영
	public void UpdateWindow()
	{
		for( int i = 0; i < WikiItems.Length; i++ )
		{
			// 구조체 리스트의 카운트와 i의 순서가 맞지않는 다면 false로 보이지 않게 한다.
			if( Singleton<WikiInfo>.instance.ListWikiItem.Count <= i )
			{
				WikiItems[i].cachedGameObject.SetActive(false);
			}
			else
			{
				// 일반 공략 페이지 첫페이지 인 경우 markViewCnt 만큼 리스트 뷰를 마크를 해줌
				if( Singleton<WikiInfo>.instance.currentPage == 1 && i < WikiInfo.markViewCnt )
				{
					Singleton<WikiInfo>.instance.ListWikiItem[i].isMark = true;
				}

				WikiItems[i].cachedGameObject.SetActive(true);
				WikiItems[i].SetData( Singleton<WikiInfo>.instance.ListWikiItem[i] );
			}
		}

		WikiItemParents.Reposition();

		// For example, with currentPage 1 and GetCalculateWikiPage returning 3, Prev is hidden and
		// Next is shown.
		PrevButton.SetActive( MovablePrevPage() );
		NextButton.SetActive( MovableNextPage() );
	
		WikiTable.Reposition();

		// ResetPosition runs first so that SetDragAmount(0, 1) afterwards moves the view to the
		// bottom of the rebuilt content.
		ScrollList.ResetPosition();

		if( isUpdateList_MoveBottom == true ) 
		{ 
			ScrollList.SetDragAmount( 0, 1, false ); 
		}

		ScrollList.DisableSpring();

		// 이전 페이지와 다음 페이지 처리하는 부분
		isUpdateList_MoveBottom = false;
	}

	// 이전 페이지
	public void MovePrevPage()
	{
		// Decrements only above page 1, so currentPage never drops below 1 here.
		if( MovablePrevPage() )
		{
			isUpdateList_MoveBottom = true;
			Singleton<WikiInfo>.instance.currentPage--;
			if( loadPageDele != null )
			{
				loadPageDele();
			}
		}
	}

	// 다음 페이지
	public void MoveNextPage()
	{
		if( MovableNextPage() )
		{
			// The bottom flag is not set here, so the next page opens scrolled to the top.
			Singleton<WikiInfo>.instance.currentPage++;
			if( loadPageDele != null )
			{
				loadPageDele();
			}
		}
	}

	private bool MovablePrevPage()
	{
		if( Singleton<WikiInfo>.instance.currentPage  > 1 )
		{
			return true;
		}

		return false;
	}

	private bool MovableNextPage()
	{
		int totalWikiPageCount = Singleton<WikiInfo>.instance.GetCalculateWikiPage();
		if( totalWikiPageCount > Singleton<WikiInfo>.instance.currentPage )
		{
			return true;
		}
		return false;
	}

	private void PrecacheWikiItem()
	{
		// Pool size follows WikiInfo.viewCnt, which is also the page size used by the delete-page
		// arithmetic in UIWikiItem.
		WikiItems = new UIWikiItem[WikiInfo.viewCnt];

		Transform parent = WikiItemParents.transform;
		UnityEngine.Object prefab = GetPrefab_WikiItem();

		for (int i = 0; i < WikiItems.Length; i++)
		{
			GameObject item = Instantiate( prefab ) as GameObject;
			item.name = Utility.Game.AppendString( typeof( UIWikiItem ).Name, i.ToString() );

			Transform itemTransform = item.transform;
			itemTransform.parent = parent;

			itemTransform.localPosition = Vector3.zero;
			itemTransform.localRotation = Quaternion.identity;
			itemTransform.localScale    = Vector3.one;

			WikiItems[i] = item.GetComponent<UIWikiItem>();
			// Delegates are copied by value here, so assigning loadPageDele or resultDele after
			// Awake does not reach the rows.
			WikiItems[i].loadPageDele = loadPageDele;
			WikiItems[i].deActivePopupDele =  resultDele;

			item.SetActive( false );
		}

		// Rows start inactive; the grid repositions them on its next update, and UpdateWindow
		// repositions again after filling them.
		WikiItemParents.repositionNow = true;
	}

	private UnityEngine.Object GetPrefab_WikiItem()
	{
		// Loads the row prefab by the UIWikiItem type name from the UIHeroMng bundle; the
		// instantiated object must carry a UIWikiItem component.
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIHeroMng ,  typeof( UIWikiItem ).Name, ResourceManager.StringKeys.ext ) ;
	}
}
