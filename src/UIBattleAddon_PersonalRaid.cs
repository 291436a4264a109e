/*
 * Overlay for personal raid battles, showing play time, party number and a boss wraith gauge.
 * BattleStart runs a plain play-time clock. BattleStart_Area runs a clock that stops while
 * PauseAndPlayBattle has paused it; it does this by handing control back and forth between two
 * coroutines, one measuring played time and one measuring paused time. ResetBossWraith starts one
 * coroutine that fills the gauge once per wraith tick and plays an effect at each new step.
 * CloseUI stops every coroutine and clears the wraith handle, so a later reset can start it again.
 */
using System.Collections;
using UnityEngine;

public class UIBattleAddon_PersonalRaid : SingletonUiInterface
{
    protected static UIBattleAddon_PersonalRaid s_Instance;

    public GameObject GoPlayTimeRoot;
    public UILabel LbPlayTime;
    public UILabel LbPlayParty;

    public GameObject GoWraithRoot;
    public UISprite SpWraithGuage;
    public UILabel LbWraith;
    public GameObject GoWarithEff;

    public GameObject GoWaitSeconds;

    /// <summary>
    /// Play time shown by the pausable clock: time since battle start minus all paused time.
    /// </summary>
    public float fElapsedTime;

    /// <summary>
    /// Length in seconds of one wraith step, set by Create. The wraith coroutine divides by it.
    /// </summary>
    private float fWraithTick;

    /// <summary>
    /// Total paused time so far; each pause adds its length.
    /// </summary>
    private float fElapsedTime_Moving;
    /// <summary>
    /// Time since battle start at the moment the current pause began.
    /// </summary>
    private float fBattleTime;

    /// <summary>
    /// Handle of the running wraith coroutine; a non-null value means it is already running.
    /// </summary>
    private IEnumerator CorBossWraith;

    /// <summary>
    /// Both clock coroutines read this flag to decide when to hand over to each other.
    /// </summary>
    private bool bPause; // 보물 상점 입장 완료 

