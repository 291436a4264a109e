/*
 * Plays the full-screen result effect after a hero combine, then hands control back to the lobby.
 * OpenUI takes a HeroCombineChecker whose TargetHero drives everything shown. It fills the result
 * labels and star sprites while they are still hidden, then starts a screen fade whose callback
 * swaps the main group for the run group and starts a 2.5-second timer. The hero info appears when
 * that timer ends, or earlier through OnClickSkip, and the confirm button then fades out to
 * CloseUI, which restores the lobby, clears the checker and calls the optional completion
 * delegate.
 */
using UnityEngine;

public class FX_UIHeroCombine : MonoBehaviour
{
    public GameObject GmHeroCombineMainGroup;
    public GameObject GmHeroCombineRunGroup;

    public GameObject GmCanSkipGroup;
    public UIHeroInfo uiTargetHeroInfo;
    /// <summary>
    /// Set by OpenUI and cleared by CloseUI; TickRoutinue checks it for null so a delayed reveal
    /// does nothing once the UI has been closed.
    /// </summary>
    HeroCombineChecker mHeroCombineChecker;

    public UIButton BtCanSkip;
    public UIButton BtConfirm;

    /// <summary>
    /// Star effect objects indexed by hero grade minus two, so grade 2 uses element 0 and grades of
    /// 1 or lower use none.
    /// </summary>
    public GameObject[] GoStarAni;

    public UILabel LbHeroName;              //이름 
    public UILabel LbTitleName;             //조합으로 인한 별호 

    public GameObject GmHeroInfoGroup;

    public ButtonRace HeroRaceInfo;
    public ButtonConstellation HeroStarInfo;
    public ButtonHeroClass HeroClassInfo;
    public HeroBirthGradeMark HeroBirthGradeInfo;

    /// <summary>
    /// Called at the end of CloseUI after the lobby state is restored; null means no callback.
    /// </summary>
    [HideInInspector]
    public EmptyDelegate OnCompleteEffect;

