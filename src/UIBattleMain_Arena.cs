/*
 * Runs the arena battle screen. It builds one unit panel per hero on each side, shows both
 * players' league and name, counts down the remaining battle time and keeps two team health
 * gauges. It also writes kill lines to a short log and a full log, and handles the speed, camera,
 * pause, auto-restart and lock-screen buttons. Init must run once the arena game controller
 * exists, because it caches that controller and every later step reads from it. OpenUI then shows
 * the root and animates the gauges before Update takes them over. A static instance lets the
 * static damage hook reach the live screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleMain_Arena : MonoBehaviour
{
    public GameObject RootGameObject;
    public Transform AnchorCenter;

    public GameObject FxBattleSpeed;
    public UILabel LbBattleSpeed;
    public UILabel LbBattleTime;

    public UISprite SpMyLeagueMark;
    public UILabel LbMyName;
    public UISprite SpMyHpGage;
    public UIGrid MyHeroGrid;

    public UISprite SpEnemyLeagueMark;
    public UILabel LbEnemyName;
    public UISprite SpEnemyHpGage;
    public UIGrid EnemyHeroGrid;

    public UILabel MiniLog;
    public UITextList FullLog;

    public UISprite SpCameraModeChange;
    public UILabel LbCameraMode;

    //auto start
    public GameObject BtAutoRestart;
    /// <summary>
    /// Shown only when auto play is on against an ArenaFriendly party, as the current restart count
    /// over the maximum.
    /// </summary>
    public UILabel LbAutoRestartCount;
    public UILabel LbAutoRestart;
    public GameObject FxAutoRestart;

    public GameObject BtLockScreen;
    public UILabel LbLockScreen;
    public GameObject FxLockScreen;

    /// <summary>
    /// Filled by InitUnitSkill. The player side is stored in reverse order of the controller's unit
    /// list, and the enemy side in list order.
    /// </summary>
    protected UIBattleUnit[] MyUnitUIs;
    protected UIBattleUnit[] EnemyUnitUIs;


    /// <summary>
    /// Cached in Init. Update and the time coroutine both read it, so neither may run before Init.
    /// </summary>
    GameController_Arena GCArena;

    UIResultWindow_Arena ResultWindow;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static UnitTakeDamage can reach the live
    /// screen and returns early once it is gone.
    /// </summary>
    static UIBattleMain_Arena Instance;

    /// <summary>
    /// Objects hidden by ClearBattleUI. That method iterates this list directly, so it must be
    /// assigned in the scene.
    /// </summary>
    public List<GameObject> ListResultDeActive;

    void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Order matters here. The controller cast comes first because InitUnitSkill reads its enemy
    /// list. The panels and result window exist before the buttons and timer start. The last call
    /// flips the full log's active state once, so the starting view is the opposite of how the
    /// scene leaves it.
    /// </summary>
    public void Init()
    {
        GCArena = (GameController.gc as GameController_Arena);

        InitUnitSkill();

        MakeResultWindows();

        InitAutoButton();

        InitTopInfo();

        StartCoroutine(CorRemainBattleTime());

        OnClickBattleLog();
    }

    public void OpenUI()
    {
        RootGameObject.SetActive(true);

        StartCoroutine(CorHpFull());
        // Disabling the component stops Update from writing real HP ratios while CorHpFull fills
        // the gauges. The coroutine keeps running because only enabled changes, and it turns
        // Update back on when it finishes.
        enabled = false;
    }

    public void CloseUI()
    {
        RootGameObject.SetActive(false);
    }

    IEnumerator CorHpFull()
    {
        // Both gauges start empty, wait 0.7 seconds, then rise linearly over one second; at t =
        // 0.5 the fill is 0.5. The fill is computed before t advances, so the last animated frame
        // stays just under 1, and Update then sets the true ratio.
        SpMyHpGage.fillAmount = 0.0f;
        SpEnemyHpGage.fillAmount = 0.0f;

        yield return new WaitForSeconds(0.7f);

        float t = 0.0f;
        float fTotalTime = 1.0f;
        float fFill = 0.0f;

        while (t < fTotalTime)
        {

            fFill = Mathf.Lerp(0.0f, 1.0f, (t / fTotalTime));
            t += Time.deltaTime;

            SpMyHpGage.fillAmount = fFill;
            SpEnemyHpGage.fillAmount = fFill;

            yield return null;
        }

        enabled = true;
    }

    void InitTopInfo()
    {
        ResArenaLeague.eLeague eLeague = Singleton<AccountInfo>.instance.Arena.CurMyInfo.eLeague;
        SpMyLeagueMark.spriteName = Utility.Game.GetArenaLeagueMarkSprite(eLeague);
        LbMyName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.account.Level, Singleton<AccountInfo>.instance.account.Nickname);

        eLeague = Singleton<AccountInfo>.instance.EnemyParty.eLeague;
        SpEnemyLeagueMark.spriteName = Utility.Game.GetArenaLeagueMarkSprite(eLeague);
        LbEnemyName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.EnemyParty.iLevel, Singleton<AccountInfo>.instance.EnemyParty.strUserName);
    }

    IEnumerator CorRemainBattleTime()
    {
        while (true)
        {
            // The remaining time is truncated, not rounded, so 12.9 seconds shows as 12. The loop
            // has no exit and refreshes once per shared one-second wait until the coroutine stops
            // with the object.
            int iTime = (int)GCArena.fReaminBattleTime;
            LbBattleTime.text = iTime.ToString();

            yield return Utility.Game.WaitSeconds_1;
        }
    }

    /// <summary>
    /// Static damage hook. Only a hit that leaves the victim dead writes a log line, and every
    /// argument other than the two units is ignored.
    /// </summary>
    public static void UnitTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Instance == null)
        {
            return;
        }

        //kill count
        if (!Victim.isDied)
        {
            return;
        }

        string strLocal = LocKeys.BattleLogKill;

        // Team index 0 gets the died text and any other victim gets the kill text. Both receive
        // the attacker's name first and the victim's second, each coloured by its awakening level.
        if (Victim.GetTeamIndex() == 0)
        {
            strLocal = LocKeys.BattleLogDied;
        }


        // The shared builder is emptied before use and again after, so other code that borrows it
        // starts from an empty buffer.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(strLocal), Utility.Game.GetHeroNameColor(Attacker.res_Creature.Name, Attacker.heroInfo.awakening), Utility.Game.GetHeroNameColor(Victim.res_Creature.Name, Victim.heroInfo.awakening));
        Instance.AddBattleLog(Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// The mini log keeps only the latest line, while the full list keeps every line until
    /// ClearBattleUI.
    /// </summary>
    void AddBattleLog(string strMessage)
    {
        MiniLog.text = strMessage;
        FullLog.Add(strMessage);
    }

    public void OnClickBattleLog()
    {
        // The mini log's state is read after the full log flips, so exactly one of the two views
        // is visible afterwards.
        FullLog.cachedGameObject.SetActive(!FullLog.cachedGameObject.activeSelf);
        MiniLog.cachedGameObject.SetActive(!FullLog.cachedGameObject.activeSelf);
    }

    public void OnClickPause()
    {
        Popup_PauseWindow.instance.OpenWindow(Callback_PauseWindow);
    }

    /// <summary>
    /// The result flag is ignored. Closing the pause window only re-evaluates the lock-screen
    /// button.
    /// </summary>
    void Callback_PauseWindow(bool bResult)
    {
        SetActiveButton_LockScreen();
    }

    public void OnClickCamera()
    {
        if (GameController.gc == null)
        {
            return;
        }

        if (!GameController.gc.cameraMover.ChangeCameraMode())
        {
            //스킬 포커싱중에는 안된다.......
            return;
        }

        // Turning the sprite off before on makes it activate again even while an earlier change is
        // still showing, with alpha reset to full.
        if (SpCameraModeChange.cachedGameObject.activeSelf)
        {
            SpCameraModeChange.cachedGameObject.SetActive(false);
        }
        SpCameraModeChange.alpha = 1.0f;
        SpCameraModeChange.cachedGameObject.SetActive(true);

        Utility.Game.sharedSB.Length = 0;
        // The label text is a localization key, built from the format and the new camera mode's
        // name, then looked up.
        Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, GameController.gc.cameraMover.cameraMode.ToString());
        LbCameraMode.text = Localization.Get(Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }
    public void FxCameraEnd()
    {
        SpCameraModeChange.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Resets every unit panel, hides the listed result objects and empties the full log. The unit
    /// arrays must already be filled by Init.
    /// </summary>
    public void ClearBattleUI()
    {
        for (int i = 0; i < MyUnitUIs.Length; ++i)
        {
            MyUnitUIs[i].ClearData();
        }

        for (int i = 0; i < EnemyUnitUIs.Length; ++i)
        {
            EnemyUnitUIs[i].ClearData();
        }

        for (int i = 0; i < ListResultDeActive.Count; ++i)
        {
            ListResultDeActive[i].SetActive(false);
        }

        FullLog.Clear();
    }

    /// <summary>
    /// The result window is created once and parented under the centre anchor with an identity
    /// local transform, so it sits at the anchor's origin. It is closed at once until
    /// OpenResultWindow shows it.
    /// </summary>
    void MakeResultWindows()
    {
        Object resObj = Singleton<ResourceManager>.instance.GetBattleResultWindow_Arena();
        var ResultObj = Instantiate(resObj) as GameObject;

        ResultWindow = ResultObj.GetComponent<UIResultWindow_Arena>();

        Transform ResultTr = ResultWindow.transform;
        ResultTr.parent = AnchorCenter;
        ResultTr.localPosition = Vector3.zero;
        ResultTr.localRotation = Quaternion.identity;
        ResultTr.localScale = Vector3.one;

        ResultWindow.CloseUI();
    }

    public void OpenResultWindow(int iMultiKill, int iTotalKill, bool bVictory, int iDiedCount, long[] heroSeqs)
    {
        ResultWindow.OpenUI(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
    }

    void InitAutoButton()
    {
        // Speed comes from the player's toggle. During an ultimate skill focus the time scale is
        // left alone, but currentGameSpeed still records the chosen value.
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1.0f;
        if (GameController.gc.cameraMover == null || !GameController.gc.cameraMover.isUltimateSkillFocusing)
        {
            Time.timeScale = GameController.currentGameSpeed;
        }

        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;


        //auto start
        if (!AutoRestartManager.IsCanBattleMode_Arena(Singleton<AccountInfo>.instance.EnemyParty.ePartyKind))
        {
            return;
        }

        if (!BtAutoRestart.activeSelf)
        {
            BtAutoRestart.SetActive(true);
        }

        LbAutoRestartCount.cachedGameObject.SetActive(false);
        // The force-stop flag is cleared and the stored on or off state is reapplied, so the
        // manager and the button visuals start in agreement.
        Singleton<AutoRestartManager>.instance.bForceStop = false;
        bool bAutoOn = Singleton<AutoRestartManager>.instance.IsAutoOn();
        Singleton<AutoRestartManager>.instance.AutoOnOff(bAutoOn, false, false);
        FxAutoRestart.SetActive(bAutoOn);
        LbAutoRestart.text = Localization.Get("AutoBattle");
        LbAutoRestart.gradientBottom = bAutoOn ? Color.yellow : Color.grey;
        LbAutoRestartCount.cachedGameObject.SetActive(bAutoOn && Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly);
        if (bAutoOn)
        {
            LbAutoRestartCount.text = Utility.Game.GetCurSlashMaxFormat(Singleton<AutoRestartManager>.instance.iNowRestartCount, AutoRestartManager.iMaxRestartCount);
        }

        SetActiveButton_LockScreen();
    }

    public void OnClickBattleSpeed()
    {
        // Flips the speed toggle, so the scale moves between 1 and gameFastSpeed. It is not
        // applied while an ultimate skill is being focused.
        PlayerController.pc.battleSpeed = !PlayerController.pc.battleSpeed;
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1.0f;

        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;

        if (GameController.gc.cameraMover == null || !GameController.gc.cameraMover.isUltimateSkillFocusing)
        {
            Time.timeScale = GameController.currentGameSpeed;
        }
    }

    public void OnClick_AutoPlay()
    {
        // The new state is read back from the manager rather than assumed from the toggle. The
        // force-stop flag is cleared after the switch.
        Singleton<AutoRestartManager>.instance.AutoOnOff(!Singleton<AutoRestartManager>.instance.IsAutoOn(), false, false);
        bool bAutoOn = Singleton<AutoRestartManager>.instance.IsAutoOn();
        Singleton<AutoRestartManager>.instance.bForceStop = false;
        FxAutoRestart.SetActive(bAutoOn);
        LbAutoRestart.gradientBottom = bAutoOn ? Color.yellow : Color.grey;
        LbAutoRestartCount.cachedGameObject.SetActive(bAutoOn && Singleton<AccountInfo>.instance.EnemyParty.ePartyKind == EnemyPartyInfo.eEnemyParty.ArenaFriendly);
        if (bAutoOn)
        {
            LbAutoRestartCount.text = Utility.Game.GetCurSlashMaxFormat(Singleton<AutoRestartManager>.instance.iNowRestartCount, AutoRestartManager.iMaxRestartCount);
        }

        SetActiveButton_LockScreen();
    }

    public void OnClick_LockScreen()
    {
        LockScreenManager.instance.PressLockButton();
        RefreshLockScreenBtn();
    }

    /// <summary>
    /// The lock button shows only when the lock config is enabled and auto play is on. The
    /// activeSelf checks avoid redundant SetActive calls, and the highlight is refreshed whenever
    /// the config is enabled.
    /// </summary>
    public void SetActiveButton_LockScreen()
    {
        if (!LockScreenManager.instance.IsEnableConfigValue())
        {
            if (BtLockScreen.activeSelf)
            {
                BtLockScreen.SetActive(false);
            }
            return;
        }

        bool bAutoOn = Singleton<AutoRestartManager>.instance.IsAutoOn();
        if (bAutoOn)
        {
            if (!BtLockScreen.activeSelf)
            {
                BtLockScreen.SetActive(true);
            }
        }
        else
        {
            if (BtLockScreen.activeSelf)
            {
                BtLockScreen.SetActive(false);
            }
        }

        RefreshLockScreenBtn();
    }

    void RefreshLockScreenBtn()
    {
        // Yellow text plus the effect mark a locked screen; grey with no effect means unlocked.
        LbLockScreen.gradientBottom = LockScreenManager.instance.IsLockScreen() ? Color.yellow : Color.gray;
        FxLockScreen.SetActive(LockScreenManager.instance.IsLockScreen());
    }


    /// <summary>
    /// Both sides use the same unit prefab. Each panel is parented to its grid with an identity
    /// local transform and bound to its unit.
    /// </summary>
    void InitUnitSkill()
    {
        Object resObj = Singleton<ResourceManager>.instance.GetBattleUnit();
        List<UIBattleUnit> ListUIUnit = new List<UIBattleUnit>();

        for (int i = 0; i < GameController.gc.MyUnit.Count; ++i)
        {
            // Player units are visited from the end, so with three units the grid receives indices
            // 2, 1 and 0 in that order, and MyUnitUIs matches.
            int iRev = GameController.gc.MyUnit.Count - 1 - i;
            var data = GameController.gc.MyUnit[iRev];

            var UnitObj = Instantiate(resObj) as GameObject;

            Transform UnitTr = UnitObj.transform;
            UnitTr.parent = MyHeroGrid.transform;
            UnitTr.localPosition = Vector3.zero;
            UnitTr.localRotation = Quaternion.identity;
            UnitTr.localScale = Vector3.one;

            UIBattleUnit UINode = UnitObj.GetComponent<UIBattleUnit>();

            UINode.SetData(data);

            ListUIUnit.Add(UINode);
        }

        MyUnitUIs = ListUIUnit.ToArray();
        // The list is reused for the enemy side; ToArray has already copied the player panels.
        ListUIUnit.Clear();


        for (int i = 0; i < GCArena.EnemyHeros.Count; ++i)
        {
            var data = GCArena.EnemyHeros[i];

            var UnitObj = Instantiate(resObj) as GameObject;

            Transform UnitTr = UnitObj.transform;
            UnitTr.parent = EnemyHeroGrid.transform;
            UnitTr.localPosition = Vector3.zero;
            UnitTr.localRotation = Quaternion.identity;
            UnitTr.localScale = Vector3.one;

            UIBattleUnit UINode = UnitObj.GetComponent<UIBattleUnit>();
            UINode.SetData(data);

            ListUIUnit.Add(UINode);
        }

        EnemyUnitUIs = ListUIUnit.ToArray();
    }

    /// <summary>
    /// Each gauge is the side's summed HP over its summed max HP, computed in double. Units at 300
    /// of 500 and 200 of 500 give 500 / 1000 = 0.5.
    /// </summary>
    void Update()
    {
        double dLeftHp = 0;
        double dMaxHp = 0;

        for (int i = 0; i < GCArena.MyUnit.Count; ++i)
        {
            dLeftHp += GCArena.MyUnit[i].GetHP();
            dMaxHp += GCArena.MyUnit[i].GetMaxHP();
        }
        SpMyHpGage.fillAmount = System.Convert.ToSingle(dLeftHp / dMaxHp);

        dLeftHp = dMaxHp = 0;
        for (int i = 0; i < GCArena.EnemyHeros.Count; ++i)
        {
            dLeftHp += GCArena.EnemyHeros[i].GetHP();
            dMaxHp += GCArena.EnemyHeros[i].GetMaxHP();
        }
        SpEnemyHpGage.fillAmount = System.Convert.ToSingle(dLeftHp / dMaxHp);
    }
}