    public static UIBattleAddon_PersonalRaid instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UIBattleAddon_PersonalRaid)) as UIBattleAddon_PersonalRaid;
            }

            if (s_Instance == null)
            {
                GameObject ResetObj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UIBattleAddon_PersonalRaid).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = ResetObj.GetComponent(typeof(UIBattleAddon_PersonalRaid)) as UIBattleAddon_PersonalRaid;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    private void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<UIBattleAddon_PersonalRaid>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    // override로 인해 기존 함수와 동작이 다를 수 있음.
    public override void OnEnable()
    {
    }

    public override void OnDisable()
    {
    }

    public void Create(float fInWraithTick)
    {
        fWraithTick = fInWraithTick;
        GoPlayTimeRoot.SetActive(false);
        GoWraithRoot.SetActive(false);

        GoWaitSeconds.SetActive(false);
    }

    //보물 지도
    public void Create_TreasureHell()
    {
        GoPlayTimeRoot.SetActive(false);
        GoWraithRoot.SetActive(false);

        GoWaitSeconds.SetActive(false);
        // Treasure map mode also hides the party label.
        LbPlayParty.cachedGameObject.SetActive(false); 
    }

    public void CloseUI()
    {
        StopAllCoroutines();
        CorBossWraith = null;
        cachedGameObject.SetActive(false);
    }

    public void BattleStart()
    {
        GoPlayTimeRoot.SetActive(true);
        StartCoroutine(CorPlayTimeFunc());
    }

    public void PauseAndPlayBattle(bool pause)
    {
        bPause = pause;
    }

    public void BattleStart_Area()
    {
        GoPlayTimeRoot.SetActive(true);
        StartCoroutine(CorPlayTimeFunc_Area());
    }

    IEnumerator CorPlayTimeFunc_Area()
    {
        while( true )
        {
            // A pause ends this loop at its next 0.2 s check, and the shown time stays at its last
            // value.
            if(this.bPause)
                break;

            fElapsedTime = Time.time - GameController.gc.BattleStartTime - fElapsedTime_Moving;

            LbPlayTime.text = Utility.Game.GetTimeFormat((int)fElapsedTime / 60, (int)fElapsedTime % 60);
            yield return Utility.Game.WaitSeconds_0_2;
        }

        //전투 메시지가 뜨면서 전투 타임이 멈춘다 하지만 StartTime은 움직이다보니 따로따로 계산하여 전투시간을 제공한다.
        fBattleTime = Time.time - GameController.gc.BattleStartTime;
        // Example: the battle started at 0 and was paused at 30 with no earlier pauses, so
        // fBattleTime is 30. On resume at 45 the pause adds about 15 (sampled every 0.2 s), so at
        // 50 the clock shows 50 - 15 = 35.
        StartCoroutine(CorPlayTimeFunc_Moving());
    }

    IEnumerator CorPlayTimeFunc_Moving()
    {
        // This is a local, separate from the field of the same name. It holds this pause's length
        // as last sampled.
        float fElapsedTime = 0f;
        while( true ) 
        {
            if (!this.bPause)
                break;

            fElapsedTime = Time.time - GameController.gc.BattleStartTime - fBattleTime;
            yield return Utility.Game.WaitSeconds_0_2;
        }
        fElapsedTime_Moving += fElapsedTime;
        StartCoroutine(CorPlayTimeFunc_Area());
    }

    IEnumerator CorPlayTimeFunc()
    {
        while (true)
        {
            float fElapseTime = Time.time - GameController.gc.BattleStartTime;

            LbPlayTime.text = Utility.Game.GetTimeFormat((int)fElapseTime / 60, (int)fElapseTime % 60);

            Utility.Game.sharedSB.Length = 0;
            // The party number is shown one-based.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.PlayingParty), Singleton<AccountInfo>.instance.PartyManager.iCurPartyNumber + 1, Singleton<AccountInfo>.instance.PartyManager.GetMaxPartyCount());
            LbPlayParty.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            yield return Utility.Game.WaitSeconds_0_2;
        }
    }

    public void ResetBossWraith()
    {
        if (!GoWraithRoot.activeSelf)
            GoWraithRoot.SetActive(true);

        SpWraithGuage.fillAmount = 0f;
        LbWraith.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.WraithStep), 0);
        GoWarithEff.SetActive(false);

        // Only one wraith coroutine runs; further resets only zero the display.
        if (CorBossWraith == null)
            StartCoroutine(CorBossWraith = CorBossWraithFunc());
    }

    private IEnumerator CorBossWraithFunc()
    {
        int iNowStep = 0;
        while (true)
        {
            yield return Utility.Game.WaitSeconds_0_2;
            // Outside BattleBegin the gauge and step stop updating, but elapsed time is still
            // counted from BattleBeginStartTime.
            if (GameController.gc.battleState != GameController.BattleState.BattleBegin)
                continue;

            float fTotalElapseTime = Time.time - GameController.gc.BattleBeginStartTime;
            // Example with a 20 s tick at 45 s: the step is 2, the remainder is 5, and the gauge
            // is 0.25.
            float fStep = fTotalElapseTime / fWraithTick;
            float fCurElapse = fTotalElapseTime % fWraithTick;
            float fGuage = fCurElapse / fWraithTick;
            SpWraithGuage.fillAmount = fGuage;
            int iNewStep = (int)fStep;
            LbWraith.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.WraithStep), iNewStep);

            // The effect restarts only when the step goes up.
            if (iNowStep < iNewStep)
            {
                GoWarithEff.SetActive(false);
                GoWarithEff.SetActive(true);
            }
            iNowStep = iNewStep;
        }
    }

    public void ShowWaitSecond()
    {
        // Turning it off and on replays the wait indicator even when it is already visible.
        GoWaitSeconds.SetActive(false);
        GoWaitSeconds.SetActive(true);
    }
}
