/*
 * Plays the hero summon effect and then shows what was summoned. DoSummon resets the result
 * widgets and picks star and grade effects from the last hero in the list. A screen fade then
 * calls SetActiveSummon(true), which switches the music, hides the top bar and starts a 7-second
 * wait. When the wait ends, or SummonSkip cuts it short, SummonEnd shows one hero's details or
 * fills a grid of heroes, and for single results may offer a repeat summon. That repeat goes
 * through a popup, local checks and a packet whose reply calls DoSummon again. WaitSummon,
 * SummonEnd and OnDisable share bSummonPlaying and UIButton.DisableAll so buttons come back
 * however the effect stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FX_UISummon : MonoBehaviour
{
	public UISummon SummonMng;
	public Transform ResultPos;
	public GameObject ResultLight;
	public GameObject StarParent;
	public GameObject Explosion;
	public GameObject FX_Summon_Result;
	public GameObject BtSkip;
	public UISprite SpHeroGrade;
	public ButtonRace HeroRace;
	public ButtonConstellation HeroStar;
	public ButtonHeroClass HeroClass;
	public HeroBirthGradeMark HeroBirthGrade;
	public UILabel LbHeroBirthGradeDesc;
	public UILabel LbHeroName;
	public GameObject[] Stars = new GameObject[7];
	public GameObject[] SubGood = new GameObject[2];
	public GameObject[] SubHole = new GameObject[2];
    /// <summary>
    /// Local position handed to AttachModel_SummonEffect in SummonInit when the effect model is
    /// attached to this object.
    /// </summary>
    private Vector3 vInitPos = new Vector3(0f, 0f, 380f);
    /// <summary>
    /// Slots for multi-hero results. ShowMultyHeroAnim fills them in shuffled order, so HeroList
    /// must not hold more heroes than there are slots, or listIndexs[index] goes out of range.
    /// </summary>
    public UIHeroInfo[] heroInfos;
    public GameObject SelectedHeroLine;
    public GameObject BtReturnSummon;
    public GameObject SummonOnceMore;
    public GlobalBuffMark Buff_Summon;

	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			// Caches the GameObject on first access and reuses it afterwards.
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	private List<HeroInfo> HeroList;

	private UIHeroInfo OldSelectHero;
	private bool bSummonPlaying;
	/// <summary>
	/// Hides the result panel and routes every slot's selection to OnSelectedHero.
	/// </summary>
	private void Awake()
	{
        FX_Summon_Result.SetActive(false);
        for(int i=0;i<heroInfos.Length;++i)
            heroInfos[i].OnSelectedHero = new UIHeroInfo.SelectCallback(OnSelectedHero);
	}
	#region Summon Effects
	/// <summary>
	/// Attaches the effect model, turns its parts off and then hides this object until DoSummon
	/// shows it.
	/// </summary>
	public void SummonInit()
	{
        Singleton_AssetUI<ModelViewController>.instance.AttachModel_SummonEffect(this.cachedGameObject, vInitPos);

		ResultLight.SetActive(false);
		StarParent.SetActive(false);
		Explosion.SetActive(false);
		
		cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Stores heroList by reference, so later changes to HeroList, including the Clear in
	/// OnDisable, reach the caller's list.
	/// </summary>
	public void DoSummon(List<HeroInfo> heroList)
	{
        SummonOnceMore.SetActive(false);
		FX_Summon_Result.SetActive(true);
        for (int i = 0; i < heroInfos.Length; i++)
            heroInfos[i].cachedGameObject.SetActive(false);
        BtReturnSummon.SetActive(false);
		SpHeroGrade.cachedGameObject.SetActive(false);
        SelectedHeroLine.SetActive(false);
        LbHeroBirthGradeDesc.cachedGameObject.SetActive(false);

		HeroList = heroList;
		// heroList must hold at least one hero; the last entry decides the star and grade effects.
		int showHeroIndex = heroList[heroList.Count - 1].heroIndex;
        // Runs after HeroList is assigned because it reads the count and the last hero.
        InitSummonOnceMore();

        ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(showHeroIndex);
        Singleton<ResourceManager>.instance.Precache3DModel(resHero);

		for (int i = 0; i < Stars.Length; i++)
			Stars[i].SetActive(false);

		for (int i = 0; i < SubGood.Length; i++)
			SubGood[i].SetActive(false);

		for (int i = 0; i < SubHole.Length; i++)
			SubHole[i].SetActive(false);

		// Constellation is treated as 1-based, with out-of-range values falling back to the first
		// star: Constellation 3 lights Stars[2], while 0 or 8 lights Stars[0].
		int starOrder = (int)resHero.Constellation - 1;
		if (starOrder < 0 || starOrder >= Stars.Length)
			starOrder = 0;
		Stars[starOrder].SetActive(true);

		// Grade 5 and up lights SubGood[1] and both SubHole entries; grade 4 lights SubGood[0] and
		// SubHole[0]; lower grades show neither, so both arrays need at least two entries.
		int grade = resHero.Grade;
		if (grade >= 5)
		{
			SubGood[1].SetActive(true);
			SubHole[0].SetActive(true);
			SubHole[1].SetActive(true);
		}
		else if (grade >= 4)
		{
			SubGood[0].SetActive(true);
			SubHole[0].SetActive(true);
		}

		StarParent.SetActive(true);
		Explosion.SetActive(true);
		
		cachedGameObject.SetActive(true);

		// SetActiveSummon goes in the first callback slot here and in the second slot in
		// ReturnWaitSummon; its true branch starts the effect and its false branch tears it down.
		ScreenChanger.GetScreenChanger().FadeOutIn(SetActiveSummon, null, 0.3f, 0.2f);
	}

	/// <summary>
	/// The true branch closes any open model view, shows the model camera, plays summon music and
	/// starts the timer. The false branch undoes the effect and restores the top bar.
	/// </summary>
	private void SetActiveSummon(bool b)
	{
		if (b)
		{
            Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
            Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
            Singleton_AssetUI<ModelViewController>.instance.modelCamera.gameObject.SetActive(true);
			// The skip button stays hidden during the tutorial.
			BtSkip.SetActive(!TutorialManager.isTutorial);

			Singleton<MusicManager>.instance.StopAllMusic();
			Singleton<MusicManager>.instance.PlayMusic(Music.BGM_Summon_Effect);

			MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(false);

			StartCoroutine(WaitSummon());
		}
		else
		{
            Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
			SummonMng.CloseSummonFX();
			ResultLight.SetActive(false);
			StarParent.SetActive(false);
			Explosion.SetActive(false);

			MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(true);
			cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// After the wait it calls SummonEnd. SummonSkip stops this coroutine first so SummonEnd does
	/// not run twice.
	/// </summary>
	IEnumerator WaitSummon()
	{
		// All buttons stay disabled for the 7 s effect; SummonEnd turns them back on, or OnDisable
		// if the object is turned off before the effect ends.
		UIButton.DisableAll = true;
		bSummonPlaying = true;
		yield return new WaitForSeconds(7f);
		SummonEnd();
	}
    
    /// <summary>
    /// Hides the effect and stops the pending timer before showing results at once.
    /// </summary>
    public void SummonSkip()
    {
		StarParent.SetActive(false);
        Explosion.SetActive(false);
		StopAllCoroutines();
        SummonEnd();
    }

	/// <summary>
	/// Several heroes go to the animated grid. A single hero gets the detail view, and the
	/// once-more button appears only with a selected book and isCanSummonOnceMore.
	/// </summary>
	void SummonEnd()
	{
		BtSkip.SetActive(false);
        
        if (HeroList.Count > 1)
        {
            ShowHeroInfo_Multy();    
        }
        else
        {
            ShowHeroInfo(HeroList[HeroList.Count - 1]);
            ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(HeroList[HeroList.Count - 1].heroIndex);
            SummonOnceMore.SetActive(SummonMng.SelectedBook != null && SummonMng.isCanSummonOnceMore);
        }

        for(int i=0;i<HeroList.Count;++i)
            Singleton<ChatManager>.instance.SendSystem_Summon(HeroList[i].heroIndex);
        BtReturnSummon.SetActive(true);
        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        Singleton<MusicManager>.instance.StopAllMusic();
        Singleton<MusicManager>.instance.PlayLobbyBGM();
		// Clearing these here and in OnDisable keeps the input lock from outliving the effect.
		UIButton.DisableAll = false;
		bSummonPlaying = false;
	}

	/// <summary>
	/// Escape handler: fades back and lets SetActiveSummon tear down the effect.
	/// </summary>
	public void ReturnWaitSummon()
	{
		ScreenChanger.GetScreenChanger().FadeOutIn(null, SetActiveSummon, 0.3f, 0.2f);
	}

	/// <summary>
	/// Paired with OnDisable so the escape handler is registered only while this object is active,
	/// and only if the lobby controller exists at that moment.
	/// </summary>
	private void OnEnable()
	{
		if (MainLobbyController.mc != null)
		{
			MainLobbyController.mc.EscapeFunc += ReturnWaitSummon;
		}
	}

	/// <summary>
	/// If disabled mid-effect, restores lobby music and re-enables buttons. HeroList is then
	/// emptied and nulled, which also ends ShowMultyHeroAnim at its null check.
	/// </summary>
	private void OnDisable()
	{
		if (MainLobbyController.mc != null)
		{
			MainLobbyController.mc.EscapeFunc -= ReturnWaitSummon;
		}

		if (bSummonPlaying)
		{
			bSummonPlaying = false;
			Singleton<MusicManager>.instance.StopAllMusic();
			Singleton<MusicManager>.instance.PlayLobbyBGM();
			UIButton.DisableAll = false;
		}

		if (FX_Summon_Result != null)
			FX_Summon_Result.SetActive(false);

		OldSelectHero = null;
		if (HeroList != null)
        {
			HeroList.Clear();
            HeroList = null;
        }
	}
	#endregion

	#region ShowHeroInfo
	/// <summary>
	/// The display birth grade drives the title text and both gradient colors. The grade sprite
	/// combines grade, awakening and creature type, and the model is attached at ResultPos before
	/// the hero's sound plays.
	/// </summary>
	private void ShowHeroInfo(HeroInfo hInfo)
	{
        int awake = hInfo.awakening;
        ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

        SpHeroGrade.cachedGameObject.SetActive(true);
        LbHeroName.text = resHero.Name;

        LbHeroBirthGradeDesc.cachedGameObject.SetActive(true);
        int nDispHeroBirthGrade = HeroInfo.GetDisplayNameHeroBirthGrade(hInfo.heroIndex);
        LbHeroBirthGradeDesc.text = HeroBirthGradeMark.GetTitleNameHeroBirthGrade(nDispHeroBirthGrade);
        LbHeroBirthGradeDesc.gradientTop = Utility.ColorTable.GetHeroBirthGradeColor(nDispHeroBirthGrade);
        LbHeroBirthGradeDesc.gradientBottom = Utility.ColorTable.GetHeroBirthGradeBottomColor(nDispHeroBirthGrade);

        SpHeroGrade.spriteName = Utility.Game.GetGradeStarOfSprite(hInfo.grade, awake, resHero.Type);
        SpHeroGrade.AdjustBaseSize();
        
		HeroRace.SetData(resHero.Race, hInfo.heroIndex);
		HeroStar.SetData(resHero.Constellation, false);
		HeroClass.SetData(resHero.Class);
        HeroBirthGrade.SetData(nDispHeroBirthGrade);

		ResultLight.SetActive(true);
        
        Singleton_AssetUI<ModelViewController>.instance.AttachModel_SummonCharacter(hInfo.heroIndex, ResultPos);
		Utility.Game.PlayHeroMainSound(hInfo.heroIndex);
	}
    
    private void ShowHeroInfo_Multy()
    {
        StartCoroutine(ShowMultyHeroAnim());
    }
    /// <summary>
    /// Waits one frame, shuffles slot indices, then fills one slot every 0.05 s and finally selects
    /// the highest-grade hero as if it had been clicked.
    /// </summary>
    IEnumerator ShowMultyHeroAnim()
    {
        yield return null;
        
        List<int> listIndexs = new List<int>(heroInfos.Length);
        for (int i = 0; i < heroInfos.Length; ++i)
            listIndexs.Add(i);
        
        int Count = heroInfos.Length;
        // Swaps from the end with a shrinking range. With 3 slots it swaps slot 2 with a random
        // index in [0,3), then slot 1 with one in [0,2), then stops.
        for (int i = 0; i < listIndexs.Count - 1; ++i)
        {
            int rIdx = Random.Range(0, Count);
            int tmp = listIndexs[Count-1];
            listIndexs[Count-1] = listIndexs[rIdx];
            listIndexs[rIdx] = tmp;
            Count--;
        }

        int BigGradeIndex = 0;
        int BigGrade = 0;
        int index = 0;
        while(true)
        {
            // OnDisable nulls HeroList, which ends the animation here.
            if (HeroList == null)
                yield break;
            if (HeroList.Count <= index)
            {
                // BigGradeIndex indexes HeroList; listIndexs maps it to the slot showing that
                // hero. Setting current lets OnSelectedHero put the check mark on that slot.
                UIHeroInfo.current = heroInfos[listIndexs[BigGradeIndex]];
                OnSelectedHero(HeroList[BigGradeIndex]);
                UIHeroInfo.current = null;
                yield break;
            }
            // Uses <= so a later hero wins ties: grades 4, 5, 5 select index 2.
            if (BigGrade <= HeroList[index].grade)
            {
                BigGrade = HeroList[index].grade;
                BigGradeIndex = index;
            }
                
                heroInfos[listIndexs[index]].SetData(HeroList[index], false, false);
            ++index;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Shows the hero's details and, when UIHeroInfo.current is set, moves the check mark from the
    /// previously selected slot to it.
    /// </summary>
    public void OnSelectedHero(HeroInfo hInfo)
    {
        ShowHeroInfo(hInfo);
        if (OldSelectHero != null)
            OldSelectHero.ClearCheckMark();
        if (UIHeroInfo.current != null)
        {
            OldSelectHero = UIHeroInfo.current;
            UIHeroInfo.current.SetCheckMark(SelectedHeroLine);
        }
    }
	#endregion

    /// <summary>
    /// For single results with a selected book, sets the base repeat price on Buff_Summon. Item
    /// 90003 uses the soul stone cost for the hero's grade, and other books use Price_OnceMore.
    /// Gold maps to GoldPrice and any other consume type to Dia. The button is always hidden here,
    /// and SummonEnd decides whether to show it.
    /// </summary>
    void InitSummonOnceMore()
    {
        if ((HeroList.Count <= 1) && (SummonMng.SelectedBook != null))
        {
            eConsumeType consumeType = SummonMng.SelectedBook.ConsumeType;
            if (SummonMng.SelectedBook.ItemIndex == 90003)
            {
                ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(HeroList[HeroList.Count-1].heroIndex);
                int nSoul = Singleton<ResourceManager>.instance.GetResSoulStone(resHero.Grade).Cost;
                Buff_Summon.SetOriginalValue(consumeType == eConsumeType.Gold ? ResGlobalBuff.eClass.GoldPrice : ResGlobalBuff.eClass.Dia, nSoul, 1);
            }
            else
            {
                Buff_Summon.SetOriginalValue(consumeType == eConsumeType.Gold ? ResGlobalBuff.eClass.GoldPrice : ResGlobalBuff.eClass.Dia, SummonMng.SelectedBook.Price_OnceMore, 1);
            }
        }
        SummonOnceMore.SetActive(false);
    }

    /// <summary>
    /// Refreshes the book count from the account before opening the popup. The soul stone path
    /// passes the stone count needed and the buffed price; the other path passes only the buffed
    /// price.
    /// </summary>
    public void OnClick_MoreSummon()
    {
        if (SummonMng.SelectedBook == null)
            return;

        ResItem item = Singleton<ResourceManager>.instance.GetResItem(SummonMng.SelectedBook.ItemIndex);
        SummonMng.SelectedBook.HasCount = Singleton<AccountInfo>.instance.GetSpellBookCount(item.ItemCategory);
        
		/// 소울스톤 소환일 때
		if (SummonMng.SelectedBook.ItemIndex == 90003)
		{
			ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(HeroList[HeroList.Count-1].heroIndex);
			if (resHero != null)
			{
				int nSoul = Singleton<ResourceManager>.instance.GetResSoulStone(resHero.Grade).NeedSoulStone;
				Singleton_AssetUI<PopupMessagebox_Summon>.instance.OpenPopup
				(SummonMng.SelectedBook, nSoul, Buff_Summon.AppliedValue, Callback_MoreSummonSoulStone, resHero.Index);
			}
			return;
		}
        
        Singleton_AssetUI<PopupMessagebox_Summon>.instance.OpenPopup
            (SummonMng.SelectedBook, Buff_Summon.AppliedValue, 0, Callback_MoreSummon);
    }

    /// <summary>
    /// Requires one free hero slot, enough currency at the buffed price and at least one book.
    /// </summary>
    private bool CheckMoreSummon()
    {
        ResSpellsBook spell = SummonMng.SelectedBook;
        if (Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(1) == false)
            return false;
        if (Singleton<AccountInfo>.instance.CheckEnoughPrice(spell.ConsumeType, Buff_Summon.AppliedValue) == false)
            return false;
        if (spell.CheckBookCount(1) == false)
            return false;
        return true;
    }

    /// <summary>
    /// On confirm and after the checks, sends a use request for one book; the reply goes to
    /// NetUseSpellsBook.
    /// </summary>
    private void Callback_MoreSummon(bool bResult)
    {
        if (bResult)
        {
            if (CheckMoreSummon() == false)
                return;

            NetWork_SpellsBook_Use packet = (NetWork_SpellsBook_Use)Singleton<NetWorkObject>.instance.GetPacket(
                PacketCode.COMM_PROTOCOL_SPELLSBOOK_USE, NetUseSpellsBook);
            packet.Send(SummonMng.SelectedBook.ItemIndex, 1, 1);
        }
    }
    /// <summary>
    /// Also compares the stones this grade needs with the stones owned for that hero, showing a
    /// message and sending nothing when they fall short.
    /// </summary>
    private void Callback_MoreSummonSoulStone(bool bResult)
	{
		if (bResult)
		{
            ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(HeroList[HeroList.Count-1].heroIndex);
            if (CheckMoreSummon() == false)
                return;
            if ((Singleton<ResourceManager>.instance.GetResSoulStone(resHero.Grade).NeedSoulStone 
            > Singleton<AccountInfo>.instance.DicSoulStoneCounts[HeroList[HeroList.Count-1].heroIndex]))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_LowSoulStone));
                return;
            }

			NetWork_SummonSoulStone packet = (NetWork_SummonSoulStone)Singleton<NetWorkObject>.instance.GetPacket(
				PacketCode.COMM_PROTOCOL_SUMMON_SOULSTONE, NetUseSoulStone);
			packet.Send(HeroList[HeroList.Count-1].heroIndex);
		}
	}
    /// <summary>
    /// On success clears the shown result and replays DoSummon with the server's hero list; other
    /// codes do nothing here.
    /// </summary>
    private void NetUseSpellsBook(ErrorCode Code)
	{
		if (Code == ErrorCode.COMM_ERROR_SUCCESS)
		{
            ClearSummonData();
            if (NetDataManager.SummonHeros.Count > 0)
                DoSummon(NetDataManager.SummonHeros);
        }
	}
    /// <summary>
    /// Fetches the same packet object again without a callback to read SummonHero, and nulls it
    /// afterwards whatever the code, so a stale hero is never replayed.
    /// </summary>
    private void NetUseSoulStone(ErrorCode Code)
    {
		NetWork_SummonSoulStone packet = (NetWork_SummonSoulStone)Singleton<NetWorkObject>.instance.GetPacket(
			PacketCode.COMM_PROTOCOL_SUMMON_SOULSTONE, null);

        if (Code == ErrorCode.COMM_ERROR_SUCCESS)
        {
            ClearSummonData();
            if (packet.SummonHero != null)
            {
                List<HeroInfo> listHero = new List<HeroInfo>();
                listHero.Add(packet.SummonHero);
                DoSummon(listHero);
            }
        }
		packet.SummonHero = null;
    }
    /// <summary>
    /// Turns off the effect and result panel and forgets the checked slot before a new DoSummon.
    /// </summary>
    private void ClearSummonData()
    {
        ResultLight.SetActive(false);
        StarParent.SetActive(false);
        Explosion.SetActive(false);
        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        FX_Summon_Result.SetActive(false);
        OldSelectHero = null;
    }
}