    /// <summary>
    /// While enabled, an empty handler is attached to the lobby's escape delegate and detached
    /// again in OnDisable; both steps are skipped when no lobby controller exists.
    /// </summary>
    private void OnEnable()
    {
        if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.EscapeFunc += BlockBackKey;
        }
    }

    private void OnDisable()
    {
        if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.EscapeFunc -= BlockBackKey;
        }
    }

    void BlockBackKey() { }

    public void OpenUI(HeroCombineChecker InHeroCombineChecker, EmptyDelegate OnCallbackCompleteEffect = null)
    {
        mHeroCombineChecker = InHeroCombineChecker;
        // The two delegates go to the fade: EndFadeOut_AnimEffectStart switches the groups and
        // starts the reveal timer, while CompletedFade_AnimEffectStart does nothing.
        ScreenChanger.GetScreenChanger().FadeOutIn(null, null, 0.2f, 0.05f,
            new EmptyDelegate(CompletedFade_AnimEffectStart),
            new EmptyDelegate(EndFadeOut_AnimEffectStart));

        OnCompleteEffect = OnCallbackCompleteEffect;

        // Labels and star sprites are filled now while the info group and star objects are hidden,
        // so ShowHeroInfo only has to activate them later.
        UpdateHeroInfo();

        // Skip is shown and confirm hidden until the reveal happens through TickRoutinue or
        // OnClickSkip.
        GmCanSkipGroup.SetActive(true);
        BtCanSkip.cachedGameObject.SetActive(true);
        BtConfirm.cachedGameObject.SetActive(false);
    }

    private static readonly string StarImgName = "loading_img_{0:D2}";
    void UpdateHeroInfo()
    {
        int nHeroInx = HeroInfo.GetHeroIndex(mHeroCombineChecker.TargetHero.GroupIndex, mHeroCombineChecker.TargetHero.Awaken);
        uiTargetHeroInfo.SetData(
                nHeroInx,
                1,
                0,
                0,
                false, false, true);

        ResCreature Res_Creature = Singleton<ResourceManager>.instance.GetResCreature(nHeroInx);

        LbHeroName.text = Res_Creature.Name;

        
        int InBirthGrade = HeroInfo.GetDisplayNameHeroBirthGrade(nHeroInx);
        LbTitleName.text = HeroBirthGradeMark.GetTitleNameHeroBirthGrade(InBirthGrade);
        LbTitleName.gradientTop = Utility.ColorTable.GetHeroBirthGradeColor(InBirthGrade);
        LbTitleName.gradientBottom = Utility.ColorTable.GetHeroBirthGradeBottomColor(InBirthGrade);

        HeroRaceInfo.SetData(Res_Creature.Race, nHeroInx);
        HeroStarInfo.SetData(Res_Creature.Constellation, false);
        HeroClassInfo.SetData(Res_Creature.Class);
        HeroBirthGradeInfo.SetData(Res_Creature.ShowingGrade);

        GmHeroInfoGroup.SetActive(false);
        LbTitleName.cachedGameObject.SetActive(false);

        // The star image number starts at Awaken plus 3. The five listed creature types always use
        // 8. For other types, Awaken 2 becomes 6 and Awaken 3 becomes 5. For example, Awaken 0
        // gives 3, which the two-digit format turns into "loading_img_03".
        int nStarImg = mHeroCombineChecker.TargetHero.Awaken + 3;

        if(Res_Creature.Type == ResCreature.eType.MaterialCharacter
            || Res_Creature.Type == ResCreature.eType.EvolutionCharacter
            || Res_Creature.Type == ResCreature.eType.EXPCharacter
            || Res_Creature.Type == ResCreature.eType.TranscendCharacter
            || Res_Creature.Type == ResCreature.eType.Wishcharacter)
        {
            nStarImg = 8;
        }
        else
        {
            if (mHeroCombineChecker.TargetHero.Awaken == 2)
                nStarImg++;
            else if (mHeroCombineChecker.TargetHero.Awaken == 3)
                nStarImg--;
        }

        // The shared builder is emptied before and after use because other code writes to the same
        // instance.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(StarImgName, nStarImg);

        // Only the star group for this grade receives the sprite name; every group is then hidden,
        // and ShowHeroInfo later activates that one.
        if (mHeroCombineChecker.TargetHero.Grade > 1)
        {
            UISprite[] uisprite = GoStarAni[mHeroCombineChecker.TargetHero.Grade - 2].GetComponentsInChildren<UISprite>();

            for (int i = 0; i < uisprite.Length; i++)
                uisprite[i].spriteName = Utility.Game.sharedSB.ToString();
        }

        Utility.Game.sharedSB.Length = 0;

        for (int i = 0; i < GoStarAni.Length; i++)
            GoStarAni[i].SetActive(false);
    }

    /// <summary>
    /// Reverses OpenUI and EndFadeOut_AnimEffectStart: the main group comes back, the model view
    /// and background close, and the top info is shown again. The checker is cleared before the
    /// completion delegate runs.
    /// </summary>
    void CloseUI(bool bInit)
    {
        GmHeroCombineMainGroup.SetActive(true);
        GmHeroCombineRunGroup.SetActive(false);
        
        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        Singleton_AssetUI<ModelViewController>.instance.CloseBackground();

        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        mHeroCombineChecker = null;

        if (OnCompleteEffect != null)
            OnCompleteEffect();

        MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(true);
    }

    void EndFadeOut_AnimEffectStart()
    {
        GmHeroCombineMainGroup.SetActive(false);
        GmHeroCombineRunGroup.SetActive(true);

        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.Constellation);

        MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(false);

        // After 2.5 seconds TickRoutinue reveals the hero, unless the UI was closed in the
        // meantime.
        StartCoroutine(TickRoutinue());
    }

    void CompletedFade_AnimEffectStart()
    {

    }

    System.Collections.IEnumerator TickRoutinue()
    {
        yield return new WaitForSeconds(2.5f);
        if (mHeroCombineChecker != null)
        {
            ShowHeroInfo();

            BtCanSkip.cachedGameObject.SetActive(false);
            BtConfirm.cachedGameObject.SetActive(true);
        }
        // The last music track is replayed whether or not the reveal happened.
        Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
    }

    /// <summary>
    /// Attaches the hero model using the same index computation as UpdateHeroInfo, then shows the
    /// info group and the grade's star object prepared there.
    /// </summary>
    void ShowHeroInfo()
    {
        int nHeroInx = HeroInfo.GetHeroIndex(mHeroCombineChecker.TargetHero.GroupIndex, mHeroCombineChecker.TargetHero.Awaken);
        Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(nHeroInx);

        GmHeroInfoGroup.SetActive(true);

        if (mHeroCombineChecker.TargetHero.Grade > 1)
            GoStarAni[mHeroCombineChecker.TargetHero.Grade - 2].SetActive(true);
    }

    /// <summary>
    /// Reveals the hero at once; if TickRoutinue has been started it still runs later and, while
    /// the checker is set, repeats the reveal and button swap.
    /// </summary>
    public void OnClickSkip()
    {
        GmCanSkipGroup.SetActive(false);

        ShowHeroInfo();

        BtCanSkip.cachedGameObject.SetActive(false);
        BtConfirm.cachedGameObject.SetActive(true);
    }

    public void OnClickConfirm()
    {
        // CloseUI is passed to the fade as its callback, so the lobby is restored through the fade
        // rather than here.
        ScreenChanger.GetScreenChanger().FadeOutIn(null, CloseUI, 0.2f, 0.05f);
    }
}
