/*
 * Hosts the laboratory screen and its three pages (resource, hero and wish), which the tabs switch
 * between. OpenUI resets the resource items and requests data. The load-complete callback then
 * clicks tab 0, which leads through OnSelectTab to OpenPage. OpenPage closes the current page,
 * opens the new one, sets the mail button and help index, and ticks Lab_ResearchResCtrl every 0.5
 * s only while the resource or hero page is shown. CloseUI undoes this and hides the screen, and
 * OnDestroy drops the three controller singletons.
 */
using UnityEngine;
using System.Collections;
using Utility;

public class UILaboratory : MonoBehaviour, IManagerUI
{
	protected GameObject mGo;

	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if ( mGo == null )
				mGo = gameObject;
			return mGo;
		}
	}

	public GameObject	gmMainBG;
	public UILab_ResearchHero	uiResearchHero;
	public UILab_ResearchRes	uiResearchRes;
	public UILab_ResearchWish	uiResearchWish;

	public static readonly string prefab_UILabResourceItem = "UILab_Resource";
	public static readonly string UIHeroInfo_Select_Small = "UIHeroInfo_Select_Small";

	public ButtonShowHelp	BtShowHelp;
    public UIButton         BtMailBox;

	public SimpleTabs		uiMenuTabs;

	/// <summary>
	/// The values match tab indices, because OnSelectTab casts the tab index straight to EPage.
	/// </summary>
	public enum EPage
	{
		Resource = 0,
		Hero,
		Wish,
		None,
	}

	public EPage eCurPage = EPage.None;
	/// <summary>
	/// The page shown before the last switch; Reset3DModel uses it to avoid rebuilding a model that
	/// can be reused.
	/// </summary>
	private EPage eOldPage = EPage.None;

	/// <summary>
	/// The mail button is taken from the lobby's top bar only when the controller and top bar
	/// exist.
	/// </summary>
	void Awake()
	{
		uiMenuTabs.Init(false);
		uiMenuTabs.SelectedCallback = new IntDelegate(OnSelectTab);

		SingletonTemplate<Lab_ResearchResCtrl>.Instance.OnLoadData = new EmptyDelegate(OnEventLoadDataCompleted);

        if (MainLobbyController.mc != null && MainLobbyController.mc.TopInfo != null)
        {
            BtMailBox	= MainLobbyController.mc.TopInfo.Options_Mail.GetComponent<UIButton>();
        }
	}

	/// <summary>
	/// Destroying the controller singletons means the next time the screen opens it starts with new
	/// controller instances.
	/// </summary>
	void OnDestroy()
	{
		SingletonTemplate<Lab_ResearchResCtrl>.DestroyInstance();
		SingletonTemplate<Lab_ResearchHeroCtrl>.DestroyInstance();
		SingletonTemplate<Lab_ResearchWishCtrl>.DestroyInstance();
	}

	/// <summary>
	/// No page opens here; the first page opens only when the load finishes and
	/// OnEventLoadDataCompleted runs.
	/// </summary>
	public void OpenUI()
	{
		// 튜토리얼이 실행중이 아니고, 튜토리얼컨텐츠라면 튜토리얼 시작
		if( !TutorialManager.isTutorial && TutorialManager.CheckTutorialContents( TutorialManager.eTutorial.Laboratory ) )
			Singleton<TutorialManager>.instance.StartTutorial();

		SingletonTemplate<Lab_ResearchResCtrl>.Instance.ResetAllResourceItem();
		SingletonTemplate<Lab_ResearchResCtrl>.Instance.ReqLoadData();
	}

	Coroutine	ResourceStateTick;
	/// <summary>
	/// Runs until stopped, updating the research controller every half second so the rows' states
	/// and timers move forward.
	/// </summary>
	IEnumerator TickResourceState()
	{
		while( true )
		{
			SingletonTemplate<Lab_ResearchResCtrl>.Instance.Update();
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Both pages are reset to None so that forcing tab 0 counts as a fresh switch to Resource and
	/// rebuilds its 3D model.
	/// </summary>
	void OnEventLoadDataCompleted()
	{
		eCurPage = EPage.None;
		eOldPage = EPage.None;

		uiMenuTabs.ForceClickTab(0);
	}

	/// <summary>
	/// Stops the tick and re-enables the mail button before closing the page, then clears the model
	/// view and hides the screen.
	/// </summary>
	public void CloseUI(bool bDontDestroy)
	{
		if( ResourceStateTick != null )
			StopCoroutine(ResourceStateTick);
		ResourceStateTick = null;

        if (BtMailBox != null)
            BtMailBox.isEnabled = true;
        BtMailBox = null;

		ClosePage();

		Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
		Singleton_AssetUI<ModelViewController>.instance.CloseModelView();

		cachedGameObject.SetActive(false);
		System.GC.Collect();
	}
		
	public void OnSelectTab(int index)
	{
		OpenPage((EPage)index);
	}

	public void ReturnMenu()
	{
		if( MainLobbyController.mc != null )
			MainLobbyController.mc.PopUIStack(0.2f, 0.05f, null);
	}

	// 페이지

	void OpenPage(EPage InPage)
	{
		// The outgoing page is closed before eCurPage changes, so the right page receives CloseUI.
		eOldPage = eCurPage;
		switch( eCurPage )
		{
		case EPage.Hero:
			uiResearchHero.CloseUI();
			break;
		case EPage.Resource:
			uiResearchRes.CloseUI();
			break;
		case EPage.Wish:
			uiResearchWish.CloseUI();
			break;
		}

		eCurPage = InPage;
		if ( cachedGameObject.activeSelf == false )
			cachedGameObject.SetActive(true);

		switch( eCurPage )
		{
		case EPage.Hero:
            if (BtMailBox != null)
                BtMailBox.isEnabled = false;

			// The hero page also routes OnCanGetItem to the resource page's model, because the two
			// pages share that 3D model.
			SingletonTemplate<Lab_ResearchResCtrl>.Instance.OnCanGetItem = new EmptyDelegate(uiResearchRes.Update3DModel);
			
			BtShowHelp.HelpIndex = 12202;
			uiResearchHero.OpenUI();
			if (ResourceStateTick == null)
				ResourceStateTick = StartCoroutine(TickResourceState());
			break;

		case EPage.Resource:
            if (BtMailBox != null)
                BtMailBox.isEnabled = true;

			SingletonTemplate<Lab_ResearchResCtrl>.Instance.OnCanGetItem = new EmptyDelegate(uiResearchRes.Update3DModel);

			BtShowHelp.HelpIndex = 12201;
			uiResearchRes.OpenUI();
			if (ResourceStateTick == null)
				ResourceStateTick = StartCoroutine(TickResourceState());
			break;

		case EPage.Wish:
            if (BtMailBox != null)
                BtMailBox.isEnabled = false;

			// The wish page does not need the resource tick, so the tick is stopped.
			BtShowHelp.HelpIndex = 12203;
			uiResearchWish.OpenUI();
			if (ResourceStateTick != null)
				StopCoroutine(ResourceStateTick);
			ResourceStateTick = null;
			break;
		}

		Reset3DModel();
	}

	void ClosePage()
	{
		eOldPage = eCurPage;
		switch( eCurPage )
		{
		case EPage.Hero:
			uiResearchHero.CloseUI();
			break;
		case EPage.Resource:
			uiResearchRes.CloseUI();
			break;
		case EPage.Wish:
			uiResearchWish.CloseUI();
			break;
		}

		eCurPage = EPage.None;
	}

	void ShowPage(bool bVisible)
	{
		gmMainBG.SetActive(bVisible);

		switch( eCurPage )
		{
		case EPage.Hero:
			uiResearchHero.cachedGameObject.SetActive(bVisible);
			break;
		case EPage.Resource:
			uiResearchRes.cachedGameObject.SetActive(bVisible);
			break;
		case EPage.Wish:
			uiResearchWish.cachedGameObject.SetActive(bVisible);
			break;
		}
	}

	/// <summary>
	/// Subscribes on enable and unsubscribes on disable, so closing the shop or mailbox refreshes
	/// the page only while this screen is active.
	/// </summary>
	void OnEnable()
	{
		Popup_Shop.callbackClosed += CheckLaboratoryUpdate;
		Popup_MailBox.callbackClosed += CheckLaboratoryUpdate;
	}

	void OnDisable()
	{
		Popup_MailBox.callbackClosed -= CheckLaboratoryUpdate;
		Popup_Shop.callbackClosed -= CheckLaboratoryUpdate;
	}

	public void CheckLaboratoryUpdate()
	{
		if( eCurPage == EPage.Resource )
			uiResearchRes.RefreshRemainKey();
	}

	public void ActivePageUI(bool bActive)
	{
		ShowPage(bActive);

		if ( bActive == true )
			Reset3DModel();
	}

	/// <summary>
	/// Switching between Resource and Hero keeps the existing model because both use uiResearchRes.
	/// For example, Resource to Hero skips the rebuild, while None to Resource rebuilds it.
	/// </summary>
	void Reset3DModel()
	{
		Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
		Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.Laboratory);

		switch ( eCurPage )
		{
		case EPage.Resource:
			if( eOldPage != eCurPage && eOldPage != EPage.Hero )
			{
				uiResearchRes.Reset3DModel();
				uiResearchRes.Update3DModel();
			}
			break;
		case EPage.Hero:
			if( eOldPage != eCurPage && eOldPage != EPage.Resource )
			{
				uiResearchRes.Reset3DModel();
				uiResearchRes.Update3DModel();
			}
			break;
		case EPage.Wish:
			uiResearchWish.Reset3DModel();
			break;
		}
	}

	// UIPrefab
	public static Object GetPrefab_UILabResourceItem()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UILaboratory, prefab_UILabResourceItem);
	}

	public static Object GetPrefab_UIHeroInfo_Select_Small()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UILaboratory, UIHeroInfo_Select_Small);
	}
}
