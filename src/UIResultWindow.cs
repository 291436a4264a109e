/*
 * Runs the screen shown after a battle ends. OpenUI sets up the widgets for the current battle
 * mode, works out the star rating and sends that mode's end packet. NetStoryEnd then copies the
 * rewards out of the packet of the same code, prices the stage buttons through
 * SetBuff_NeedKeyCount, shows the window and starts the ResultProcess coroutine. The coroutine
 * plays the reward animations and shows a chain of popups, each held open by the shared
 * bNextProcess flag, before it reveals the bottom buttons and hands control to AutoRestartManager.
 * A stage button stores a target map and its cost mark, checks it with CheckEnterMap, sends a
 * start packet through StartMap and, on success, loads the loading scene.
 */
using System;
using UnityEngine;

public class UIResultWindow : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake. NetStoryEnd activates it once the server answers, and the coroutine needs
    /// it to be active before it can start.
    /// </summary>
    private GameObject cachedGameObject;
    public UIResultUnits ResultUnits;
    public GameObject VictoryTitle;
    public GameObject LbBattleEnd;
    public GameObject DefeatTitle;
    public GameObject BottomButtons;
    public UIGrid BottomBtGrid;
    public UIGrid LeftGrid;
    public UIButton BtAwakeStoneBox;
    public UIButton BtHeroStoneBox;
    public GameObject BtStage_Next;
    public GameObject BtStage_Prev;
    public GameObject BtStage_Retry;
    public GameObject BtInstantComplete;
    public GlobalBuffMark Buff_StageNext;
    public GlobalBuffMark Buff_StagePrev;
    public GlobalBuffMark Buff_StageRetry;
    /// <summary>
    /// In the hero dungeon each of these sprites is switched to that mode's consume-type icon.
    /// </summary>
    public UISprite[] SpKeyImages;
    public UIGrid BuffGrid;
    public GlobalBuffMark Buff_BattleGold;
    public GlobalBuffMark Buff_BattleExp;
    public GlobalBuffMark Buff_BattleTakeSpell;
    public GlobalBuffMark Buff_BattleFIndBoss;
    public GameObject SpLucky;
    public NumLabelStepChanger LbTakeGold;
    public NumLabelStepChanger LbTakeKey;
    public NumLabelStepChanger LbTakeCrystal;
    public ButtonGoods KeyInfo;
    public UIButton BtMail;
    public GameObject BigBossIcon;
    public GameObject PersonalRaidIcon;
    public GameObject StarRoot;
    /// <summary>
    /// The first iStar entries are shown and the rest are hidden, so the array order sets which
    /// stars light up.
    /// </summary>
    public UISprite[] SpStars;
    public UIBattleGuildBuffInfo GuildBuffInfo;
    public UILabel LbMapName;
    private ResMap CurResMap;
    /// <summary>
    /// The neighbour maps are looked up by Index ±1. They are assigned in story and awakening
    /// dungeon modes, and for treasure mode only NextMap is. The Next and Prev buttons and
    /// SetBuff_NeedKeyCount check them for null.
    /// </summary>
    private ResMap NextMap;
    private ResMap PrevMap;
    /// <summary>
    /// TryEnterMap and TryEnterMap_BuffKey are set together by the stage buttons just before
    /// CheckEnterMap and StartMap read them.
    /// </summary>
    private ResMap TryEnterMap;
    private GlobalBuffMark TryEnterMap_BuffKey;
    /// <summary>
    /// Each reward comes either as an item or as a mail index above zero. The coroutine shows a
    /// popup for whichever one is present, and the item is preferred when both are.
    /// </summary>
    private ItemInfo GetItem;
    private int iGetItemMail;
    private ItemInfo FirstClearItem;
    private int iFirstItemMail;
    private bool IsCleared;
    private bool IsLucky;
    private bool bBigBossAppear;
    private bool bPersonalRaidAppear;
    private int IncGold;
    private int IncKey;
    private int IncCrystal;
    /// <summary>
    /// Handshake between ResultProcess and the popups. The coroutine clears it before opening a
    /// popup and polls it every 0.3 s until PopupResult_NextProcess sets it.
    /// </summary>
    private bool bNextProcess;
    /// <summary>
    /// Help entry opened after a story defeat while the account is level 19 or below.
    /// </summary>
    private readonly int iStoryFailHelpIndex = 11800;

    private void Awake()
    {
        this.cachedGameObject = base.gameObject;
    }

    /// <summary>
    /// clear_area &gt;= max_area counts as a clear. For example, 3 of 3 is a victory and 2 of 3 a
    /// defeat. The server reply arrives later in NetStoryEnd, so the reward fields are only filled
    /// after that.
    /// </summary>
    public void OpenUI(ResMap resMap, int clear_area, int max_area, long[] heroSeqs, int iDiedCount)
    {
        // WaitForSeconds in ResultProcess runs on scaled time, so a battle speed left on would
        // change the pacing of the result screen.
        Time.timeScale = 1f;
        this.CurResMap = resMap;
        this.IsCleared = clear_area >= max_area;
        if ((SceneController.Mode == eBattleMode.STORY) || (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON))
        {
            this.PrevMap = Singleton<ResourceManager>.instance.GetResMap(resMap.Index - 1);
            this.NextMap = Singleton<ResourceManager>.instance.GetResMap(resMap.Index + 1);
        }
        else if (SceneController.Mode == eBattleMode.TREASURE)
        {
            this.NextMap = Singleton<ResourceManager>.instance.GetResMap(resMap.Index + 1);
            // In treasure mode Retry is offered only after a defeat.
            this.BtStage_Retry.SetActive(!this.IsCleared);
        }
        else if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
        {
            this.KeyInfo.SetData(eConsumeType.HeroDungeonTicket);
            for (int i = 0; i < this.SpKeyImages.Length; i++)
            {
                this.SpKeyImages[i].spriteName = Utility.Game.GetConsumeTypeSpriteOfBattleMode(SceneController.Mode);
            }
            // The hero dungeon always shows as a victory, whatever clear_area and max_area were.
            this.IsCleared = true;
        }
        this.VictoryTitle.SetActive(this.IsCleared);
        this.DefeatTitle.SetActive(!this.IsCleared);
        this.LbBattleEnd.SetActive(SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON);
        this.StarRoot.SetActive((SceneController.Mode == eBattleMode.STORY) || (SceneController.Mode == eBattleMode.BIGBOSS));
        // Next needs a clear, a map whose StageEnd is 0 or less, and an existing next map.
        this.BtStage_Next.SetActive((this.IsCleared && (SceneController.MapInfo.StageEnd <= 0)) && (this.NextMap != null));
        // Prev is offered only after a defeat, and never on stage 1.
        this.BtStage_Prev.SetActive(!this.IsCleared && ((this.PrevMap != null) && (SceneController.MapInfo.Stage != 1)));
        // These stay hidden until ResultProcess has gone through every popup, so they cannot be
        // clicked mid-sequence.
        this.BtInstantComplete.SetActive(false);
        this.BottomButtons.SetActive(false);
        this.KeyInfo.cachedGameObject.SetActive(false);
        this.GuildBuffInfo.cachedGameObject.SetActive(false);
        this.BtMail.cachedGameObject.SetActive(false);
        this.LeftGrid.gameObject.SetActive(false);
        this.BtHeroStoneBox.cachedGameObject.SetActive(SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON);
        this.BtAwakeStoneBox.cachedGameObject.SetActive(SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON);
        this.BottomBtGrid.repositionNow = true;
        // The pre-battle hero snapshot goes to the unit list and to AutoRestartManager so that the
        // experience animation starts from the old values.
        this.ResultUnits.SetHeros(Singleton<AccountInfo>.instance.BattleGain.DicPreHeroInfo);
        Singleton<AutoRestartManager>.instance.SetBeforeHeroData(Singleton<AccountInfo>.instance.BattleGain.DicPreHeroInfo);
        this.SpLucky.SetActive(false);
        this.GetItem = this.FirstClearItem = null;
        // Each buff mark gets a real buff class only in the modes where that buff applies, and
        // None otherwise. Gold and experience apply to story, event map and big boss. Drop and
        // boss-find apply to story and event map.
        this.Buff_BattleGold.SetOriginalValue_BattleResult(((SceneController.Mode != eBattleMode.STORY) && ((SceneController.Mode != eBattleMode.EVENTMAP) && (SceneController.Mode != eBattleMode.BIGBOSS))) ? ResGlobalBuff.eClass.None : ResGlobalBuff.eClass.GoldGain, 0f, 1);
        GlobalBuffMark buff_BattleExp = this.Buff_BattleExp;
        ResGlobalBuff.eClass expBuff = ((SceneController.Mode == eBattleMode.STORY) || ((SceneController.Mode == eBattleMode.EVENTMAP) || (SceneController.Mode == eBattleMode.BIGBOSS))) ? ResGlobalBuff.eClass.ExpGain : ResGlobalBuff.eClass.None;
        buff_BattleExp.SetOriginalValue_BattleResult(expBuff, 0f, 1);
        this.Buff_BattleTakeSpell.SetOriginalValue_BattleResult(((SceneController.Mode != eBattleMode.STORY) && (SceneController.Mode != eBattleMode.EVENTMAP)) ? ResGlobalBuff.eClass.None : ResGlobalBuff.eClass.StoryDropPlus, 0f, 1);
        this.Buff_BattleFIndBoss.SetOriginalValue_BattleResult(((SceneController.Mode != eBattleMode.STORY) && (SceneController.Mode != eBattleMode.EVENTMAP)) ? ResGlobalBuff.eClass.None : ResGlobalBuff.eClass.BossFindRatePlus, 0f, 1);
        this.BuffGrid.repositionNow = true;
        // Stars are counted only when StarRoot is shown (story and big boss). In other modes the
        // value sent stays 0.
        int iStar = 0;
        if (this.StarRoot.activeSelf)
        {
            // Worked values: a clear with 0 deaths gives 3 stars, 1 death gives 2, 2 or more give
            // 1, and a defeat gives 0.
            if (this.IsCleared)
            {
                iStar = 1;
                if (iDiedCount == 0)
                {
                    iStar = 3;
                }
                else if (iDiedCount == 1)
                {
                    iStar = 2;
                }
            }
            for (int i = 0; i < this.SpStars.Length; i++)
            {
                this.SpStars[i].cachedGameObject.SetActive(i < iStar);
            }
        }
        // Every end packet registers NetStoryEnd as its callback. Event map shares the story
        // packet. Only story and treasure send max_area.
        if ((SceneController.Mode == eBattleMode.STORY) || (SceneController.Mode == eBattleMode.EVENTMAP))
        {
            NetWork_StoryModeEnd pakcet = (NetWork_StoryModeEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STORYMODE_END, new NetworkDelegate(this.NetStoryEnd));
            pakcet.Send(resMap.Index, clear_area, max_area, iStar, heroSeqs);
        }
        else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
        {
            NetWork_AwakenDGEnd awakenEnd = (NetWork_AwakenDGEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
            awakenEnd.Send(resMap.Index, clear_area, heroSeqs);
        }
        else if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
        {
            NetWork_HeroDGEnd heroEnd = (NetWork_HeroDGEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERODUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
            heroEnd.Send(resMap.Index, clear_area, heroSeqs);
        }
        else if (SceneController.Mode == eBattleMode.BIGBOSS)
        {
            NetWork_GuildBigBoss_End bigBossEnd = (NetWork_GuildBigBoss_End) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_END, new NetworkDelegate(this.NetStoryEnd));
            bigBossEnd.Send(resMap.Index, clear_area, iStar, heroSeqs);
        }
        else if (SceneController.Mode == eBattleMode.TREASURE)
        {
            NetWork_TreasureDungeonEnd treasureEnd = (NetWork_TreasureDungeonEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
            treasureEnd.Send(resMap.Index, clear_area, max_area, heroSeqs, -1f);
        }
        // The map name is set right away, before the server reply.
        this.LbMapName.text = Utility.Game.GetMapName(resMap);
    }

    /// <summary>
    /// Applies the mode's key-reduction buff class to the admission key cost of the previous, next
    /// and current maps. CheckEnterMap later reads AppliedValue from these marks as the entry
    /// price.
    /// </summary>
    private void SetBuff_NeedKeyCount(ResGlobalBuff.eClass buffType)
    {
        if (this.PrevMap != null)
        {
            this.Buff_StagePrev.SetOriginalValue(buffType, this.PrevMap.AdmissionKey, 1);
        }
        if (this.NextMap != null)
        {
            this.Buff_StageNext.SetOriginalValue(buffType, this.NextMap.AdmissionKey, 1);
        }
        // Retry always prices the map in SceneController.MapInfo, which is the map just played.
        this.Buff_StageRetry.SetOriginalValue(buffType, SceneController.MapInfo.AdmissionKey, 1);
    }

    /// <summary>
    /// The server reply to the end packet sent in OpenUI. Global buffs resume whatever the result.
    /// On failure the window is never activated and the coroutine never starts.
    /// </summary>
    private void NetStoryEnd(ErrorCode Code)
    {
        Singleton<AccountInfo>.instance.PauseGlobalBuff(false);
        if (Code == ErrorCode.SUCCESS)
        {
            if ((SceneController.Mode == eBattleMode.STORY) || (SceneController.Mode == eBattleMode.EVENTMAP))
            {
                // The packet is fetched again by code to read the reply fields. Only the story and
                // event-map reply carries the big boss and personal raid flags.
                NetWork_StoryModeEnd pakcet = (NetWork_StoryModeEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STORYMODE_END, new NetworkDelegate(this.NetStoryEnd));
                this.IsLucky = pakcet.IsLucky;
                this.bBigBossAppear = pakcet.bBigBoss;
                this.bPersonalRaidAppear = pakcet.bPersonalRaid;
                this.IncGold = pakcet.IncGold;
                this.IncKey = pakcet.IncKey;
                this.IncCrystal = pakcet.IncCrystal;
                this.GetItem = pakcet.GetItem;
                this.iGetItemMail = pakcet.iGetItemMail;
                this.FirstClearItem = pakcet.FirstClearItem;
                this.iFirstItemMail = pakcet.iFirstItemMail;
                this.SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Storykey_Dec);
            }
            else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
            {
                NetWork_AwakenDGEnd awakenEnd = (NetWork_AwakenDGEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
                this.IsLucky = awakenEnd.IsLucky;
                this.IncGold = awakenEnd.IncGold;
                this.IncKey = awakenEnd.IncKey;
                this.IncCrystal = awakenEnd.IncCrystal;
                this.GetItem = awakenEnd.GetItem;
                this.iGetItemMail = awakenEnd.iGetItemMail;
                this.FirstClearItem = awakenEnd.FirstClearItem;
                this.iFirstItemMail = awakenEnd.iFirstItemMail;
                this.SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Signkey_Dec);
            }
            else if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
            {
                NetWork_HeroDGEnd heroEnd = (NetWork_HeroDGEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERODUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
                this.IsLucky = heroEnd.IsLucky;
                this.IncGold = heroEnd.IncGold;
                this.IncKey = heroEnd.IncKey;
                this.IncCrystal = heroEnd.IncCrystal;
                this.GetItem = heroEnd.GetItem;
                this.iGetItemMail = heroEnd.iGetItemMail;
                this.FirstClearItem = heroEnd.FirstClearItem;
                this.iFirstItemMail = heroEnd.iFirstItemMail;
                this.SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Heroticket_Dec);
            }
            else if (SceneController.Mode == eBattleMode.BIGBOSS)
            {
                NetWork_GuildBigBoss_End bigBossEnd = (NetWork_GuildBigBoss_End) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_END, new NetworkDelegate(this.NetStoryEnd));
                this.IsLucky = bigBossEnd.IsLucky;
                this.IncGold = bigBossEnd.IncGold;
                this.IncKey = bigBossEnd.IncKey;
                this.IncCrystal = bigBossEnd.IncCrystal;
                this.GetItem = bigBossEnd.GetItem;
                this.iGetItemMail = bigBossEnd.iGetItemMail;
                this.FirstClearItem = bigBossEnd.FirstClearItem;
                this.iFirstItemMail = bigBossEnd.iFirstItemMail;
                this.SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Gigantickey_Dec);
            }
            else if (SceneController.Mode == eBattleMode.TREASURE)
            {
                NetWork_TreasureDungeonEnd treasureEnd = (NetWork_TreasureDungeonEnd) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_END, new NetworkDelegate(this.NetStoryEnd));
                this.IsLucky = treasureEnd.IsLucky;
                this.IncGold = treasureEnd.IncGold;
                this.IncKey = treasureEnd.IncKey;
                this.IncCrystal = treasureEnd.IncCrystal;
                this.GetItem = treasureEnd.GetItem;
                this.iGetItemMail = treasureEnd.iGetItemMail;
                this.FirstClearItem = treasureEnd.FirstClearItem;
                this.iFirstItemMail = treasureEnd.iFirstItemMail;
                this.SetBuff_NeedKeyCount(ResGlobalBuff.eClass.Treasurekey_Dec);
            }
            // The defeat or victory music follows IsCleared, which OpenUI set.
            Singleton<MusicManager>.instance.PlayMusic(!this.IsCleared ? Music.BGM_BattleResult_Defeat : Music.BGM_BattleResult_Victory, 1f);
            // The window is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            this.cachedGameObject.SetActive(true);
            base.StartCoroutine(this.ResultProcess());
        }
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Plays the result sequence in a fixed order: reward counters and experience, then the item
    /// box, the first-clear reward, a level-up, a message, the big boss and personal raid notices,
    /// tutorial hooks, the button reveal, and finally the auto-restart hand-off.
    /// </summary>
    private System.Collections.IEnumerator ResultProcess()
    {
        // A single wait object is reused by every polling loop below.
        WaitForSeconds popupPoll = new WaitForSeconds(0.3f);
        // The defeat title shortens the first pause to 1 s. A victory waits 2 s.
        float firstDelay = this.DefeatTitle.activeSelf ? 1f : 2f;
        yield return new WaitForSeconds(firstDelay);

        this.TakeProperty(this.IncGold, this.IncKey, this.IncCrystal);
        // The gains are added to AutoRestartManager's running totals across repeated runs.
        Singleton<AutoRestartManager>.instance.AddGoodsData(this.IncGold, this.IncKey, this.IncCrystal, 0, 0);
        this.SpLucky.SetActive(this.IsLucky);
        this.ResultUnits.PlayExpAnim();
        yield return new WaitForSeconds(2f);

        // Turned on here before the popups open, and turned off again in NetStoryStart.
        Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(true);

        if ((this.GetItem != null) || (this.iGetItemMail > 0))
        {
            this.bNextProcess = false;
            // Example: with GetItem null and iGetItemMail 5, the box opens with index 5.
            int itemIndex = (this.GetItem != null) ? this.GetItem.index : this.iGetItemMail;
            // The box's callback does not set bNextProcess. It opens a get-item popup whose own
            // callback does, so this wait covers both popups.
            Popup_GetItemBox.instance.OpenUI(itemIndex, new ResultDelegate(this.PopupResult_GetItemBox));
            Singleton<AutoRestartManager>.instance.AddGetItemData(this.GetItem, this.iGetItemMail, 0f, false);
            while (!this.bNextProcess)
            {
                yield return popupPoll;
            }
        }

        if ((this.FirstClearItem != null) || (this.iFirstItemMail > 0))
        {
            this.bNextProcess = false;
            // The first-clear reward uses the same item-or-mail rule as the regular reward.
            if (this.FirstClearItem != null)
            {
                AccountInfo.ShowPopup_GetItem(this.FirstClearItem, new ResultDelegate(this.PopupResult_NextProcess), eGetItemLoc.Battle, true);
            }
            else
            {
                AccountInfo.ShowPopup_GetItem_Full(this.iFirstItemMail, new ResultDelegate(this.PopupResult_NextProcess), eGetItemLoc.Battle);
            }
            while (!this.bNextProcess)
            {
                yield return popupPoll;
            }
        }

        // Popup_AccountLevelUp.bLevelUp is a static flag, so a level-up raised anywhere during the
        // battle shows up here.
        if (Popup_AccountLevelUp.bLevelUp)
        {
            this.bNextProcess = false;
            Popup_AccountLevelUp.instance.OpenWindow(new ResultDelegate(this.PopupResult_NextProcess));
            while (!this.bNextProcess)
            {
                yield return popupPoll;
            }
        }

        this.bNextProcess = false;
        // This message step runs every time, and the sequence waits for it to close.
        Singleton_AssetUI<Popup_ShowMessage>.instance.ShowMessage(new ResultDelegate(this.PopupResult_NextProcess));
        while (!this.bNextProcess)
        {
            yield return popupPoll;
        }

        // The icons are brought in line with the server flags before the notices are shown.
        if (this.BigBossIcon.activeSelf != this.bBigBossAppear)
        {
            this.BigBossIcon.SetActive(this.bBigBossAppear);
        }
        if (this.bBigBossAppear)
        {
            Singleton<AutoRestartManager>.instance.SetBigBoss();
            this.bNextProcess = false;
            // The continent of the map just played is inserted into the localized big boss
            // message.
            string bigBossMessage = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_ResultBigBossAppear), this.CurResMap.Continent);
            Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup_CustomImage(bigBossMessage, string.Empty, UIWorldMap.BigBossIcon, false, new ResultDelegate(this.PopupResult_NextProcess));
            while (!this.bNextProcess)
            {
                yield return popupPoll;
            }
        }

        if (this.PersonalRaidIcon.activeSelf != this.bPersonalRaidAppear)
        {
            this.PersonalRaidIcon.SetActive(this.bPersonalRaidAppear);
        }
        if (this.bPersonalRaidAppear)
        {
            Singleton<AutoRestartManager>.instance.SetPersonalRaid();
            this.bNextProcess = false;
            Singleton_AssetUI<Popup_MessageImage>.instance.OpenPopup_CustomImage(Localization.Get(LocKeys.PersonalRaidFind), string.Empty, UIWorldMap.PersonalRaidIcon, false, new ResultDelegate(this.PopupResult_NextProcess));
            while (!this.bNextProcess)
            {
                yield return popupPoll;
            }
        }

        // In tutorial or scenario flow, auto-restart result handling is switched off, so the
        // battle does not repeat.
        if (TutorialManager.isTutorial)
        {
            Singleton<TutorialManager>.instance.StartTutorial();
            Singleton<TutorialManager>.instance.NotifyBattleEnd();
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }
        else if (TutorialManager.isScenario)
        {
            Singleton<TutorialManager>.instance.StartScenario();
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }

        // Everything OpenUI hid is revealed here. The LeftGrid is re-laid out because its children
        // have just become active.
        this.KeyInfo.cachedGameObject.SetActive(true);
        this.GuildBuffInfo.cachedGameObject.SetActive(true);
        this.BtMail.cachedGameObject.SetActive(true);
        this.BottomButtons.SetActive(true);
        this.LeftGrid.gameObject.SetActive(true);
        this.LeftGrid.repositionNow = true;

        // A defeat also stops auto-restart, so a lost stage is not replayed automatically.
        if (!this.IsCleared)
        {
            Singleton<AutoRestartManager>.instance.OffShowResult();
            if ((SceneController.Mode == eBattleMode.STORY) && (Singleton<AccountInfo>.instance.account.Level <= 19))
            {
                Singleton_AssetUI<Popup_Help>.instance.OpenHelp(this.iStoryFailHelpIndex, true);
            }
        }

        // When AutoRestartManager does not take over with its own popup, it is told to call Next
        // or Retry after 2 s, depending on whether the mode auto-advances.
        if (!Singleton<AutoRestartManager>.instance.ShowResultPopup())
        {
            EmptyDelegate nextAction = AutoRestartManager.IsAutoNext(SceneController.Mode)
                ? new EmptyDelegate(this.OnClick_StageNext)
                : new EmptyDelegate(this.OnClick_StageRetry);
            Singleton<AutoRestartManager>.instance.SetAfterCallDelegete(nextAction, 2f);
        }
    }

    /// <summary>
    /// Runs when the item box closes and ignores bResult. It then shows the item details, and only
    /// that popup's callback resumes ResultProcess.
    /// </summary>
    private void PopupResult_GetItemBox(bool bResult)
    {
        if (this.GetItem != null)
        {
            AccountInfo.ShowPopup_GetItem(this.GetItem, new ResultDelegate(this.PopupResult_NextProcess), eGetItemLoc.Battle, true);
        }
        else if (this.iGetItemMail > 0)
        {
            AccountInfo.ShowPopup_GetItem_Full(this.iGetItemMail, new ResultDelegate(this.PopupResult_NextProcess), eGetItemLoc.Battle);
        }
    }

    /// <summary>
    /// The only place that sets bNextProcess, which releases the current wait loop in
    /// ResultProcess.
    /// </summary>
    private void PopupResult_NextProcess(bool bResult)
    {
        this.bNextProcess = true;
    }

    /// <summary>
    /// Each counter is given its final value, widened to long, so that NumLabelStepChanger can step
    /// toward it.
    /// </summary>
    private void TakeProperty(int iGold, int iKey, int iCrystal)
    {
        this.LbTakeGold.SetFinalValue((long) iGold, true, 1f);
        this.LbTakeKey.SetFinalValue((long) iKey, true, 1f);
        this.LbTakeCrystal.SetFinalValue((long) iCrystal, true, 1f);
    }

    /// <summary>
    /// Unlike the next two handlers, this one keeps the lobby's stack of UI to reopen.
    /// </summary>
    public void OnClick_MoveWorld()
    {
        GameController.gc.ReturnLobby();
    }

    /// <summary>
    /// Clearing the stack makes the lobby open in its default state.
    /// </summary>
    public void OnClick_MoveTown()
    {
        MainLobbyController.StackOpenUI.Clear();
        GameController.gc.ReturnLobby();
    }

    /// <summary>
    /// The hero UI is pushed last, above the lobby entry, so that the lobby opens the hero screen
    /// on return.
    /// </summary>
    public void OnClick_MoveHero()
    {
        MainLobbyController.StackOpenUI.Clear();
        SUIState state = new SUIState(eUI.UI_LOBBY, null, false);
        MainLobbyController.StackOpenUI.Push(state);
        state = new SUIState(eUI.UI_HERO, null, false);
        MainLobbyController.StackOpenUI.Push(state);
        GameController.gc.ReturnLobby();
    }

    /// <summary>
    /// Each stage button records its target map and the buff mark that holds its price, and starts
    /// the map only when CheckEnterMap passes.
    /// </summary>
    public void OnClick_StagePrev()
    {
        this.TryEnterMap = this.PrevMap;
        this.TryEnterMap_BuffKey = this.Buff_StagePrev;
        if (this.CheckEnterMap())
        {
            this.StartMap(true);
        }
    }

    public void OnClick_StageRetry()
    {
        this.TryEnterMap = SceneController.MapInfo;
        this.TryEnterMap_BuffKey = this.Buff_StageRetry;
        if (this.CheckEnterMap())
        {
            this.StartMap(true);
        }
        else
        {
            // A failed retry, whether for lack of keys or because the mode is closed, ends any
            // auto-restart loop.
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }
    }

    public void OnClick_StageNext()
    {
        this.TryEnterMap = this.NextMap;
        this.TryEnterMap_BuffKey = this.Buff_StageNext;
        if (this.CheckEnterMap())
        {
            this.StartMap(true);
        }
        else if (AutoRestartManager.IsAutoNext(SceneController.Mode))
        {
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }
    }

    public void OnClick_InstantComplete()
    {
    }

    public void OnClick_AwakeStoneBox()
    {
        Popup_StarDungeonDropInfo.instance.OpenWindow(null);
    }

    public void OnClick_HeroStoneBox()
    {
        // Soul stone data is synced before the info popup opens.
        Singleton<AccountInfo>.instance.CheckSoulStoneSync(new EmptyDelegate(this.OpenSoulStoneWindow));
    }

    private void OpenSoulStoneWindow()
    {
        Popup_SoulStoneInfo.instance.OpenWindow(null);
    }

    /// <summary>
    /// Returns false when there is no target map or price mark. Otherwise the player must afford
    /// the buffed admission cost, which the cast to int truncates.
    /// </summary>
    private bool CheckEnterMap()
    {
        if ((this.TryEnterMap == null) || (this.TryEnterMap_BuffKey == null))
        {
            return false;
        }
        // Hero dungeon entries cost hero tickets. Every other mode costs keys.
        eConsumeType consume = eConsumeType.Key;
        if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
        {
            consume = eConsumeType.HeroDungeonTicket;
        }
        // Because && short-circuits, the mode checks and their popups run only when the price is
        // affordable.
        return (Singleton<AccountInfo>.instance.CheckEnoughPrice(consume, (int) this.TryEnterMap_BuffKey.AppliedValue, false) && this.CheckStartMode());
    }

    /// <summary>
    /// Blocks re-entry when the guild big boss is closed, or when the constellation dungeon is
    /// locked and its entry count has reached the allowed value.
    /// </summary>
    private bool CheckStartMode()
    {
        if (SceneController.Mode == eBattleMode.BIGBOSS)
        {
            if (!Singleton<AccountInfo>.instance.guild.BigBossInfo.IsCanEnter)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_CantEnterCloseBigboss), null, null, false);
                return false;
            }
        }
        else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
        {
            GlobalLockInfo.CONTENTS_NAME contentsName = GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON;
            if (Singleton<ResourceManager>.instance.isLockContents(contentsName))
            {
                int lockSubValue = Singleton<ResourceManager>.instance.GetLockSubValue(contentsName);
                // Example: with a lock value of 3 and 3 entries already made, entry is refused.
                if (lockSubValue <= Singleton<AccountInfo>.instance.account.constellationEnterCount)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NotEnoughConstellEnter), null, null, false);
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Does nothing when bResult is false. SceneController.MapInfo is updated before the packet is
    /// sent, so the start request and CompletedFadeOut both use the new map.
    /// </summary>
    private void StartMap(bool bResult)
    {
        if (bResult)
        {
            SceneController.SetMapInfo(this.TryEnterMap, SceneController.Mode);
            if ((SceneController.Mode == eBattleMode.STORY) || (SceneController.Mode == eBattleMode.EVENTMAP))
            {
                // Every start packet registers NetStoryStart as its callback, and each sends the
                // new map's Index.
                NetWork_StoryModeStart pakcet = (NetWork_StoryModeStart) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STORYMODE_START, new NetworkDelegate(this.NetStoryStart));
                pakcet.Send(SceneController.MapInfo.Index);
            }
            else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
            {
                NetWork_AwakenDGStart awakenStart = (NetWork_AwakenDGStart) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_AWAKENDUNGEON_START, new NetworkDelegate(this.NetStoryStart));
                awakenStart.Send(SceneController.MapInfo.Index);
            }
            else if (SceneController.Mode == eBattleMode.STAR_HERO_DUNGEON)
            {
                NetWork_HeroDGStart heroStart = (NetWork_HeroDGStart) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERODUNGEON_START, new NetworkDelegate(this.NetStoryStart));
                heroStart.Send(SceneController.MapInfo.Index);
            }
            else if (SceneController.Mode == eBattleMode.BIGBOSS)
            {
                NetWork_GuildBigBoss_Start bigBossStart = (NetWork_GuildBigBoss_Start) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDBIGBOSS_START, new NetworkDelegate(this.NetStoryStart));
                bigBossStart.Send(SceneController.MapInfo.Index, null);
            }
            else if (SceneController.Mode == eBattleMode.TREASURE)
            {
                NetWork_TreasureDungeonStart treasureStart = (NetWork_TreasureDungeonStart) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_START, new NetworkDelegate(this.NetStoryStart));
                treasureStart.Send(SceneController.MapInfo.Index);
            }
        }
    }

    /// <summary>
    /// On success the music fades out, the screen fades for 0.3 s and then loads the next scene,
    /// and the restart count goes up. A closed event map triggers a reload of the event-map data.
    /// Any other error stops auto-restart.
    /// </summary>
    private void NetStoryStart(ErrorCode Code)
    {
        // Popup auto-closing, turned on in ResultProcess, is switched off whatever the result.
        Singleton<AutoRestartManager>.instance.AutoClosePopupOnOff(false);
        if (Code == ErrorCode.SUCCESS)
        {
            Singleton<MusicManager>.instance.StopAllMusic(1f);
            ScreenChanger.GetScreenChanger().FadeOut(0.3f, new EmptyDelegate(this.CompletedFadeOut));
            Singleton<AutoRestartManager>.instance.AddRestartCount();
        }
        else if (Code == ErrorCode.ERROR_NOT_OPEN_EVENT_MAP)
        {
            Network_Load_Event_Map map = (Network_Load_Event_Map) Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_EVENT_MAP, new NetworkDelegate(this.NetCheckEventMap));
            map.Send();
        }
        else
        {
            Singleton<AutoRestartManager>.instance.OffShowResult();
        }
    }

    /// <summary>
    /// Tells the player whether the event map time is over or the event map has changed. A failed
    /// reload shows nothing.
    /// </summary>
    private void NetCheckEventMap(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            if (!Singleton<AccountInfo>.instance.stage.IsEventMapTime(Singleton<AccountInfo>.instance.stage.currentEventMap))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.NotEnterEventMapDesc), null, null, false);
            }
            else
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.EventMapChangedDesc), null, null, false);
            }
        }
    }

    /// <summary>
    /// Battle pools are cleaned before the scene switch, and the loading scene receives the map
    /// already stored by StartMap.
    /// </summary>
    private void CompletedFadeOut()
    {
        Utility.Game.CleanBattlePool();
        LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
        UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
    }

    /// <summary>
    /// Refreshes the key counter every frame so that it reflects balance changes made by popups or
    /// purchases.
    /// </summary>
    private void Update()
    {
        this.KeyInfo.UpdateGoodsValue();
    }

    public void OnClickMail()
    {
        Popup_MailBox.instance.OpenMailBox();
    }
}
