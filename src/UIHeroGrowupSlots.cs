/*
 * Manages the material-hero slots for growing one target hero, in either enchant or evolution mode
 * as reported by HeroMaterialUI.CurrentGrowType. OpenUI stores the target and triggers OnEnable,
 * which sets up buttons, labels and visible slots for the mode, decides whether adding materials
 * is blocked, and calls ResetSlotData to empty the slots and show current stats. AddConsumeHero
 * and RemoveConsumeHero toggle heroes in and out of slots and refresh the preview through
 * UpdateEnchantValue or UpdateEvolutionValue. Click handlers run confirmation popups that lead to
 * DoEnchant, DoEvolution or DoRandomEvolution, which send a packet (or change the hero locally in
 * the tutorial); on success, CallbackSliderEnd refreshes the material lists and plays the result.
 * Text is built in the shared Utility.Game.sharedSB, which is emptied before and after each use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIHeroGrowupSlots : MonoBehaviour
{
    /// <summary>
    /// Backing field for cachedGameObject, filled on first access.
    /// </summary>
    protected GameObject mGo;
    /// <summary>
    /// Current experience progress scaled by 10000 (a fraction of 0.35 becomes 3500); the fixed
    /// starting point of every Slider.SetValue call.
    /// </summary>
    private int CurrentExpPer;

    /// <summary>
    /// Level the target would reach with the current enchant materials; AddConsumeHero compares it
    /// with the level cap, and the tutorial enchant writes it into TargetHero.level.
    /// </summary>
    private int EnchantWillLevel;
    /// <summary>
    /// Predicted transcend level, clamped to Utility.Game.HeroTranscendMaxLevel; AddConsumeHero
    /// stops taking materials once it reaches that cap.
    /// </summary>
    private int TranscendWillLevel;
    /// <summary>
    /// Set by SetEvolutionBtSprite from the hero, then cleared by UpdateEvolutionValue while any
    /// visible slot is still empty; drives the random evolution button's enabled state.
    /// </summary>
    private bool isRandomEvoAvailable;
    /// <summary>
    /// Parent objects of ConsumeHeros at the same indexes; only slots whose parent is active can
    /// receive a hero, and in evolution mode only the first grade-many are active.
    /// </summary>
    private GameObject[] HeroSlots;
    /// <summary>
    /// Set by OnEnable when the target cannot grow in the current mode; while true, AddConsumeHero
    /// rejects every hero.
    /// </summary>
    private bool IsBlockAddConsume;
    private HeroInfo TargetHero;
    /// <summary>
    /// Slot widgets assigned in the inspector; index i matches HeroSlots[i] and Fx_Consume[i], so
    /// Fx_Consume needs at least as many entries.
    /// </summary>
    public UIHeroInfo[] ConsumeHeros;

    /// <summary>
    /// Experience gauge on a 0 to 10000 scale, matching CurrentExpPer.
    /// </summary>
    public FilledSlider Slider;

    public GameObject EvolutionButtonBG;
    public UILabel LbEvolutionDesc;

    public UIButton ButtonStart;
    public UIButton ButtonFixedEvolution;
    public UIButton ButtonRandomEvolution;

    public UILabel LbRandomEvo;
    public UILabel LbButtonTitle;
    public UILabel LbRandomEvoCost;

    public GameObject Stats;
    public UILabel LbLevelOld;
    public UILabel LbLevelNew;
    public UILabel LbTranLevelOld;
    public UILabel LbTranLevelNew;

    public UILabel LbAtkOld;
    public UILabel LbAtkNew;
    public UILabel LbDefOld;
    public UILabel LbDefNew;
    public UILabel LbHPOld;
    public UILabel LbHPNew;

    public UILabel LbBlockConsume;

    public GameObject Fx_SuccessTitle;
    public GameObject[] Fx_Consume;

    /// <summary>
    /// These marks receive a buff class and a base value through SetOriginalValue; their
    /// AppliedValue is read back as the gold price (Enchant, RanEvoCost) or the point total (Exp)
    /// that the rest of the class uses.
    /// </summary>
    public GlobalBuffMark SaleBuff_Enchant;
    public GlobalBuffMark SaleBuff_Exp;
    public GlobalBuffMark SaleBuff_RanEvoCost;

    public UIButton BtExpDrug;

    public UIHeroMngMain HeroMain;
    public UIHeroMngState_Growup HeroMaterialUI;

    /// <summary>
    /// Returns the component's gameObject, looked up once and cached in mGo.
    /// </summary>
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (this.mGo == null)
            {
                this.mGo = gameObject;
            }
            return this.mGo;
        }
    }

    /// <summary>
    /// Builds HeroSlots from each slot's parent and routes each slot's OnSelectedHero to this
    /// class, so selecting a filled slot removes its hero.
    /// </summary>
    private void Awake()
    {
        HeroSlots = new GameObject[ConsumeHeros.Length];
        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            ConsumeHeros[i].OnSelectedHero = OnSelectedHero;
            HeroSlots[i] = ConsumeHeros[i].transform.parent.gameObject;
        }
    }

    /// <summary>
    /// Unity does not raise OnEnable again for an object that is already active, so in that case it
    /// is called directly to rebuild the view for the new hero.
    /// </summary>
    public void OpenUI(HeroInfo hInfo)
    {
        TargetHero = hInfo;

        if (!cachedGameObject.activeSelf)
        {
            cachedGameObject.SetActive(true);
        }
        else
        {
            OnEnable();
        }
    }

    /// <summary>
    /// Rebuilds the panel for TargetHero in the current grow mode; returns early when no hero is
    /// set, for example after CloseUI.
    /// </summary>
    private void OnEnable()
    {
        if (TargetHero == null)
            return;
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.index);
        // Enchant mode hides both evolution buttons, shows Start, the exp item button, the gauge,
        // the stats block and every slot.
        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            if (ButtonRandomEvolution.cachedGameObject.activeSelf || ButtonFixedEvolution.cachedGameObject.activeSelf)
            {
                ButtonRandomEvolution.cachedGameObject.SetActive(false);
                ButtonFixedEvolution.cachedGameObject.SetActive(false);
            }

            if (!ButtonStart.cachedGameObject.activeSelf)
                ButtonStart.cachedGameObject.SetActive(true);

            if (!BtExpDrug.cachedGameObject.activeSelf)
                BtExpDrug.cachedGameObject.SetActive(true);

            LbEvolutionDesc.cachedGameObject.SetActive(false);
            EvolutionButtonBG.SetActive(false);

            Slider.gameObject.SetActive(true);
            Stats.SetActive(true);

            LbButtonTitle.text = Localization.Get(LocKeys.LOC_DoEnchant);

            for (int i = 0; i < HeroSlots.Length; i++)
                HeroSlots[i].SetActive(true);          
            // The block flag decides whether materials may be added and whether LbBlockConsume is
            // shown below.
            if (resCreature.CanEnchant() == false)
            {
                LbBlockConsume.text = Localization.Get(LocKeys.Msg_HeroNotEnchant);
                IsBlockAddConsume = true;
            }
            else
            {
                IsBlockAddConsume = false;
            }
        }
        else if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
        {
            Stats.SetActive(false);

            LbEvolutionDesc.cachedGameObject.SetActive(true);


            // While random evolution is locked, the lone Start button is relabelled for evolution
            // and OnClickStart forwards it to OnClickFixedEvolution; otherwise Start and the gauge
            // are hidden and the two-button background is shown.
            if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERO_EVOLUTION_RANDOM))
            {
                EvolutionButtonBG.SetActive(false);
                LbButtonTitle.text = Localization.Get(LocKeys.LOC_DoEvolution);
            }
            else
            {
                if (ButtonStart.cachedGameObject.activeSelf)
                    ButtonStart.cachedGameObject.SetActive(false);

                EvolutionButtonBG.SetActive(true);
                Slider.gameObject.SetActive(false);
            }
           
            BtExpDrug.cachedGameObject.SetActive(false);

            // Both evolution buttons are activated in either layout; only EvolutionButtonBG
            // depends on the lock.
            ButtonFixedEvolution.cachedGameObject.SetActive(true);
            ButtonRandomEvolution.cachedGameObject.SetActive(true);

            Utility.Game.sharedSB.Length = 0;
            int fakePrice = 0;
            // Random evolution price comes from a table keyed by the hero's grade; a missing row
            // leaves the price at 0.
            ResRandomEvolutionPrice resPrice = Singleton<ResourceManager>.instance.GetRandomEvoPrice(TargetHero.grade);
            if (resPrice != null)
            {
                fakePrice = resPrice.evolutionPrice;
            }
            
            SaleBuff_RanEvoCost.SetOriginalValue(ResGlobalBuff.eClass.Randomevol_Dec, fakePrice);
            Utility.Game.sharedSB.Length = 0;

            // Sets isRandomEvoAvailable and the random button colours before the slot checks
            // below.
            SetEvolutionBtSprite();

            int grade = TargetHero.grade;
            // Below grade 6 the description is formatted with the grade in both placeholders; at 6
            // or higher it stays empty.
            if (TargetHero.grade < 6)
            {
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_EvolutionDesc), grade, grade);
                LbEvolutionDesc.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
            }
            else
            {
                LbEvolutionDesc.text = string.Empty;
            }

            // Shows as many slots as the hero's grade: grade 3 shows slots 0, 1 and 2 and hides
            // the rest.
            for (int i = 0; i < HeroSlots.Length; i++)
                HeroSlots[i].SetActive(i < grade);

            // Checks run in order and the first failing one picks the message: creature cannot
            // evolve, grade already 6 or more, or hero not at max level.
            if (resCreature.CanEvolution() == false)
            {
                IsBlockAddConsume = true;
                LbBlockConsume.text = Localization.Get(LocKeys.Msg_HeroNotEvol);
            }
            else if (TargetHero.grade >= 6)
            {
                IsBlockAddConsume = true;
                LbBlockConsume.text = Localization.Get(LocKeys.Msg_HeroNotEvolGrade);
            }
            else if (!TargetHero.IsMaxLevel())
            {
                IsBlockAddConsume = true;
                Utility.Game.sharedSB.Length = 0;
                int targetGrade = TargetHero.grade;
                // The message gets the grade and ten times the grade, so grade 4 gives 4 and 40.
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroNotEvolLevel), targetGrade, targetGrade * 10);
                LbBlockConsume.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
            }
            else
                IsBlockAddConsume = false;
        }
        // In enchant mode with growth allowed, the label keeps its old text but is hidden.
        LbBlockConsume.cachedGameObject.SetActive(IsBlockAddConsume);



        ResetSlotData();
    }

    /// <summary>
    /// Empties every slot, recomputes CurrentExpPer, resets the predicted levels to the hero's own
    /// values and disables all action buttons; adding materials enables them again. In enchant mode
    /// it also fills the current level and stats.
    /// </summary>
    public void ResetSlotData()
    {
        for (int i = 0; i < ConsumeHeros.Length; i++)
            ConsumeHeros[i].SetData(null, false, false);

        // The resource manager's fraction is scaled to 0..10000; 0.35 becomes 3500.
        CurrentExpPer = (int)(10000f * Singleton<ResourceManager>.instance.GetExpPercent(TargetHero.exp, TargetHero.grade, TargetHero.level));
        EnchantWillLevel = TargetHero.level;
        TranscendWillLevel = TargetHero.transcendLevel;
        // Maximum, start and target all at the current progress, so no gain is shown.
        Slider.SetValue(10000, CurrentExpPer, CurrentExpPer);
        ButtonStart.isEnabled = false;
        ButtonFixedEvolution.isEnabled = false;
        ButtonRandomEvolution.isEnabled = false;

        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.index);

        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            // Price and point marks start from 0 until UpdateEnchantValue feeds them real totals.
            SaleBuff_Enchant.SetOriginalValue(ResGlobalBuff.eClass.Heroencprice_Dec, 0);
            SaleBuff_Exp.SetOriginalValue(ResGlobalBuff.eClass.Heroencpoint_up, 0);

            int level = TargetHero.level;
            int transLevel = TargetHero.transcendLevel;

            LbLevelOld.text = level.ToString();
            LbTranLevelOld.text = transLevel.ToString();

            // Stats are looked up at level plus transcend level, then mastery and the DeathKnight
            // bonus are added; UpdateEnchantValue uses the same formula so old and new columns
            // compare directly.
            float fAtk = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, resCreature, level + transLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.ATK);
            float fDef = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, resCreature, level + transLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.DEF);
            float fHp = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP, resCreature, level + transLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.HP);

            fAtk += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCreature, TargetHero.DeathKnightLevel, level + transLevel, TargetHero.grade);
            fDef += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCreature, TargetHero.DeathKnightLevel, level + transLevel, TargetHero.grade);
            fHp += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, resCreature, TargetHero.DeathKnightLevel, level + transLevel, TargetHero.grade);

            LbAtkOld.text = Mathf.RoundToInt(fAtk).ToString();
            LbDefOld.text = Mathf.RoundToInt(fDef).ToString();
            LbHPOld.text = Mathf.RoundToInt(fHp).ToString();

            // New-value columns stay empty until a material raises the point total above zero.
            LbLevelNew.text = string.Empty;
            LbTranLevelNew.text = string.Empty;
            LbAtkNew.text = string.Empty;
            LbDefNew.text = string.Empty;
            LbHPNew.text = string.Empty;
        }
        else
        {
            // Evolution mode resets both enchant marks to class None with value 0.
            SaleBuff_Enchant.SetOriginalValue(ResGlobalBuff.eClass.None, 0);
            SaleBuff_Exp.SetOriginalValue(ResGlobalBuff.eClass.None, 0);
        }

        Singleton<AccountInfo>.instance.ShowPopupRewardable();
    }

    /// <summary>
    /// Toggles a hero into the first free visible slot and returns that slot index, or -1 when
    /// adding is blocked, when the hero was already in a slot (it is removed instead), when the
    /// enchant caps reject it, or when no slot is free.
    /// </summary>
    public int AddConsumeHero(HeroInfo hInfo)
    {
        if (IsBlockAddConsume)
            return -1;

        // 이미 등록된 히어로면 목록에서 해제하고 리턴
        if (RemoveConsumeHero(hInfo))
            return -1;

        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            // HeroMaxLevel is indexed by grade minus one, so the grade must be at least 1. Once
            // the predicted level reaches the cap, the hero is refused if the transcend cap is
            // also reached, and otherwise accepted only if it shares the target's UpgradeID or is
            // a TranscendCharacter.
            if (EnchantWillLevel >= Utility.Game.HeroMaxLevel[TargetHero.grade - 1])
            {
                if (TranscendWillLevel >= Utility.Game.HeroTranscendMaxLevel)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_HeroMaxLevel), null);
                    return -1;
                }
                else
                {
                    ResCreature targetHero = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.heroIndex);
                    ResCreature comsumeHero = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

                    if (targetHero.UpgradeID != comsumeHero.UpgradeID && comsumeHero.Type != ResCreature.eType.TranscendCharacter)
                    {
                        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_HeroMaxExp), null);
                        return -1;
                    }
                }
            }
        }

        // 등록 되지 않은 히어로면 빈슬롯에 추가
        int index = 0;
        // Hidden slots are skipped, so in evolution mode heroes only go into the first grade-many
        // slots.
        for (; index < ConsumeHeros.Length; index++)
        {
            if (HeroSlots[index].activeSelf && ConsumeHeros[index].hInfo == null)
            {
                ConsumeHeros[index].SetData(hInfo, false);
                break;
            }
        }

        // 슬롯이 모두 꽉 차 있으면 리턴
        if (index >= ConsumeHeros.Length)
            return -1;

        // Recomputes buttons and preview for the new slot contents.
        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            UpdateEnchantValue();
        }
        else
        {
            UpdateEvolutionValue();
        }

        return index;
    }

    /// <summary>
    /// Clears the first slot holding this exact HeroInfo reference, refreshes the preview and tells
    /// HeroMaterialUI the hero was released. Returns false, changing nothing, if the hero is in no
    /// slot.
    /// </summary>
    private bool RemoveConsumeHero(HeroInfo hInfo)
    {
        // 등록된 히어로면 목록에서 해제
        int index = 0;
        for (; index < ConsumeHeros.Length; index++)
        {
            if (ConsumeHeros[index].hInfo == hInfo)
            {
                ConsumeHeros[index].SetData(null, false);
                break;
            }
        }

        // 등록 되지 않은 히어로면 리턴
        if (index >= ConsumeHeros.Length)
            return false;

        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            UpdateEnchantValue();
        }
        else
        {
            UpdateEvolutionValue();
        }

        HeroMaterialUI.RemovedSlotHeroCallback(hInfo);
        return true;
    }

    /// <summary>
    /// True if any slot holds this exact HeroInfo reference.
    /// </summary>
    public bool CheckConsumeHero(HeroInfo hInfo)
    {
        for (int index = 0; index < ConsumeHeros.Length; index++)
        {
            if (ConsumeHeros[index].hInfo == hInfo)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Slot callback wired in Awake; selecting a filled slot gives its hero back.
    /// </summary>
    public void OnSelectedHero(HeroInfo hInfo)
    {
        RemoveConsumeHero(hInfo);
    }

    /// <summary>
    /// Sums enchant points and gold over all filled slots, feeds them to the sale buff marks, and
    /// from the buffed points predicts the new level, transcend level and stats shown on the panel.
    /// </summary>
    private void UpdateEnchantValue()
    {
        ResCreature targetHero = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.heroIndex);

        // 포인트와 소비 골드 계산
        int exp = 0;
        int cost = 0;

        bool addConsume = false;
        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            if (ConsumeHeros[i].hInfo != null)
            {
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(ConsumeHeros[i].hInfo.heroIndex);
                // Each row is looked up by target grade, material grade and material level; an
                // EXPCharacter with the same Constellation as the target gives
                // EnchantPointWithStar instead of EnchantPoint.
                ResHeroEnchantPrice.SData data = Singleton<ResourceManager>.instance.GetHeroEnchantCost(TargetHero.grade, ConsumeHeros[i].hInfo.grade, ConsumeHeros[i].hInfo.level);
                if (resCreature.Type == ResCreature.eType.EXPCharacter && targetHero.Constellation == resCreature.Constellation)
                    exp += data.EnchantPointWithStar;
                else
                    exp += data.EnchantPoint;

                cost += data.Price;
                addConsume = true;
            }
        }

        // Start is enabled only while at least one slot holds a hero.
        ButtonStart.isEnabled = addConsume;

        SaleBuff_Enchant.SetOriginalValue(ResGlobalBuff.eClass.Heroencprice_Dec, cost);
        SaleBuff_Exp.SetOriginalValue(ResGlobalBuff.eClass.Heroencpoint_up, exp);

        // From here the buffed point total is used, not the raw sum.
        exp = SaleBuff_Exp.AppliedValue;

        if (exp > 0)
        {
            int perMax = 10000;
            // The predicted fraction can exceed 1, so per can exceed 10000; whole multiples of
            // 10000 become levels gained, e.g. per 23500 gives level plus 2.
            int per = (int)(10000f * Singleton<ResourceManager>.instance.CalcWillExpPercent(TargetHero.exp + exp, TargetHero.grade, TargetHero.level));
            Slider.SetValue(perMax, CurrentExpPer, per);

            EnchantWillLevel = TargetHero.level + per / 10000;
            // Sum of the target's and matching materials' transcend levels, clamped to the cap.
            TranscendWillLevel = Mathf.Min(Utility.Game.HeroTranscendMaxLevel, _GetTotalTranscendLevel());

            LbLevelNew.text = EnchantWillLevel.ToString();
            LbTranLevelNew.text = TranscendWillLevel.ToString();
            float fAtk = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, targetHero, EnchantWillLevel + TranscendWillLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.ATK);
            float fDef = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, targetHero, EnchantWillLevel + TranscendWillLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.DEF);
            float fHp = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP, targetHero, EnchantWillLevel + TranscendWillLevel, TargetHero.grade) +
                     TargetHero.GetStatMasteryValue(UnitStat.EUnitStat.HP);

            fAtk += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, targetHero, TargetHero.DeathKnightLevel, EnchantWillLevel + TranscendWillLevel, TargetHero.grade);
            fDef += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, targetHero, TargetHero.DeathKnightLevel, EnchantWillLevel + TranscendWillLevel, TargetHero.grade);
            fHp += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, targetHero, TargetHero.DeathKnightLevel, EnchantWillLevel + TranscendWillLevel, TargetHero.grade);

            LbAtkNew.text = Mathf.RoundToInt(fAtk).ToString();
            LbDefNew.text = Mathf.RoundToInt(fDef).ToString();
            LbHPNew.text = Mathf.RoundToInt(fHp).ToString();

            // In the tutorial, TargetHero.exp is increased by the buffed points each time this
            // preview runs with points above zero.
            if(TutorialManager.isTutorial)
            {
                TargetHero.exp += exp;
            }
        }
        else
        {
            // With no points, the predictions fall back to the hero's own values and the new
            // columns are cleared.
            EnchantWillLevel = TargetHero.level;
            TranscendWillLevel = TargetHero.transcendLevel;

            Slider.SetValue(10000, CurrentExpPer, CurrentExpPer);

            LbLevelNew.text = string.Empty;
            LbTranLevelNew.text = string.Empty;
            LbAtkNew.text = string.Empty;
            LbDefNew.text = string.Empty;
            LbHPNew.text = string.Empty;
        }
    }

    /// <summary>
    /// Enables the evolution buttons only when every visible slot holds a hero; with grade 3, an
    /// empty slot 1 disables them all.
    /// </summary>
    private void UpdateEvolutionValue()
    {
        ResCreature targetHero = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.heroIndex);

        // Sets isRandomEvoAvailable from the hero first, so the loop below can only clear it,
        // never set it.
        SetEvolutionBtSprite();
        bool buttonAvailable = true;
        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            if (ConsumeHeros[i].hInfo != null)
                continue;

            if (HeroSlots[i].activeSelf)
            {
                buttonAvailable = false;
                isRandomEvoAvailable = false;
            }
        }

        ButtonFixedEvolution.isEnabled = buttonAvailable;
        ButtonStart.isEnabled = buttonAvailable;
        ButtonRandomEvolution.isEnabled = isRandomEvoAvailable;

        // Kept for the cap check in AddConsumeHero; evolution does not use the enchant marks, so
        // they are reset.
        TranscendWillLevel = Mathf.Min(Utility.Game.HeroTranscendMaxLevel, _GetTotalTranscendLevel());

        SaleBuff_Enchant.SetOriginalValue(ResGlobalBuff.eClass.None, 0);
        SaleBuff_Exp.SetOriginalValue(ResGlobalBuff.eClass.None, 0);
    }

    /// <summary>
    /// Adds GetMaterialTranscendLevel of each filled slot's hero that shares the target's UpgradeID
    /// or is a TranscendCharacter, the same rule AddConsumeHero uses at the level cap.
    /// </summary>
    private int _GetTotalMaterialTranscendLevel()
    {
        int rtn = 0;

        ResCreature targetHero = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.heroIndex);

        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            if (ConsumeHeros[i].hInfo != null)
            {
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(ConsumeHeros[i].hInfo.heroIndex);

                if (targetHero.UpgradeID == resCreature.UpgradeID || resCreature.Type == ResCreature.eType.TranscendCharacter)
                {
                    rtn += ConsumeHeros[i].hInfo.GetMaterialTranscendLevel();
                }
            }
        }

        return rtn;
    }

    /// <summary>
    /// Not clamped, so callers can tell when the materials would push past HeroTranscendMaxLevel.
    /// </summary>
    private int _GetTotalTranscendLevel()
    {
        return TargetHero.transcendLevel + _GetTotalMaterialTranscendLevel();
    }

    /// <summary>
    /// Checks run in order: locked random evolution in evolution mode goes to fixed evolution; not
    /// enough gold for the buffed enchant price stops; the tutorial enchants at once. Otherwise the
    /// first matching warning opens a popup whose confirm result reaches DoEnchant, and with no
    /// warning the enchant starts directly.
    /// </summary>
    public void OnClickStart()
    {
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.HERO_EVOLUTION_RANDOM) && HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
        {
            OnClickFixedEvolution();
            return;
        }

        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, SaleBuff_Enchant.AppliedValue))
            return;
        
        if(TutorialManager.isTutorial)
        {
            DoEnchant(true);
            return;
        }

        bool needToEvolution = false;
        // needToEvolution becomes true when any active, enabled slot holds a hero whose iGrade is
        // 6 or more.
        for (int index = 0; index < ConsumeHeros.Length; index++)
        {
            var slot = ConsumeHeros[index];
            if (null == slot || slot.hInfo == null || false == slot.isActiveAndEnabled || 6 > slot.iGrade)
                continue;

            needToEvolution = true;
            break;
        }

        // The sum is compared before clamping; a target at 2 with materials adding 3 totals 5 and
        // counts as overflow only when the cap is below 5.
        bool isTranscendMax = _GetTotalTranscendLevel() > Utility.Game.HeroTranscendMaxLevel;

        if (needToEvolution && isTranscendMax)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null, Localization.Get(LocKeys.Popup_heroenchant3));
        }
        else if(isTranscendMax)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null, Localization.Get(LocKeys.Popup_heroenchant2));
        }
        else if (needToEvolution)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null, Localization.Get(LocKeys.Popup_heroenchant1));
        }
        else if (TargetHero.IsMaxLevel() && TargetHero.transcendLevel < Utility.Game.HeroTranscendMaxLevel)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null,  Localization.Get(LocKeys.Msg_HeroEnchantAsk2), null);
        }
        else
        {
            int iTargetGrade = TargetHero.grade;
            int index = 0;

            // Stops at the first material with a higher grade than the target or at its own max
            // level; index below the slot count means one was found.
            for (; index < ConsumeHeros.Length; index++)
            {
                HeroInfo slotHeroInfo = ConsumeHeros[index].hInfo;
                if (slotHeroInfo != null)
                {
                    if (slotHeroInfo.grade > iTargetGrade || slotHeroInfo.IsMaxLevel())
                        break;
                }
            }

            if (index < ConsumeHeros.Length)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null, Localization.Get(LocKeys.Msg_HeroEnchantAsk), null);
            }
            else
            {
                // 스탯 포인트가 있을 경우 표시 
                bool bHavePoint = false;
                {
                    // A material holding any stat mastery points triggers the last warning;
                    // otherwise enchanting starts without a popup.
                    for (int slotIndex = 0; slotIndex < ConsumeHeros.Length; slotIndex++)
                    {
                        HeroInfo slotHeroInfo = ConsumeHeros[slotIndex].hInfo;
                        if (null != slotHeroInfo)
                        {
                            if (0 < slotHeroInfo.GetTotalStatMasteryPoints())
                            {
                                bHavePoint = true;
                                break;
                            }
                        }
                    }
                }

                if(bHavePoint)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEnchant, null, Localization.Get(LocKeys.Msg_HeroEnchantAsk3), null);
                }
                else
                {
                    DoEnchant(true);
                }
            }
        }
    }

    /// <summary>
    /// In the tutorial evolves at once. Otherwise scans materials for one at max level, then for
    /// equipped items, and shows the highest-priority message: an arena ban only informs and does
    /// nothing, while transcend overflow, max-level material and equipped material each ask for
    /// confirmation before DoEvolution.
    /// </summary>
    public void OnClickFixedEvolution()
    {
        if(TutorialManager.isTutorial)
        {
            DoEvolution(true);
            return;
        }

        bool bLevelAsk = false, bEquip = false;

        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            HeroInfo idata = ConsumeHeros[i].hInfo;
            if(null == idata)
                continue;
            
            // Once a max-level material is found the equipment scan stops, since that warning
            // outranks the equipment one.
            if(bLevelAsk == false && idata.IsMaxLevel())
                bLevelAsk = true;

            if (bLevelAsk == false && bEquip == false)
            {
                // Casts the values 1 through 8 to eITEMSLOT and checks each for equipment.
                for(int j=1;j<9;j++)
                {
                    eITEMSLOT eSlot = (eITEMSLOT)j;
                    EquipmentInfo equipInfo = idata.GetEquipmentInfo(eSlot);
                    if (equipInfo != null)
                    {
                        bEquip = true;
                    }
                }
            }
        }

        if(!Singleton<AccountInfo>.instance.Arena.CanEvolutionByBanned(TargetHero.uid))
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Areanbanpick_to_Evolution), null);
        }
        else if (_GetTotalTranscendLevel() > Utility.Game.HeroTranscendMaxLevel)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEvolution, null, Localization.Get(LocKeys.Popup_heroenchant4));
        }
        else if (bLevelAsk)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEvolution, null, Localization.Get(LocKeys.Msg_HeroEvolutionAsk));
        }
        else if (bEquip == true)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoEvolution, null, Localization.Get(LocKeys.Msg_HeroEvolutionAsk2));
        }
        else
        {
            DoEvolution(true);
        }
    }

    /// <summary>
    /// Gray button, bar text and gray cost when the hero cannot evolve randomly; green button and
    /// yellow cost when it can. Also sets isRandomEvoAvailable to match.
    /// </summary>
    public void SetEvolutionBtSprite()
    {
        // 랜덤 진화 가능 캐릭터 체크
        if (!TargetHero.IsEnableRandomEvolution())
        {
            isRandomEvoAvailable = false;
            ButtonRandomEvolution.normalSprite = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
            Utility.Game.sharedSB.Append(Utility.Game.stringSpace.ToString());
            LbRandomEvoCost.text = Utility.Game.stringBar.ToString();
            LbRandomEvoCost.color = Color.gray;
            Utility.Game.sharedSB.Length = 0;

            LbRandomEvo.gradientTop = Color.white;
            LbRandomEvo.gradientBottom = Color.gray;
        }
        else
        {
            isRandomEvoAvailable = true;
            ButtonRandomEvolution.normalSprite = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.green);
            LbRandomEvoCost.color = Color.yellow;
            LbRandomEvo.gradientTop = Color.white;
            LbRandomEvo.gradientBottom = Utility.ColorTable.GetItemBonusMarkColor(eITEM_BONUS_KIND.GOLD);
        }
    }

    /// <summary>
    /// Stops if gold is below the buffed random price set in OnEnable. Uses the same material scan
    /// as fixed evolution but also refuses held heroes; every confirming path goes through
    /// DoRandomEvoCheck, which asks once more before sending.
    /// </summary>
    public void OnClickRandomEvolution()
    {
        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, SaleBuff_RanEvoCost.AppliedValue))
            return;

        bool bLevelAsk = false, bEquip = false;

        for(int i=0; i < ConsumeHeros.Length; i++)
        {
            HeroInfo idata = ConsumeHeros[i].hInfo;
            if(null == idata)
                continue;

            if(bLevelAsk == false && idata.IsMaxLevel())
                bLevelAsk = true;

            if (bLevelAsk == false && bEquip == false)
            {
                for (int j = 1; j < 9; j++)
                {
                    eITEMSLOT eSlot = (eITEMSLOT)j;
                    EquipmentInfo equipInfo = idata.GetEquipmentInfo(eSlot);
                    if (equipInfo != null)
                    {
                        bEquip = true;
                        break;
                    }
                }
            }
        }

        if (!Singleton<AccountInfo>.instance.Arena.CanEvolutionByBanned(TargetHero.uid))
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Areanbanpick_to_Evolution), null);
        }
        else if(TargetHero.IsHoldHero)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Not_Random_Evolution_Hold_Hero), null);
        }
        else if (bLevelAsk)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoRandomEvoCheck, null, Localization.Get(LocKeys.Msg_HeroEvolutionAsk));
        }
        else if (bEquip == true)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoRandomEvoCheck, null, Localization.Get(LocKeys.Msg_HeroEvolutionAsk2));
        }
        else
        {
            DoRandomEvoCheck(true);
        }
    }

    /// <summary>
    /// A second confirmation; a cancelled first popup (false) ends here.
    /// </summary>
    void DoRandomEvoCheck(bool bResult)
    {
        if (bResult)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoRandomEvolution, null, Localization.Get(LocKeys.Msg_RandomEvoAsk));
        }
    }

    /// <summary>
    /// Sends one id per slot, 0 for empty slots, so the list length always equals the slot count;
    /// type 1 as the comment below states.
    /// </summary>
    void DoRandomEvolution(bool bResult)
    {
        if (bResult)
        {
            long[] idlist = new long[ConsumeHeros.Length];
            for (int i = 0; i < idlist.Length; i++)
                idlist[i] = (ConsumeHeros[i].hInfo != null) ? ConsumeHeros[i].hInfo.uid : 0L;

            NetWork_HeroEvolution send = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_EVOLUTION, NetEvolutionCallback) as NetWork_HeroEvolution;
            // evolutionType - 0 : 확정진화, 1 : 무작위 진화
            send.Send(TargetHero.uid, idlist, 1, 0);
        }
    }

    /// <summary>
    /// Shared by fixed and random evolution. On failure ResetSlotData empties the slots, so the
    /// player must choose materials again.
    /// </summary>
    private void NetEvolutionCallback(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            CallbackSliderEnd();
            HeroMain.HeroStateWindow.UpdateTabStates();
        }
        else
        {
            ResetSlotData();
        }
    }

    /// <summary>
    /// Builds the slot id list (0 for empty slots). In the tutorial it drops the consumed ids from
    /// the tutorial hero table, applies EnchantWillLevel and calls the success callback
    /// synchronously instead of sending a packet.
    /// </summary>
    private void DoEnchant(bool bResult)
    {
        if (bResult)
        {
            long[] idlist = new long[ConsumeHeros.Length];
            for (int i = 0; i < idlist.Length; i++)
                idlist[i] = (ConsumeHeros[i].hInfo != null) ? ConsumeHeros[i].hInfo.uid : 0L;

            if(TutorialManager.isTutorial)
            {
                for(int i=0;i<idlist.Length;i++)
                {
                    if (Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().ContainsKey(idlist[i]))
                    {
                        Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().Remove(idlist[i]);
                    }
                }

                TargetHero.level = EnchantWillLevel;

                NetEnchantCallback(ErrorCode.SUCCESS);
                return;
            }

            NetWork_HeroEnchant send = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HEROENCHANT, NetEnchantCallback) as NetWork_HeroEnchant;
            send.Send(TargetHero.uid, idlist);
        }
    }

    /// <summary>
    /// On success plays the gauge sound and animation, then hands off to CallbackSliderEnd; on
    /// failure clears the slots.
    /// </summary>
    private void NetEnchantCallback(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_enchantgage);
            Slider.StartAnimGuage();

            CallbackSliderEnd();
        }
        else
        {
            ResetSlotData();
        }
    }

    /// <summary>
    /// Same id list as DoEnchant; the tutorial path removes the consumed heroes locally and raises
    /// the grade by one instead of sending type 0.
    /// </summary>
    private void DoEvolution(bool bResult)
    {
        if (bResult)
        {
            long[] idlist = new long[ConsumeHeros.Length];
            for (int i = 0; i < idlist.Length; i++)
                idlist[i] = (ConsumeHeros[i].hInfo != null) ? ConsumeHeros[i].hInfo.uid : 0L;

            if(TutorialManager.isTutorial)
            {
                for (int i = 0; i < idlist.Length; i++)
                {
                    if (Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().ContainsKey(idlist[i]))
                    {
                        Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial().Remove(idlist[i]);
                    }
                }

                TargetHero.grade++;

                NetEvolutionCallback(ErrorCode.SUCCESS);
                return;
            }

            NetWork_HeroEvolution send = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_EVOLUTION, NetEvolutionCallback) as NetWork_HeroEvolution;
            // evolutionType - 0 : 확정진화, 1 : 무작위 진화
            send.Send(TargetHero.uid, idlist, 0);
        }
    }

    /// <summary>
    /// After a successful grow, refreshes the material lists, then plays the enchant effect
    /// coroutine or opens the evolution result screen with the target hero.
    /// </summary>
    void CallbackSliderEnd()
    {
        // 성장을 위해 소비된 히어로 리스트를 갱신
        HeroMaterialUI.ResetConsumeHeroList();
        // 성장을 위해 소비된 히어로 리스트를 갱신하고 히어로 목록을 갱신
        HeroMaterialUI.UpdateConsumes(true);

        if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant)
        {
            StartCoroutine(CorEnchantEff());
        }
        else if (HeroMaterialUI.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
        {
            HeroMain.HeroGrowupProd.OpenUI(TargetHero, UIHeroMngState_Growup.EGrowType.Evolution);
        }
    }

    /// <summary>
    /// Blocks all buttons while the effect plays: restarts each filled slot's effect by switching
    /// it off and on and empties that slot, one frame per slot, then shows the success title
    /// between two one-second waits. Afterwards it rebuilds the panel through OnEnable and, if the
    /// transcend level reported by the enchant packet differs from the hero's current one, shows a
    /// transcend tooltip.
    /// </summary>
    IEnumerator<YieldInstruction> CorEnchantEff()
    {
        UIButton.DisableAll = true;
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_enchant);

        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            if (ConsumeHeros[i].hInfo != null)
            {
                if (Fx_Consume[i].activeSelf)
                    Fx_Consume[i].SetActive(false);
                Fx_Consume[i].SetActive(true);
                ConsumeHeros[i].SetData(null, false);
                yield return null;
            }
        }

        yield return new WaitForSeconds(1f);

        if (Fx_SuccessTitle.activeSelf)
            Fx_SuccessTitle.SetActive(false);
        Fx_SuccessTitle.SetActive(true);

        yield return new WaitForSeconds(1f);
        UIButton.DisableAll = false;

        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        HeroMain.HeroListBottom.ResetHeroCategoryData(true);
        OnEnable();

        // Fetches the enchant packet object without a callback only to read iPretranscendLevel.
        NetWork_HeroEnchant enchant = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HEROENCHANT, null) as NetWork_HeroEnchant;
        if (enchant.iPretranscendLevel != TargetHero.transcendLevel)
        {
            ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(TargetHero.heroIndex);

            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroTranLevelUp), rc.Name, enchant.iPretranscendLevel, TargetHero.transcendLevel);
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 1.3f);
            Utility.Game.sharedSB.Length = 0;
        }


    }

    /// <summary>
    /// Hides all effects and empties the slots. Clearing TargetHero makes later OnEnable calls do
    /// nothing until OpenUI sets a hero.
    /// </summary>
    public void CloseUI()
    {
        Fx_SuccessTitle.SetActive(false);

        for (int i = 0; i < Fx_Consume.Length; i++)
        {
            Fx_Consume[i].SetActive(false);
        }

        TargetHero = null;

        for (int i = 0; i < ConsumeHeros.Length; i++)
        {
            ConsumeHeros[i].SetData(null, false);
        }

        this.cachedGameObject.SetActive(false);
    }
}
