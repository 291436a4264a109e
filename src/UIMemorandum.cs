/*
 * Runs a chapter-based memo book. Awake creates one chapter button for each chapter. Choosing a
 * chapter shows either the prologue (chapter 0) or that chapter's scenario pages, each a list of
 * NPC messages. The next and previous buttons move PageIndex through the pages, and a row of dots
 * marks the current page. PageIndex is shared by both views and reset each time a chapter opens.
 * NPC messages scroll through a wrap content that reuses four row items. Static helpers keep a
 * per-chapter "new" flag as one bit of a single PlayerPrefs integer.
 */
using UnityEngine;
using System.Collections.Generic;
using Debug = Log.Debug;

public class UIMemorandum : MonoBehaviour
{
	/// <summary>
	/// Number of reusable row items in the wrap content; npcItems is sized to match.
	/// </summary>
	const int WrapItemMax = 4;
	protected GameObject mGo;
	
	[SerializeField]	UINpcItem[] npcItems = new UINpcItem[WrapItemMax];
	
	[SerializeField]	UIGrid ChapterGrid;
	[SerializeField]	UILabel LbChapter;
	
	[SerializeField]	UIDragScrollView DragRight;
	
	[SerializeField]	UIScrollView	NpcScroll;
	[SerializeField]	UIWrapContent	NpcWrapContent;
	[SerializeField]	UILabel LbScenarioTitle;
	
	[SerializeField]	UIScrollView	PrologueScroll;
	[SerializeField]	UISprite PrologueIcon;
	[SerializeField]	UILabel PrologueDesc;
	
	[SerializeField]	GameObject BtNextPage;
	[SerializeField]	GameObject BtPrevPage;
	[SerializeField]	UIGrid PageGrid;
	/// <summary>
	/// Page dot objects, one for each page that can be shown; a chapter has at most nine scenario
	/// pages.
	/// </summary>
	[SerializeField]	GameObject[] Pages = new GameObject[9];
	
	UIChapter OldChapter;
	List<ResScenario> ListScenario = new List<ResScenario>();
	List<NpcMessageData> ListNpcMessage = new List<NpcMessageData>();
	
	int PageIndex= 0;
	int PrologueCount = 0;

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
	
	void Awake()
	{
		// Registered before any chapter opens, so scrolled rows are always filled from
		// ListNpcMessage.
		NpcWrapContent.onInitializeItem = OnInitializeNpcList;
		
		InitChapter();
	}
	
	public void OpenUI()
	{
		cachedGameObject.SetActive(true);
		PageIndex = 0;
		
		// The first button is created with SetData(0), so opening the UI selects the prologue.
		if( ChapterGrid.transform.childCount > 0)
		{
			Transform _trans = ChapterGrid.transform.GetChild(0);
			UIChapter _chapter = null;
			if(_trans != null)
			{
				_chapter = _trans.GetComponent<UIChapter>();
			}
			if(_chapter != null)
			{
				OnClickChapter(0,_chapter);
			}
		}
	}
	
	public void CloseUI()
	{
		if( OldChapter != null )
			OldChapter.ActiveSelect(false);
		OldChapter = null;
		
		ListNpcMessage.Clear();
		cachedGameObject.SetActive(false);
	}

	void InitChapter()
	{
		int Count = 0;
		// When isLockContents reports the story map, the count is its lock sub value plus one.
		// Otherwise chapters are counted up while a localized name key exists; for example, keys
		// for 0, 1 and 2 give 3.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN) )
		{
			Count = Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN ) + 1;
		}
		else
		{
			for (;Localization.Exists(UIChapter.GetChapterNameKey(Count));Count++ )
			{
			}
		}

