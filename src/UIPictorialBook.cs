/*
 * Drives the pictorial book screen as a stack of pages: a birth-grade selection page, and a hero
 * or death knight list page with a model viewer. OpenUI reopens the page on top of the stack, or
 * starts on the selection page. Clicking a grade button stores a filter in mPictorialBookHeroData,
 * runs a fade and pushes the matching list page. Every push or pop closes the current page's
 * objects before opening the next one, then rewrites the lobby title from the top of ePageStack.
 * Tab selection rebuilds the list, hero selection fills the detail panel, and reward callbacks
 * refresh red dots, new marks and the story button.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPictorialBook : MonoBehaviour, IManagerUI
{
	protected GameObject mGo;
	public SpriteTabs ConstellationTabs;
	public UIPictorialBookList UIPictorialBookList;

	public UILabel LbHeroName;
	public UISprite SpHeroGrade;
	public ButtonRace RaceInfo;
	public ButtonConstellation ConstellationInfo;
	public ButtonHeroClass ClassInfo;
	public HeroBirthGradeMark HeroBirthGradeInfo;
	public UILabel LbUltimateSkill;

	public GameObject[] SpNewMark;
	public UIButton BtStory;
	public UIGrid Grid;

   [SerializeField] GameObject[] GmHeroBirthGradeReceiver;
   [SerializeField] GameObject[] GmHeroBirthGradeRedDot;
   [SerializeField] UITable HeroBirthGradeTable;
   [SerializeField] UIGrid HeroBirthGradeGrid;
   [SerializeField] GameObject GmPictoralBookList;
   [SerializeField] GameObject GmModelViewer;
   [SerializeField] GameObject GmBirthGradeSelect;
   
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }
	/// <summary>
	/// Holds the selected filter and the per-constellation hero data; the filter chosen on the
	/// selection page decides both the list contents and the title text.
	/// </summary>
	PictorialBookHeroData mPictorialBookHeroData = new PictorialBookHeroData();
	/// <summary>
	/// Reset to 0 whenever a list page closes; OnSelectHero ignores a repeat of the stored index.
	/// </summary>
	private int SelectedHeroIndex = 0;

   enum EPageType : int
   {
      BirthGradeSelect = 0,

      HeroList,

      DeathKnightList,
   }

   /// <summary>
   /// The top of the stack is the visible page. CloseUI(true) leaves the stack intact so the next
   /// OpenUI reopens the same page, while CloseUI(false) empties it.
   /// </summary>
   Stack<EPageType> ePageStack = new Stack<EPageType>();

   void Awake()
	{
      // The tab callback is wired here, so later ForceClickTab calls in OpenUIPage reach
      // OnSelectConstellationTab. All page objects start hidden, and OpenUIPage turns on only
      // those of the pushed page.
      ConstellationTabs.CurrentTab = 0;
		ConstellationTabs.Init();
		ConstellationTabs.SelectedCallback = new IntDelegate(OnSelectConstellationTab);

      GmPictoralBookList.SetActive(false);
      GmModelViewer.SetActive(false);
      GmBirthGradeSelect.SetActive(false);

      mPictorialBookHeroData.InitHeroFilter();
	}

	public void Callback_TakeReward(int groupID, int awaken, bool isDeathKnight)
	{
		// update list
		UIPictorialBookList.UpdateListData();

		// When the group has no reward left, the current tab's constellation is marked complete.
		// The tab index is offset by one, so tab 0 maps to constellation value 1.
		if (!Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(groupID, isDeathKnight))
		{
			ResCreature.eConstellation constellation = (ResCreature.eConstellation)(ConstellationTabs.CurrentTab + 1);
			mPictorialBookHeroData.CompleteRewardConstellation(constellation);
		}
		UpdateNewMark_Tab();
		// While story content is unlocked, the story popup opens only for non-death-knight heroes
		// with awaken below 2, and the story button is refreshed in every case.
		if (!Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HEROSTORY))
		{
			if (!isDeathKnight && awaken < 2)
				Popup_HeroStory.instance.OpenPopup(HeroInfo.GetHeroIndex(groupID, awaken));

			BtStory.isEnabled = Singleton<AccountInfo>.instance.Pictorial.CanOpenStory(groupID);
		}
	}

	#region IManagerUI
	public void OpenUI()
	{
		cachedGameObject.SetActive(true);

		MainLobbyController.mc.TopInfo.ActiveReturn(true, string.Empty, true);

		// The death knight section needs both its UI content unlocked and its global lock off.
		bool bUnlockDeathNight = Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_DEATH_KNIGHT)
			 && !Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.DEATHKNIGHT);

      // Without death knights, receiver 0 (the slot that collects death knight rewards) is hidden
      // and the table is placed at a fixed local position instead of being laid out by Reposition.
      if (bUnlockDeathNight == false)
      {
         GmHeroBirthGradeReceiver[0].SetActive(false);

         HeroBirthGradeGrid.repositionNow = true;
         HeroBirthGradeTable.cachedTransform.localPosition = new Vector3(320.0f, -14.0f, 0.0f);
      }
      else
      {
         HeroBirthGradeTable.Reposition();
      }

      // The first open pushes the selection page; after CloseUI(true), the saved top page is
      // opened again without a push.
      if (ePageStack.Count == 0)
      {
         PushUIPage(EPageType.BirthGradeSelect);
      }
      else
      {
         OpenUIPage(ePageStack.Peek());
      }

		if (Popup_HeroAnalysis.IsInstantiate())
			Popup_HeroAnalysis.instance.ActivePopup();

		// Hides the story button while story content is locked, and repositions the grid so it
		// lays out again without that button.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HEROSTORY))
		{
			BtStory.cachedGameObject.SetActive(false);
			Grid.repositionNow = true;
		}
	}

	public void CloseUI(bool bDontDestroy)
	{
      // A full close clears the constellation group resources and closes every page, so the next
      // OpenUI starts on the selection page.
      if (!bDontDestroy)
      {
         Singleton<ResourceManager>.instance.ClearConstellationHeroGroup();

         PopAllUIPage();

         if (Popup_PictorialBookReward.IsInstantiate()) // 기존 팝업을 삭제하여 클릭 처리가 되지 않게 한다.
				DestroyImmediate(Popup_PictorialBookReward.instance.gameObject);

			if (Popup_PictorialBookInfo.IsInstantiate()) // 기존 팝업을 삭제하여 클릭 처리가 되지 않게 한다.
				DestroyImmediate(Popup_PictorialBookInfo.instance.gameObject);
		}
		else
		{
			// Keeps the stack and closes only the visible page's objects; Peek needs at least one
			// page, which OpenUI always pushes.
			CloseUIPage(ePageStack.Peek());
		}

      cachedGameObject.SetActive(false);
	}
	#endregion

	void DoMovePage()
	{
		// The page switch happens in CompletedMovePage, which is passed to the fade as its final
		// callback.
		ScreenChanger.GetScreenChanger().FadeOutIn(null, null, 0.3f, 0.3f, null, CompletedMovePage);
   }

   void CompletedMovePage()
   {
      UpdateNewMark_Tab();

      // The death knight filter gets its own page type; every other filter uses the hero list
      // page.
      if (mPictorialBookHeroData.GetSelectedHeroFilter() == EPictorialBookHeroFilter.DeathKnight)
      {
         PushUIPage(EPageType.DeathKnightList);
      }
      else
      {
         PushUIPage(EPageType.HeroList);
      }
   }

   public void OnClickHeroBirthGrade(GameObject receiver)
   {
      // The receiver's position is cast straight to EPictorialBookHeroFilter, so the array order
      // must match the enum: position 0 gives filter value 0. A receiver that is not in the array
      // does nothing.
      for (int nCount = 0; nCount < GmHeroBirthGradeReceiver.Length; nCount++)
      {
         if (GmHeroBirthGradeReceiver[nCount] == receiver)
         {
            var eFilter = (EPictorialBookHeroFilter)nCount;

            mPictorialBookHeroData.DoSelectHeroFilter(eFilter);

            DoMovePage();

            break;
         }
      }
   }

   public void UpdateNewMark_Tab()
	{
		for (int i = 0; i < SpNewMark.Length; ++i)
		{
			// SpNewMark[i] belongs to constellation value i + 1, so mark 0 shows the reward state
			// of constellation 1.
			ResCreature.eConstellation constellation = (ResCreature.eConstellation)(i + 1);
			SpNewMark[i].SetActive(mPictorialBookHeroData.CanRewardConstellation(constellation));
		}
	}

	public void OnSelectConstellationTab(int index)
	{
		// Rebuilds the list for the current filter and the tab's constellation; ForceClickTab in
		// OpenUIPage also lands here.
		UIPictorialBookList.UpdatePictorial(mPictorialBookHeroData.GetSelectedHeroFilter(), mPictorialBookHeroData.GetPictorialBookHeroData((ResCreature.eConstellation)index));
	}

	public void OnSelectHero(int heroIndex)
	{
		// A repeat selection of the hero already shown is ignored; UpdateHeroInfo itself always
		// reloads.
		if (SelectedHeroIndex == heroIndex)
			return;

		SelectedHeroIndex = heroIndex;
		UpdateHeroInfo(SelectedHeroIndex);
	}

	public void UpdateHeroInfo(int heroIndex)
	{
		SelectedHeroIndex = heroIndex;

		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(heroIndex);

      Utility.Game.PlayHeroMainSound(heroIndex);

		var resData = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		var awake = HeroInfo.GetHeroAwake(heroIndex);

		// Character types show their own birth grade and name; any other type is drawn with grade
		// 6 stars and the death knight name format.
		if (resData.Type == ResCreature.eType.Character)
		{
			SpHeroGrade.spriteName = Utility.Game.GetGradeStarOfSprite(HeroInfo.GetHeroBirthGrade(heroIndex), awake);
			LbHeroName.text = resData.Name;
		}
		else
		{
			SpHeroGrade.spriteName = Utility.Game.GetGradeStarOfSprite(6, awake);
			LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resData, 1);
		}
		SpHeroGrade.AdjustBaseSize();

      RaceInfo.SetData(resData.Race, heroIndex);
      ConstellationInfo.SetData(resData.Constellation, false);
		ClassInfo.SetData(resData.Class);
		HeroBirthGradeInfo.SetData(resData.ShowingGrade);

		int heroGroupId = resData.GroupID;
		// The ultimate skill label shows the group's story speech, or is emptied when the group
		// has no story entry.
		var dicData = Singleton<ResourceManager>.instance.GetDicHeroStory();
		if (dicData.ContainsKey(heroGroupId))
			LbUltimateSkill.text = dicData[heroGroupId].speech;
		else
			LbUltimateSkill.text = string.Empty;

		BtStory.isEnabled = Singleton<AccountInfo>.instance.Pictorial.CanOpenStory(heroGroupId);
	}

	void OnEnable()
	{
		// Subscribed on enable and removed on disable, so the back button and the escape key reach
		// ReturnMenu only while the screen is active, and only once.
		UITopInfo.ReturnDelegate += ReturnMenu;
		if (MainLobbyController.mc != null)
			MainLobbyController.mc.EscapeFunc += ReturnMenu;
	}

	void OnDisable()
	{
		UITopInfo.ReturnDelegate -= ReturnMenu;
		if (MainLobbyController.mc != null)
			MainLobbyController.mc.EscapeFunc -= ReturnMenu;
	}

	public void ReturnMenu()
	{
      // On the selection page, back leaves the screen through the lobby's UI stack; on a list page
      // it fades and pops back one page. Peek assumes a page has been pushed.
      if (ePageStack.Peek() == EPageType.BirthGradeSelect)
      {
         if (MainLobbyController.mc != null)
         {
            MainLobbyController.mc.PopUIStack(0.2f, 0.05f);
         }
      }
      else
      {
         ScreenChanger.GetScreenChanger().FadeOutIn(null, null, 0.3f, 0.3f, null, CompletedFadeOut);
      }
   }

   void CompletedFadeOut()
   {
      PopUIPage();
   }

   void PushUIPage(EPageType InPageType)
   {
      // Closing the current page before the push keeps only the top page's objects active. The
      // push must come before OpenUIPage because UpdateTopTitleText reads the top of the stack.
      if (ePageStack.Count > 0)
      {
         EPageType eCurrentType = ePageStack.Peek();
         CloseUIPage(eCurrentType);
      }

      ePageStack.Push(InPageType);

      OpenUIPage(InPageType);
   }

   void PopUIPage()
   {
      if (ePageStack.Count > 0)
      {
         // Closes and removes the top page, then reopens whatever is now on top. With one page
         // left, the stack ends empty and nothing is opened.
         EPageType eCurrentType = ePageStack.Peek();
         CloseUIPage(eCurrentType);

         ePageStack.Pop();

         if (ePageStack.Count > 0)
         {
            OpenUIPage(ePageStack.Peek());
         }
      }
   }

   void PopAllUIPage()
   {
      // Closes every page without reopening any, which leaves the stack empty.
      while (ePageStack.Count > 0)
      {
         EPageType eCurrentType = ePageStack.Peek();
         CloseUIPage(eCurrentType);

         ePageStack.Pop();
      }
   }

   void OpenUIPage(EPageType InPageType)
   {
      switch (InPageType)
      {
         case EPageType.BirthGradeSelect:
            {
               Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.HeroMngNew);

               GmBirthGradeSelect.SetActive(true);

               UpdateHeroBirthGradeRedDot();
            }
            break;

         // Both list page types share the same objects; the filter in mPictorialBookHeroData
         // decides what the list shows.
         case EPageType.HeroList:
         case EPageType.DeathKnightList:
            {
               GmPictoralBookList.SetActive(true);
               GmModelViewer.SetActive(true);

               // Re-fires the current tab so the list is rebuilt for the newly selected filter.
               ConstellationTabs.ForceClickTab(ConstellationTabs.CurrentTab);

               Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.HeroMngNew);
            }
            break;
      }

      // Runs for every opened page, so the title always follows the top of the stack.
      UpdateTopTitleText();
   }

   void UpdateHeroBirthGradeRedDot()
   {
      // Slot 0 collects death knight rewards and the other slots collect hero rewards by birth
      // grade; GmHeroBirthGradeRedDot must be at least as long as the receiver array.
      var HeroBirthGradeReceivers = new bool[GmHeroBirthGradeReceiver.Length];

      System.Array.Clear(HeroBirthGradeReceivers, 0, HeroBirthGradeReceivers.Length);

      // Each key of DicBookData is treated as a group ID; one claimable group is enough to light
      // its slot.
      using (var itClient = Singleton<AccountInfo>.instance.Pictorial.DicBookData.GetEnumerator())
      {
         while(itClient.MoveNext())
         {
            if (Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(itClient.Current.Key, true))
            {
               HeroBirthGradeReceivers[0] = true;
            }

            if (Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(itClient.Current.Key, false))
            {
               // Higher birth grades map to lower slots: with five receivers, grade 5 gives 5 - 5
               // + 1 = 1 and grade 2 gives 4.
               var nBirthGrade = HeroInfo.GetHeroBirthGrade(itClient.Current.Key);
               var nReceiverIndex = (HeroBirthGradeReceivers.Length - nBirthGrade) + 1;
               HeroBirthGradeReceivers[nReceiverIndex] = true;
            }
         }
      }

      for (int nCount = 0; nCount < HeroBirthGradeReceivers.Length; nCount++)
      {
         // SetActive is called only when the state changes.
         if (GmHeroBirthGradeRedDot[nCount].activeSelf != HeroBirthGradeReceivers[nCount])
         {
            GmHeroBirthGradeRedDot[nCount].SetActive(HeroBirthGradeReceivers[nCount]);
         }
      }
   }

   void CloseUIPage(EPageType InPageType)
   {
      switch (InPageType)
      {
         case EPageType.BirthGradeSelect:
            {
               Singleton_AssetUI<ModelViewController>.instance.CloseBackground();

               GmBirthGradeSelect.SetActive(false);
            }
            break;

         case EPageType.HeroList:
         case EPageType.DeathKnightList:
            {
               GmPictoralBookList.SetActive(false);
               GmModelViewer.SetActive(false);

               Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
               Singleton_AssetUI<ModelViewController>.instance.CloseBackground();

               // Clears the selection so the detail panel reloads on the next OnSelectHero.
               SelectedHeroIndex = 0;
            }
            break;
      }
   }

   void UpdateTopTitleText()
   {
      EPageType eCurrentType = ePageStack.Peek();

      if (eCurrentType == EPageType.BirthGradeSelect)
      {
         MainLobbyController.mc.TopInfo.LbTopTitle.text = Localization.Get(eUI.UI_PICTORIAL_BOOK.ToString());
      }
      else
      {
         // The title becomes the book name followed by the page name in brackets. Filters other
         // than death knight and grades 2 to 4 fall back to the grade 5 name.
         Utility.Game.sharedSB.Length = 0;

         string strBracket = "({0})";

         string strPageKey = string.Empty;

         if (mPictorialBookHeroData.GetSelectedHeroFilter() == EPictorialBookHeroFilter.DeathKnight)
         {
            strPageKey = Localization.Get(LocKeys.LocDeathKnight);
         }
         else if (mPictorialBookHeroData.GetSelectedHeroFilter() == EPictorialBookHeroFilter.HeroBirthGrade_2)
         {
            strPageKey = Localization.Get(HeroBirthGradeMark.GetHeroBirthGradeKey(2));
         }
         else if (mPictorialBookHeroData.GetSelectedHeroFilter() == EPictorialBookHeroFilter.HeroBirthGrade_3)
         {
            strPageKey = Localization.Get(HeroBirthGradeMark.GetHeroBirthGradeKey(3));
         }
         else if (mPictorialBookHeroData.GetSelectedHeroFilter() == EPictorialBookHeroFilter.HeroBirthGrade_4)
         {
            strPageKey = Localization.Get(HeroBirthGradeMark.GetHeroBirthGradeKey(4));
         }
         else
         {
            strPageKey = Localization.Get(HeroBirthGradeMark.GetHeroBirthGradeKey(5));
         }

         // The shared builder is emptied before and after use, so every other user of it starts
         // from empty text.
         Utility.Game.sharedSB.Length = 0;

         Utility.Game.sharedSB.AppendFormat(Localization.Get(eUI.UI_PICTORIAL_BOOK.ToString()));
         Utility.Game.sharedSB.AppendFormat(strBracket, strPageKey);

         MainLobbyController.mc.TopInfo.LbTopTitle.text = Utility.Game.sharedSB.ToString();
         Utility.Game.sharedSB.Length = 0;
      }
   }

	#region button
	public void OnClickWiki()
	{
		MainLobbyController.mc.OpenMenu(eUI.UI_HERO_STATISTICS);
	}

	public void OnClickStory()
	{
		// The story, stat and analysis buttons use the hero last shown in the detail panel, or
		// index 0 when no hero is selected.
		Popup_HeroStory.instance.OpenPopup(SelectedHeroIndex);
	}

	public void OnClickStat()
	{
		Popup_PictorialBookInfo.instance.OpenPopup(SelectedHeroIndex);
	}

	public void OnClickAnalysis()
	{
		ResCreature creature = Singleton<ResourceManager>.instance.GetResCreature(SelectedHeroIndex);
		// WikiInfo receives the group ID, not the hero index, before the analysis popup opens.
		Singleton<WikiInfo>.instance.HeroIndex = creature.GroupID;

		Popup_HeroAnalysis.instance.OpenPopup();
	}
	#endregion
}
