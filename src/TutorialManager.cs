/*
 * Runs scripted tutorials and map scenarios as one step machine over a single persistent instance.
 * A static check (CheckTutorialNotify, CheckTutorialContents, InitForceTutorial or CheckScenario)
 * refuses to start while another sequence is running or when the step's bit is already set in
 * TutorialFlag; otherwise it calls InitTutorial or InitScenario, which fill CurrentTutorial and
 * the NPC message table and reset SubIndex. StartTutorial or StartScenario then lets Update
 * execute CurrentTutorial[SubIndex] once per frame. Steps that need outside input set IsWaitNext,
 * and popups, server replies, touches, coroutines or game notifications clear it through
 * IncNextSubStep. Running past the last step, a 30 second stall or a failure ends in
 * CloseTutorial, which restores time scale and destroys the blocker and this object.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


public class TutorialManager : Singleton<TutorialManager>
{
    #region before claiering
    /// <summary>
    /// Alpha given to the blocker's shadow whenever ShowNpcMessage opens an NPC message.
    /// </summary>
    public const float ShadowOn = 0.7f;

    /// <summary>
    /// Touch-target indexes used as script_index by the Touch steps that
    /// CreateScenarioEnd_TutorialData builds; FindTouchObject resolves them against objects
    /// registered through Push_ActiveTutorialObject.
    /// </summary>
    public const int TouchMainLobby = 10001;
    public const int TouchBattleStart = 10011;
    public const int TouchContinent = 10013;

    public const int TutorialObject_EquipSet = 50022;
    public const int TutorialObject_Equip = 50023;
    public const int TutorialObject_HeroMaterial01 = 50033;
    public const int TutorialObject_HeroMaterial02 = 500333;
    public const int TutorialObject_Awake01 = 50037;
    public const int TutorialObject_TreasureHouse = 50061;
    public const int TutorialObject_PartyCountWait = 50052;
    public const int TutorialObject_PartyJoin = 50086;
    public const int TutorialObject_Spell = 50106;
    public const int TutorialObject_GuildWarParty = 50070;
    public const int TutorialObject_SoldierTab = 50071;
    public const int TutorialObject_ArenaCupParty = 50072;

    public const int TutorialObject_LabExpPlus = 50401;
    public const int TutorialObject_StartLabExp = 50402;
    public const int TutorialObject_TargetHero = 50404;
    public const int TutorialObject_TargetHeroWish1 = 50409;
    public const int TutorialObject_TargetHeroWish2 = 50414;
    public const int TutorialObject_HeroSelect = 50411;
    public const int TutorialObject_HeroSelectConfirm = 50412;

    /// <summary>
    /// Message indexes that ShowNpcMessage handles specially, filling extra text arguments or
    /// routing through ChooseNPCmessage instead of opening the plain message.
    /// </summary>
    public const int SpecialNpcMessage_Awake = 100003;
    public const int SpecialNpcMessage_Party5Ok = 100002;
    public const int SpecialNpcMessage_StarDungeon = 100004;
    public const int SpecialNpcMessage_InstantCompleteOk = 100005;

    /// <summary>
    /// Created on first access to Blocker and destroyed by CloseTutorial, so each tutorial run gets
    /// a fresh instance.
    /// </summary>
    UITutorialBlock mBlocker;
    public UITutorialBlock Blocker
    {
        get
        {
            if (mBlocker == null)
            {
                // Instantiates the prefab, parents it under the UI camera and resets the local
                // transform, so the blocker sits at the camera origin at unit scale whatever the
                // prefab's saved transform was.
                var bLock = UnityEngine.Object.Instantiate(UITutorialBlock.GetPrefab_UITutorialBlock()) as UnityEngine.GameObject;
                var tm = bLock.transform;
                tm.parent = Utility.Game.FindUiCamera().transform;
                tm.localPosition = UnityEngine.Vector3.zero;
                tm.localRotation = UnityEngine.Quaternion.identity;
                tm.localScale = UnityEngine.Vector3.one;
                mBlocker = bLock.GetComponent<UITutorialBlock>();
            }
            return mBlocker;
        }
    }
    #endregion
    /// <summary>
    /// Each value is one bit, so TutorialFlag can hold every cleared step at once and a step counts
    /// as cleared when (TutorialFlag &amp; step) == step.
    /// </summary>
    [System.Flags]
    public enum eTutorial
    {
        None = 0,
        ForceTutorial = 1 << 0, //강제 튜토리얼
        HeroSkill = 1 << 1, //영웅 스킬
        AutoSkill = 1 << 2, //자동 스킬
        ItemManage = 1 << 3, //장비 가방/착용
        CameraChange = 1 << 4, //카메라 시점 전환
        HeroEnchant = 1 << 5, //영웅 인연
        Guild = 1 << 6, //길드 가입
        HeroEvolution = 1 << 7, //영웅 재료 승급
        StarDungeon = 1 << 8, //성수던전 튜토리얼
        HeroAwaken = 1 << 9, //영웅 전직
        Arena = 1 << 10, //투기장 튜토리얼
        TreasureShop = 1 << 11,  //보물상점
        DestinyTemple = 1 << 12, //운명신전
        TreasureHouse = 1 << 13, //보물감별
        Kabbalah = 1 << 14, //비급
        SpellHouse = 1 << 15, //주문서 합성
        ArenaBan = 1 << 16, //금수 타임
        AutoStart = 1 << 17,    //재도전 팝업창 닫기
        AccountEnchant = 1 << 18,   //계정 인연
        HeroWiki = 1 << 19,         //도감
        SpellStone = 1 << 20,        //주문석 합성 추가
        GuildWar = 1 << 21, //길드전
        Laboratory = 1 << 22, //연구실
        ArenaCup = 1 << 23, //아레나컵
        ItemCombine = 1 << 24, //장비 조합
        ItemSeal = 1 << 25, //장비 봉인
        DeathKnight = 1 << 26, //데쓰나이트 튜토리얼,
        HeroStatMastery = 1 << 27, //영웅 능력치 숙련
    };

    /// <summary>
    /// Bit set of cleared steps. NetRecordToServer and NetCallback_Skip set bits here after the
    /// server accepts a completion.
    /// </summary>
    public static eTutorial tutorialFlag;
    public static eTutorial TutorialFlag
    {
        get { return tutorialFlag; }
        set { tutorialFlag = value; }
    }
    /// <summary>
    /// True from a successful InitTutorial until CloseTutorial; while this or isScenario is set,
    /// every static check returns false, so only one sequence runs at a time.
    /// </summary>
    public static bool isTutorial = false;

    // notify : 해당 튜토리얼의 해금을 알림
    // contents : 해당 튜토리얼 컨텐츠 진행시 내용을 진행
    public static bool CheckTutorialNotify(ResTutorialStage.eCondition condition, int map_index = 0)
    {
        // A running tutorial or scenario blocks any new notification.
        if (isTutorial || isScenario) return false;

        ResTutorialStage[] stages = Singleton<ResourceManager>.instance.GetTutorialStageDatas();
        for (int i = 0; i < stages.Length; i++)
        {
            // Only the first stage that matches both condition and map index is considered; its
            // result is returned whether it starts or not.
            if (stages[i].condition != condition || stages[i].stage_index != map_index) continue;
            else
            {
                bool clear = (TutorialFlag & stages[i].step) == stages[i].step;
                if (clear) return false;

                // Notify loads only the step entries whose event type is Notify; the return value
                // is false when that step has none.
                return Singleton<TutorialManager>.instance.InitTutorial(stages[i].step, TutorialData.eEventType.Notify);
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the Contents entries of a step when _CanPlayTutorialContents allows it; condition is
    /// an optional extra gate that is evaluated only after the clear and map checks pass.
    /// </summary>
    public static bool CheckTutorialContents(TutorialManager.eTutorial step, System.Func<bool> condition = null)
    {
        if (isTutorial || isScenario) return false;

        ResTutorialStage[] stages = Singleton<ResourceManager>.instance.GetTutorialStageDatas();
        int stageIndex = -1;
        // stageIndex is written by reference so the step can be read back from the same table.
        bool canPlay = _CanPlayTutorialContents(stages, ref stageIndex, step, condition);
        if (canPlay == true)
        {
            return Singleton<TutorialManager>.instance.InitTutorial(stages[stageIndex].step, TutorialData.eEventType.Contents);
        }

        return false;
    }

    /// <summary>
    /// Finds the first stage entry for step and decides whether it can run. stageIndex is set as
    /// soon as the entry is found, even if the method then returns false.
    /// </summary>
    static bool _CanPlayTutorialContents(ResTutorialStage[] stages, ref int stageIndex, TutorialManager.eTutorial step, System.Func<bool> externalCondition = null)
    {
        bool canPlay = false;

        int mCurrentStageIndex = -1;

        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].step == step)
            {
                stageIndex = i;
                mCurrentStageIndex = i;

                // A stage_index of 0 means no map requirement. Otherwise the following map must be
                // enterable: stage_index 5 checks CanEnterMap(6).
                if (stages[i].stage_index != 0 && Singleton<AccountInfo>.instance.stage.CanEnterMap(stages[i].stage_index + 1) == false)
                {
                    return false;
                }

                bool clear = (TutorialFlag & stages[i].step) == stages[i].step;
                if (clear) return false;

                canPlay = true;

                // The external condition is called only when every other check has already passed,
                // so it never runs for cleared or locked steps.
                if (externalCondition != null)
                    canPlay &= externalCondition();

                break;
            }
        }
        return canPlay;
    }

    /// <summary>
    /// Returns false for a step with no stage entry even when its bit is set in TutorialFlag.
    /// </summary>
    public static bool CheckTutorialClear(TutorialManager.eTutorial step)
    {
        ResTutorialStage[] stages = Singleton<ResourceManager>.instance.GetTutorialStageDatas();

        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].step == step) return (TutorialFlag & stages[i].step) == stages[i].step;
        }

        return false;
    }

    /// <summary>
    /// Same checks as CheckTutorialContents without starting anything, so callers can ask whether a
    /// step would run.
    /// </summary>
    public static bool CanPlayTutorialContents(TutorialManager.eTutorial step, System.Func<bool> condition = null)
    {
        if (isTutorial || isScenario) return false;

        ResTutorialStage[] stages = Singleton<ResourceManager>.instance.GetTutorialStageDatas();
        int stageIndex = -1;
        return _CanPlayTutorialContents(stages, ref stageIndex, step, condition);
    }

    public static bool InitForceTutorial()
    {
        // The forced tutorial loads its Notify entries, with no stage or clear check.
        return Singleton<TutorialManager>.instance.InitTutorial(eTutorial.ForceTutorial, TutorialData.eEventType.Notify);
    }

    /// <summary>
    /// Keeps the first instance alive across scene loads. A later duplicate removes only its own
    /// component, not its GameObject.
    /// </summary>
    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = base.gameObject.GetComponent<TutorialManager>();
            DontDestroyOnLoad(base.gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Clears the static instance so IsInstantiate reports false while the application shuts down.
    /// </summary>
    void OnApplicationQuit()
    {
        s_Instance = null;
    }

    public static bool IsInstantiate()
    {
        return (s_Instance != (TutorialManager)null);
    }

    /// <summary>
    /// Ends any tutorial or scenario. With isNetError true the highlighted touch object is left as
    /// it is. The method ends by destroying this GameObject immediately, so nothing should use this
    /// instance after the call.
    /// </summary>
    public void CloseTutorial(bool isNetError = false)
    {
        if (!isNetError && OldTutorialObject != null)
        {
            OldTutorialObject.Deactive();
            OldTutorialObject = null;
        }

        if (Popup_NPCmessage.IsInstantiate())
        {
            Popup_NPCmessage.instance.ForceClose();
        }

        isTutorial = false;
        isScenario = false;
        heroInfos = null;
        CurrentStep = TutorialManager.eTutorial.None;
        DicNpcMessages.Clear();
        DicTutorialObjects.Clear();
        // OldTimeScale 0 means no scale was saved. Otherwise the saved scale is restored, which
        // undoes a freeze from a "stop" touch step.
        if (OldTimeScale != 0 && OldTimeScale != Time.timeScale)
        {
            Time.timeScale = OldTimeScale;
        }

        if (mBlocker != null)
        {
            UnityEngine.Object.DestroyImmediate(mBlocker.gameObject);
        }
        DestroyImmediate(base.gameObject);
    }

    /// <summary>
    /// Dummy heroes get uids from this base upward (10000, 10001, …). Summon clones use 20000 + i
    /// and dummy equipment 30000 + i, so the three ranges stay apart.
    /// </summary>
    public readonly int iStartHeroDummy_uid = 10000;
    /// <summary>
    /// Fake heroes and equipment built by InitTutorialDummy, keyed by uid; each Init clears them
    /// and fills them again.
    /// </summary>
    public Dictionary<long, HeroInfo> TutorialHeros = new Dictionary<long, HeroInfo>();
    public Dictionary<long, EquipmentInfo> TutorialEquips = new Dictionary<long, EquipmentInfo>();

    /// <summary>
    /// NPC messages of the running sequence, keyed by message index; ShowNpcMessage and
    /// ChooseNPCmessage look messages up here.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, ResNpcMessage> DicNpcMessages = new Dictionary<int, ResNpcMessage>();
    /// <summary>
    /// Registered touch targets per index. A list is kept because several objects may share an
    /// index; FindTouchObject picks the first active one.
    /// </summary>
    Dictionary<int, List<TutorialObject>> DicTutorialObjects = new Dictionary<int, List<TutorialObject>>();
    public eTutorial CurrentStep;
    TutorialData.eEventType CurrentEventType;
    /// <summary>
    /// Ordered steps of the running sequence, with SubIndex as the cursor into it. Update ends the
    /// sequence once SubIndex reaches Count.
    /// </summary>
    List<TutorialData> CurrentTutorial = new List<TutorialData>();
    int SubIndex = 0;
    public bool isSkipped = false;
    bool isStartTutorial = false;
    bool isMessageChooseOK = false;

    /// <summary>
    /// Time scale to restore after a step, 0 when none has been saved.
    /// </summary>
    float OldTimeScale = 0;
    /// <summary>
    /// Seconds spent in Update on steps that are not waiting. IncNextSubStep resets it, and it is
    /// not advanced while IsWaitNext is set.
    /// </summary>
    float WaitTimeChecker = 0;
    TutorialData.eBehaviour CurrentBehavior;
    /// <summary>
    /// True while the current step waits for a callback, a scene change or a notification; Update
    /// then only polls ProcessWaitState.
    /// </summary>
    bool IsWaitNext;
    /// <summary>
    /// Touch object currently highlighted, kept so it can be deactivated when the target changes or
    /// the tutorial closes.
    /// </summary>
    TutorialObject OldTutorialObject;

    /// <summary>
    /// Dummy data set picked for the step. It also supplies the party slots read by
    /// SetFirstPartySlot and GetDummyHeroSlot.
    /// </summary>
    DummyHero heroInfos;

    //scenario
    public static bool isScenario = false;
    ScenarioData.eEventType ScenarioEventType;
    bool isStartScenario;


    #region Not Modified Functions

    /// <summary>
    /// Builds the step list and message table for one tutorial. Update does nothing with them until
    /// StartTutorial sets isStartTutorial.
    /// </summary>
    public bool InitTutorial(eTutorial step, TutorialData.eEventType eventType)
    {
        OldTimeScale = Time.timeScale;
        var push = ResourceManager.LoadData<UnityEngine.GameObject>(AssetBundleNames.Gd_7, ResourceManager.StringKeys.TutorialData, ResourceManager.StringKeys.ext, false);
        TutorialDataStorage tutDatas = push.GetComponent<TutorialDataStorage>();
        for (int sti = 0; sti < tutDatas.tutorialDatas.Length; sti++)
        {
            if (tutDatas.tutorialDatas[sti].step != step)
                continue;
            for (int i = 0; i < tutDatas.tutorialDatas[sti].data.Length; i++)
            {
                // eEventType.Total takes every entry of the step; any other value keeps only
                // entries with that event type.
                if (eventType != TutorialData.eEventType.Total && tutDatas.tutorialDatas[sti].data[i].event_type != eventType)
                    continue;
                // Entries are appended, not assigned, so the list keeps whatever it already held.
                CurrentTutorial.Add(tutDatas.tutorialDatas[sti].data[i]);
            }
            // Only the first storage entry for the step is used.
            break;
        }


        // A step with no matching entries closes at once, and that destroys this object.
        if (CurrentTutorial.Count <= 0)
        {
            CloseTutorial();
            return false;
        }

        DicNpcMessages.Clear();
        var message_push = ResourceManager.LoadData<UnityEngine.TextAsset>(AssetBundleNames.Gd_7, ResourceManager.StringKeys.LocalizationEx_NPCTutorial, ".txt", false);
        // Loads both localization tables so the message and description keys of the tutorial
        // resolve.
        Localization.LoadCSV(message_push.bytes, true);

        message_push = ResourceManager.LoadData<UnityEngine.TextAsset>(AssetBundleNames.Gd_7, ResourceManager.StringKeys.LocalizationEx_Tutorial, ".txt", false);
        Localization.LoadCSV(message_push.bytes, true);


        for (int i = 0; i < tutDatas.npcTutorialDatas.Length; i++)
        {
            // If two entries share an index, the first one is kept.
            if (DicNpcMessages.ContainsKey(tutDatas.npcTutorialDatas[i].index) == false)
                DicNpcMessages.Add(tutDatas.npcTutorialDatas[i].index, tutDatas.npcTutorialDatas[i]);
        }

        CurrentStep = step;
        CurrentEventType = eventType;
        isTutorial = true;

        // Dummy heroes and items are built only for the steps listed in NeedDummyDatas.
        if (NeedDummyDatas())
        {
            InitTutorialDummy(tutDatas);
        }
        InitPlayerPref();

        SubIndex = 0;
        return true;
    }

    /// <summary>
    /// Repeated calls do nothing. The time scale at this moment becomes the one restored after each
    /// step.
    /// </summary>
    public void StartTutorial()
    {
        if (isStartTutorial)
            return;

        OldTimeScale = Time.timeScale;

        isStartTutorial = true;
        Blocker.Reset();
        // Resumes play if the pause window is open, since Update steps on with the game running.
        if (Popup_PauseWindow.IsInstantiate())
            Popup_PauseWindow.instance.OnClick_Continue();
    }

    /// <summary>
    /// Re-enables the battle UI control that the current step teaches; steps without a case here do
    /// nothing.
    /// </summary>
    void ActiveNeedObject()
    {
        switch (CurrentStep)
        {
            case eTutorial.AutoSkill:
                if (GameController.gc != null && GameController.gc.BattleUI != null)
                {
                    GameController.gc.BattleUI.BtAutoSkill.SetActive(true);
                    GameController.gc.BattleUI.GridBLBtns.repositionNow = true;
                }
                break;
            case eTutorial.CameraChange:
                if (GameController.gc != null && GameController.gc.BattleUI != null)
                    GameController.gc.BattleUI.BtCameraChange.SetActive(true);
                break;
            case eTutorial.AutoStart:
                if (GameController.gc != null && GameController.gc.BattleUI != null)
                    GameController.gc.BattleUI.BtAutoRestart.GetComponent<LockContent>().ForceUnlock();
                break;
        }
    }

    /// <summary>
    /// Adds obj under its index unless that exact instance is already listed, so registering twice
    /// keeps one entry.
    /// </summary>
    public void Push_ActiveTutorialObject(TutorialObject obj)
    {
        if (DicTutorialObjects.ContainsKey(obj.index) == false)
            DicTutorialObjects[obj.index] = new List<TutorialObject>();

        int i = 0;
        while (i < DicTutorialObjects[obj.index].Count)
        {
            if (DicTutorialObjects[obj.index][i] == obj)
                break;
            i++;
        }
        if (i >= DicTutorialObjects[obj.index].Count)
            DicTutorialObjects[obj.index].Add(obj);
    }

    /// <summary>
    /// Removes obj from its index list; an unknown index is ignored.
    /// </summary>
    public void Pop_ActiveTutorialObject(TutorialObject obj)
    {
        if (DicTutorialObjects.ContainsKey(obj.index))
            DicTutorialObjects[obj.index].Remove(obj);
    }

    public TutorialData.eBehaviour currentBehavior
    {
        get { return CurrentBehavior; }
    }

    /// <summary>
    /// Main step loop. It runs each frame only after a start call, and not during screen changes or
    /// while the waiting indicator plays.
    /// </summary>
    void Update()
    {
        if ((isStartScenario == false && isStartTutorial == false) || CurrentTutorial == null || ScreenChanger.isChanging || WaitingIndicator.PlayIndicator)
            return;

        // Past the last step the sequence is finished and closes.
        if (CurrentTutorial.Count <= SubIndex)
        {
            CurrentBehavior = TutorialData.eBehaviour.None;
            CloseTutorial();
            return;
        }

        // A step that stays non-waiting for more than 30 seconds, such as a Touch whose target
        // never becomes active, aborts the tutorial. The error popup shows the step and cursor,
        // for example "HeroSkill(3)".
        if (WaitTimeChecker > 30)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, "Error(Tutorial)", CurrentStep + "(" + SubIndex + ")", null, null);
            CurrentBehavior = TutorialData.eBehaviour.None;
            CloseTutorial();
            return;
        }

        // While waiting, only the polled waits in ProcessWaitState can advance; the timer is not
        // advanced.
        if (IsWaitNext)
        {
            ProcessWaitState();
            return;
        }

        WaitTimeChecker += Time.deltaTime;

        eTutorial beforeStep = CurrentStep;
        CurrentBehavior = CurrentTutorial[SubIndex].behaviour_type;

        switch (CurrentBehavior)
        {
            case TutorialData.eBehaviour.Message:
                IsWaitNext = true;
                ShowNpcMessage(CurrentTutorial[SubIndex].script_index);
                break;
            // When no active object is registered for the index, IsWaitNext stays false and the
            // step is tried again next frame, adding to the 30 second timer.
            case TutorialData.eBehaviour.Touch:
                var touchObject = FindTouchObject(CurrentTutorial[SubIndex].script_index);
                if (touchObject != null)
                {
                    IsWaitNext = true;
                    OldTutorialObject = touchObject;
                    ActiveTouchTarget(touchObject, CurrentTutorial[SubIndex].sub_info);
                }
                break;
            case TutorialData.eBehaviour.Skip:
                IsWaitNext = true;
                ShowPopupSkip();
                break;
            case TutorialData.eBehaviour.RetryAfter:
                IsWaitNext = true;
                ShowPopupRetryAfter();
                break;
            case TutorialData.eBehaviour.WaitSeconds:
                IsWaitNext = true;
                StartCoroutine(WaitSeconds(CurrentTutorial[SubIndex].sub_info));
                break;
            case TutorialData.eBehaviour.AutoReturn:
                IsWaitNext = true;
                ReturnUI();
                break;
            // ClosePopup, ActiveNeedObjects and Complete finish in the same frame and advance
            // immediately.
            case TutorialData.eBehaviour.ClosePopup:
                ClosePopup();
                IncNextSubStep();
                break;
            case TutorialData.eBehaviour.Light:
                IsWaitNext = true;
                float lightTime = 0;
                // sub_info is read with the invariant culture so "0.5" parses the same in every
                // locale; empty or unparsable text falls back to 0.25 seconds.
                if (!float.TryParse(CurrentTutorial[SubIndex].sub_info, NumberStyles.Float, CultureInfo.InvariantCulture, out lightTime))
                    lightTime = 0.25f;
                Singleton_AssetUI<Popup_Light>.instance.OpenLight(lightTime, Callback_NpcMessage);
                break;
            case TutorialData.eBehaviour.ActiveNeedObjects:
                ActiveNeedObject();
                IncNextSubStep();
                break;
            // WaitOtherScene is polled in ProcessWaitState; WaitBattleEnd is released only by
            // NotifyBattleEnd.
            case TutorialData.eBehaviour.WaitOtherScene:
            case TutorialData.eBehaviour.WaitBattleEnd:
                IsWaitNext = true;
                break;
            case TutorialData.eBehaviour.WaitSetNickname:
                IsWaitNext = true;
                Singleton_AssetUI<Popup_TutorialNickname>.instance.OpenPopup(Callback_NpcMessage);
                break;
            case TutorialData.eBehaviour.ManaUp:
                if (GameController.gc != null)
                {
                    GameController_Tutorial gameCtrl = (GameController_Tutorial)GameController.gc;
                    int manaValue = 0;
                    // The mana amount comes from sub_info. If it does not parse to zero or more,
                    // no wait is set and the same step runs again on the next frame.
                    if (!int.TryParse(CurrentTutorial[SubIndex].sub_info, out manaValue))
                        manaValue = -1;
                    if (manaValue >= 0)
                    {
                        IsWaitNext = true;
                        gameCtrl.FilledMana(manaValue);
                    }
                }
                break;
            // Lifts enemy invincibility and waits for BossCinematicComplete. With no game
            // controller the step is retried each frame.
            case TutorialData.eBehaviour.WaitBossMovie:
                if (GameController.gc != null)
                {
                    IsWaitNext = true;
                    GameController_Tutorial tutorial = (GameController_Tutorial)GameController.gc;
                    tutorial.IsEnemyInvincible = false;
                }
                break;
            case TutorialData.eBehaviour.WaitBossSkill:
                IsWaitNext = true;
                break;
            case TutorialData.eBehaviour.OutBattleScene:
                if (SceneController.IsBattleScene && GameController.gc != null)
                {
                    IsWaitNext = true;
                    GameController.gc.ReturnLobby();
                }
                break;
            case TutorialData.eBehaviour.Complete:
                Singleton_AssetUI<Popup_ShowMessage>.instance.PushMessage(ResTutorial.GetTutorialName(CurrentStep), Localization.Get(LocKeys.TutorialMailbox));
                Singleton_AssetUI<Popup_ShowMessage>.instance.ShowMessage();
                IncNextSubStep();
                break;
            // Waits for the server reply; NetRecordToServer then sets the clear bit and advances,
            // or closes on error.
            case TutorialData.eBehaviour.RecordToServer:
                IsWaitNext = true;
                SendCompleteToServer(NetRecordToServer);
                break;
            // Opens tab 2 of the hero state window and clicks the first equipment set, advancing
            // only if the hero UI is present; otherwise it is retried next frame.
            case TutorialData.eBehaviour.MoveToHeroEquipUI:
                UIHeroMngMain ui = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
                if (ui != null && ui.HeroStateWindow != null)
                {
                    ui.HeroStateWindow.Tabs.CurrentTab = 2;
                    ui.HeroStateWindow.OnSelectTab(2);
                    ui.HeroStateWindow.Tabs.ChangeTabImage(2);
                    UIEquipSet firstSet = ui.HeroStateWindow.EquipInfo.FindSetInLists(0);
                    firstSet.OnClick();
                    IncNextSubStep();
                }
                break;
        }

        // The step description is shown on the blocker only for steps that wait.
        if (IsWaitNext)
        {
            if (!string.IsNullOrEmpty(CurrentTutorial[SubIndex].description))
                Blocker.SetDescription(CurrentTutorial[SubIndex].description);
        }
    }
    /// <summary>
    /// Shared advance path: clears the blocker, moves the cursor by iCount, restores a frozen time
    /// scale and resets the stall timer.
    /// </summary>
    void IncNextSubStep(int iCount = 1)
    {
        Blocker.Reset();
        SubIndex += iCount;
        CurrentBehavior = TutorialData.eBehaviour.None;
        if (OldTimeScale != 0 && OldTimeScale != Time.timeScale)
        {
            Time.timeScale = OldTimeScale;
        }
        WaitTimeChecker = 0;
    }

    /// <summary>
    /// Handles waits that finish by polling instead of a callback.
    /// </summary>
    void ProcessWaitState()
    {
        switch (CurrentBehavior)
        {
            case TutorialData.eBehaviour.Touch:
                TutorialObject touchObject = FindTouchObject(CurrentTutorial[SubIndex].script_index);
                // If the first active object for the index is now a different one, the highlight
                // moves to it and the old one is deactivated.
                if (touchObject != null && OldTutorialObject != touchObject)
                {
                    if (OldTutorialObject != null)
                        OldTutorialObject.Deactive();
                    IsWaitNext = true;
                    OldTutorialObject = touchObject;
                    ActiveTouchTarget(touchObject, CurrentTutorial[SubIndex].sub_info);
                }
                break;

            case TutorialData.eBehaviour.WaitOtherScene:
                // Ordinal match of sub_info against the active scene's name, for example
                // "MainLobby" in scenario end steps.
                if (string.Equals(CurrentTutorial[SubIndex].sub_info, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
                {
                    IsWaitNext = false;
                    IncNextSubStep();
                }
                break;
        }
    }

    // Popup
    void ShowPopupSkip()
    {
        // sharedSB is shared, so it is emptied before use and again after its text is taken.
        Utility.Game.sharedSB.Length = 0;
        var sktxt = LocKeys.TutorialSkip;

        string tutorialName = ResTutorial.GetTutorialName(CurrentStep);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(sktxt), tutorialName);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_NotSkip, Localization.Get(LocKeys.Tutorial), Utility.Game.sharedSB.ToString(), null, null);
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// true continues with the next step. false sets isSkipped to that false value and closes the
    /// tutorial.
    /// </summary>
    void Callback_NotSkip(bool bResult)
    {
        if (bResult)
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
        else
        {
            isSkipped = bResult;
            CloseTutorial();
        }
    }

    /// <summary>
    /// The skip button is hidden for the forced tutorial and whenever a Skip step remains from the
    /// current cursor on, because that step shows its own skip prompt.
    /// </summary>
    public bool CheckShowSkipButton()
    {
        if (CurrentStep == TutorialManager.eTutorial.ForceTutorial)
            return false;

        for (int i = SubIndex; i < CurrentTutorial.Count; i++)
        {
            if (CurrentTutorial[i].behaviour_type == TutorialData.eBehaviour.Skip)
                return false;
        }
        return true;
    }

    void ShowPopupRetryAfter()
    {
        // Uses mBlocker directly, so the Blocker property must already have created it, as
        // StartTutorial does.
        mBlocker.TutCollider.enabled = false;
        Utility.Game.sharedSB.Length = 0;
        string tutorialName = ResTutorial.GetTutorialName(CurrentStep);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.TutorialRetryAfter), tutorialName);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_RetryAfter, Localization.Get(LocKeys.Tutorial), Utility.Game.sharedSB.ToString(), null, null);
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// true continues. false ends the tutorial and pops one lobby UI.
    /// </summary>
    void Callback_RetryAfter(bool bResult)
    {
        if (bResult)
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
        else
        {
            CloseTutorial();
            if (MainLobbyController.mc != null)
            {
                MainLobbyController.mc.PopUIStack(0.2f, 0.05f);
            }
        }
    }

    // Callback
    public void Callback_NpcMessage(bool bResult)
    {
        IsWaitNext = false;
        IncNextSubStep();
    }

    /// <summary>
    /// Advances and then empties the step list, so the next Update sees Count &lt;= SubIndex and
    /// closes the sequence.
    /// </summary>
    void Callback_NpcMessageExit(bool bResult)
    {
        IsWaitNext = false;
        IncNextSubStep();
        CurrentTutorial.Clear();
    }

    /// <summary>
    /// Opens the NPC message for the current step. An index missing from DicNpcMessages closes the
    /// tutorial.
    /// </summary>
    void ShowNpcMessage(int script_index)
    {
        if (!DicNpcMessages.ContainsKey(script_index))
        {
            CloseTutorial();
            return;
        }

        bool autoStop = false;
        // Any occurrence of "stop" in sub_info makes the message auto-stop.
        if (!String.IsNullOrEmpty(CurrentTutorial[SubIndex].sub_info))
            autoStop = CurrentTutorial[SubIndex].sub_info.IndexOf("stop", StringComparison.Ordinal) >= 00;

        Blocker.shadow.alpha = ShadowOn;

        switch (script_index)
        {
            case SpecialNpcMessage_Awake:
                // Uses the first dummy hero (uid 10000) and the gold cost of its level 1 awake
                // entry; cost stays 0 if no such entry exists.
                int hero_id = TutorialHeros[iStartHeroDummy_uid].heroIndex;
                ResCreature selectedDummyHero = Singleton<ResourceManager>.instance.GetResCreature(hero_id);
                int need_gold = 0;
                ResHeroAwake heroAwake = Singleton<ResourceManager>.instance.GetResHeroAwake(hero_id);
                for (int i = 0; i < heroAwake.data.Length; i++)
                {
                    if (heroAwake.data[i].Level == 1)
                    {
                        need_gold = heroAwake.data[i].Gold;
                        break;
                    }
                }
                Popup_NPCmessage.instance.OpenPopup(DicNpcMessages[script_index], autoStop, Callback_NpcMessage, 1, selectedDummyHero.Name, Utility.Game.GetConstellationName(selectedDummyHero.Constellation), need_gold.ToString());
                break;
            case SpecialNpcMessage_Party5Ok:
                // Chooses the confirming message when the account owns at least five character
                // heroes; otherwise ChooseNPCmessage uses the alternative message from sub_info.
                SetChooseMessage(Singleton<AccountInfo>.instance.CheckHeroCount(ResCreature.eType.Character) >= 5);
                ChooseNPCmessage(true);
                break;
            case SpecialNpcMessage_StarDungeon:
                // DayOfWeek runs from Sunday = 0, so the constellation is day + 1: Sunday gives 1,
                // Monday gives 2.
                int dayOfWeek = (int)AccountInfo.ServerTime.DayOfWeek;
                string constellationName = Utility.Game.GetConstellationName((ResCreature.eConstellation)dayOfWeek + 1);
                string dayOfWeekName = Utility.Game.GetDayOfWeekString(AccountInfo.ServerTime.DayOfWeek);
                Popup_NPCmessage.instance.OpenPopup(DicNpcMessages[script_index], autoStop, Callback_NpcMessage, 2, dayOfWeekName, constellationName);
                break;
            // Depends on SetChooseMessage having been called before this step runs; without it the
            // flag is false and the alternative message is used.
            case SpecialNpcMessage_InstantCompleteOk:
                ChooseNPCmessage(false);
                break;
            default:
                Popup_NPCmessage.instance.OpenPopup(DicNpcMessages[script_index], autoStop, Callback_NpcMessage);
                break;
        }
    }

    public void SetChooseMessage(bool isOK)
    {
        isMessageChooseOK = isOK;
    }

    /// <summary>
    /// Picks between two messages. If isMessageChooseOK is set, the step's own script_index is
    /// used; otherwise sub_info is parsed as another message index.
    /// </summary>
    public void ChooseNPCmessage(bool need_stop_tutorial)
    {
        bool autoStop = false;
        if (!String.IsNullOrEmpty(CurrentTutorial[SubIndex].sub_info))
            autoStop = CurrentTutorial[SubIndex].sub_info.IndexOf("stop", StringComparison.Ordinal) >= 00;

        int chooseIndex = 0;
        if (isMessageChooseOK)
            chooseIndex = CurrentTutorial[SubIndex].script_index;
        else if (!int.TryParse(CurrentTutorial[SubIndex].sub_info, out chooseIndex))
            chooseIndex = 0;

        // With a refusal and need_stop_tutorial true, the exit callback ends the sequence once the
        // message closes. For example, a sub_info of "100010" shows message 100010 and then stops.
        if (DicNpcMessages.ContainsKey(chooseIndex))
        {
            if (isMessageChooseOK || !need_stop_tutorial)
                Popup_NPCmessage.instance.OpenPopup(DicNpcMessages[chooseIndex], autoStop, Callback_NpcMessage);
            else
                Popup_NPCmessage.instance.OpenPopup(DicNpcMessages[chooseIndex], autoStop, Callback_NpcMessageExit);
        }
        else
        {
            // With no matching message the step advances at once.
            Callback_NpcMessage(true);
        }

        // The choice is cleared after one use, so the next chooser defaults to the alternative.
        isMessageChooseOK = false;
    }

    /// <summary>
    /// Returns the first registered object for index whose GameObject is active in the hierarchy,
    /// or null.
    /// </summary>
    TutorialObject FindTouchObject(int index)
    {
        if (DicTutorialObjects.ContainsKey(index))
        {
            for (int i = 0; i < DicTutorialObjects[index].Count; i++)
            {
                if (DicTutorialObjects[index][i].cachedGameObject.activeInHierarchy)
                    return DicTutorialObjects[index][i];
            }
        }
        return null;
    }

    /// <summary>
    /// Advances by IncSubStepCount, so one touch can skip several steps.
    /// </summary>
    public void OnClick_Touch(TutorialObject tutObj, int IncSubStepCount = 1)
    {
        IsWaitNext = false;
        OldTutorialObject = null;
        IncNextSubStep(IncSubStepCount);
    }

    /// <summary>
    /// Highlights a touch target and points the blocker's arrow at it. "stop" in sub_info also
    /// freezes time until the step advances.
    /// </summary>
    void ActiveTouchTarget(TutorialObject tutObj, string sub_info)
    {
        // A zero time scale is never saved, so a freeze is never stored as the scale to restore.
        if (Time.timeScale != 0f)
            OldTimeScale = Time.timeScale;

        if (sub_info.IndexOf("stop", StringComparison.Ordinal) >= 0)
        {
            Time.timeScale = 0f;
        }

        var target = tutObj.Active(sub_info);
        if (target != null)
        {
            Blocker.SetArrow(tutObj.is3D, Utility.Game.FindUiCamera(), target);
        }
    }

    /// <summary>
    /// Sends the step_index of the current step's stage entry, or 0 when the step has none.
    /// </summary>
    void SendCompleteToServer(NetworkDelegate NetCallback)
    {
        int serverStage = 0;
        ResTutorialStage[] stages = Singleton<ResourceManager>.instance.GetTutorialStageDatas();
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].step == CurrentStep)
            {
                serverStage = stages[i].step_index;
                break;
            }
        }
        RequestCompleteTutorial(serverStage, NetCallback);

    }

    /// <summary>
    /// A step already set in TutorialFlag reports SUCCESS at once, with no request sent.
    /// </summary>
    void RequestCompleteTutorial(int tutorial_index, NetworkDelegate NetCallback)
    {
        bool clear = (TutorialFlag & CurrentStep) == CurrentStep;
        if (clear)
        {
            NetCallback(ErrorCode.SUCCESS);
            return;
        }

        if (CurrentStep == eTutorial.ForceTutorial)
        {
            AppTrackingManager.instance.OnEvent_Tutorial();
        }

        NewWork_CompleteTutorial packet = (NewWork_CompleteTutorial)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_COMPLETE_TUTORIAL, NetCallback);
        packet.Send(tutorial_index);
    }

    /// <summary>
    /// A failed request closes with isNetError true, leaving the touch object as it is. Success
    /// marks the step cleared before advancing.
    /// </summary>
    void NetRecordToServer(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            CloseTutorial(true);
            return;
        }
        TutorialFlag |= CurrentStep;
        IsWaitNext = false;
        IncNextSubStep();
    }

    /// <summary>
    /// sub_info is "seconds" or "seconds,unlock": "1.5,unlock" waits 1.5 s and plays the
    /// locked-contents effect, while "1.5," waits without it. Unparsable time becomes 0, which
    /// still yields one frame.
    /// </summary>
    IEnumerator WaitSeconds(string strTime)
    {
        string mustBeTime = string.Empty;
        bool hasEffect = false;
        if (strTime.Contains(","))
        {
            var tokens = strTime.Split(',');
            mustBeTime = tokens[0];
            if (!string.IsNullOrEmpty(tokens[1]) && tokens[1].Equals("unlock"))
                hasEffect = true;
        }
        else
        {
            mustBeTime = strTime;
        }

        float waitTime = 0;
        if (!float.TryParse(mustBeTime, NumberStyles.Float, CultureInfo.InvariantCulture, out waitTime))
            waitTime = 0;

        if (hasEffect)
        {
            float waitTimeCache = waitTime;
            Singleton<LockedContentsEffectManager>.instance.PlayNext(0, waitTimeCache);
        }

        yield return new WaitForSeconds(waitTime);
        IsWaitNext = false;
        IncNextSubStep();
    }

    /// <summary>
    /// Steps back one lobby UI and advances when the transition calls back; outside the lobby it
    /// advances at once.
    /// </summary>
    void ReturnUI()
    {
        if (MainLobbyController.mc != null)
        {
            MainLobbyController.mc.PopUIStack(0.2f, 0.05f, CallbackReturnUI);
        }
        else
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
    }

    void CallbackReturnUI(SUIState NewUI, SUIState OldUI)
    {
        IsWaitNext = false;
        IncNextSubStep();
    }

    /// <summary>
    /// Ignored unless the current step is waiting for the boss movie.
    /// </summary>
    public void BossCinematicComplete()
    {
        if (CurrentBehavior == TutorialData.eBehaviour.WaitBossMovie)
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
    }

    /// <summary>
    /// Ignored unless the current step is waiting for the boss skill.
    /// </summary>
    public void BossSkillEnd()
    {
        if (CurrentBehavior == TutorialData.eBehaviour.WaitBossSkill)
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
    }

    #endregion

    /// <summary>
    /// Steps that get fake heroes or items built by InitTutorialDummy.
    /// </summary>
    bool NeedDummyDatas()
    {
        switch (CurrentStep)
        {
            case TutorialManager.eTutorial.ForceTutorial:
            case TutorialManager.eTutorial.HeroSkill:
            case TutorialManager.eTutorial.ItemManage:
            case TutorialManager.eTutorial.HeroEnchant:
            case TutorialManager.eTutorial.HeroEvolution:
            case TutorialManager.eTutorial.HeroAwaken:
            case TutorialManager.eTutorial.SpellStone:
            case TutorialManager.eTutorial.Laboratory:
            case TutorialManager.eTutorial.ItemCombine:
            case TutorialManager.eTutorial.ItemSeal:
            case TutorialManager.eTutorial.DeathKnight:
            case TutorialManager.eTutorial.HeroStatMastery:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds fake heroes and equipment for the step. Among the steps NeedDummyDatas accepts,
    /// HeroSkill, ItemManage, HeroEnchant and SpellStone fall to the default hero set.
    /// </summary>
    void InitTutorialDummy(TutorialDataStorage tutDatas)
    {
        switch (CurrentStep)
        {
            case eTutorial.HeroEvolution:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_HeroEvolution);
                break;
            case eTutorial.HeroAwaken:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_HeroAwaken);
                break;
            case eTutorial.Laboratory:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_Laboratory);
                break;
            case eTutorial.ItemSeal:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_ItemSeal_Hero);
                break;
            case eTutorial.DeathKnight:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_DeathKnight);
                break;
            case eTutorial.HeroStatMastery:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_HeroStatMastery);
                break;
            case eTutorial.ItemCombine:
                heroInfos = null;
                break;
            case eTutorial.ForceTutorial:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Default);
                break;
            default:
                heroInfos = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_Normal);
                break;
        }

        TutorialHeros.Clear();
        if (heroInfos != null)
        {
            for (int i = 0; i < heroInfos.hero_indexs.Length; i++)
            {
                HeroInfo newInfo = new HeroInfo(iStartHeroDummy_uid + i, heroInfos.hero_indexs[i]);
                // A grade list shorter than the hero list gives grade -1, which MakeHeroInfo
                // replaces with the creature's own grade.
                MakeHeroInfo(newInfo, heroInfos.hero_levels[i], heroInfos.hero_grades.Length <= i ? -1 : heroInfos.hero_grades[i]);
                TutorialHeros.Add(newInfo.uid, newInfo);
            }
        }

        #region 강제 튜토리얼의 메인차원 재소환 연출
        // The forced tutorial also gets summon clones at uids 20000 + i, with the creature's
        // default grade.
        if (CurrentStep == eTutorial.ForceTutorial)
        {
            DummyHero summonCloneHero = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_Summon);
            for (int i = 0; i < summonCloneHero.hero_indexs.Length; i++)
            {
                HeroInfo newInfo = new HeroInfo(20000 + i, summonCloneHero.hero_indexs[i]);
                MakeHeroInfo(newInfo, summonCloneHero.hero_levels[i], -1);
                TutorialHeros.Add(newInfo.uid, newInfo);
            }
        }
        #endregion

        TutorialEquips.Clear();
        // Only these four steps get dummy equipment. Its hero_indexs hold item ids and hero_levels
        // hold enchant levels.
        if (CurrentStep == eTutorial.ItemManage || CurrentStep == eTutorial.SpellStone || CurrentStep == eTutorial.ItemCombine || CurrentStep == eTutorial.ItemSeal)
        {
            DummyHero eqLists = null;
            switch (CurrentStep)
            {
                case eTutorial.ItemManage:
                    eqLists = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_Equipment);
                    break;
                case eTutorial.ItemCombine:
                    eqLists = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_ItemCombine);
                    break;
                case eTutorial.ItemSeal:
                    eqLists = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_ItemSeal_Item);
                    break;

                default:
                    eqLists = tutDatas.GetDummyHeros(DummyHero.eUsed.Tut_SpellStone);
                    break;
            }

            for (int i = 0; i < eqLists.hero_indexs.Length; i++)
            {
                EquipmentInfo newInfo = new EquipmentInfo(30000 + i, eqLists.hero_indexs[i]);
                newInfo.enchant = eqLists.hero_levels[i];
                newInfo.isEquip = false;

                eITEMOPTION DefaultOption = eITEMOPTION.ATK;
                // ItemSeal and ItemCombine store each item's main option in hero_grades;
                // ItemManage uses critical rate and SpellStone attack.
                if (CurrentStep == eTutorial.ItemSeal || CurrentStep == eTutorial.ItemCombine)
                {
                    DefaultOption = (eITEMOPTION)eqLists.hero_grades[i];
                }
                else if (CurrentStep == eTutorial.ItemManage)
                {
                    DefaultOption = eITEMOPTION.CRITICAL_RATE;
                }
                else
                {
                    DefaultOption = eITEMOPTION.ATK;
                }
                newInfo.GetMainOption().SetOptionValue((int)DefaultOption, Singleton<ResourceManager>.instance.GetItemMainStatValue(newInfo.grade, newInfo.enchant, DefaultOption));
                // Bonus options are emptied so only the main option shows.
                for (int j = 0; j < EquipmentInfo.NumBonusOption; j++)
                {
                    newInfo.GetBonusOption(j).SetOptionValue((int)eITEMOPTION.Null, 0f);
                }
                TutorialEquips.Add(newInfo.uid, newInfo);
            }
        }

        UpdateTutorialDummy();
    }

    /// <summary>
    /// Step-specific additions after the base dummies exist.
    /// </summary>
    void UpdateTutorialDummy()
    {
        if (CurrentStep == TutorialManager.eTutorial.ItemSeal)
        {
            if (TutorialHeros.Count > 0)
            {
                // Only the first enumerated hero receives the items, because the loop breaks after
                // one pass; each item's main value is recalculated from its grade and enchant.
                var enumer = TutorialHeros.GetEnumerator();
                while (enumer.MoveNext())
                {
                    List<EquipmentInfo> addList = new List<EquipmentInfo>();
                    enumer.Current.Value.DicItems = new System.Collections.Generic.Dictionary<long, EquipmentInfo>();
                    var itrs = TutorialEquips.GetEnumerator();
                    while (itrs.MoveNext())
                    {
                        EquipmentInfo eqInfo = itrs.Current.Value;
                        enumer.Current.Value.DicItems.Add(eqInfo.uid, eqInfo);
                        eITEMOPTION mainOp = eqInfo.GetMainOption().option;
                        eqInfo.GetMainOption().SetOptionValue((int)mainOp, Singleton<ResourceManager>.instance.GetItemMainStatValue(eqInfo.grade, eqInfo.enchant, mainOp));
                        addList.Add(eqInfo);
                    }
                    for (int i = 0; i < addList.Count; i++)
                    {
                        enumer.Current.Value.AddEquipment(addList[i].slot, addList[i].uid, 1);
                    }
                    addList.Clear();
                    break;
                }
            }
        }
        else if (CurrentStep == TutorialManager.eTutorial.DeathKnight && TutorialHeros.Count > 0)
        {
            // Adds up to two heroes derived from the first dummy hero's group. Their uids follow
            // 10000: 10001 for the first added and 10002 for the second, so if iDeathIndex is 0
            // the upgrade hero takes 10001.
            ResCreature selected_summon_unit = Singleton<ResourceManager>.instance.GetResCreature(TutorialHeros[iStartHeroDummy_uid].heroIndex);
            ResDeathKnightPrice Knight_formula = Singleton<ResourceManager>.instance.GetResDeathKnightPriceInfo(selected_summon_unit.GroupID, 1);
            int nTmp = 1;
            if (Knight_formula.iDeathIndex > 0)
            {
                HeroInfo otherInfo = new HeroInfo(TutorialHeros[iStartHeroDummy_uid].uid + nTmp, Knight_formula.iDeathIndex);
                // Built at grade 6, at the max level stored for that grade (index 5).
                MakeHeroInfo(otherInfo, Utility.Game.HeroMaxLevel[5], 6);
                TutorialHeros.Add(otherInfo.uid, otherInfo);

                nTmp++;
            }
            if (Knight_formula.iHeroUpgradeID > 0)
            {
                int other_iid = Singleton<ResourceManager>.instance.GetCharIDByUpgradeID(Knight_formula.iHeroUpgradeID);
                HeroInfo otherInfo = new HeroInfo(TutorialHeros[iStartHeroDummy_uid].uid + nTmp, other_iid);
                MakeHeroInfo(otherInfo, Utility.Game.HeroMaxLevel[Knight_formula.iHeroGrade - 1], Knight_formula.iHeroGrade);
                TutorialHeros.Add(otherInfo.uid, otherInfo);
                nTmp++;
            }
        }
    }

    /// <summary>
    /// Returns the first summon clone (uid 20000). Without it, a level 1 hero is built each call
    /// and not stored.
    /// </summary>
    public HeroInfo GetSummonDummyHero()
    {
        if (TutorialHeros.ContainsKey(20000) == false)
        {
            HeroInfo fakeInfo = new HeroInfo(10090, 130010408);
            MakeHeroInfo(fakeInfo, 1, -1);
            return fakeInfo;
        }
        return TutorialHeros[20000];
    }

    /// <summary>
    /// Fills level, grade and skills of a fake hero. A grade of 0 or less means the creature's own
    /// grade, and a level of 0 or less means the max level for that grade: grade 3 takes
    /// HeroMaxLevel[2].
    /// </summary>
    void MakeHeroInfo(HeroInfo hInfo, int iLevel, int iGrade)
    {
        ResCreature creatureData = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
        hInfo.grade = iGrade > 0 ? iGrade : creatureData.Grade;
        hInfo.level = iLevel > 0 ? iLevel : Utility.Game.HeroMaxLevel[hInfo.grade - 1];
        hInfo.transcendLevel = 0;
        hInfo.skillPoint = 15;
        hInfo.exp = 0;

        //스킬 레벨 업
        int[] skillLevels = new int[4];
        // Each of the four skills starts at level 1 when the grade reaches its usable grade, and
        // stays 0 otherwise.
        for (int i = 0; i < 4; i++)
        {
            if (hInfo.grade >= creatureData.GetUsableGrade_Skill(i))
                skillLevels[i] = 1;
        }
        hInfo.ApplySkillLevel(skillLevels, 1);
    }

    public void SetDummyEquipOption(EquipmentInfo eInfo)
    {
        eInfo.GetMainOption().SetOptionValue((int)eITEMOPTION.CRITICAL_RATE, Singleton<ResourceManager>.instance.GetItemMainStatValue(eInfo.grade, eInfo.enchant, eITEMOPTION.CRITICAL_RATE, false));
        // Items enchanted to 4 or more also get a fixed 20 attack-rate bonus.
        if (eInfo.enchant >= 4)
        {
            eInfo.GetBonusOption(0).SetOptionValue((int)eITEMOPTION.ATK_RATE, 20f);
        }
    }

    /// <summary>
    /// Returns an empty list if any dummy item is unequipped. Otherwise it holds at most one entry:
    /// the first non-null set met while enumerating.
    /// </summary>
    public List<ResSetOption> GetDummySetOption()
    {
        List<ResSetOption> setOptions = new List<ResSetOption>();
        var itrs = TutorialEquips.GetEnumerator();
        while (itrs.MoveNext())
        {
            if (itrs.Current.Value.isEquip == false)
            {
                setOptions.Clear();
                return setOptions;
            }
            ResSetOption validset = Singleton<ResourceManager>.instance.GetItemSet(itrs.Current.Value.setNumber);
            if (validset != null && setOptions.Count <= 0)
                setOptions.Add(validset);
        }
        return setOptions;
    }

    public HeroInfo GetLabWishDummyHero(int heroIndex)
    {
        // Fixed uid 55; level 1 with grade 0, so the creature's own grade is used.
        HeroInfo fakeInfo = new HeroInfo(55, heroIndex);
        MakeHeroInfo(fakeInfo, 1, 0);
        return fakeInfo;
    }

    /// <summary>
    /// Rebuilds the story party from the forced tutorial's slot table; other steps, or no dummy
    /// data, leave the party untouched.
    /// </summary>
    public void SetFirstPartySlot()
    {
        if (CurrentStep != TutorialManager.eTutorial.ForceTutorial || heroInfos == null)
            return;

        //임시로 파티 슬롯을 변경해준다.
        Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(eBattleMode.STORY);
        Singleton<AccountInfo>.instance.PartyManager.party.RemoveAllSlot();
        foreach (var var in Singleton<AccountInfo>.instance.Heroes)
        {
            for (int i = 0; i < heroInfos.hero_indexs.Length; i++)
            {
                // Each owned hero takes the slot of the first dummy entry with the same hero index
                // that has a slot of zero or more; heroes without a match stay out of the party.
                if (heroInfos.hero_indexs[i] == var.Value.heroIndex && heroInfos.party_slots.Length > i && heroInfos.party_slots[i] >= 0)
                {
                    Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(heroInfos.party_slots[i], var.Value.uid);
                    break;
                }
            }
        }
        Singleton<AccountInfo>.instance.PartyManager.party.UpdateAutoSelectLeaderHero();
    }

    /// <summary>
    /// Slot of the dummy entry at index, or -1 with no dummy data or an index past the slot table.
    /// </summary>
    public int GetDummyHeroSlot(int index)
    {
        if (heroInfos == null)
            return -1;
        if (heroInfos.party_slots.Length <= index)
            return -1;
        return heroInfos.party_slots[index];
    }

    /// <summary>
    /// Forces the player settings the current step expects before it plays.
    /// </summary>
    void InitPlayerPref()
    {
        switch (CurrentStep)
        {
            case eTutorial.ForceTutorial:
                PlayerPrefs.SetInt(Utility.PrefKeys.AutoSkillFlagKey, 0);
                PlayerPrefs.SetInt(Utility.PrefKeys.BattleSpeedKey, 1);
                break;
            case eTutorial.AutoSkill:
                PlayerPrefs.SetInt(Utility.PrefKeys.AutoSkillFlagKey, 0);
                break;
            case eTutorial.CameraChange:
                // The camera key is formatted with 1 into sharedSB, and that key is set to the low
                // camera mode.
                Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, 1);
                string cameraMode = Utility.Game.sharedSB.ToString();
                PlayerPrefs.SetInt(cameraMode, (int)GameEnums.CameraMode.LOW);
                break;
        }
    }

    /// <summary>
    /// Releases a WaitBattleEnd step; at any other step it does nothing.
    /// </summary>
    public void NotifyBattleEnd()
    {
        if (CurrentBehavior == TutorialData.eBehaviour.WaitBattleEnd)
        {
            IsWaitNext = false;
            IncNextSubStep();
        }
    }

    /// <summary>
    /// Skipping records the step as complete on the server first; NetCallback_Skip then winds the
    /// sequence down.
    /// </summary>
    public void TutorialSkip()
    {
        if (Popup_NPCmessage.IsInstantiate())
            Popup_NPCmessage.instance.ForceClose();
        SendCompleteToServer(NetCallback_Skip);

    }
    /// <summary>
    /// After marking the step cleared, a later AutoReturn step is kept so the UI still returns. For
    /// example, with 8 steps and the cursor at 2, an AutoReturn at 6 moves the cursor to 7 and the
    /// return callback takes it to 8, which closes the sequence.
    /// </summary>
    void NetCallback_Skip(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            CloseTutorial(true);
            return;
        }
        TutorialFlag |= CurrentStep;
        IsWaitNext = false;

        IncNextSubStep();
        for (int i = SubIndex; i < CurrentTutorial.Count; i++)
        {
            if (CurrentTutorial[i].behaviour_type == TutorialData.eBehaviour.AutoReturn)
            {
                SubIndex = CurrentTutorial.Count - 1;
                IsWaitNext = true;
                ReturnUI();
                return;
            }
        }
        // With no AutoReturn ahead, jumping to the end lets the next Update close the sequence.
        SubIndex = CurrentTutorial.Count;
    }

    #region scenario
    /// <summary>
    /// Decides whether a scenario entry of a map should play, then starts it through InitScenario.
    /// </summary>
    public static bool CheckScenario(ScenarioData.eEventType event_type, int map_index)
    {
        if (isTutorial || isScenario)
            return false;

        // Start and boss scenes are skipped for maps the player has already passed; EndMap scenes
        // are not.
        if (event_type != ScenarioData.eEventType.EndMap && Singleton<AccountInfo>.instance.stage.LastMapIndex() > map_index)
            return false;

        ResScenario res_scenario = Singleton<ResourceManager>.instance.GetResScenario(map_index);
        if (res_scenario == null)
            return false;

        int index = 0;
        for (; index < res_scenario.data.Length; index++)
        {
            if (res_scenario.data[index].event_type == event_type)
                break;
        }
        if (index >= res_scenario.data.Length)
            return false;

        // StartMap and Boss are gated by a pref that StartScenario sets to 1. The same key is used
        // for every map_index, and EndMap has no gate.
        string check_key = string.Empty;
        switch (event_type)
        {
            case ScenarioData.eEventType.StartMap:
                check_key = Utility.PrefKeys.ScenarioStart;
                break;
            case ScenarioData.eEventType.Boss:
                check_key = Utility.PrefKeys.ScenarioBoss;
                break;
        }
        if (!string.IsNullOrEmpty(check_key))
        {
            int completed = PlayerPrefs.HasKey(check_key) ? PlayerPrefs.GetInt(check_key) : 0;
            if (completed == 1)
                return false;
        }

        return Singleton<TutorialManager>.instance.InitScenario(event_type, map_index);
    }

    /// <summary>
    /// Deletes both scenario gates so start and boss scenes can play again.
    /// </summary>
    public static void ClearScenarioPref()
    {
        if (PlayerPrefs.HasKey(Utility.PrefKeys.ScenarioStart))
            PlayerPrefs.DeleteKey(Utility.PrefKeys.ScenarioStart);
        if (PlayerPrefs.HasKey(Utility.PrefKeys.ScenarioBoss))
            PlayerPrefs.DeleteKey(Utility.PrefKeys.ScenarioBoss);
    }

    /// <summary>
    /// Loads the messages for the first scenario entry of the event type and converts it into
    /// tutorial steps. CurrentStep None keeps the clear-flag logic out of the scenario.
    /// </summary>
    bool InitScenario(ScenarioData.eEventType event_type, int map_index)
    {
        ScenarioData data = null;
        ResScenario res_scenario = Singleton<ResourceManager>.instance.GetResScenario(map_index);
        if (res_scenario != null)
        {
            for (int i = 0; i < res_scenario.data.Length; i++)
            {
                if (res_scenario.data[i].event_type == event_type)
                {
                    data = res_scenario.data[i];
                    break;
                }
            }
        }
        // An entry missing here closes, which also destroys this object.
        if (data == null)
        {
            CloseTutorial();
            return false;
        }

        DicNpcMessages.Clear();
        for (int i = 0; i < data.script_index.Length; i++)
        {
            ResNpcMessage res_npc_message = Singleton<ResourceManager>.instance.GetResNpcMessage(data.script_index[i]);
            // Indexes with no message resource are left out of the table.
            if (res_npc_message != null)
                DicNpcMessages.Add(res_npc_message.index, res_npc_message);
        }

        switch (event_type)
        {
            case ScenarioData.eEventType.StartMap:
            case ScenarioData.eEventType.Boss:
                CreateScenario_TutorialData(data);
                break;
            case ScenarioData.eEventType.EndMap:
                CreateScenarioEnd_TutorialData(data);
                break;
        }

        ScenarioEventType = event_type;
        CurrentStep = TutorialManager.eTutorial.None;
        isScenario = true;

        SubIndex = 0;
        return true;
    }

    /// <summary>
    /// Does nothing if a tutorial or a scenario has already started. The gate pref is written at
    /// start, so a scene interrupted halfway counts as seen.
    /// </summary>
    public void StartScenario()
    {
        if (isStartTutorial || isStartScenario)
            return;

        OldTimeScale = Time.timeScale;

        isStartScenario = true;
        Blocker.Reset();
        switch (ScenarioEventType)
        {
            case ScenarioData.eEventType.StartMap:
                PlayerPrefs.SetInt(Utility.PrefKeys.ScenarioStart, 1);
                break;
            case ScenarioData.eEventType.Boss:
                PlayerPrefs.SetInt(Utility.PrefKeys.ScenarioBoss, 1);
                break;
        }
    }

    /// <summary>
    /// Start and boss scenes become one "stop" message from the first script. With no scripts
    /// nothing is added, and Update closes the scenario at once.
    /// </summary>
    void CreateScenario_TutorialData(ScenarioData scenario)
    {
        if (0 < scenario.script_index.Length)
        {
            TutorialData td = new TutorialData();

            td.behaviour_type = TutorialData.eBehaviour.Message;
            td.script_index = scenario.script_index[0];
            td.sub_info = "stop";
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);
        }
    }

    /// <summary>
    /// Builds up to seven steps, in groups that depend on the script count: 1 script gives message
    /// + lobby touch; 2 add a wait for the "MainLobby" scene and a second message; 3 add a
    /// battle-start touch, a third message and a continent touch.
    /// </summary>
    void CreateScenarioEnd_TutorialData(ScenarioData scenario)
    {
        TutorialData td = new TutorialData();
        if (0 < scenario.script_index.Length)
        {
            td.behaviour_type = TutorialData.eBehaviour.Message;
            td.script_index = scenario.script_index[0];
            td.sub_info = string.Empty;
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);

            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.Touch;
            td.script_index = TouchMainLobby;
            td.sub_info = string.Empty;
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);
        }
        if (1 < scenario.script_index.Length)
        {
            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.WaitOtherScene;
            td.script_index = TouchMainLobby;
            td.sub_info = "MainLobby";
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);

            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.Message;
            td.script_index = scenario.script_index[1];
            td.sub_info = string.Empty;
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);
        }
        if (2 < scenario.script_index.Length)
        {
            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.Touch;
            td.script_index = TouchBattleStart;
            td.sub_info = string.Empty;
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);

            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.Message;
            td.script_index = scenario.script_index[2];
            td.sub_info = string.Empty;
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);

            td = new TutorialData();
            td.behaviour_type = TutorialData.eBehaviour.Touch;
            td.script_index = TouchContinent;
            // The continent touch passes the easy story continent minus one as text in sub_info,
            // for the touched object to read.
            td.sub_info = (Singleton<AccountInfo>.instance.stage.GetStory_EasyContinent() - 1).ToString();
            td.description_key = string.Empty;
            CurrentTutorial.Add(td);
        }
    }
    #endregion

    //Utility check
    public static bool CanUseAutoSkill()
    {
        return (TutorialFlag & eTutorial.AutoSkill) == eTutorial.AutoSkill;
    }

    public static bool CanUseCameraChange()
    {
        return (TutorialFlag & eTutorial.CameraChange) == eTutorial.CameraChange;
    }

    public static bool CanUseAutoRestart()
    {
        return (TutorialFlag & eTutorial.AutoStart) == eTutorial.AutoStart;
    }

    /// <summary>
    /// Three depth units below the description panel of the blocker.
    /// </summary>
    public int GetHighlighDepth()
    {
        return Blocker.PnDesc.depth - 3;
    }

    /// <summary>
    /// Only ItemManage and SpellStone close the equipment enchant window; other steps do nothing
    /// here.
    /// </summary>
    void ClosePopup()
    {
        switch (CurrentStep)
        {
            case eTutorial.ItemManage:
            case eTutorial.SpellStone:
                Popup_EquipmentsEnchant.instance.CloseWindow(false, false, false);
                break;
        }
    }

    /// <summary>
    /// Adds or reuses a T on go and sets its index. A new component is added while go is inactive,
    /// which in Unity delays its Awake and OnEnable until go is activated, after index is set. go
    /// is left active in either case.
    /// </summary>
    public static T CreateTutorialObject<T>(UnityEngine.GameObject go, int mIndex) where T : TutorialObject
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            go.SetActive(false);
            comp = go.AddComponent<T>();
        }
        comp.index = mIndex;
        go.SetActive(true);
        return comp;
    }
}