		if( Count > 0)
		{
			Transform _trans = ChapterGrid.transform;
			Object _Prefab = UIChapter.GetPrefab_UIChapter();
			for(int ix=0;ix<Count;++ix)
			{
				GameObject obj = Instantiate(_Prefab) as GameObject;
				Transform Tra = obj.transform;
				// After reparenting, the local transform is reset so each button sits at the
				// grid's local origin with unit scale.
				Tra.parent = _trans;
				Tra.localPosition = Vector3.zero;
				Tra.localRotation = Quaternion.identity;
				Tra.localScale = Vector3.one;
				
				UIChapter item = obj.GetComponent<UIChapter>();
				item.SetData(ix);
				item.callback = OnClickChapter;
			}
		}
	}
	
	void OnClickChapter(int iChapter, UIChapter chapter)
	{
		if( OldChapter != null )
			OldChapter.ActiveSelect(false);
		chapter.ActiveSelect(true);
		
		LbChapter.text = Localization.Get(UIChapter.GetChapterNameKey(iChapter));

		Utility.Game.sharedSB.Length = 0;
		ListNpcMessage.Clear();
		
		// Chapter 0 is the prologue; any higher chapter shows scenario pages.
		if(iChapter > 0)
			OpenNpcPage(iChapter);
		else
			OpenProloguePage();
		
		OldChapter = chapter;
	}
	
	public void OnClick_NextPage()
	{
		// No bounds check is done; the buttons are only active when a neighbouring page exists.
		++PageIndex;
		if( NpcScroll.cachedGameObject.activeSelf )
			ResetNpcData();
		else if(PrologueScroll.cachedGameObject.activeSelf)
			ResetPrologue();
		UpdatePageDot();
	}

	public void OnClick_PrevPage()
	{
		--PageIndex;
		if( NpcScroll.cachedGameObject.activeSelf )
			ResetNpcData();
		else if(PrologueScroll.cachedGameObject.activeSelf)
			ResetPrologue();
		UpdatePageDot();
	}

	void UpdatePageDot()
	{
		for(int ix=0;ix< Pages.Length;++ix)
		{
			// Each page's first child is its highlight, and only the one matching PageIndex is
			// shown.
			GameObject _Dot =  Pages[ix].transform.GetChild(0).gameObject;
			_Dot.SetActive( (PageIndex == ix) );
		}
	}
	
	void OpenNpcPage(int iChapter)
	{
		// Page는 항상 9개
		ListScenario.Clear();
		// Chapter n covers scenario ids 1000+9n-8 through 1000+9n; for example, chapter 2 gives
		// 1010 to 1018. Missing ids are skipped, so the page count can be under nine.
		int Last = (1000 +iChapter*9);
		int First = Last -8;
		for(int i=First;i <= Last;++i)
		{
			ResScenario Scenario = Singleton<ResourceManager>.instance.GetResScenario(i);
			if( Scenario != null )
				ListScenario.Add(Scenario);
		}

		PrologueScroll.cachedGameObject.SetActive(false);
		PageIndex = 0;
		
		// Only as many dots as scenarios found are shown.
		for(int i=0;i < Pages.Length;++i)
			Pages[i].SetActive(i < ListScenario.Count);
		
		PageGrid.repositionNow = true;
		UpdatePageDot();
		
		ResetNpcData();
	}
	
	void ResetNpcData()
	{
		ListNpcMessage.Clear();
		if( ListScenario.Count > 0 )
		{
			LbScenarioTitle.text = ListScenario[PageIndex].title;
			// Flattens the page: each data entry's script indices are looked up as NPC messages,
			// and all their lines are appended in order.
			for(int i=0;i< ListScenario[PageIndex].data.Length;++i)
			{
				for(int j=0;j<ListScenario[PageIndex].data[i].script_index.Length;++j)
				{
					ResNpcMessage npcMessage = Singleton<ResourceManager>.instance.GetResNpcMessage(ListScenario[PageIndex].data[i].script_index[j]);
					if( npcMessage != null )
					{
						for(int k=0;k<npcMessage.data.Length;++k)
							ListNpcMessage.Add(npcMessage.data[k]);
					}
				}
			}
		}
		
		BtPrevPage.SetActive( PageIndex > 0);
		BtNextPage.SetActive( ListScenario.Count > PageIndex +1);
		
		// Rows exist only if the current page has messages; otherwise the
		// list is hidden.
		int Count = ListNpcMessage.Count;
		// Real indices run from 0 down to -(Count-1), and OnInitializeNpcList flips the sign back.
		// For example, 5 messages give minIndex -4.
		NpcWrapContent.minIndex = -(Count -1);

		for(int i = 0;i< npcItems.Length;++i)
		{
			// Rows beyond the message count are hidden; for example, 2 messages leave rows 2 and 3
			// off.
			npcItems[i].cachedGameObject.SetActive(i < Count);
		}
		
		if( Count > 0)
		{
			DragRight.scrollView = NpcScroll;
			if(NpcScroll.cachedGameObject.activeSelf == false )
				NpcScroll.cachedGameObject.SetActive(true);
			if(NpcWrapContent.cachedGameObject.activeSelf == false )
				NpcWrapContent.cachedGameObject.SetActive(true);

			// Child positions are reset before the scroll view, so the new page starts at its
			// first row.
			NpcWrapContent.ResetChildPositions();
			NpcScroll.ResetPosition();

			NpcScroll.DisableSpring();
		}
		else if( NpcScroll.cachedGameObject.activeSelf == true )
			NpcScroll.cachedGameObject.SetActive(false);

	}
	
	void OnInitializeNpcList(GameObject go, int wrapIndex, int realIndex)
	{
		// Wrap indices are negative going down the list, so the absolute value indexes
		// ListNpcMessage.
		realIndex = Mathf.Abs(realIndex);
		if( ListNpcMessage.Count > realIndex )
		{
			if( npcItems[wrapIndex].cachedGameObject.activeSelf == false )
				npcItems[wrapIndex].cachedGameObject.SetActive(true);
			npcItems[wrapIndex].SetData( ListNpcMessage[realIndex] );
		}
		else
		{
			if( npcItems[wrapIndex].cachedGameObject.activeSelf == true )
				npcItems[wrapIndex].cachedGameObject.SetActive(false);
		}
	}

	void OpenProloguePage()
	{
		NpcScroll.cachedGameObject.SetActive(false);
		// Prologue는 개수가 정해져 있지 않음.
		PrologueCount = 0;
		// Counts consecutive prologue texts from 1 until the first empty one; for example, texts 1
		// to 3 present give PrologueCount 3.
		while( string.IsNullOrEmpty(Utility.Game.GetPrologueText(PrologueCount+1)) == false)
			++PrologueCount;
			
		PrologueScroll.cachedGameObject.SetActive(true);
		DragRight.scrollView = PrologueScroll;
		
		NpcScroll.cachedGameObject.SetActive(false);
		PageIndex = 0;
		
		for(int i=0;i < Pages.Length;++i)
			Pages[i].SetActive(i < PrologueCount);
		
		PageGrid.repositionNow = true;
		UpdatePageDot();
		
		ResetPrologue();
	}
	
	void ResetPrologue()
	{
		// Prologue entries are numbered from 1, so page i shows entry i+1.
		if(PageIndex < PrologueCount )
		{
			PrologueDesc.text = Utility.Game.GetPrologueText(PageIndex+1);
			PrologueIcon.spriteName = Utility.Game.GetPrologueImage(PageIndex+1);
		}
		BtPrevPage.SetActive( PageIndex > 0 );
		BtNextPage.SetActive( PageIndex +1 < PrologueCount ); 
	}

	public static void RegisterMemorandum(int iChapter)
	{
		int Value = 0;
		if (PlayerPrefs.HasKey(Utility.PrefKeys.Memorandum))
			Value = PlayerPrefs.GetInt(Utility.PrefKeys.Memorandum);
		
		// Each chapter owns one bit of the stored int. Because of iChapter & 31, chapter 33 shares
		// chapter 1's bit.
		Value |= 1 << (iChapter & 31);
		PlayerPrefs.SetInt(Utility.PrefKeys.Memorandum, Value);
	}

	public static void RemoveMemorandum(int iChapter)
	{
		int Value = 0;
		if (PlayerPrefs.HasKey(Utility.PrefKeys.Memorandum))
			Value = PlayerPrefs.GetInt(Utility.PrefKeys.Memorandum);
		
		// Clears only this chapter's bit and keeps the other chapters' flags.
		Value &= ~(1 << (iChapter & 31));
		PlayerPrefs.SetInt(Utility.PrefKeys.Memorandum, Value);
	}

	public static bool HasNewMemorandum(int iChapter)
	{
		// Chapter 0, the prologue, and lower values never report new.
		if(iChapter <= 0) return false;
		if (!PlayerPrefs.HasKey(Utility.PrefKeys.Memorandum)) return false;
		int Value = PlayerPrefs.GetInt(Utility.PrefKeys.Memorandum);
		Value = Value &(1 << (iChapter & 31));
		return Value > 0;
	}

	public static bool HasNewMemorandum()
	{
		if (!PlayerPrefs.HasKey(Utility.PrefKeys.Memorandum)) return false;
		// Tests the combined flags against zero, so any stored chapter bit counts.
		return PlayerPrefs.GetInt(Utility.PrefKeys.Memorandum) > 0;
	}

}
