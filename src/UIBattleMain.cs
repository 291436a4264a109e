/*
 * Runs the battle-screen HUD and picks most of its layout from SceneController.Mode. Init builds
 * the ultimate-skill buttons, the helper buttons or raid-member panel, a single result window, the
 * auto, speed and lock-screen buttons, the boss UI, the difficulty and map labels, and the
 * big-boss effect in that mode. CreateUnitSkill has to run before UpdateUnitSkill and
 * InitAutoButton, because both of those walk the Skills array. At run time SetBoss hooks the boss
 * HP bar to the unit's damage events, and a coroutine refreshes the remaining-time label once a
 * second. Update blinks the auto-skill label and hides the big-boss button once the static
 * DtBigBossEndTime has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleMain : MonoBehaviour
{
    #region 유저 인터페이스
    // 캐릭터 스킬 버튼
    [HideInInspector] public UIBattleSkill[] Skills;
    /// <summary>
    /// Every use of this field in the class is behind a null check, so leaving it unset only skips
    /// the leader-point updates.
    /// </summary>
    protected UIBattleSkill_Leader LeaderSkill;

    /// <summary>
    /// Helper call buttons made by InitCallFriends outside the guild raid modes;
    /// callback_FriendSummon refreshes each of them.
    /// </summary>
    protected List<UIBattleCallFriend> ListFriends = new List<UIBattleCallFriend>();
    /// <summary>
    /// The one result window instance, created inactive by MakeResultWindows. Each OpenResultWindow
    /// variant asks it for the component type it expects, so a variant that does not match the
    /// prefab picked for the mode gets null and opens nothing.
    /// </summary>
    protected GameObject ResultWindow;
    /// <summary>
    /// The selection effect that is showing now; SelectUnit hides it before switching to a new one.
    /// </summary>
    protected GameObject SelectedEffect;
    /// <summary>
    /// Created only in GUILDRAID and GUILDRAID_PRACTICE, and null in every other mode; the
    /// raid-member logic is gated on that null check.
    /// </summary>
    protected UIBattleRaidMember RaidMembers;

    /// <summary>
    /// SkillGrid is the default parent for skill buttons. SkillGrid_L and SkillGrid_R split the
    /// buttons left and right in the star-awaken and guild raid modes, and SkillGrid_R also holds
    /// the raid-member panel.
    /// </summary>
    public UIGrid SkillGrid;
    public UIGrid SkillGrid_L;
    public UIGrid SkillGrid_R;
    public Transform AnchorCenter;

    /// <summary>
    /// Grid for the bottom-left buttons; it is flagged to reposition whenever one of those buttons
    /// is shown or hidden.
    /// </summary>
    public UIGrid GridBLBtns;
    public UILabel LbBattleSpeed;
    public GameObject FxBattleSpeed;

    public GameObject BtAutoSkill;
    public UILabel LbAutoSkill;
    public GameObject FxAutoSkill;

    public GameObject BtAutoRestart;
    public UILabel LbAutoRestart;
    public UILabel LbAutoRestartCount;
    public GameObject FxAutoRestart;

    public GameObject BtBigBoss;

    public GameObject BtLockScreen;
    public UILabel LbLockScreen;
    public GameObject FxLockScreen;

    public UILabel LbMapName;

    public Transform Anchor_TR;
    public UILabel LbRemainTime;
    public UILabel LbRemainTimeTitle;

    public UILabel LbRemainCount;

    public Transform NormalMode_CallFriendParent;

    public Animator FxStart;

    public GameObject BtCameraChange;
    public UISprite SpCameraModeChange;
    public UILabel LbCameraMode;

    public UILabel LbDifficulty;

    public UIBattleRound BattleRound;

    #endregion 유저 인터페이스

    /// <summary>
    /// Static, so it outlives this component. MinValue means no pending big-boss window.
    /// InitAutoButton and Update compare it with AccountInfo.ServerTime, and ClearBattleUI resets
    /// it to MinValue.
    /// </summary>
    public static System.DateTime DtBigBossEndTime = System.DateTime.MinValue;
    public static bool bFoundBigBoss = false;

	/// <summary>
	/// Objects that ClearBattleUI deactivates when the battle UI is cleared.
	/// </summary>
	public List<GameObject> ListResultDeActive;

    /// <summary>
    /// Asset names that the static GetPrefab_ loaders look up in the UIBattle bundle.
    /// </summary>
    public static readonly string prefab_UIBattleRaidMember = "UIBattleRaidMember";
    public static readonly string prefab_UIBattleBossEffect = "UIBattleBossEffect";


    /// <summary>
    /// Sets the HUD up once per battle. Skills are created and then filled before the auto buttons
    /// are set up, because InitAutoSkill reads Skills[i].
    /// </summary>
    public void Init()
    {
        CreateUnitSkill();
        UpdateUnitSkill();
        InitCallFriends();
        MakeResultWindows();

        InitAutoButton();

        InitBossUI();

        InitDifficultyLabel();
        
        // Falls back to an empty label when no map info is set.
        LbMapName.text = SceneController.MapInfo != null ? SceneController.MapInfo.Name : string.Empty;

        // Children were just parented to these grids, so each one is told to lay them out again.
        SkillGrid.repositionNow = true;
        SkillGrid_L.repositionNow = true;
        SkillGrid_R.repositionNow = true;

        // In big-boss mode an extra effect object is parented under this HUD, with its local
        // position, rotation and scale reset.
        if (SceneController.Mode == eBattleMode.BIGBOSS)
        {
            GameObject obj = GameObject.Instantiate(GetPrefab_UIBattleBossEffect()) as GameObject;
            Transform tr = obj.transform;
            tr.parent = this.transform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Hides the label first, so that missing map info or a difficulty of 0 leaves it hidden.
    /// </summary>
    private void InitDifficultyLabel()
    {
        LbDifficulty.cachedGameObject.SetActive(false);
        if (SceneController.MapInfo == null || SceneController.MapInfo.Difficulty == 0)
            return;

        LbDifficulty.cachedGameObject.SetActive(true);
        int iDif = SceneController.MapInfo.Difficulty;
        LbDifficulty.text = Utility.Game.GetDifficultyLocalization(iDif);
    }

    /// <summary>
    /// Re-evaluates the remaining-time labels each time the HUD is enabled.
    /// </summary>
    void OnEnable()
    {
        UpdateRemainTime();
    }

    void InitBossUI()
    {
        ShowBossObjects(false);
    }

    /// <summary>
    /// Subscribed to the boss unit by SetBoss. HP over max HP is computed in double and then cast
    /// to float; for example, 2500 of 10000 gives 0.25. It passes true as the second argument,
    /// where SetBoss passes false for its first fill.
    /// </summary>
    public void TakeDamage_Delegate(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // Update Boss hp.
        float hpRate = (float)((double)Victim.GetHP() / (double)Victim.GetMaxHP());
        bossHPBar.SetFillAmount(hpRate, true);
    }

    /// <summary>
    /// ShowBossObjects turns the first list on and the second list off while a boss is shown, and
    /// the reverse when it is hidden.
    /// </summary>
    public GameObject[] BossMode_EnableObjectList;
    public GameObject[] BossMode_DisableObjectList;
    public BossHPBar bossHPBar;

    /// <summary>
    /// May be null, which is checked. It is shown only with a boss in GUILDRAID_PRACTICE and hidden
    /// whenever the boss UI is hidden.
    /// </summary>
    public GameObject GuildRaidPracticeDisplay;

    /// <summary>
    /// Calls SetActive only when the object's current state differs from the target. The hide
    /// branch turns off the practice display whatever the mode.
    /// </summary>
    private void ShowBossObjects(bool bShow)
    {
        if (bShow)
        {
            for (int i = 0; i < BossMode_EnableObjectList.Length; ++i)
            {
                if (!BossMode_EnableObjectList[i].activeSelf) BossMode_EnableObjectList[i].SetActive(true);
            }

            for (int i = 0; i < BossMode_DisableObjectList.Length; ++i)
            {
                if (BossMode_DisableObjectList[i].activeSelf) BossMode_DisableObjectList[i].SetActive(false);
            }

            if(SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
            {
                if(GuildRaidPracticeDisplay != null && !GuildRaidPracticeDisplay.activeSelf)
                {
                    GuildRaidPracticeDisplay.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < BossMode_EnableObjectList.Length; ++i)
            {
                if (BossMode_EnableObjectList[i].activeSelf) BossMode_EnableObjectList[i].SetActive(false);
            }

            for (int i = 0; i < BossMode_DisableObjectList.Length; ++i)
            {
                if (!BossMode_DisableObjectList[i].activeSelf) BossMode_DisableObjectList[i].SetActive(true);
            }

            if(GuildRaidPracticeDisplay != null && GuildRaidPracticeDisplay.activeSelf)
            {
                GuildRaidPracticeDisplay.SetActive(false);
            }
        }
    }
    /// <summary>
    /// A null unit hides the boss UI and returns. Otherwise the boss UI is shown, the step is set
    /// (default 1), the bar is filled without the flag that damage updates use, the name comes from
    /// the unit's creature resource, and TakeDamage_Delegate is added to the unit's damage delegate
    /// on each call.
    /// </summary>
    public void SetBoss(Unit ut, int iStep = 1)
    {
        if (ut == null)
        {
            ShowBossObjects(false);
            return;
        }
        else
        {
            ShowBossObjects(true);
        }

        bossHPBar.SetStep(iStep);

        // Update Boss hp.
        float hpRate = (float)((double)ut.GetHP() / (double)ut.GetMaxHP());
        // Same HP ratio as TakeDamage_Delegate; for example, 7000 of 10000 fills the bar to 0.7.
        bossHPBar.SetFillAmount(hpRate, false);

        // Set Boss Name.
        bossHPBar.bossName = ut.res_Creature.Name;

        // Add delegate.
        ut.delegate_TakeDamage += new TakeDamage_Delegate(this.TakeDamage_Delegate);
    }

    /// <summary>
    /// 펫의 보정수치가 필요없는 유저 인터페이스 초기화 및 데이터 설정
    /// </summary>
    void CreateUnitSkill()
    {
        // Takes the maximum of GetExistSlotCount over all parties. For example, parties with 3, 4
        // and 2 filled slots give 4 buttons.
        int skillCount = 0;

        // 실제 배치된 슬롯 갯수 확인(최대 슬롯 갯수는 4개이나 빈 슬롯 확인이 필요)
        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount(); ++i)
        {
            PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.GetParty(i);

            if (party.GetExistSlotCount() > skillCount)
                skillCount = party.GetExistSlotCount();
        }

        // With no filled slot anywhere, Skills stays null. UpdateUnitSkill and AllClearUnitSkill
        // check for that and return.
        if (skillCount <= 0)
            return;

        Skills = new UIBattleSkill[skillCount];

        // The button prefab is fetched once and instantiated skillCount times.
        Object pfUB = Singleton<ResourceManager>.instance.GetBattleSkill();
        for (int i = 0; i < skillCount; ++i)
        {
            // 스킬 슬롯 UI 생성 및 데이터 설정
            GameObject obj = GameObject.Instantiate(pfUB) as GameObject;
            Transform tr = obj.transform;
            // The local transform is reset here; the later SetParent call passes false, so these
            // local values are kept under the grid.
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            UIBattleSkill BSkill = obj.GetComponent<UIBattleSkill>();
            Skills[i] = BSkill;
        }

        //스킬 사용모드 별 우측 또는 좌측 Grid 지정
        if (SceneController.Mode == eBattleMode.STORY || 
			SceneController.Mode == eBattleMode.BIGBOSS ||
            SceneController.Mode == eBattleMode.TREASURE ||
            SceneController.Mode == eBattleMode.PERSONALRAID ||
            SceneController.Mode == eBattleMode.EVENTMAP
           )
        {
            // In these modes every button goes to SkillGrid (the default case of
            // GetParentUltimateSkill). Parenting from the last index down to the first reverses
            // their sibling order in the grid.
            for (int i = Skills.Length - 1; i >= 0; --i)
            {
                bool isRight = false;
                Skills[i].transform.SetParent(GetParentUltimateSkill(i, out isRight), false);
                Skills[i].ChangeFxCharge(isRight);
            }
        }
        else
        {
            // Here the order runs forward. In the star-awaken and guild raid modes, indices 0 and
            // 1 go to the left grid and index 2 and up go to the right grid.
            for (int i = 0; i < Skills.Length; ++i)
            {
                bool isRight = false;
                Skills[i].transform.SetParent(GetParentUltimateSkill(i, out isRight), false);
                Skills[i].ChangeFxCharge(isRight);
            }
        }
    }

    //유저 인터페이스에 데이터 설정
    public void UpdateUnitSkill(bool repositionNow = false)
    {
        // Skills is null when CreateUnitSkill found no filled slot.
        if (Skills == null)
        {
            return;
        }

        // Clears every button first, so buttons beyond the units placed below stay empty.
        AllClearUnitSkill();

        // Packs placed units into the buttons in order, skipping slots with no UID or with no
        // matching unit. For example, if only slots 0 and 2 are filled, they land in buttons 0 and
        // 1.
        int setSlotCnt = 0;
        // 현재 전투에 배치된 모든 슬롯에 데이터 배치
        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
        {
            // Reads the active party. Skills was sized to the largest filled-slot count across
            // parties, so its filled slots are expected to fit.
            long unitUID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);
            if (unitUID <= 0)
                continue;

            // 배치된 펫 데이터 확인
            Unit ut = GameController.gc.GetMyUnitByUID(unitUID);
            if (ut == null)
                continue;

            Skills[setSlotCnt].SetData(ut, ut.UltimateSkill);
            ++setSlotCnt;
        }

        // Grid layout is refreshed only when the caller asks for it.
        if (repositionNow)
        {
            SkillGrid.repositionNow = true;
            SkillGrid_L.repositionNow = true;
            SkillGrid_R.repositionNow = true;
        }
    }

    /// <summary>
    /// 배치된 펫 데이터 최초화
    /// </summary>
    public void AllClearUnitSkill()
    {
        // Nothing to clear before the buttons exist.
        if (Skills == null)
            return;

        for (int i = 0; i < Skills.Length; ++i)
        {
            Skills[i].ClearData();
        }
    }

    /// <summary>
    /// 펫을 선택 했을 경우 이펙트 표시
    /// </summary>
    public void SelectUnit(GameObject SelEffect)
    {
        // Keeps one selection effect visible at a time: the previous one is hidden before the new
        // one is tracked and activated.
        if (SelectedEffect != null && SelectedEffect.activeSelf)
            SelectedEffect.SetActive(false);

        SelectedEffect = SelEffect;
        SelectedEffect.SetActive(true);
    }

    /// <summary>
    /// 필살기 게이지 카운트 증가
    /// </summary>
    public void callback_UseUltimate()
    {
        // Changes the leader skill's point display when an ultimate is used; callback_UseLeader
        // does the same call.
        if (LeaderSkill != null)
            LeaderSkill.ChangeLeaderPoint();
    }

    /// <summary>
    /// 리더 버프 카운트 증가
    /// </summary>
    public void callback_UseLeader()
    {
        if (LeaderSkill != null)
            LeaderSkill.ChangeLeaderPoint();
    }

    /// <summary>
    /// 전투모드에 따라 좌측 또는 우측 Grid위치 얻기
    /// </summary>
    Transform GetParentUltimateSkill(int SkillCount, out bool IsRight)
    {
        // In STAR_AWAKEN_DUNGEON and the two guild raid modes, index 0 or 1 goes left and index 2
        // or higher goes right; for example, index 2 returns SkillGrid_R with IsRight true. All
        // other modes get SkillGrid with IsRight true.
        Transform resultObj = null;

        switch (SceneController.Mode)
        {
            case eBattleMode.STAR_AWAKEN_DUNGEON:
            case eBattleMode.GUILDRAID:
            case eBattleMode.GUILDRAID_PRACTICE:
                IsRight = SkillCount >= 2;
                resultObj = IsRight ? SkillGrid_R.transform : SkillGrid_L.transform;
                break;

            default:
                resultObj = SkillGrid.transform;
                IsRight = true;
                break;
        }

        return resultObj;
    }

    /// <summary>
    /// Left grid for the star-awaken and guild raid modes, SkillGrid otherwise.
    /// </summary>
    Transform GetParentLeaderSkill()
    {
        Transform resultObj = null;

        switch (SceneController.Mode)
        {
            case eBattleMode.STAR_AWAKEN_DUNGEON:
                resultObj = SkillGrid_L.transform;
                break;
            case eBattleMode.GUILDRAID:
            case eBattleMode.GUILDRAID_PRACTICE:
                resultObj = SkillGrid_L.transform;
                break;
            default:
                resultObj = SkillGrid.transform;
                break;
        }

        return resultObj;
    }

    /// <summary>
    /// 전투를 통한 UI 정리 및 데이터 최초화
    /// </summary>
    public void ClearBattleUI()
    {
        // Clears skill and leader data, deactivates the listed result objects, and resets the
        // static big-boss end time so the next InitAutoButton does not see a stale window.
        AllClearUnitSkill();
        if (LeaderSkill != null)
            LeaderSkill.ClearData();

		for( int i=0; i<ListResultDeActive.Count; ++i )
			ListResultDeActive[i].SetActive( false );

        DtBigBossEndTime = System.DateTime.MinValue;
    }


    /// <summary>
    /// 결과창 
    /// </summary>
    void MakeResultWindows()
    {
        // The mode checks are tested in order, and only a treasure controller in hell mode reuses
        // the personal-raid window. The cast yields null when the controller is not a
        // GameController_Treasure.
        Object Prefab = null;
        GameController_Treasure gc = GameController.gc as GameController_Treasure;
        if (SceneController.Mode == eBattleMode.GUILDRAID)
        {
            Prefab = Singleton<ResourceManager>.instance.GetBattleResultWindow_Raid();
        }
        else if (SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
        {
            Prefab = Singleton<ResourceManager>.instance.GetBattleResultWindow_RaidPractice();
        }
        else if (SceneController.Mode == eBattleMode.PERSONALRAID)
        {
            Prefab = Singleton<ResourceManager>.instance.GetBattleResultWindow_PersonalRaid();
        }
        else if (gc != null && gc.bIsHellMode)
        {
            Prefab = Singleton<ResourceManager>.instance.GetBattleResultWindow_PersonalRaid();
        }		
        else
        {
            Prefab = Singleton<ResourceManager>.instance.GetBattleResultWindow();
        }
        // Placed under AnchorCenter with its local transform reset, and kept inactive until the
        // window's OpenUI is called.
        ResultWindow = GameObject.Instantiate(Prefab) as GameObject;
        Transform tr = ResultWindow.transform;
        tr.parent = AnchorCenter;
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;
        ResultWindow.SetActive(false);
    }

    /// <summary>
    /// 결과창 오픈
    /// </summary>
    public void OpenResultWindow(ResMap resMap, int clear_area, int max_area, long[] heroSeqs, int iDiedCount)
    {
        // Finds the UIResultWindow component; when the mode loaded another window prefab this is
        // null and nothing opens.
        UIResultWindow window = ResultWindow.GetComponent<UIResultWindow>();
        if (window != null)
            window.OpenUI(resMap, clear_area, max_area, heroSeqs, iDiedCount);
    }

    public void OpenResultWindow_Raid(GameController_Raid raidController, Unit unitBoss, long[] heroSeqs)
    {
         UIResultWindow_Raid window = ResultWindow.GetComponent<UIResultWindow_Raid>();
        if (window != null)
            window.OpenUI(raidController, unitBoss, heroSeqs);
    }

    /// <summary>
    /// 개인 레이드 개인 결과 창 오픈
    /// </summary>
    public void OpenResultWindow_PersonalRaid(ResMap resMap, bool bVictory, float fBattleTime)
    {
        UIResultWindow_PersonalRaid window = ResultWindow.GetComponent<UIResultWindow_PersonalRaid>();

        if(window != null)
            window.OpenUI(resMap, bVictory, fBattleTime);
    }

    public void OpenResultWindow_TreasureHell(ResMap resMap, float fBattleTime, int clear_area, int max_area, long[] heroSeqs)
    {
        // Uses the personal-raid window component, matching the prefab that MakeResultWindows
        // loads in treasure hell mode.
        UIResultWindow_PersonalRaid window = ResultWindow.GetComponent<UIResultWindow_PersonalRaid>();
        if (window != null)
            window.OpenUI(resMap, fBattleTime, clear_area, max_area, heroSeqs);
    }
    #region 버튼 클릭 이벤트
    public void OnClickChat()
    {
        Singleton<ChatManager>.instance.OpenChat();
    }

    // 일시 정지 버튼 누름
    public void OnClickPause()
    {
        // Whatever the pause window returns, its callback refreshes the lock-screen button.
        Popup_PauseWindow.instance.OpenWindow(Callback_PauseWindow);
    }

    void Callback_PauseWindow(bool bResult)
    {
        SetActiveButton_LockScreen();
    }

    // 카메라 시점 변경
    public void OnClickCamera()
    {
        if (GameController.gc == null)
            return;

        // Returns when there is no controller or the camera mover refuses the mode change.
        if (GameController.gc.cameraMover.ChangeCameraMode() == false)
            return;

        // Turned off and back on so it is re-enabled even if it was still showing, at full alpha.
        if (SpCameraModeChange.cachedGameObject.activeSelf)
            SpCameraModeChange.cachedGameObject.SetActive(false);

        //Input을 받아야하므로 Feedback동작은 사용하지 않는다.
        SpCameraModeChange.alpha = 1f;
        SpCameraModeChange.cachedGameObject.SetActive(true);

        // sharedSB is a shared buffer, so it is emptied before and after use. The mode name is put
        // into a key format, and that key is then localized.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, GameController.gc.cameraMover.cameraMode.ToString());

		LbCameraMode.text = Localization.Get(Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;
    }

    public void FxCameraEnd()
    {
        // Hides the camera-mode sprite shown by OnClickCamera.
        SpCameraModeChange.cachedGameObject.SetActive(false);
    }

    #endregion

    #region 전투 시작 UI 관련

    /// <summary>
    /// Sets the title for big-boss, personal-raid and event-map modes and starts the countdown. Any
    /// other mode hides the time label and returns. The clear-count label is shown only in
    /// personal-raid mode.
    /// </summary>
    public void UpdateRemainTime()
    {
        LbRemainCount.cachedGameObject.SetActive(SceneController.Mode == eBattleMode.PERSONALRAID);

        if (SceneController.Mode == eBattleMode.BIGBOSS)
            LbRemainTimeTitle.text = Localization.Get(LocKeys.BigBossRemain);
        else if (SceneController.Mode == eBattleMode.PERSONALRAID)
        {
            LbRemainTimeTitle.text = Localization.Get(LocKeys.PersonalRaidRemain);
            UIPersonalRaidMng.SetClearCount(LbRemainCount);
        }
		else if (SceneController.Mode == eBattleMode.EVENTMAP)
		{
			LbRemainTimeTitle.text = Localization.Get(LocKeys.EventMapRemain);
		}
		else
        {
            LbRemainTime.cachedGameObject.SetActive(false);
            return;
        }

        LbRemainTime.cachedGameObject.SetActive(true);
        StartCoroutine(CalcRemainTime());
    }

    /// <summary>
    /// Loops once per second, reading the remaining time for the mode. It ends and hides the label
    /// once the time is zero or less, which also happens at once in event-map mode when there is no
    /// current event map.
    /// </summary>
    IEnumerator CalcRemainTime()
    {
        while (true)
        {
            System.TimeSpan Remain = System.TimeSpan.Zero;
            if (SceneController.Mode == eBattleMode.BIGBOSS)
                Remain = Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime;
            else if (SceneController.Mode == eBattleMode.PERSONALRAID)
                Remain = Singleton<AccountInfo>.instance.PersonalRaid.tsRemainTime;
			else if (SceneController.Mode == eBattleMode.EVENTMAP && Singleton<AccountInfo>.instance.stage.currentEventMap != null)
				Remain = Singleton<AccountInfo>.instance.stage.currentEventMap.tsRemainTime;


			if (Remain.TotalSeconds <= 0)
            {
                if(LbRemainTime.cachedGameObject.activeSelf)
                    LbRemainTime.cachedGameObject.SetActive(false);

                yield break;
            }
            // At one day or more the label gets a day count plus hours, minutes and seconds. For
            // example, 1 day 2 h 3 m 4 s gives TotalDays about 1.09, cast to 1, with Hours 2,
            // Minutes 3 and Seconds 4.
            if (Remain.TotalDays >= 1)
            {
                Utility.Game.sharedSB.Length = 0;

                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayFormat), (int)Remain.TotalDays);
                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                Utility.Game.sharedSB.AppendFormat(Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds));

                LbRemainTime.text = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
            }
            else
                LbRemainTime.text = Utility.Game.GetTimeFormat(Remain.Hours, Remain.Minutes, Remain.Seconds);
            
            yield return Utility.Game.WaitSeconds_1;
        }
    }
    #endregion

    #region 자동플레이 관련
    /// <summary>
    /// Sets the visibility and state of the big-boss, camera, auto-restart, speed, auto-skill and
    /// lock-screen buttons from the mode, the tutorial checks and the player's saved settings.
    /// </summary>
    void InitAutoButton()
    {
        bool bBigBossShow = false;
        // The big-boss button shows while the static end time is still ahead of server time.
        // Outside big-boss mode it also shows if this player has found a boss.
        if (DtBigBossEndTime > AccountInfo.ServerTime)
        {
            bBigBossShow = true;
        }

        if (SceneController.Mode != eBattleMode.BIGBOSS
            && bBigBossShow == false)
        {
            bBigBossShow = Singleton<AccountInfo>.instance.guild.BigBossInfo.IsIFound();
        }

        BtBigBoss.SetActive(bBigBossShow);

        if (TutorialManager.CanUseCameraChange() == false && BtCameraChange != null)
        {
            BtCameraChange.SetActive(false);
        }

        // Auto-restart is offered for modes that support restarting or auto-next, except in
        // treasure hell mode.
        bool bShow = (AutoRestartManager.IsCanBattleMode(SceneController.Mode) || AutoRestartManager.IsAutoNext(SceneController.Mode));

        GameController_Treasure gc = GameController.gc as GameController_Treasure;
        if(gc != null && gc.bIsHellMode)
        {
            BtAutoRestart.SetActive(false);
        }
        else
        {
            BtAutoRestart.SetActive(bShow);
        }

        GridBLBtns.repositionNow = true;

        // Fast speed uses gameFastSpeed, and normal speed is 1.
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1f;
        
        // The time scale is left alone while the camera is focusing on an ultimate skill.
        if (GameController.gc.cameraMover == null ||
            GameController.gc.cameraMover.isUltimateSkillFocusing == false)
            Time.timeScale = GameController.currentGameSpeed;

        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;

        LbAutoRestartCount.cachedGameObject.SetActive(false);
        // 자동 재도전 
        // 현재 지원하고 있는 전투 모드일 경우에만 설정 값에 따라 자동 재도전
        if (BtAutoRestart.activeSelf)
        {
            // Clears the force-stop flag and applies the saved on or off state again, then sets up
            // the label text, colour and effect.
            Singleton<AutoRestartManager>.instance.bForceStop = false;

            bool isAuto = Singleton<AutoRestartManager>.instance.IsAutoOn();
            Singleton<AutoRestartManager>.instance.AutoOnOff(isAuto, false, false);

            FxAutoRestart.SetActive(isAuto);

            if (AutoRestartManager.IsAutoNext(SceneController.Mode))
                LbAutoRestart.text = Localization.Get(LocKeys.AutoNext);
            else
                LbAutoRestart.text = Localization.Get(LocKeys.AutoRestart);
            LbAutoRestart.gradientBottom = isAuto ? Color.yellow : Color.grey;

            // The restart count is shown only while auto is on and the mode is auto-restart rather
            // than auto-next.
            LbAutoRestartCount.cachedGameObject.SetActive(isAuto && !AutoRestartManager.IsAutoNext(SceneController.Mode));
            if (isAuto)
            {
                LbAutoRestartCount.text = Utility.Game.GetCurSlashMaxFormat(Singleton<AutoRestartManager>.instance.iNowRestartCount, AutoRestartManager.iMaxRestartCount);
            }
        }

        InitAutoSkill();

        SetActiveButton_LockScreen();
    }

    /// <summary>
    /// The lock button is hidden when the config value disables it. Otherwise it is visible only
    /// while auto is on. The grid is repositioned on both paths.
    /// </summary>
    public void SetActiveButton_LockScreen()
    {
        if (LockScreenManager.instance.IsEnableConfigValue() == false)
        {
            if(BtLockScreen.activeSelf)
                BtLockScreen.SetActive(false);

            GridBLBtns.repositionNow = true;
            return;
        }

        bool isAuto = Singleton<AutoRestartManager>.instance.IsAutoOn();

        if(isAuto)
        {
            if (BtLockScreen.activeSelf == false)
                BtLockScreen.SetActive(true);
        }
        else
        {
            if(BtLockScreen.activeSelf)
                BtLockScreen.SetActive(false);
        }

        RefreshLockScreenBtn();

        GridBLBtns.repositionNow = true;
    }

    void RefreshLockScreenBtn()
    {
        // Yellow with the effect while the screen is locked, gray without it otherwise.
        LbLockScreen.gradientBottom = LockScreenManager.instance.IsLockScreen() ? Color.yellow : Color.gray;
        FxLockScreen.SetActive(LockScreenManager.instance.IsLockScreen());
    }

    // 전투 배속버튼 사용
    public void OnClickBattleSpeed()
    {
        // Flips the saved speed setting and applies it the same way InitAutoButton does.
        PlayerController.pc.battleSpeed = !PlayerController.pc.battleSpeed;
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1f;
        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;
        if (GameController.gc.cameraMover == null ||
            GameController.gc.cameraMover.isUltimateSkillFocusing == false)
            Time.timeScale = GameController.currentGameSpeed;
    }

    // 자동전투 토글
    public void OnClick_AutoPlay()
    {
        // Turning auto-next on asks for confirmation first. Game time is paused while the popup is
        // open, and Callback_AutoPlay resumes it. The message text is filled only for TREASURE, so
        // other auto-next modes pass an empty string.
        if (AutoRestartManager.IsAutoNext(SceneController.Mode) && Singleton<AutoRestartManager>.instance.IsAutoOn() == false)
        {
            Utility.Game.sharedSB.Length = 0;
            if(SceneController.Mode == eBattleMode.TREASURE)
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.AutoNextDesc), Localization.Get(eUI.UI_TREASURE_HOUSE.ToString()));

			if (GameController.gc != null)
				GameController.gc.TimePause();

            //자동 진행시 대화상자를 새로 연다.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_AutoPlay, null, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
        }
        else
            Callback_AutoPlay(true);
    }

    /// <summary>
    /// Resumes game time if it was paused, whatever the answer. On true it flips auto, clears
    /// force-stop, and updates the effect, label, count and lock button.
    /// </summary>
    public void Callback_AutoPlay(bool bResult)
	{
		if (GameController.gc != null && GameController.gc.isPause)
			GameController.gc.TimeResume();

		if (bResult)
        {
            Singleton<AutoRestartManager>.instance.AutoOnOff(!Singleton<AutoRestartManager>.instance.IsAutoOn(), false, false);

            bool isAuto = Singleton<AutoRestartManager>.instance.IsAutoOn();
            Singleton<AutoRestartManager>.instance.bForceStop = false;
            FxAutoRestart.SetActive(isAuto);

            LbAutoRestart.gradientBottom = isAuto ? Color.yellow : Color.grey;

            LbAutoRestartCount.cachedGameObject.SetActive(isAuto && !AutoRestartManager.IsAutoNext(SceneController.Mode));
            if (isAuto)
            {
                LbAutoRestartCount.text = Utility.Game.GetCurSlashMaxFormat(Singleton<AutoRestartManager>.instance.iNowRestartCount, AutoRestartManager.iMaxRestartCount);
            }

            SetActiveButton_LockScreen();
        }
    }

    /// <summary>
    /// A found boss in Find status shows its remaining hours, minutes and seconds and its
    /// continent; a found boss in any other status shows nothing. When no boss is found, the
    /// tooltip shows the minutes and seconds left until DtBigBossEndTime.
    /// </summary>
    public void OnClick_BigBoss()
    {
        Utility.Game.sharedSB.Length = 0;
        if (Singleton<AccountInfo>.instance.guild.BigBossInfo.IsIFound())
        {
            System.TimeSpan tRemain = Singleton<AccountInfo>.instance.guild.BigBossInfo.tsRemainTime;

            if (Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == SBigBossInfo.eStatus.Find)
            {
                string pTitle = Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_BigbossIFindTooltip1), tRemain.Hours, tRemain.Minutes, tRemain.Seconds).ToString();
                Utility.Game.sharedSB.Length = 0;

                string pDesc = Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_BigbossIFindTooltip2), Singleton<AccountInfo>.instance.guild.BigBossInfo.iContinent).ToString();
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(pTitle, pDesc, 0, 4f);
            }
        }
        else
        {
            System.TimeSpan tRemain = DtBigBossEndTime.Subtract(AccountInfo.ServerTime);
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_BigbossOpenTooltip), tRemain.Minutes, tRemain.Seconds);
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice), Utility.Game.sharedSB.ToString(), 0, 4f);
        }
        Utility.Game.sharedSB.Length = 0;
    }

    public void OnClick_LockScreen()
    {
        LockScreenManager.instance.PressLockButton();
        RefreshLockScreenBtn();
    }
    #endregion

    #region 자동기술 관련

    /// <summary>
    /// Blink state: the label alternates between the auto-skill count and the localized text.
    /// AotoSkillBlinkTime is the Time.time of the next blink.
    /// </summary>
    bool isShowAutoSkillCount = false;
    int AutoSkillCount = 0;
    float AotoSkillBlinkTime = 0f;
    /// <summary>
    /// Called from Update while at least one skill is auto. It fades the label in from 0 to 1 over
    /// 0.5 seconds, schedules the next blink 3 seconds later, and swaps the text.
    /// </summary>
    void BlinkAutoSkill()
    {
        LbAutoSkill.alpha = 0f;
        TweenAlpha.Begin(LbAutoSkill.cachedGameObject, 0.5f, 1);
        AotoSkillBlinkTime = Time.time + 3f;
        isShowAutoSkillCount = !isShowAutoSkillCount;
        if (isShowAutoSkillCount)
            LbAutoSkill.text = AutoSkillCount.ToString();
        else
            LbAutoSkill.text = Localization.Get(LocKeys.AutoSkill);
    }

    public void OnClickAutoSkill()
    {
        Popup_AutoSkills.instance.OpenPopup(this, CallbackAutoSkill);
    }

    /// <summary>
    /// On confirmation the blink state is reset, so the next Update blinks at once and shows the
    /// count first: the flag flips from false to true.
    /// </summary>
    void CallbackAutoSkill( bool bResult )
    {
        if( bResult )
        {
            isShowAutoSkillCount = false;
            AotoSkillBlinkTime = 0f;
            UpdateAutoSkill();
        }
    }

    void InitAutoSkill()
    {
        // The auto-skill button is hidden when the tutorial does not allow it yet; UpdateAutoSkill
        // then leaves the count at 0.
        if( TutorialManager.CanUseAutoSkill() == false && BtAutoSkill != null )
        {
            BtAutoSkill.SetActive( false );
        }
        UpdateAutoSkill();
    }
    
    /// <summary>
    /// Counts the active skill buttons whose slot is set to auto and marks each button. In raid
    /// modes the member auto-skill flag adds 1, while the summon flag is applied but not counted. A
    /// count of 0 stops the blinking in Update and restores the plain label.
    /// </summary>
    public void UpdateAutoSkill()
    {
        AutoSkillCount = 0;
        if (!BtAutoSkill.activeSelf)
            return;

        bool isAuto = false;

        for( int i = 0; i < Skills.Length; ++i )
        {
            if (!Skills[i].cachedGameObject.activeSelf)
                continue;

            int slot_num = Skills[i].GetSlotNum();
            isAuto = PlayerController.pc.IsAutoSkill(slot_num);

            Skills[i].SetAutoSkill(isAuto);

            if (isAuto)
                AutoSkillCount++;
        }


        if( RaidMembers != null )
        {
            RaidMembers.SetAutoSummon( PlayerController.CheckAutoSkillFlag( PlayerController.pc.AutoSkillFlag, PlayerController.eAutoSkill.GUILDRAID_MEMBER_SUMMON) );

            isAuto = PlayerController.CheckAutoSkillFlag( PlayerController.pc.AutoSkillFlag, PlayerController.eAutoSkill.GUILDRAID_MEMBER );
            RaidMembers.SetAutoSkill( isAuto );
            if( isAuto )
            {
                AutoSkillCount += 1;
            }
        }
                

        FxAutoSkill.SetActive( AutoSkillCount > 0 );
        LbAutoSkill.gradientBottom = AutoSkillCount > 0 ? Color.yellow : Color.grey;
        if(AutoSkillCount <= 0)
            LbAutoSkill.text = Localization.Get(LocKeys.AutoSkill);
    }

    void SetAutoSkill( int iSlot, bool isAuto )
    {
        // Ignores slot indexes past the last button.
        if( Skills.Length <= iSlot )
            return;

        Skills[iSlot].SetAutoSkill( isAuto );
    }

    void SetAutoSkill_RaidMembers(bool isAuto )
    {
        if( RaidMembers != null )
            RaidMembers.SetAutoSkill( isAuto );
    }
    #endregion

    #region 도우미
    /// <summary>
    /// Outside guild raids, one call button is made per friend unit under the mode's parent, and
    /// none are made when that parent is null. In guild raids a single raid-member panel holding
    /// all friend units is placed in the right skill grid.
    /// </summary>
    void InitCallFriends()
    {
        Object pfCB = UIBattleCallFriend.GetPrefab_UIBattleCallFriend();

        if (SceneController.Mode != eBattleMode.GUILDRAID && SceneController.Mode != eBattleMode.GUILDRAID_PRACTICE)
        {
            // 도우미 호출 버튼 설정
            Transform parentCallBtn = GetParentFriendButton();
            if (parentCallBtn == null)
                return;

            for (int i = 0; i < GameController.gc.ListFriendUnit.Count; ++i)
            {
                GameObject obj = GameObject.Instantiate(pfCB) as GameObject;
                Transform tr = obj.transform;
                tr.parent = parentCallBtn;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                UIBattleCallFriend cf = obj.GetComponent<UIBattleCallFriend>();
                cf.SetData(GameController.gc.ListFriendUnit[i]);
                ListFriends.Add(cf);
            }
        }
        else
        {
            GameObject obj = GameObject.Instantiate(GetPrefab_UIBattleRaidMember()) as GameObject;
            Transform tr = obj.transform;
            tr.parent = SkillGrid_R.transform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            RaidMembers = obj.GetComponent<UIBattleRaidMember>();
            RaidMembers.SetData(GameController.gc.ListFriendUnit);
        }
    }

    /// <summary>
    /// Only STORY and EVENTMAP have a call-button parent; every other mode returns null, so no
    /// helper buttons are made.
    /// </summary>
    Transform GetParentFriendButton()
    {
        Transform TOP = null;
        switch (SceneController.Mode)
        {
            case eBattleMode.STORY:
            case eBattleMode.EVENTMAP:
                TOP = NormalMode_CallFriendParent;
                break;

            case eBattleMode.STAR_AWAKEN_DUNGEON:
            case eBattleMode.STAR_HERO_DUNGEON:
            case eBattleMode.BIGBOSS:
            case eBattleMode.TREASURE:
                TOP = null;
                break;

            default:
                TOP = null;
                break;
        }

        return TOP;
    }

    /// <summary>
    /// Refreshes every helper button and, in raid modes, passes the summoned unit on to the
    /// raid-member panel.
    /// </summary>
    public void callback_FriendSummon(Unit summon_friend)
    {
        for (int i = 0; i < ListFriends.Count; ++i)
        {
            ListFriends[i].UpdateData();
        }

        if (RaidMembers != null)
            RaidMembers.callback_MemberSummon(summon_friend);
    }
    #endregion
 

    #region Unity Functions
    void Update()
    {
        // Blinks once the scheduled time has passed, and only while some skill is on auto.
        if (AutoSkillCount > 0 && Time.time > AotoSkillBlinkTime)
        {
            BlinkAutoSkill();
        }

        // Hides the big-boss button once this player has not found a boss and the static end time
        // has passed.
        if (BtBigBoss.activeSelf && !Singleton<AccountInfo>.instance.guild.BigBossInfo.IsIFound() && DtBigBossEndTime <= AccountInfo.ServerTime)
            BtBigBoss.SetActive(false);
    }
    #endregion

    public static Object GetPrefab_UIBattleRaidMember()
    {
        // Loads the raid-member panel prefab from the UIBattle asset bundle.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIBattle, prefab_UIBattleRaidMember, ResourceManager.StringKeys.ext, false);
    }

    public static Object GetPrefab_UIBattleBossEffect()
    {
        // Loads the boss effect prefab from the same bundle.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIBattle, prefab_UIBattleBossEffect, ResourceManager.StringKeys.ext, false);
    }
}
