/*
 * Runs the arena cup battle screen with fixed team sizes: each side gets five visible unit panels
 * plus two in a separate hidden grid. Init caches the cup game controller, builds the panels and
 * result window, applies the battle speed, fills in names and starts the time display. OpenUI
 * shows the root and animates the gauges before Update tracks real HP. There are no league marks,
 * no auto-restart or lock-screen buttons, and pausing passes no callback. Kill lines reach the
 * screen through a static instance used by the static damage hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleMain_ArenaCup : MonoBehaviour
{
    public GameObject RootGameObject;
    public Transform AnchorCenter;

    public GameObject FxBattleSpeed;
    public UILabel LbBattleSpeed;
    public UILabel LbBattleTime;

    public UILabel LbMyName;
    public UISprite SpMyHpGage;
    public UIGrid MyHeroGrid;
    /// <summary>
    /// Receives the player's units at indices 5 and 6.
    /// </summary>
    public UIGrid MyHiddenHeroGrid;

    public UILabel LbEnemyName;
    public UISprite SpEnemyHpGage;
    public UIGrid EnemyHeroGrid;
    /// <summary>
    /// Receives the enemy heroes at indices 5 and 6.
    /// </summary>
    public UIGrid EnemyHiddenHeroGrid;

    public UILabel MiniLog;
    public UITextList FullLog;

    public UISprite SpCameraModeChange;
    public UILabel LbCameraMode;

    /// <summary>
    /// Player panel order is 4, 3, 2, 1, 0, then 6, 5. Enemy order is 0 through 6.
    /// </summary>
    protected UIBattleUnit[] MyUnitUIs;
    protected UIBattleUnit[] EnemyUnitUIs;


    /// <summary>
    /// Cached in Init. Update and the time coroutine read it, so neither may run before Init.
    /// </summary>
    GameController_ArenaCup GCArenaCup;

    UIResultWindow_ArenaCup ResultWindow;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static damage hook returns early once the
    /// screen is gone.
    /// </summary>
    static UIBattleMain_ArenaCup Instance;


    /// <summary>
    /// An array in this screen; ClearBattleUI skips it when it is unassigned.
    /// </summary>
    public GameObject[] ListResultDeActive;


    void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// The controller cast must come first, because InitUnitSkill reads its enemy list. The final
    /// call flips the full log's active state once, so the starting view is the opposite of the
    /// scene's setting.
    /// </summary>
    public void Init()
    {
        GCArenaCup = (GameController.gc as GameController_ArenaCup);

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
        // Update stays off while CorHpFull fills the gauges. The coroutine keeps running and
        // re-enables the component when it finishes.
        enabled = false;
    }

    public void CloseUI()
    {
        RootGameObject.SetActive(false);
    }

    IEnumerator CorHpFull()
    {
        // Both gauges start empty, wait 0.7 seconds, then rise linearly over one second, ending
        // just under 1 before Update takes over.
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
        LbMyName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.account.Level, Singleton<AccountInfo>.instance.account.Nickname);
        LbEnemyName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.EnemyParty.iLevel, Singleton<AccountInfo>.instance.EnemyParty.strUserName);
    }

    IEnumerator CorRemainBattleTime()
    {
        while (true)
        {
            // Truncated to whole seconds, so 12.9 shows as 12. The loop has no exit and refreshes
            // once per shared one-second wait.
            int iTime = (int)GCArenaCup.fReaminBattleTime;
            LbBattleTime.text = iTime.ToString();

            yield return Utility.Game.WaitSeconds_1;
        }
    }

    /// <summary>
    /// Only a hit that leaves the victim dead writes a log line; every argument other than the two
    /// units is ignored.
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

        // Team index 0 gets the died text and other victims the kill text, each given the
        // attacker's name then the victim's.
        if (Victim.GetTeamIndex() == 0)
        {
            strLocal = LocKeys.BattleLogDied;
        }

        // The shared builder is emptied before and after use, so other borrowers find it empty.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(strLocal), Utility.Game.GetHeroNameColor(Attacker.res_Creature.Name, Attacker.heroInfo.awakening), Utility.Game.GetHeroNameColor(Victim.res_Creature.Name, Victim.heroInfo.awakening));
        Instance.AddBattleLog(Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    void AddBattleLog(string strMessage)
    {
        MiniLog.text = strMessage;
        FullLog.Add(strMessage);
    }

    public void OnClickBattleLog()
    {
        // Exactly one of the two log views is visible after this, because the mini log reads the
        // full log's new state.
        FullLog.cachedGameObject.SetActive(!FullLog.cachedGameObject.activeSelf);
        MiniLog.cachedGameObject.SetActive(!FullLog.cachedGameObject.activeSelf);
    }

    public void OnClickPause()
    {
        // No callback is passed, so nothing is refreshed here when the pause window closes.
        Popup_PauseWindow.instance.OpenWindow(null);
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

        // Turning the sprite off before on makes it activate again even while an earlier change
        // still shows, with full alpha.
        if (SpCameraModeChange.cachedGameObject.activeSelf)
        {
            SpCameraModeChange.cachedGameObject.SetActive(false);
        }
        SpCameraModeChange.alpha = 1.0f;
        SpCameraModeChange.cachedGameObject.SetActive(true);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Utility.PrefKeys.Format_CameraMode, GameController.gc.cameraMover.cameraMode.ToString());
        LbCameraMode.text = Localization.Get(Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }

    public void FxCameraEnd()
    {
        SpCameraModeChange.cachedGameObject.SetActive(false);
    }


    /// <summary>
    /// The unit arrays must already be filled by Init.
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

        if(ListResultDeActive != null)
        {
            for (int i = 0; i < ListResultDeActive.Length; ++i)
            {
                ListResultDeActive[i].SetActive(false);
            }
        }

        FullLog.Clear();
    }


    /// <summary>
    /// Created once under the centre anchor with an identity local transform, then closed until
    /// OpenResultWindow shows it.
    /// </summary>
    void MakeResultWindows()
    {
        Object resObj = Singleton<ResourceManager>.instance.GetBattleResultWindow_ArenaCup();
        var ResultObj = Instantiate(resObj) as GameObject;

        ResultWindow = ResultObj.GetComponent<UIResultWindow_ArenaCup>();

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
        // During an ultimate skill focus the time scale is left alone, but currentGameSpeed still
        // records the chosen speed.
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1.0f;
        if (GameController.gc.cameraMover == null || !GameController.gc.cameraMover.isUltimateSkillFocusing)
        {
            Time.timeScale = GameController.currentGameSpeed;
        }

        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;
    }

    public void OnClickBattleSpeed()
    {
        PlayerController.pc.battleSpeed = !PlayerController.pc.battleSpeed;
        GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1.0f;

        FxBattleSpeed.SetActive(PlayerController.pc.battleSpeed);
        LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;

        if (GameController.gc.cameraMover == null || !GameController.gc.cameraMover.isUltimateSkillFocusing)
        {
            Time.timeScale = GameController.currentGameSpeed;
        }
    }

    /// <summary>
    /// Counts are fixed. The player's list and the enemy list must each hold at least seven units,
    /// or indexing goes out of range.
    /// </summary>
    void InitUnitSkill()
    {
        Object resObj = Singleton<ResourceManager>.instance.GetBattleUnit();
        List<UIBattleUnit> ListUIUnit = new List<UIBattleUnit>();

        for (int i = 0; i < 5; ++i)
        {
            // The visible player panels take indices 4 down to 0.
            int iRev = 5 - 1 - i;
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

        for (int i = 0; i < 2; ++i)
        {
            // For i = 0 and 1 this gives indices 6 and 5, added after the five visible panels.
            int iRev = 7 - i - 1;
            var data = GameController.gc.MyUnit[iRev];

            var UnitObj = Instantiate(resObj) as GameObject;

            Transform UnitTr = UnitObj.transform;
            UnitTr.parent = MyHiddenHeroGrid.transform;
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

        for (int i = 0; i < 5; ++i)
        {
            var data = GCArenaCup.EnemyHeros[i];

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

        // Enemy heroes 5 and 6 go to the hidden grid in list order.
        for (int i = 5; i < 7; ++i)
        {
            var data = GCArenaCup.EnemyHeros[i];

            var UnitObj = Instantiate(resObj) as GameObject;

            Transform UnitTr = UnitObj.transform;
            UnitTr.parent = EnemyHiddenHeroGrid.transform;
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
    /// Sums HP over every unit in each list, hidden units included. For example, 700 left of 1400
    /// gives a fill of 0.5.
    /// </summary>
    void Update()
    {
        double dLeftHp = 0;
        double dMaxHp = 0;

        for (int i = 0; i < GCArenaCup.MyUnit.Count; ++i)
        {
            dLeftHp += GCArenaCup.MyUnit[i].GetHP();
            dMaxHp += GCArenaCup.MyUnit[i].GetMaxHP();
        }
        SpMyHpGage.fillAmount = System.Convert.ToSingle(dLeftHp / dMaxHp);

        dLeftHp = dMaxHp = 0;
        for (int i = 0; i < GCArenaCup.EnemyHeros.Count; ++i)
        {
            dLeftHp += GCArenaCup.EnemyHeros[i].GetHP();
            dMaxHp += GCArenaCup.EnemyHeros[i].GetMaxHP();
        }
        SpEnemyHpGage.fillAmount = System.Convert.ToSingle(dLeftHp / dMaxHp);
    }
}
