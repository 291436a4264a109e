/*
 * Overlay for hero dungeon battles, with a round label and a power clock. Create hides every part.
 * SetRound shows the round label, plus a centre banner for round 1. BattleStart shows the clock
 * and runs a coroutine that fills a gauge once per power tick, changes its colour each tick and
 * stops after six ticks. CloseUI stops the coroutine and hides the overlay. OnEnable and OnDisable
 * are overridden as empty, so the base enable and disable handling does not run here.
 */
using System.Collections;
using UnityEngine;

public class UIBattleAddon_HeroDungeon : SingletonUiInterface
{
    protected static UIBattleAddon_HeroDungeon s_Instance;

    public GameObject GoTLRound;
    public UILabel LbRound;

    public GameObject GoCenterRound;
    public UILabel LbCenterRound;

    public GameObject GoClock;
    public UISprite SpGuage;
    public Color[] ColorGuage;
    public UILabel LbTime;
    public GameObject ClockEffect;

    public static UIBattleAddon_HeroDungeon instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UIBattleAddon_HeroDungeon)) as UIBattleAddon_HeroDungeon;
            }

            if (s_Instance == null)
            {
                GameObject ResetObj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UIBattleAddon_HeroDungeon).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = ResetObj.GetComponent(typeof(UIBattleAddon_HeroDungeon)) as UIBattleAddon_HeroDungeon;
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
            s_Instance = gameObject.GetComponent<UIBattleAddon_HeroDungeon>();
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

    public void Create()
    {
        GoTLRound.SetActive(false);
        GoCenterRound.SetActive(false);
        GoClock.SetActive(false);
    }

    public void CloseUI()
    {
        StopAllCoroutines();
        cachedGameObject.SetActive(false);
    }

    // 라운드 셋팅
    public void SetRound(int iRound)
    {
        // Round 0 shows nothing.
        if (iRound == 0)
            return;

        string RoundText = Utility.Game.AppendForamtString(Localization.Get(LocKeys.BattleRoundNum), iRound);
        if (iRound == 1)
        {
            LbCenterRound.text = RoundText;
            // Turning the object off first makes the SetActive(true) a fresh activation, even when
            // the banner is already shown.
            if (GoCenterRound.activeSelf)
                GoCenterRound.SetActive(false);
            GoCenterRound.SetActive(true);
        }
        LbRound.text = RoundText;
        if (GoTLRound.activeSelf)
            GoTLRound.SetActive(false);
        GoTLRound.SetActive(true);
    }

    // 보스
    public void SetBoss()
    {
        GoTLRound.SetActive(false);
    }

    public void BattleStart()
    {
        GoClock.SetActive(true);
        ClockEffect.SetActive(false);
        StartCoroutine(CorClock());
    }

    private IEnumerator CorClock()
    {
        bool bEffect = false;
        int iAddCount = 0;
        // The gauge colour follows the tick index. Ticks beyond the end of ColorGuage keep the
        // last colour that was set.
        if (iAddCount < ColorGuage.Length)
            SpGuage.color = ColorGuage[iAddCount];

        while (true)
        {
            // Time since battle start is split into completed ticks and time within the current
            // tick. Example with a 10 s tick at 23.4 s: fCurElapse is 3.4, the gauge is 0.34, the
            // remaining time is 10 - 3 = 7, and 2 ticks are complete.
            float fElapseTime = Time.time - GameController.gc.BattleStartTime;
            float fCurElapse = fElapseTime % GameController_HeroDungeon.fPowerTickSecond;
            float fGuage = fCurElapse / GameController_HeroDungeon.fPowerTickSecond;
            SpGuage.fillAmount = fGuage;
            int iRemainSecond = (int)GameController_HeroDungeon.fPowerTickSecond - (int)fCurElapse;
            LbTime.text = iRemainSecond.ToString();

            // The clock effect plays once per tick, when 3 seconds remain. bEffect is reset when
            // the tick count changes.
            if (!bEffect && iRemainSecond == 3)
            {
                ClockEffect.SetActive(false);
                ClockEffect.SetActive(true);
                bEffect = true;
            }

            // Both operands are cast to int, so a fractional tick length is truncated here.
            int iNowCount = (int)fElapseTime / (int)GameController_HeroDungeon.fPowerTickSecond;
            if (iAddCount != iNowCount)
            {
                bEffect = false;
                iAddCount = iNowCount;
                if (iAddCount < ColorGuage.Length)
                    SpGuage.color = ColorGuage[iAddCount];
                // After the sixth tick the clock stops, showing a full gauge and 0, and the
                // coroutine ends.
                if (iAddCount >= 6)
                {
                    SpGuage.fillAmount = 1f;
                    iRemainSecond = 0;
                    LbTime.text = iRemainSecond.ToString();
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
