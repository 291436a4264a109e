/*
 * Runs one battle scene. Awake registers the object as the static instance, then builds spawn
 * points, the player's party, friend units, enemies and stat buffs. Start scans pathfinding,
 * collects the area triggers and launches BattleTick. BattleTick repeatedly starts the coroutine
 * whose name matches battleState, so each state coroutine must set the next state before it
 * returns. ListUnit holds every unit ever created, while CurrentAreaUnits holds the units that
 * take part in the current area; all targeting, attack and AI-state checks walk that second list.
 * Subclasses change rules through the virtual hooks, and Pause/Resume freeze the other units
 * during a skill cut-in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GameController : MonoBehaviour
{
    //############################################################
    // Defines.
    public static readonly string tagName = "GameController";
    /// <summary>
    /// Player unit object names take the party slot index, e.g. slot 2 gives "MyUnit2" in
    /// SetupMyUnits.
    /// </summary>
    protected static readonly string MyUnitNameFormat = "MyUnit{0}";
    protected static readonly string MyUnitNameFormat_Fake = "MyUnit_Fake{0}";
    /// <summary>
    /// Enemy object names take the area index and the enemy's position in that area's spawn list,
    /// e.g. area 2, entry 3 gives "Enemy2-3".
    /// </summary>
    protected static readonly string EnemyNameFormat = "Enemy{0}-{1}";

    //############################################################
    // Enum.
    public enum BattleState { BattleWaiting = 0, BattleReady, BattleBegin, BattleEnd, BattleMoving, BattleExit }
    /// <summary>
    /// None while a fight is running; CheckAliveUnits returns Clear or Fail once one side is gone.
    /// </summary>
    public enum AreaClearType { None = 0, Clear, Fail }

    //############################################################
    // private instance variables.
	protected static GameController GC = null;
	
    public BattleState battleState;
	/// <summary>
	/// Written on every BattleBegin tick and read by BattleEnd to choose between moving on and
	/// exiting.
	/// </summary>
	protected AreaClearType areaClearType;
    /// <summary>
    /// Set by ResetWaveAndCheckBoss to the boss-type enemy of the current area; null means the area
    /// has no boss, which isBossArea and BattleReady rely on.
    /// </summary>
    public Unit unitBoss = null;
    /// <summary>
    /// When true, ChangeArea spawns the boss together with the other enemies and BattleReady skips
    /// the boss cinematic; CheckBossCinemaShow decides it.
    /// </summary>
    protected bool  bSpawnBossBeforeCinema;

	/// <summary>
	/// Highest AreaIndex found among the scene's spawn points; a clear at this area ends the battle
	/// instead of moving on.
	/// </summary>
	protected int MaxArea;
	/// <summary>
	/// Reset to 0 on each area change and incremented by UpdateCurrentAreaUnits once no pending
	/// enemy of the wave remains.
	/// </summary>
	protected int CurrentWave;
    /// <summary>
    /// Reference time for delayed spawns; UpdatePause pushes it forward during a skill pause so
    /// paused time does not count.
    /// </summary>
    protected float CurrentWaveStartTime;
    /// <summary>
    /// Largest wave number among the current area's enemies, recomputed in ResetWaveAndCheckBoss.
    /// </summary>
    protected int MaxWave;
	/// <summary>
	/// Time.time when the current area's fight began; BattleBegin zeroes it when the fight ends.
	/// </summary>
	public float BattleBeginStartTime;
	/// <summary>
	/// Set only by the first BattleBegin, while it is still zero or below, so it keeps the start of
	/// the whole battle.
	/// </summary>
	public float BattleStartTime;

	/// <summary>
	/// Cloned for every unit created in this class: party heroes, friends, enemies and summons.
	/// </summary>
	public GameObject UnitPrefab;

    /// <summary>
    /// Key handed to the CryptoFloat that stores clearArea.
    /// </summary>
    public static readonly string keyC = "clear_area";

    private CryptoFloat ClearArea = new CryptoFloat(keyC, 0);
    /// <summary>
    /// Advanced by BattleMoving and compared with MaxArea to decide whether a clear ends the
    /// battle.
    /// </summary>
    protected int CurrentArea = 1; //시작 아레아

    /// <summary>
    /// Scene order is kept here; FindPlayerStartPoint returns the first match in this order.
    /// </summary>
    protected List< SpawnPoint > ListSpawnPoints = new List< SpawnPoint >();
    /// <summary>
    /// Keyed by SpawnPoint.Index; Dictionary.Add throws if two points share an Index.
    /// </summary>
    protected Dictionary< int, SpawnPoint > DictSpawnPoints = new Dictionary< int, SpawnPoint >();
	/// <summary>
	/// Every unit that this class creates is appended here through AddUnit, whatever its team, area
	/// or spawn state.
	/// </summary>
	protected List< Unit > ListUnit = new List< Unit >();
	[HideInInspector]
	public List< Unit_Friend > ListFriendUnit = new List< Unit_Friend >();
    [HideInInspector]
    public List<Unit> MyUnit = new List<Unit>();
	/// <summary>
	/// Rebuilt by ChangeArea and kept free of duplicates by AddCurrentAreaUnit; nearly every query
	/// below iterates it.
	/// </summary>
	protected List< Unit > CurrentAreaUnits = new List< Unit >();

	/// <summary>
	/// Init subscribes SetLastDiedEnemy to this delegate.
	/// </summary>
	public UnitDelegate UnitDiedCallbacks;
    /// <summary>
    /// Invoked at the end of ChangeArea, after the unit list and the trigger have been updated.
    /// </summary>
    public EmptyDelegate ChangedAreaCallbacks;
    public BattleResultDelegate BattleResultCallbacks = null;

    public UIBattleMain BattleUI;
    protected ScreenChanger screenChanger;
    /// <summary>
    /// Makes the first Update call only start the screen fade-in and return.
    /// </summary>
    protected bool bIsStartedFadeIn;

    public CameraMover cameraMover;
    /// <summary>
    /// Collected by tag in Start; SetActiveCurrentTrigger activates only the entry whose AreaIndex
    /// matches the current area.
    /// </summary>
    AreaTrigger[] triggers;
    public Vector3 vCurrentAreaTriggerPos;
    /// <summary>
    /// Looked up in Init and may be null, in which case the lighting properties return fixed
    /// defaults.
    /// </summary>
    CharacterLightSetting chLightSetting;
    /// <summary>
    /// Scratch vector reused by characterShadowDirection.
    /// </summary>
    Vector3 vShadowDirection;

    /// <summary>
    /// Saved by TimePause so that TimeResume restores the exact scale that was in effect.
    /// </summary>
    private float TimeScaleWhenPause = 1.0f;
    /// <summary>
    /// Absolute Time.time deadline of a skill pause; 0 means no skill pause is active.
    /// </summary>
    public float PauseTimer = 0f;
    /// <summary>
    /// Counts Pause calls since the last Resume; UpdatePause resumes early when it is 0.
    /// </summary>
    public int PauseCallerCount = 0;

    public CinematicEventController cinematicEventController = null;
    /// <summary>
    /// Cleared at the start of BattleReady and set by CompletedCinematicEvent or directly when no
    /// cinematic plays.
    /// </summary>
    protected bool bEndCinematicEvent;

    /// <summary>
    /// Tracks TimePause/TimeResume only; the unit-level Pause/Resume pair does not touch it.
    /// </summary>
    private bool    bIsPause;
    /// <summary>
    /// Set at the end of DownloadDYN, whether or not a download took place.
    /// </summary>
    private bool    bDownloadedDYN = false;

    /// <summary>
    /// True while CinematicVictory runs; Update refuses to open the pause window during that time.
    /// </summary>
    public bool     bCinematicVictory;

    /// <summary>
    /// Reset to 1000 in Init.
    /// </summary>
    public int CurrentUnitIndex = 1000;

    /// <summary>
    /// Recorded by SetLastDiedEnemy; CinematicVictory focuses the camera on this unit.
    /// </summary>
    protected Unit LastDiedEnemy;
    public static readonly float gameFastSpeed = 1.6f;
    public static float currentGameSpeed = 1.0f;
    //############################################################
    // properties.
    public static GameController gc
	{
		get
		{
			return GC;
		}
	}

    /// <summary>
    /// Highest area cleared so far; kept in a CryptoFloat and cast back to int on read, so any
    /// fraction is truncated.
    /// </summary>
    public int clearArea { get { return (int)ClearArea.value; } set { ClearArea.value = value; } }
	public int currentArea { get { return CurrentArea; } }
	/// <summary>
	/// True exactly when ResetWaveAndCheckBoss found a boss in the current area.
	/// </summary>
	public bool isBossArea { get { return ( null != unitBoss ); } }
    /// <summary>
    /// Base battles return false; subclasses can override.
    /// </summary>
    public virtual bool isCheck{get{return false;}}
    public int currentWave{get{return CurrentWave;}}
    public virtual bool IsChangeCameraMode { get { return true; } }

    /// <summary>
    /// Set by SetActiveCurrentTrigger and null until the first ChangeArea; BattleWaiting
    /// dereferences it.
    /// </summary>
    public AreaTrigger currentTrigger { get; private set; }

    /// <summary>
    /// Keeps only the yaw of the shadow light's local rotation, e.g. (30, 120, 5) becomes (0, 120,
    /// 0); returns zero when no light setting exists.
    /// </summary>
    public Vector3 characterShadowDirection
    {
        get
        {
            if (chLightSetting == null)
                return Vector3.zero;

            vShadowDirection = chLightSetting.ShadowLightObject.transform.localEulerAngles;
            vShadowDirection.x = 0;
            vShadowDirection.z = 0;
            return vShadowDirection;
        }
    }

    /// <summary>
    /// Falls back to white when the scene has no CharacterLightSetting.
    /// </summary>
    public Color characterLightColor
    {
        get 
        {
            if (chLightSetting == null)
                return Color.white;

            return chLightSetting.LightColor;
        }
    }

    /// <summary>
    /// Falls back to 1 when the scene has no CharacterLightSetting.
    /// </summary>
    public float characterLightIntensity
    {
        get
        {
            if(chLightSetting == null)
                return 1.0f;
            
            return chLightSetting.LightIntensity;
        }
    }


    //############################################################
    // virtual methods.
    protected void CompletedCinematicEvent() 
    {
        bEndCinematicEvent = true;
    }

    public bool isPause{	get{	return bIsPause;	}	}

    /// <summary>
    /// Freezes game time by setting timeScale to 0 and remembers the previous scale for TimeResume.
    /// </summary>
    public virtual void TimePause()
    {
        TimeScaleWhenPause = Time.timeScale;
        Time.timeScale = 0.0f;
        bIsPause = true;
    }

    public virtual void TimeResume()
    {
        Time.timeScale = TimeScaleWhenPause;
        bIsPause = false;
    }

	/// <summary>
	/// Clears the static instance so gc returns null once this battle object is gone.
	/// </summary>
	protected virtual void OnDestroy()
	{
		GC = null;
	}

	/// <summary>
	/// GC is assigned before Init, because the buff helpers that Init calls reach units through the
	/// static GC reference.
	/// </summary>
	protected virtual void Awake()
	{
		Unit.bShowErrorMessage = false;

		GC = this;

        // Resets the stored cleared-area count for the new battle.
        clearArea = 0;
        gameObject.AddComponent< PlayerController >();
		
		Init();
	}

    // 동/서 대전에서 체력 자연 회복 비율을 2배로 하기 위해.
    public virtual float GetManaRegenRate()
    {
        return 1.0f;
    }

    // 동/서 대전에서 공격력과 체력량을 4배로 하기 위해.
    public virtual float GetDamageAmplification()
    {
        return CalculateGameManager.instance.GetCalculateGame().GetDefaultDamageAmplification();
    }

	/// <summary>
	/// Runs after Awake/Init, so all units already exist when navigation is scanned and BattleTick
	/// starts.
	/// </summary>
	protected virtual void Start()
	{
        LoadingController.ReassignShaders();

        // 몹만들어 놓은 것을 풀로 만들기 위해 미리 호출을 해둔다.
        // 이걸로 하면 메모리는 아껴지지만 로딩은 좀 길어진다.
        // 안드로이드와 ios 빌드 모두 로딩 시간이 살짝 길어지게 됬다.
        // 로딩 시간 vs 메모리 트레이드 오프 !
        MeshPool.instance.Print();

        // Clears downloaded loading images before the forced garbage collection below, so that
        // collection can reclaim them.
        Singleton<DownloadLoadingImageManager>.instance.Clear();

        // 메모리 정리하는 시간 !
        System.GC.Collect();

        screenChanger = ScreenChanger.GetScreenChanger();

        // Rebuilds the pathfinding graph for this scene before any unit starts moving.
        AstarPath.active.Scan();

		// Uses the inspector-assigned camera mover if present, otherwise searches the scene for
		// one.
		if(null == cameraMover)
		{
			cameraMover = FindObjectOfType(typeof(CameraMover)) as CameraMover;
		}

		// Triggers are gathered before BattleTick starts, because the first state calls
		// ChangeArea, and ChangeArea walks the triggers array.
		GameObject[] gameObjs = GameObject.FindGameObjectsWithTag(AreaTrigger.tagName);
		cinematicEventController = FindObjectOfType(typeof(CinematicEventController)) as CinematicEventController;
        triggers = new AreaTrigger[gameObjs.Length];
        for (int i = 0; i < gameObjs.Length; ++i)
		{
			triggers[i] = gameObjs[i].GetComponent< AreaTrigger >();
		}

		// Starting BattleTick launches the state machine, beginning at the inspector/default
		// battleState, normally BattleWaiting.
		StartCoroutine(BattleTick());


        // Paired with the Disable call in ReturnLobby.
        LockScreenManager.instance.Enable();
	}

    //DYN 돌아가는 버전에서 밸런스 체크 위해 dyn다운로드.
    IEnumerator DownloadDYN()
    {
        if (false == string.IsNullOrEmpty(Singleton<VersionChecker>.instance.dllURL))
        {
            CalculateGameManager instance = CalculateGameManager.instance;
            if (instance.bytes == null ||
                (Singleton<VersionChecker>.instance.dllDownloadCount > 0 && instance.count > Singleton<VersionChecker>.instance.dllDownloadCount))
            {
                using (WWW www = new WWW(Singleton<VersionChecker>.instance.dllURL))
                {
                    yield return www;

                    // On a failed request the method throws only when no bytes are cached at all;
                    // otherwise the previous bytes remain in use.
                    if (string.IsNullOrEmpty(www.error) == false)
                    {
                        if (instance.bytes == null)
                        {
                            throw new System.DllNotFoundException(Singleton<VersionChecker>.instance.dllURL + " : " + www.error);
                        }
                    }
                    else
                    {
                        instance.bytes = www.bytes;
                        instance.count = 0;
                    }
                }
            }
            else
            {
                // Counts one more battle that reused the cached bytes.
                ++instance.count;
            }
        }

        bDownloadedDYN = true;

        yield return null;
    }

    //############################################################
    // Tick.

    IEnumerator BattleTick()
    {
        Singleton<BattleReporter>.instance.Begin();
        while (battleState != GameController.BattleState.BattleExit)
        {
            yield return StartCoroutine( battleState.ToString() );
        }
        yield return StartCoroutine(CalculateGameManager.instance.GetCalculateGame().End(this));
    }

    /// <summary>
    /// Blends timeScale from its current value to WantedTimeScale over fChangeTime seconds of real
    /// time. fixedDeltaTime follows the scale but never exceeds the given value, e.g. 0.02 at scale
    /// 0.2 gives 0.004, and at scale 1.6 gives min(0.02, 0.032) = 0.02.
    /// </summary>
    IEnumerator ChangeTimeScale(float WantedTimeScale, float FixedDeltaTime, float fChangeTime = 1.0f)
    {
        var fStartTime = Time.realtimeSinceStartup;
        var fCurrentTimeScale = Time.timeScale;
        while (true)
        { 
            // Real time is used because scaled time would crawl while the scale itself is being
            // lowered.
            var fFactor = ( Time.realtimeSinceStartup - fStartTime ) / fChangeTime;
            // Snaps to the exact target on the last step so the interpolation cannot stop short.
            if ( fFactor >= 1.0f )
            {
                Time.timeScale = WantedTimeScale;
                Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
                break;
            }
            Time.timeScale = Mathf.Lerp( fCurrentTimeScale, WantedTimeScale, fFactor );
            Time.fixedDeltaTime = Mathf.Min(FixedDeltaTime, FixedDeltaTime * Time.timeScale);
            yield return null;
        }
    }

    //전투 검증을 했다 다고 전달.
    public void BattleCheck()
    {
        // Runs the calculate-game's WhySoSerious coroutine on this object.
        StartCoroutine(CalculateGameManager.instance.GetCalculateGame().WhySoSerious());
    }

    //마지막 적 죽은 것을 느리게 보여줌.
    protected IEnumerator CinematicVictory()
    {
        if (null != LastDiedEnemy)
        {
            bCinematicVictory = true;

            LastDiedEnemy.ExtendDisappearTime(0.0f);

            // Saved before slowing down so that the second ChangeTimeScale returns to the exact
            // previous values.
            var SavedTimeScale = Time.timeScale;
            var SavedFixedDeltaTime = Time.fixedDeltaTime;
            StartCoroutine(ChangeTimeScale(0.2f, SavedFixedDeltaTime, 0.5f));

            cameraMover.SetFollower(LastDiedEnemy);
            cameraMover.FinishMode();
            cameraMover.followDistance = 7.0f;

            // Waits in real time because WaitForSeconds uses scaled time; at a scale of 0.2, two
            // scaled seconds would last ten real ones.
            var fEndTime = Time.realtimeSinceStartup + 2.0f;
            while (fEndTime > Time.realtimeSinceStartup)
                yield return null;

            StartCoroutine(ChangeTimeScale(SavedTimeScale, SavedFixedDeltaTime, 1.0f));

            fEndTime = Time.realtimeSinceStartup + 1.2f;
            while (fEndTime > Time.realtimeSinceStartup)
                yield return null;
        }
        // Cleared on both paths, so Update re-enables the pause key even when no cinematic played.
        bCinematicVictory = false;
    }

    /// <summary>
    /// Moves the battle to iAreaIndex. ResetWaveAndCheckBoss runs first because the loop below
    /// depends on the fresh currentWave (0) and unitBoss. CurrentAreaUnits is then rebuilt:
    /// player-side units join whatever their area is, as long as they are alive and spawned;
    /// enemies join only when they match the new area and wave, are not summons, have no spawn
    /// delay, and are not a boss waiting for its cinematic.
    /// </summary>
    protected void ChangeArea(int iAreaIndex)
    {
        CurrentArea = iAreaIndex;
        if (null != BattleUI)
        {
            BattleUI.BattleRound.SetCurArea(currentArea);
        }

        ResetWaveAndCheckBoss();

        //해당 아레아의 유닛들을 스폰!
        CurrentAreaUnits.Clear();
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);

            // Team 0 is the player side; these units already exist in the world, so they are only
            // listed, not spawned.
            if (ut.GetTeamIndex() == 0)
            {
                if (ut.isDied || false == ut.isSpawn)
                    continue;

                AddCurrentAreaUnit(ut);
            }
            else
            {
                if (ut.isSummon)
                    continue;
                if (ut.area != currentArea)
                    continue;

                if ( ut.wave != currentWave )
                    continue;

                // Delayed enemies are left for UpdateCurrentAreaUnits, which spawns them once
                // their delay has passed since the wave started.
                if (ut.shouldSpawnTime > 0.0f)
                {
                    continue;
                }
                // The boss is held back here; BattleReady adds it after its cinematic finishes.
                if (false == bSpawnBossBeforeCinema && unitBoss == ut)
                    continue;

                ut.Spawn(true);
                AddCurrentAreaUnit(ut);
            }
        }

        SetActiveCurrentTrigger();

        if (null != ChangedAreaCallbacks)
        {
            ChangedAreaCallbacks();
        }
    }

    /// <summary>
    /// Activates the trigger of the current area and deactivates any other active one. If several
    /// triggers share the index, the last one wins currentTrigger; if none matches, currentTrigger
    /// keeps its previous value.
    /// </summary>
    protected void SetActiveCurrentTrigger()
    {
        for (int i = 0; i < triggers.Length; ++i)
        {
            if (triggers[i].AreaIndex == currentArea)
            {
                triggers[i].gameObject.SetActive(true);
                vCurrentAreaTriggerPos = triggers[i].transform.position;
        
                currentTrigger = triggers[i];
            }
            else if (triggers[i].gameObject.activeSelf)
            {
                triggers[i].gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Averages, over living, spawned, non-summon player units, the time each needs to walk from
    /// its feet to the next spawn point after its own, then returns the reciprocal. Example: walks
    /// of 4 s and 6 s average 5 s, giving a speed of 0.2. With no qualifying unit the speed is 1.
    /// </summary>
    float CalcCameraMoveSpeed()
    {
        float fTotalMoveTime = 0.0f;
        float fMoveTime = 0.0f;
        int iCount = 0;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GetCurrentAreaUnit(i);
            if(ut.GetTeamIndex() == 0 && !ut.isDied && ut.isSpawn && !ut.isSummon)
            {
                SpawnPoint sp = GetSpawnPoint(ut.spawnPointIndex);
                SpawnPoint spNext = GetSpawnPoint(sp.NextMoveIndex);
                fMoveTime = Vector3.Distance(ut.GetFeetPosition(), spNext.transform.position);
                fMoveTime /= ut.GetMoveSpeed();
                fTotalMoveTime += fMoveTime;
                ++iCount;
            }
        }

        if(iCount > 0)
        {
            fTotalMoveTime /= (float)iCount;
            return 1.0f / fTotalMoveTime * 1.0f;    // 살짝 카메라가 상대적으로 천천히 가는 느낌을 주기 위해.
        }

        return 1.0f;
    }

    /// <summary>
    /// Ends the battle when the final area is already current. Otherwise it advances one area,
    /// orders everyone toward it, and then polls every 0.1 s until the camera arrives and all
    /// living current-area units wait. Only then does it stamp the new area on the player side.
    /// </summary>
    protected virtual IEnumerator BattleMoving()
    {
        if ( currentArea == MaxArea )
        {
            battleState = BattleState.BattleExit;
            ChangeStateAIControllers( AIController.State.Exit, -1, false );
            yield break;
        }

        // The increment must come before ChangeArea, which reads currentArea to select the new
        // area's enemies and trigger.
        CurrentArea += 1;
        
        ChangeArea( currentArea );

        ChangeStateAIControllers(AIController.State.MoveNextArea, 0, false);
        // The short wait lets the new AI state take effect before move times are measured for the
        // camera speed.
        yield return new WaitForSeconds(0.1f);

        cameraMover.speed = CalcCameraMoveSpeed();
        cameraMover.NextIndex += 1;
        // Tells the camera whether the area it is heading to has a boss, as determined by the
        // ChangeArea call above.
        cameraMover.isNextBossView = isBossArea;

        while (true)
        {
            for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
            {
                Unit ut = GetCurrentAreaUnit(i);

                // Re-issues the move order to living player units that are still able to move
                // (controller enabled, spawn point above 0) but have drifted into another state,
                // e.g. after being interrupted.
                if (ut.GetTeamIndex() == 0 && false == ut.isDied && ut.characterCtrl.enabled && ut.spawnPointIndex > 0)
                {
                    if ((AIController.State.MoveNextArea != ut.GetAIState()) &&
                        (AIController.State.Wait != ut.GetAIState()))
                        ut.ChangeAIState(AIController.State.MoveNextArea, false);
                }
            }

            // CheckStateAIControllers looks at every living unit in CurrentAreaUnits, the new
            // area's enemies included, not just the player side.
            if (cameraMover.IsReachedTarget(cameraMover.NextIndex) && CheckStateAIControllers(AIController.State.Wait, false))
            {
                battleState = BattleState.BattleReady;
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        CompletedMoveArea();
    }

    /// <summary>
    /// Stamps currentArea on every living unit outside team 1, so same-area checks such as
    /// IsValidEnemy treat the player side as present in the new area.
    /// </summary>
    protected virtual void CompletedMoveArea()
    {
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);
            if (ut.isDied || ut.GetTeamIndex() == 1)
                continue;

            ut.area = currentArea;
        }
    }

    /// <summary>
    /// First state of a battle. It sets up the starting area, waits until all units idle, then
    /// sends the party toward the area trigger. The camera is only pointed at the area once enough
    /// units stand inside the trigger; the state ends when the camera has arrived and everyone
    /// waits again.
    /// </summary>
    protected virtual IEnumerator BattleWaiting()
    {
        ChangeArea(currentArea );

        // Lets the trigger start counting units; it is switched off again before the state ends.
        currentTrigger.bCheckStart = true;

        while (false == CheckStateAIControllers(AIController.State.Wait, false))
        {
            yield return new WaitForSeconds(0.5f);
        }

        ChangeStateAIControllers(AIController.State.MoveNextArea, 0, false);

        cameraMover.speed = 1.0f;
        yield return new WaitForSeconds(0.1f);

        int iStartCount = GetAliveMyUnitNum();
        // Half of the living party, but at least one, must enter the trigger: 5 alive gives 2, and
        // 1 alive gives max(1, 0) = 1.
        iStartCount = Mathf.Max(1, iStartCount/2);

        while (true)
        {
            if (cameraMover.IsReachedTarget(currentArea) && CheckStateAIControllers(AIController.State.Wait, false))
            {
                battleState = BattleState.BattleReady;
                break;
            }
            
            if(currentTrigger.UnitCount >= iStartCount)
            {
                if (cameraMover.NextIndex != currentArea)
                {
                    cameraMover.NextIndex = currentArea;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        currentTrigger.bCheckStart = false;
        CompletedMoveArea();
    }

    /// <summary>
    /// Plays the boss cinematic when needed, shows the start effect in the first area, then sets
    /// every living current-area unit to Ready and hands over to BattleBegin.
    /// </summary>
    protected virtual IEnumerator BattleReady()
    {
        float OldTimeScale = Time.timeScale;
        bEndCinematicEvent = false;
        if( null != unitBoss )
        {
            // The cinematic runs at normal speed; the previous scale is put back after it ends.
            Time.timeScale = 1.0f;
            if (null != SceneController.MapInfo)
            {
                TutorialManager.CheckScenario(ScenarioData.eEventType.Boss, SceneController.MapInfo.Index);
            }
            if (false == bSpawnBossBeforeCinema)
            {
                cinematicEventController.Play(CompletedCinematicEvent, unitBoss, Singleton<SpawnManager>.instance.iCurBossCinemaData);
            }
            else
            {
                bEndCinematicEvent = true;
            }
        }
        else
        {
            bEndCinematicEvent = true;
        }

        // Safe when there is no boss, since AddCurrentAreaUnit ignores null; if the boss was
        // already added in ChangeArea, it is not added twice.
        AddCurrentAreaUnit(unitBoss);
        
        while (false == bEndCinematicEvent)
        {
            yield return new WaitForSeconds(0.1f);
        }

        BattleUI.SetBoss(unitBoss);
        Time.timeScale = OldTimeScale;
        // The start effect stays up for the longest clip in its controller plus 0.3 s, e.g. clips
        // of 1.2 s and 0.8 s keep it for 1.5 s.
        if(null != BattleUI.FxStart && CurrentArea == 1)
        {
            BattleUI.FxStart.gameObject.SetActive(true);
            var ac = BattleUI.FxStart.runtimeAnimatorController;
            var animLength = 0f;
            for(int i=0; i<ac.animationClips.Length; ++i)
            {
                if(animLength < ac.animationClips[i].length)
                    animLength = ac.animationClips[i].length;
            }
            yield return new WaitForSeconds(animLength + 0.3f);
            BattleUI.FxStart.gameObject.SetActive(false);
        }

        if(TutorialManager.isScenario)
        {
            Singleton<TutorialManager>.instance.StartScenario();
        }

        //시작은 언제나 드래그 가능 하게 !
        cameraMover.enableDrag = true;

        yield return new WaitForSeconds(0.2f);

        // A team index of -1 addresses every team; only living units change state.
        ChangeStateAIControllers(AIController.State.Ready, -1, false);

        battleState = BattleState.BattleBegin;
    }

	/// <summary>
	/// Runs the fight of one area. Every 0.1 s it checks for a clear or a wipe before updating
	/// waves and delayed spawns, so the update never runs on the tick that ends the area.
	/// </summary>
	protected virtual IEnumerator BattleBegin()
	{
		cameraMover.enableDrag = true;
		areaClearType = AreaClearType.None;
		BattleBeginStartTime = Time.time;

        if (0.0f >= BattleStartTime)
        {
            BattleStartTime = Time.time;
        }

        // Tells every buff on every current-area unit that the fight phase has started.
        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
        {
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; ++j )
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }
        }

        if (TutorialManager.isTutorial)
        {
            Singleton<TutorialManager>.instance.StartTutorial();
        }
        else if (TutorialManager.isScenario)
        {
            Singleton<TutorialManager>.instance.StartScenario();
        }

		while (true)
		{
            areaClearType = CheckAliveUnits();
            if (areaClearType != AreaClearType.None)
            {
                break;
            }

            UpdateCurrentAreaUnits();

            yield return new WaitForSeconds(0.1f);
        }

        // Zeroing marks that no area fight is in progress.
        BattleBeginStartTime = 0.0f;
        battleState = BattleState.BattleEnd;
        cameraMover.enableDrag = false;
    }

    /// <summary>
    /// Finishes an area. After the last area's clear, the victory cinematic starts alongside this
    /// state. It waits until all living current-area units idle; after 3 s of real time it forces
    /// the wait state on every poll. On a clear it records progress and either exits or moves on; a
    /// fail always exits.
    /// </summary>
    protected virtual IEnumerator BattleEnd()
    {
        if ((AreaClearType.Clear == areaClearType) && (currentArea >= MaxArea))
        {
            BattleUI.ClearBattleUI();
            StartCoroutine(CinematicVictory());
        }

        float fTime = Time.realtimeSinceStartup;

        while (false == CheckStateAIControllers(AIController.State.Wait, false))
        {    
            // Real time is used here because CinematicVictory may have slowed the game down.
            if(Time.realtimeSinceStartup - fTime > 3.0f)
            {
                ChangeStateAIControllers(AIController.State.Wait, 0, false);
            }

            if (currentArea >= MaxArea)
            {
                for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
                {
                    Unit ut = GetCurrentAreaUnit(i);
                    // Compares exact runtime types, so subclasses such as towers or summons count
                    // as not alive-type and are killed once the final area is reached.
                    bool bAliveType = ut.GetType() == typeof(Unit) || ut.GetType() == typeof(Unit_FakeMine);
                    if ((ut.area != currentArea) || ( false == bAliveType ))
                    {
                        if (false == ut.isDied)
                            ut.Died();
                    }
                }
            }

            yield return new WaitForSeconds(0.5f); 
        }

        // clearArea is written before LocalClearAreaProc, which reads it to look up level-ups.
        if (AreaClearType.Clear == areaClearType)
        {
            clearArea = CurrentArea;
            LocalClearAreaProc();

            if (currentArea >= MaxArea)
            {
                battleState = BattleState.BattleExit;
            }
            else
            {
                battleState = BattleState.BattleMoving;
            }
        }
        else
        {
            BattleUI.ClearBattleUI();
            battleState = BattleState.BattleExit;
        }
    }

    /// <summary>
    /// The enemy check comes first, so an area where both sides are gone at once counts as a clear.
    /// </summary>
    protected virtual AreaClearType CheckAliveUnits()
	{
        if (GetAliveEnemyNum() == 0)
		{
			return AreaClearType.Clear;
		}

        if (GetAliveMyUnitNum() == 0)
		{
			return AreaClearType.Fail;
		}

		return AreaClearType.None;
    }

    /// <summary>
    /// Counts only the party heroes in MyUnit; friends and summons never prevent a Fail.
    /// </summary>
    protected virtual int GetAliveMyUnitNum()
    {
        int iCount = 0;
        for (int i = 0; i < MyUnit.Count; ++i)
        {
            if (MyUnit[i].isDied == false)
                ++iCount;
        }
        return iCount;
    }

    /// <summary>
    /// Counts living units in CurrentAreaUnits whose real team differs from iTeamIndex, so passing
    /// 0 counts the opposing side. Summons are skipped unless bExcludeSummon is false.
    /// </summary>
    public int GetAliveUnitNum(	int iTeamIndex, 
								bool bExcludeSummon = true)
	{
		int iCount = 0;
		for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
		{   
			Unit ass = GetCurrentAreaUnit(i);
			if ((bExcludeSummon) && (ass.isSummon))
				continue;

			if (ass.GetRealTeamIndex() != iTeamIndex && !ass.isDied)
			{
				iCount++;
			}
		}

		return iCount;
	}

    /// <summary>
    /// Counts living current-area units on any real team other than 0, summons included.
    /// </summary>
    protected virtual int GetAliveEnemyNum()
    {
        int iCount = 0;
        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GetCurrentAreaUnit(i);
            if (ut.GetRealTeamIndex() != 0 && !ut.isDied)
            {
                iCount++;
            }
        }

        return iCount;
    }

    /// <summary>
    /// Linear search over the party; returns null when no hero has that uid.
    /// </summary>
    public Unit GetMyUnitByUID(long HeroUID)
    {
        for ( int i = 0; i < MyUnit.Count; ++i )
        {
            if (MyUnit[i].heroInfo.uid == HeroUID)
            {
                return MyUnit[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A negative iTeamIndex selects every team; bIsDied chooses whether living (default) or dead
    /// units get the state.
    /// </summary>
    protected void ChangeStateAIControllers(AIController.State InState, int iTeamIndex = -1, bool bIsDied = false )
    {
        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GetCurrentAreaUnit(i);
            if (ut.GetTeamIndex() == iTeamIndex || iTeamIndex < 0)
            {
                if (ut.isDied == bIsDied)
                {
                    ut.ChangeAIState(InState, false);
                }
            }
        }
    }

    /// <summary>
    /// True when every unit whose isDied equals bIsDied is already in InState; units of the other
    /// life state are ignored, and an empty list gives true.
    /// </summary>
    protected bool CheckStateAIControllers(AIController.State InState, bool bIsDied = false)
    {
        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GetCurrentAreaUnit(i);

            if (ut.GetAIState() != InState && ut.isDied == bIsDied)
            {
                return false;
            }

        }

        return true;
    }

    /// <summary>
    /// Advances the wave and spawns delayed enemies. A wave is finished once no enemy of this area
    /// and wave is still pending, where an enemy that has not spawned yet also counts as pending. A
    /// wave number with no enemies at all is passed on the next tick.
    /// </summary>
    protected virtual void UpdateCurrentAreaUnits()
    {
        // Wave Update
        // 현재 Wave에 소환 몬스터 중에 살아 있는 몬스터가 있는지 체크.
        // 현재 Wave에 소환 몬스터가 한명도 없으면 wave ++;

        int iCount = 0;
        for (int i = 0; i < ListUnit.Count; ++i)
        {
            Unit ut = ListUnit[i];

            if (ut.GetTeamIndex() == 0) continue;
            // Skips enemies of other areas or waves, and enemies already spawned and dead;
            // whatever remains keeps the wave open.
            if (ut.area != currentArea || (ut.isSpawn && ut.isDied) || ut.wave != currentWave) continue;


            ++iCount;
            break;
        }

        // Restarting the wave clock here means the delays of the next wave count from this moment.
        if (0 == iCount)
        {
            CurrentWave++;
            CurrentWaveStartTime = Time.time;
        }

        // 유닛들의 spawn time 체크, 유닛 소환.
        for (int i = 0; i < ListUnit.Count; ++i)
        {
            Unit ut = ListUnit[i];

            if (ut.GetTeamIndex() == 0) continue;
            if (ut.area != CurrentArea) continue;
            // Only enemies with a spawn delay are handled here; undelayed ones were spawned by
            // ChangeArea or at setup.
            if (ut.shouldSpawnTime <= 0) continue;

            // spawn 되었는지 체크
            if (ut.isSpawn)
            {   
                // 귀환하도록.
                if (false == ut.isDied && AIController.State.Wait == ut.GetAIState())
                {
                    ut.ChangeAIState(AIController.State.MoveToBattleArea, true);
                }
            }
            else
            {
                // 시간 check.
                // 시간이 되면 소환.
                if (ut.wave == currentWave && CurrentWaveStartTime + ut.shouldSpawnTime <= Time.time)
                {
                    ut.Spawn(true);
                }
            }
        }
    }

    /// <summary>
    /// While a skill pause is active, it resumes once the deadline passes or the caller count drops
    /// to 0. Otherwise it shifts the wave clock by the frame time so that delayed spawns keep their
    /// schedule.
    /// </summary>
    protected virtual void UpdatePause()
    {
        if (PauseTimer > 0.0f)
        {
            if (PauseTimer < Time.time || PauseCallerCount == 0)
            {
                Resume();
            }
            else
            {
                CurrentWaveStartTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// The first frame only starts the screen fade and returns; from then on each frame checks the
    /// skill-pause timer and the Escape key.
    /// </summary>
    protected virtual void Update()
    {
        if (false == bIsStartedFadeIn)
        {
            if (null != screenChanger)
                screenChanger.StartScreenChanger();

            bIsStartedFadeIn = true;
            return;
        }
    
        UpdatePause();
        
        // for PC
        if (false == UIButton.DisableAll && false == WaitingIndicator.PlayIndicator)
        {
            if (false == TutorialManager.isTutorial && 
                false == bCinematicVictory &&
                false == Popup_DestinyRandomBox.isGambling)
            {
                // Because && short-circuits, PressBackKeyLastPrefabUI runs only after Escape was
                // pressed and no lock screen is shown; when it returns true, the pause window
                // stays closed.
                if ( Input.GetKeyDown(KeyCode.Escape) && false == LockScreenManager.instance.IsLockScreen() && false == Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI())
                {
                    Popup_PauseWindow.instance.OpenWindow(Callback_PauseWindow);
                }
            }
        }
    }

    /// <summary>
    /// bResult is not used; the lock-screen button is refreshed whenever the window reports back.
    /// </summary>
    public virtual void Callback_PauseWindow(bool bResult)
    {
        if(null != BattleUI)
        {
            BattleUI.SetActiveButton_LockScreen();
        }
    }

    /// <summary>
    /// Leaves the battle without a result. It rolls back hero changes, drops battle gains and party
    /// data, stops all coroutines on this object (BattleTick included, so End never runs), then
    /// fades out and loads the loading scene.
    /// </summary>
    public virtual void ReturnLobby()
    {
        Singleton<AccountInfo>.instance.BattleGain.RollbackHeroInfo();
        Singleton<AccountInfo>.instance.BattleGain.ClearAll();
        Singleton<AccountInfo>.instance.Kabbalah.KabbalahStat = null;
        Singleton<AccountInfo>.instance.EnemyParty.Clear();
        Singleton<AccountInfo>.instance.PartyManager.PartyFriendClear();
        Singleton<AccountInfo>.instance.PauseGlobalBuff(false);

        Singleton<MusicManager>.instance.StopAllMusic( 1.0f );

        AutoRestartManager.ForceDelete();
        LockScreenManager.instance.Disable();

        StopAllCoroutines();
        screenChanger.FadeOut(0.3f, CompletedFadeOut);
    }

    /// <summary>
    /// Time.timeScale is forced back to 1 because a pause or slow motion could still be active when
    /// the scene changes.
    /// </summary>
    void CompletedFadeOut()
    {
        Time.timeScale = 1.0f;
        Utility.Game.CleanBattlePool();
        LoadingController.SetLoadSceneInfo(null);
        UIBattleMain.DtBigBossEndTime = System.DateTime.MinValue;
        UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingController.LoadingScene);
    }

	/// <summary>
	/// Opens the result window only when map data exists, passing every party uid and the number of
	/// dead heroes. Battle gains are kept in the two star dungeon modes and cleared in all other
	/// modes.
	/// </summary>
	public virtual void Exit()
	{
        Singleton<AccountInfo>.instance.PartyManager.PartyFriendClear();

        Singleton<MusicManager>.instance.StopAllMusic( 1.0f );

        int iDiedCount = 0;
        long[] iHeroes = new long[MyUnit.Count];
        for (int i = 0; i < iHeroes.Length; ++i)
        {
            iHeroes[i] = MyUnit[i].heroInfo.uid;   

            if ( MyUnit[i].isDied )
            {
                ++iDiedCount;
            }
        }


        ResMap MapInfo = SceneController.MapInfo;

        if (null != MapInfo)
        {
            BattleUI.OpenResultWindow(MapInfo, clearArea, MaxArea, iHeroes, iDiedCount);
        } 

        if(SceneController.Mode != eBattleMode.STAR_AWAKEN_DUNGEON && SceneController.Mode != eBattleMode.STAR_HERO_DUNGEON)
        {
            Singleton<AccountInfo>.instance.BattleGain.ClearAll();
        }
        
        AlarmManager.instance.BattleEnd();
	}

    /// <summary>
    /// Scans every non-player unit assigned to the current area. MaxWave becomes the largest wave
    /// number found; each boss-type unit found replaces unitBoss and reruns CheckBossCinemaShow, so
    /// the last boss in ListUnit order wins.
    /// </summary>
    protected virtual void ResetWaveAndCheckBoss()
    {
        CurrentWave = 0;

        MaxWave = 0;
        unitBoss = null;
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GetUnit(i);
            if (ut.GetTeamIndex() == 0 || ut.area != currentArea)
                continue;

            if (ut.wave > MaxWave)
                MaxWave = ut.wave;

            if (ut.res_Creature.Type == ResCreature.eType.Boss)
            {
                unitBoss = ut;
                CheckBossCinemaShow();
            }
        }
    }

    /// <summary>
    /// The boss is pre-spawned without a cinematic only when the CT_DoNotBossShow config is true
    /// and, in story mode, the map has already been cleared; every other case plays the cinematic.
    /// </summary>
    protected virtual void CheckBossCinemaShow()
    {
        bSpawnBossBeforeCinema = false;
        if (false == ConfigManager.instance.GetWantedBool(ConfigType.CT_DoNotBossShow))
        {
            return;
        }

        if (SceneController.Mode == eBattleMode.STORY)
        {
            if (false == Singleton<AccountInfo>.instance.stage.IsClearedMap(SceneController.MapInfo))
            {
                return;
            }
        }    

        bSpawnBossBeforeCinema = true;
    }

    public Unit lastDiedEnemy { get { return LastDiedEnemy; } }
    /// <summary>
    /// Records an enemy death only during BattleBegin, only for a real team above 0, and never for
    /// summons, so CinematicVictory focuses on a regular enemy.
    /// </summary>
    protected virtual void SetLastDiedEnemy(Unit ut)
    {
        if (battleState != BattleState.BattleBegin)
            return;

        if (ut.GetRealTeamIndex() <= 0)
            return;

        if (ut.isSummon)
            return;

        LastDiedEnemy = ut;
    }

	/// <summary>
	/// The order is required: InitSpawnPoints sets MaxArea and the spawn data that unit setup
	/// reads; buffs are applied after the units exist; InitBattleUI reads MaxArea. The camera
	/// attach delegate is invoked at most once and then cleared.
	/// </summary>
	protected virtual void Init()
	{
        CalculateGameManager.instance.GetCalculateGame().Init();
        AlarmManager.instance.BattleStart();

        chLightSetting = FindObjectOfType(typeof(CharacterLightSetting)) as CharacterLightSetting;

        Skill.TargetElementPool.Reset();
        
        CurrentUnitIndex = 1000;                
        
        InitSpawnPoints();
        SetupMyUnits();
        SetupFriends();
        ApplyUnitGlobalBuff();
        SetupEnemies();
        ApplyUnitKabbalah();
        // The constellation buff is skipped while that content is locked for the account.
        if (false == Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTALLATIONPARTY_BUFF))
        {
            ApplyUnitConstellationBuff();
        }
        Skill.ResetLeaderSkillPoint(0);
        Skill.ResetLeaderSkillPoint(1);

        InitBattleUI();

        if (null != SingletonUiInterface.AttachCameraDele)
            SingletonUiInterface.AttachCameraDele();
        SingletonUiInterface.AttachCameraDele = null;

        Singleton<UnitDamageHUDManager>.instance.Dummy();
        Singleton<UnitInfoHUDManager>.instance.Dummy();

        // Adds to the delegate, which is never reset in this method.
        UnitDiedCallbacks += SetLastDiedEnemy;
        Singleton<BattleReporter>.instance.Clear();
    }
    
    /// <summary>
    /// Creates one hero per party slot that holds a uid above 0. Each hero starts at the team-0
    /// start point of its slot, with area, wave and delay all 0, and is spawned at once.
    /// </summary>
    protected virtual void SetupMyUnits()
    {        
        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
        {            
            long iHeroUid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);

            if (iHeroUid <= 0) continue;

            GameObject unitObject = Instantiate(UnitPrefab) as GameObject;
            unitObject.name = string.Format(MyUnitNameFormat, i);

            Unit ut = unitObject.AddComponent< Unit >();
            HeroInfo Info = Singleton<AccountInfo>.instance.Heroes[iHeroUid];

            SpawnDataNonEncrypt data = new SpawnDataNonEncrypt();
            data.AreaIndex = 0;
            data.Wave = 0;
            data.SpawnTime = 0;
            data.SpawnPointIndex = FindPlayerStartPoint(0, i).Index;

            //유닛 생성 !
            ut.Create( this, Info, 0, data );

            //코스트는 반만 지님.
            ut.SetMana( ut.GetMaxMana() * 0.5f );

            AddUnit(ut);
            MyUnit.Add(ut);

            //최초 아레아의 유저는 스폰 되어 있다.
            ut.Spawn(true);
        }        
    }

    /// <summary>
    /// Creates a friend unit for each party friend that has hero info. Friends are registered in
    /// both lists but created unspawned.
    /// </summary>
    protected virtual void SetupFriends()
    {
        for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend.Count; ++i)
        {
            if (Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].hInfo == null) continue;

            int iResId = Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].hInfo.heroIndex;
            
            ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(iResId);
            GameObject unitObject = Instantiate(UnitPrefab) as GameObject;
            unitObject.name = res.Type.ToString();

            Unit_Friend ut = Unit_Friend.Create(unitObject, Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i].hInfo, this, 1);
            if ( null == ut ) continue;
            ListFriendUnit.Add(ut);
            AddUnit(ut);

            ut.Spawn(false);
        }
    }

    /// <summary>
    /// Builds enemies for every area index from 0 to MaxArea, hence the array length MaxArea + 1.
    /// Towers get the Unit_Tower component. Only enemies of the starting area or earlier, in wave 0
    /// and without delay, spawn immediately; the rest wait for ChangeArea or
    /// UpdateCurrentAreaUnits.
    /// </summary>
    protected virtual void SetupEnemies()
    {
        List< Unit >[] ListEnemies = new List<Unit>[MaxArea+1];

        for (int i = 0; i <= MaxArea; ++i)
        {
            ListEnemies[ i ] = new List< Unit >();

            List< SpawnData > ListEnemyData = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);

            for (int j = 0; j < ListEnemyData.Count; ++j)
            {
                GameObject unitObject = Instantiate(UnitPrefab) as GameObject;

                ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(ListEnemyData[j].UnitIndex);
                Unit ut = null;

                if(res.Type == ResCreature.eType.TowerA || res.Type == ResCreature.eType.TowerB)
                {
                    ut = unitObject.AddComponent<Unit_Tower>();
                }
                else
                {
                    ut = unitObject.AddComponent< Unit >();
                }
                
                unitObject.name = string.Format(EnemyNameFormat, i, j);

                var npcInfo = new NPCInfo(1, ListEnemyData[j].UnitIndex);
                npcInfo.level = ListEnemyData[j].UnitLevel;
                npcInfo.grade = ListEnemyData[j].UnitGrade;
                npcInfo.allSkillLevel = ListEnemyData[j].UnitSkillLevel;
                ut.Create( this, npcInfo, 1, ListEnemyData[j] );

                AddUnit(ut);

                if ( ListEnemyData[ j ].AreaIndex > CurrentArea || 0.0f < ListEnemyData[ j ].Wave || 0.0f < ListEnemyData[ j ].SpawnTime )
                {
                    ut.Spawn( false );
                }
                else
                {
                    ut.Spawn( true );
                }

                ListEnemies[ i ].Add( ut );
            }
        }

        SetupEnemiesDropInfo( ListEnemies );
    }

    /// <summary>
    /// Hands each area's loot to randomly chosen enemies of that area. List i uses the gain info
    /// for area i - 1. Each loot kind goes to one enemy and is zeroed; continue moves the next kind
    /// to the next enemy. Example: three enemies with gold, key and crystal get 10, 12 and 13
    /// respectively, whereas a single enemy gets all three.
    /// </summary>
    protected virtual void SetupEnemiesDropInfo(List< Unit >[] ListEnemies )
    {
        if ( null == ListEnemies || ListEnemies.Length <= 0 )
            return;

        for ( int i = 0; i < ListEnemies.Length; i++ )
        {
            if ( null == ListEnemies[ i ] || ListEnemies[ i ].Count <= 0 )
                continue;

            BattleGainInfo.AreaInfo Info = Singleton<AccountInfo>.instance.BattleGain.GetAreaInfo( i - 1 );

            if ( null == Info )
                continue;

            // Shuffling first makes the drop carriers random instead of following spawn order.
            Utility.Game.ListRandomShuffle< Unit >( ListEnemies[ i ] );

            for ( int j = 0; j < ListEnemies[ i ].Count; j++ )
            {
                Unit Enemy = ListEnemies[ i ][ j ];
                HeroInfo EnemyInfo = Enemy.heroInfo;

                if ( 0 < Info.iGold || 0 < Info.iLuckyGold )
                {
                    // Lucky gold takes precedence; a plain iGold amount is then handed to the next
                    // enemy, because iGold is still positive.
                    if ( 0 < Info.iLuckyGold )
                    {
                        EnemyInfo.AddDeadDropItem( 11 );
                        Info.iLuckyGold = 0;
                    }
                    else
                    {
                        EnemyInfo.AddDeadDropItem( 10 );
                        Info.iGold = 0;
                    }

                    // The last enemy does not continue, so every remaining loot kind also lands on
                    // it.
                    if ( j != ListEnemies[ i ].Count - 1 )
                        continue;
                }

                if ( 0 < Info.iKey )
                {
                    EnemyInfo.AddDeadDropItem( 12 );

                    Info.iKey = 0;

                    if ( j != ListEnemies[ i ].Count - 1 )
                        continue;
                }

                if ( 0 < Info.iCrystal )
                {
                    EnemyInfo.AddDeadDropItem( 13 );

                    Info.iCrystal = 0;

                    if ( j != ListEnemies[ i ].Count - 1 )
                        continue;
                }

            }
        }
    }
    
    protected void AddUnit(Unit ut)
    {
        ListUnit.Add(ut);
    }

    /// <summary>
    /// Starts at the slot's start point and follows the NextMoveIndex chain until a point belongs
    /// to AreaIndex. The start point itself is never tested, and null is returned once the chain
    /// breaks.
    /// </summary>
    public virtual SpawnPoint FindSpawnPointAreaBySlot(	int iTeamIndex,
                                                        int AreaIndex, 
														int iSlot )
    {
        SpawnPoint sp = FindPlayerStartPoint(iTeamIndex, iSlot);

        if ( null == sp )
            return null;

        while (null != sp)
        {
            sp = GetSpawnPoint(sp.NextMoveIndex);
            if (null == sp)
                return null;

            if ( sp.AreaIndex == AreaIndex )
            {
                return sp;
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the first player start point in scene order that matches both team and slot, or
    /// null.
    /// </summary>
    public SpawnPoint FindPlayerStartPoint(int iTeamIndex, int iSlot)
    {
        for (int i = 0; i < ListSpawnPoints.Count; ++i)
        {
            if (false == ListSpawnPoints[i].bIsPlayerStart) continue;
            if (ListSpawnPoints[i].TeamIndex != iTeamIndex) continue;

            if (ListSpawnPoints[ i ].SlotIndex == iSlot)
            {
                return ListSpawnPoints[ i ];
            }
        }

        return null;
    }

	public SpawnPoint GetSpawnPoint(int iIndex)
	{
		if (!DictSpawnPoints.ContainsKey( iIndex ))
		{
			return null;
		}

		return DictSpawnPoints[ iIndex ];
	}
    /// <summary>
    /// Finds spawn points by tag and hides them, indexes them by Index, and takes the highest
    /// AreaIndex as MaxArea. It then loads the map's spawn data and applies the party formation.
    /// </summary>
    protected virtual void InitSpawnPoints()
    {
        GameObject[] spObjects = GameObject.FindGameObjectsWithTag("SpawnPoint");

        ListSpawnPoints.Clear();
        DictSpawnPoints.Clear();
        MaxArea = 0;

        for (int i = 0; i < spObjects.Length; ++i)
        {
            SpawnPoint sp = spObjects[i].GetComponent<SpawnPoint>();
            // Hides the marker object; the SpawnPoint component stays usable through the lists.
            spObjects[i].SetActive(false);

            ListSpawnPoints.Add(sp);
            DictSpawnPoints.Add(sp.Index, sp);
            
            if (sp.AreaIndex > MaxArea)
            {
                MaxArea = sp.AreaIndex;
            }
        }

        ResMap map = SceneController.MapInfo;
        Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
        
        //진형에 따라서 미리 바꿔놔야 한다!!!
        InitSpawnPointByFormation();
    }

    /// <summary>
    /// Only formation-select modes with a non-normal formation add the changer, which rearranges
    /// spawn points before any unit is placed.
    /// </summary>
    protected virtual void InitSpawnPointByFormation()
    {
        if (false == Utility.Game.IsSelectFormationMode(SceneController.Mode))
            return;

        if(eRoomFormationType.eRoomFormationType_Normal == Singleton<AccountInfo>.instance.PartyManager.party.GetFormation())
            return;

        var spawnFormChanger = gameObject.AddComponent<SpawnFormationChanger>();
        spawnFormChanger.ChangeFormation();
    }

	/// <summary>
	/// Null is ignored; only the first occurrence is removed.
	/// </summary>
	public void RemoveCurrentAreaUnit(Unit ut)
	{
        if (null == ut)
            return;

		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			if (CurrentAreaUnits[i] == ut)
			{
				CurrentAreaUnits.Remove(ut);
				return;
			}
		}
	}

    /// <summary>
    /// Returns true only when the unit was actually added; null and duplicates are rejected.
    /// </summary>
    public virtual bool AddCurrentAreaUnit(Unit ut)
    {
        if (null == ut)
            return false;

        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
        {
            if (CurrentAreaUnits[i] == ut)
            {
                return false;
            }
        }

        CurrentAreaUnits.Add(ut);

        return true;
    }

	public Unit GetUnit(int i)
	{
		return ListUnit[i];
	}

    public int GetUnitNum()
    {
        return ListUnit.Count;
    }

    public int GetCurrentAreaUnitNum()
    {
        return CurrentAreaUnits.Count;
    }

	public Unit GetCurrentAreaUnit(int i)
	{
		return CurrentAreaUnits[i];
	}

	/// <summary>
	/// True when any living current-area unit is on a different team from ut.
	/// </summary>
	public virtual bool IsExistEnemy(Unit ut)
	{
        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
		{
			Unit ass = GetCurrentAreaUnit(i);
			if (ass.GetTeamIndex() == ut.GetTeamIndex() || ass.isDied)
			{
				continue;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// An enemy must share ut's area, be on another team, be alive and spawned, and not be frozen,
	/// ghosted or untargetable. Hidden enemies are excluded only when bCheckHidden is set and ut
	/// cannot detect them.
	/// </summary>
	public bool IsValidEnemy( Unit ut, Unit enemy, bool bCheckHidden = false )
	{
		if( 	( ut.area != enemy.area )
			||	( ut.GetTeamIndex() == enemy.GetTeamIndex() )
			||	( true == enemy.isDied )
			||	( false == enemy.isSpawn )
			||	( true == enemy.isIceMan )
			||	( true == enemy.isGhost )
			||	( true == enemy.isImpossibleTargeting ) )
		{
			return false;
		}

		if(bCheckHidden)
		{
			if ((true == enemy.isHidden) && (false == ut.isDetecting))
				return false;
		}

		return true;
	}

    /// <summary>
    /// Returns the targetable unit with the smallest maximum HP; ties keep the earlier unit, and
    /// null means nothing is targetable.
    /// </summary>
    public Unit GetUnit_LowMaxHP( Unit Owner, bool bFriendly, bool bCheckHidden = false )
    {
        Unit Result = null;
        double MinHP = double.MaxValue;

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); i ++ )
        {
            Unit Enemy = GC.GetCurrentAreaUnit( i );

            if ( true ==  Owner.IsCanTarget( Enemy, bFriendly, true, bCheckHidden, true ) )
            {
                double hp = Enemy.GetMaxHP();

                if ( MinHP > hp )
                {
                    MinHP = hp;
                    Result = Enemy;
                }
            }
        }

        return Result;
    }

    /// <summary>
    /// Uses the current/maximum HP ratio, so 300/1000 (0.3) beats 500/1000 (0.5). InNoCheckedUnit
    /// is skipped, e.g. the caster itself.
    /// </summary>
    public Unit GetUnit_LowHPRate( Unit Owner, bool bFriendly, Unit InNoCheckedUnit = null, bool bExcludeMinion = false )
    {
        double MinHPRate = double.MaxValue;
        Unit Result = null;

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); i ++ )
        {
            Unit Enemy = GC.GetCurrentAreaUnit( i );

            if ( InNoCheckedUnit == Enemy )
                continue;

            if ( false ==  Owner.IsCanTarget( Enemy, bFriendly, true, false, true, bExcludeMinion ) )
                continue;

            double HPRate = Enemy.GetHP() / Enemy.GetMaxHP();

            if ( MinHPRate > HPRate )
            {
                MinHPRate = HPRate;
                Result = Enemy;
            }
        }

        return Result;
    }

    /// <summary>
    /// Picks the targetable unit whose feet are farthest from the owner's feet.
    /// </summary>
    public Unit GetUnit_Far( Unit Owner, bool bFriendly = false, bool bCheckHidden = false, bool bExcludeMinion = false )
    {
        float farDistance = float.MinValue;
        Unit Result = null;

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); i ++ )
        {
            Unit Enemy = GC.GetCurrentAreaUnit( i );

             if ( false == Owner.IsCanTarget( Enemy, bFriendly, true, bCheckHidden, true, bExcludeMinion ) )
                continue;

            float dist = Vector3.Distance(  Owner.GetFeetPosition(),
                                            Enemy.GetFeetPosition() );

            if(dist > farDistance)
            {
                Result = Enemy;
                farDistance = dist;
            }
        }

        return Result;
    }

    /// <summary>
    /// Counts targetable units at or below the ratio, e.g. with 0.5, a unit at 50/100 HP is
    /// counted.
    /// </summary>
    public int GetCount_LowestHPRate( Unit ut, float fLowestHPRate, bool bFriendly = false, bool bCheckHidden = true )
    {
        int iCount = 0;
        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

            if (false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true ) )
                continue;

            float assHPRate = (float)(ass.GetHP() / ass.GetMaxHP());

            if (assHPRate <= fLowestHPRate)
            {
                ++iCount;
            }
        }

        return iCount;
    }

    /// <summary>
    /// Creates summon-type units only, returning null for any other type. The matching Create
    /// builds the unit, which is then registered and spawned at once.
    /// </summary>
    public virtual Unit Spawn(	int iResID, 
                                int iTeamIndex, 
                                ResCreature.eType InType, 
                                Vector3 vPos, 
                                Quaternion qRot, 
                                Unit InOwner = null,
                                Skill skSummon = null)
    {
        if( ResCreature.eType.Minion != InType && 
            ResCreature.eType.Clone != InType &&
            ResCreature.eType.Dummy != InType && 
            ResCreature.eType.Turret != InType &&
            ResCreature.eType.Minion_Marionette != InType)
        {
            return null;
        }

       
        ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(iResID);

        if ( 0 == ( int ) InType )
            InType = res.Type;
        
        GameObject Obj = Instantiate(UnitPrefab) as GameObject;

        Obj.name = InType.ToString();

        Unit Target = null;
        switch (InType)
        {
        case ResCreature.eType.Minion:
            Target = Minion.Create(Obj, iResID, this, InOwner, skSummon);
            break;
        case ResCreature.eType.Clone:  
            Target = Clone.Create(Obj, iResID, this, InOwner, skSummon);
            break;
        case ResCreature.eType.Dummy:
            Target = Dummy.Create(Obj, iResID, this, InOwner, skSummon);
            break;
        case ResCreature.eType.Turret:
            Target = Turret.Create(Obj, iResID, this, InOwner, skSummon);
            break;
        case ResCreature.eType.Minion_Marionette:
            Target = Minion_Marionette.Create(Obj, iResID, this, InOwner, skSummon);
            break;
        }

        if (null == Target)
            return null;

        AddUnit(Target);
        Target.Spawn( true );

        return Target;
    }


    /// <summary>
    /// This is a struct, so entries copied out of the list must be written back after they are
    /// changed.
    /// </summary>
    struct sCrowdedTarget
    {
        public Unit ut;
        public float fLength;

        public sCrowdedTarget( Unit inUt, float InLen = 0.0f )
        {
            ut = inUt;
            fLength = InLen;
        }
    }

    List< sCrowdedTarget > crowdeds = new List< sCrowdedTarget >();
    /// <summary>
    /// Takes every targetable unit as a candidate. For each candidate it sums the distances to all
    /// units that candidate can target as friendly, multiplying the sum by fMeleeWeight for melee
    /// candidates, and returns the candidate with the smallest sum. Example: ally distances 2 and 3
    /// sum to 5, or 7.5 for a melee unit, which loses to a ranged candidate summing 6.
    /// </summary>
    public Unit FindTarget_VeryCrowded( Unit ut, float fMeleeWeight = 1.5f, bool bFriendly = false, bool bCheckHidden = true )  
    {
        Unit AssMax = null;

        crowdeds.Clear();
        for ( int inner = 0; inner < GC.GetCurrentAreaUnitNum(); ++inner )
        {
            Unit innerAss = GetCurrentAreaUnit( inner );

            if ( false == ut.IsCanTarget( innerAss, bFriendly, true, bCheckHidden, true, true ) )
                continue;

            crowdeds.Add(new sCrowdedTarget(innerAss));
        }

        if (crowdeds.Count == 0)
            return AssMax;

        // find the very crowded unit
        if (crowdeds.Count > 1)
        {
            for (int i = 0; i < crowdeds.Count; ++i)
            {
                var crowded = crowdeds[i];
                for (int inner = 0; inner < GC.GetCurrentAreaUnitNum(); ++inner)
                {
                    Unit innerAss = GC.GetCurrentAreaUnit(inner);

                    if (crowded.ut == innerAss)
                        continue;

                    if (false == crowded.ut.IsCanTarget(innerAss, true, true, false, true, true))
                        continue;

                    var factor = 1f;
                    if(crowded.ut.isMeleeType)
                        factor = fMeleeWeight;
                    crowded.fLength += Vector3.Distance(crowded.ut.GetFeetPosition(), innerAss.GetFeetPosition()) * factor;
                }

                // Writes the accumulated length back into the list, because crowded is a copy.
                crowdeds[i] = crowded;
            }

            //find smallest lengh unit from sum.
            float length = float.MaxValue;
            Unit target = null;
            for (int i = 0; i < crowdeds.Count; ++i)
            {
                if (crowdeds[i].fLength < length)
                {
                    target = crowdeds[i].ut;
                    length = crowdeds[i].fLength;
                }
            }

            AssMax = target;
        }
        else // crowdeds.Count == 1
        {
            AssMax = crowdeds[0].ut;
        }

        return AssMax;
    }
    
    /// <summary>
    /// Returns the targetable unit with the lowest maximum HP.
    /// </summary>
    public Unit FindTarget_LowestMaxHP( Unit ut, bool bFriendly = false, bool bCheckHidden = true )
    {
        double minVal = double.MaxValue;
        Unit target = null;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GC.GetCurrentAreaUnit(i);

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true ) )
                continue;


            double newVal = ass.GetMaxHP();

            if (minVal > newVal)
            {
                target = ass;
                minVal = newVal;
            }
        }

        return target;
    }


    /// <summary>
    /// Returns the targetable unit with the lowest attack power.
    /// </summary>
    public Unit FindTarget_LowestAttackPower( Unit ut,
        bool bFriendly = false,
        bool bCheckHidden = true)
    {
        float MinVal = float.MaxValue;

        Unit target = null;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GC.GetCurrentAreaUnit(i);

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true ) )
                continue;

            float NewVal = ass.GetAttackPower();
            if ( MinVal > NewVal )
            {
                target = ass;
                MinVal = NewVal;
            }
        }

        return target;
    }
    
    /// <summary>
    /// Returns the targetable unit with the lowest defense.
    /// </summary>
    public Unit FindTarget_LowestDef(Unit ut, 
        bool bFriendly = false,
        bool bCheckHidden = true)
    {
        float MinVal = float.MaxValue;

        Unit target = null;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GC.GetCurrentAreaUnit(i);

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true ) )
                continue;

            float fNew = ass.GetDefense();

            if ( MinVal > fNew )
            {
                target = ass;
                MinVal = fNew;
            }
        }

        return target;
    }

    /// <summary>
    /// Returns the targetable unit with the highest attack power.
    /// </summary>
    public Unit FindTarget_HighestAttackPower( Unit ut, bool bFriendly = false, bool bCheckHidden = true )
    {
        float MaxVal = float.MinValue;

        Unit target = null;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true ) )
                continue;

            float fNew = ass.GetAttackPower();

            if (MaxVal < fNew)
            {
                target = ass;
                MaxVal = fNew;
            }
        }

        return target;
    }
    
    /// <summary>
    /// Each unit must pass IsValidEnemy as well as IsCanTarget; the lowest HP ratio then wins.
    /// </summary>
    public Unit FindTarget_LowestHPRate( Unit ut, bool bFriendly = false, bool bCheckHidden = true, bool bExcludeMinion = false )
    {
        float MinHPRate = float.MaxValue;

        Unit target = null;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

            if ( false == IsValidEnemy(ut, ass) )
                continue;

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true, bExcludeMinion ) )
                continue;

            float fNew = (float) ( ass.GetHP() / ass.GetMaxHP() );
            if ( MinHPRate > fNew )
            {
                MinHPRate = fNew;
                target = ass;
            }
        }

        return target;
    }

    /// <summary>
    /// Returns the nearest unit that passes both IsValidEnemy and IsCanTarget.
    /// </summary>
    public virtual Unit FindTarget_Nearest( Unit ut, bool bFriendly = false, bool bCheckHidden = true, bool bExcludeMinion = false )  
    {
        Unit target = null;
        float minVal = float.MaxValue;
        float fStance = 0f;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

             if ( false == IsValidEnemy(ut, ass) )
                continue;

            if ( false == ut.IsCanTarget( ass, bFriendly, true, bCheckHidden, true, bExcludeMinion ) )
                continue;

            fStance = Vector3.Distance( ut.GetFeetPosition(), ass.GetFeetPosition() );
            if (minVal > fStance)
            {
                minVal = fStance;
                target = ass;
            }
        }

        return target;
    }


    /// <summary>
    /// Same as FindTarget_Nearest with fixed flags: enemies only, hidden units checked, minions
    /// allowed.
    /// </summary>
    public virtual Unit FindBestTarget(Unit ut)
    {
        Unit target = null;
        float minVal = float.MaxValue;
        float fStance = 0;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

            if ( false == IsValidEnemy(ut, ass) )
                continue;

            if ( false == ut.IsCanTarget( ass, false, true, true, true ) )
                continue;

            fStance = Vector3.Distance( ut.GetFeetPosition(), ass.GetFeetPosition() );
            if (minVal > fStance )
            {
                minVal = fStance;
                target = ass;
            }
        }

        return target;
    }

    /// <summary>
    /// Averages the x and z feet positions of the targetable units; y stays 0. The direction from
    /// the owner on that plane is normalized, with the owner's forward used when it comes out
    /// zero-length.
    /// </summary>
    public void GetNearPostion( Unit InOwner, bool bFriendly, out Vector3 InTargetPos, out Vector3 InTargetDir )
    {
        InTargetPos = Vector3.zero;
        InTargetDir = Vector3.zero;
        float iCount = 0;

        for ( int i = 0; i < GetCurrentAreaUnitNum(); ++i )
        {
            var ass = GetCurrentAreaUnit(i);

            if ( true == InOwner.IsCanTarget( ass, bFriendly, true ) )
            {
                InTargetPos.x += ass.GetFeetPosition().x;
                InTargetPos.z += ass.GetFeetPosition().z;
                ++iCount;
            }
        }

        InTargetPos.x /= iCount;
        InTargetPos.z /= iCount;

        InTargetDir.x = InTargetPos.x - InOwner.GetFeetPosition().x;
        InTargetDir.z = InTargetPos.z - InOwner.GetFeetPosition().z;
        InTargetDir.Normalize();

        if ( InTargetDir.magnitude <= 0.0f )    InTargetDir = InOwner.tr.forward;
    }

	/// <summary>
	/// Heal, GetDoT and Attack pass straight to the active calculate-game, so damage rules live
	/// there.
	/// </summary>
	public bool Heal(	Unit Healer,
						Unit HealTarget,
						double dHealAmount,
						Skill sk, 
						Unit BloodSuckTarget = null )
	{
		return CalculateGameManager.instance.GetCalculateGame().Heal(Healer,
			                                                    HealTarget,
			                                                    dHealAmount,
			                                                    sk,
			                                                    BloodSuckTarget);
	}

    public float GetDoT(Unit Attacker, Unit Victim)
    {
        return CalculateGameManager.instance.GetCalculateGame().GetDoT(Attacker, Victim);
    }


    public bool Attack( Unit Attacker, Unit Victim, Skill sk = null, float fFrequency = 1.0f )
    {
        return CalculateGameManager.instance.GetCalculateGame().Attack(Attacker, Victim, sk, fFrequency);
    }

    /// <summary>
    /// Only team and distance are checked before Attack. A unit inside fCheckRadius marks a hit
    /// even when it is outside fAtkRadius and takes no damage.
    /// </summary>
    public bool AttackRadius( Unit Attacker, Skill sk, Vector3 vPoint, float fCheckRadius, float fAtkRadius )
    {
        bool bHit = false;

        for ( int i = 0; i < GetCurrentAreaUnitNum(); ++i )
        {
            Unit ass = GetCurrentAreaUnit(i);
            if ( Attacker.GetTeamIndex() != ass.GetTeamIndex() )
            {
                // 범위에 유닛이 있는지 체크.
                if ( ass.IsInRadius( vPoint, fCheckRadius ) )
                {
                    // 범위 공격일 때 해당 유닛이 데미지가들어가는 범위인지 체크.
                    if ( ass.IsInRadius( vPoint, fAtkRadius ) )
                        Attack( Attacker, ass, sk );

                    // 해당 유닛이 checkRadius 범위에 있으면 hit된 걸로 처리 해서 이펙트가 나오도록.
                    bHit = true;
                }
            }
        }

        return bHit;
    }

    /// <summary>
    /// Same as the plain radius attack, except utExclude is never hit.
    /// </summary>
    public bool AttackRadius( Unit Attacker, Skill sk, Vector3 vPoint, float fRadius, Unit utExclude )
    {
        bool bHit = false;

        for ( int i = 0; i < GetCurrentAreaUnitNum(); ++i )
        {
            Unit ass = GetCurrentAreaUnit(i);

            if ( ass == utExclude )
                continue;

            if ( Attacker.GetTeamIndex() != ass.GetTeamIndex() && ass.IsInRadius( vPoint, fRadius ) )
            {
                Attack( Attacker, ass, sk );

                bHit = true;
            }
        }

        return bHit;
    }

    public bool AttackRadius(Unit Attacker, Skill sk, Vector3 vPoint, float fRadius)
    {
        bool bHit = false;

        for (int i = 0; i < GetCurrentAreaUnitNum(); ++i)
        {
            Unit ass = GetCurrentAreaUnit(i);

            if (Attacker.GetTeamIndex() != ass.GetTeamIndex() && ass.IsInRadius(vPoint, fRadius))
            {
                Attack(Attacker, ass, sk);

                bHit = true;
            }
        }

        return bHit;
    }

    /// <summary>
    /// Hits targetable units in the front half-plane whose edge lies within fDistance. Example: a
    /// unit whose center is 5 away with radius 1 is 4 away, so it is hit when fDistance is at least
    /// 4.
    /// </summary>
    public bool AttackFrontDirection( Unit Attacker, Skill sk, float fDistance )
    {
        Vector3 vToTarget = Vector3.zero;
        float fDot = 0f;
        bool  bHit = false;

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit ut = GC.GetCurrentAreaUnit( i );

            if ( false == Attacker.IsCanTarget( ut, false, true ) )
                continue;

            vToTarget = ut.GetFeetPosition() - Attacker.GetFeetPosition();
            fDot = Vector3.Dot( Attacker.tr.forward, vToTarget );

            if ( fDot < 0 )
                continue;

            float fToTargetPos = vToTarget.magnitude - ut.GetRadius();
            if ( fDistance >= fToTargetPos )
            {
                Attack( Attacker, ut, sk );
                bHit = true;
            }
        }

        return bHit;
    }

    /// <summary>
    /// Hits every targetable unit in front of the attacker (dot product not negative), with no
    /// distance limit.
    /// </summary>
    public void AttackArea(Unit Attacker, Skill sk)
    {
        Vector3 vToTarget = Vector3.zero;
        float fDot = 0f;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if ( false == Attacker.IsCanTarget( ut, false, true ) )
                continue;

            vToTarget = ut.GetFeetPosition() - Attacker.GetFeetPosition();
            fDot = Vector3.Dot(Attacker.tr.forward, vToTarget);

            if (fDot < 0)
                continue;

            Attack(Attacker, ut, sk);
        }
    }

    /// <summary>
    /// Each call moves the deadline to 3 s from now and counts one caller. Every other unit not
    /// already paused is paused, so the caller keeps acting; projectiles are paused and the light
    /// hole is set on the caller.
    /// </summary>
    public void Pause( Unit Caller )
    {
        PauseTimer = Time.time + 3.0f;
        ++PauseCallerCount;

        for ( int i = 0; i < GetUnitNum(); ++i )
        {
            Unit ut = GetUnit( i );
            if (ut != Caller && Unit.EPauseState.None == ut.PauseState)
            {
                ut.Pause();
            }
        }

        Singleton<ProjectilePool>.instance.PauseProjectile( Caller );
        UltimateSkillHoleLight.instance.SetLightHole( Caller);
    }

    /// <summary>
    /// Clears the timer and counter and resumes every unit, whatever its area or team.
    /// </summary>
    public void Resume()
    {
        PauseTimer = 0.0f;
        PauseCallerCount = 0;

        for ( int i = 0; i < GetUnitNum(); ++i )
        {
            Unit ut = GetUnit( i );
            ut.Resume();
        }

        Singleton<ProjectilePool>.instance.ResumeProjectile( );
        UltimateSkillHoleLight.instance.ResetLightHole();
    }

    /// <summary>
    /// Forwards ultimate and leader skill use to the UI; ultimates also drive the camera.
    /// </summary>
    public virtual void ActionSkillCallback( Unit ut, Skill.ESkillType type, Skill skill )
    {
        switch( type )
        {
        case Skill.ESkillType.Ultimate:
            BattleUI.callback_UseUltimate();
            cameraMover.ActionUltimateSkill( ut );
            break;
        case Skill.ESkillType.Leader:
            BattleUI.callback_UseLeader();
            break;
        }
    }

    /// <summary>
    /// Must run after InitSpawnPoints, because it passes MaxArea to the round display.
    /// </summary>
    protected virtual void InitBattleUI()
    {
        GameObject battleRoot = Instantiate( Singleton<ResourceManager>.instance.GetBattleRootPrefab() ) as GameObject;
        Transform t = battleRoot.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        BattleUI = battleRoot.GetComponent<UIBattleMain>();
        BattleUI.Init();

        BattleUI.BattleRound.SetMaxArea(MaxArea);
    }

    /// <summary>
    /// Gives each party hero the levels recorded for the cleared area; area info is looked up at
    /// clearArea - 1, matching the offset used for drops.
    /// </summary>
    protected virtual void LocalClearAreaProc()
    {
        for(int i = 0; i < MyUnit.Count; ++i)
        {
            Unit Owner = MyUnit[i];
            
            HeroInfo Info = Owner.heroInfo;
            
            int iUpLevel = Singleton<AccountInfo>.instance.BattleGain.IsHeroLevelUp(clearArea-1, Info.uid);
            if(0 >= iUpLevel)
				continue;

            Owner.IncreaseLevel( iUpLevel );
        }
    }

	/// <summary>
	/// Builds one shared stat object from the account's global buffs and gives it to every team-0
	/// unit that accepts global buffs and has none yet. When max HP is raised, the buffer is
	/// updated and HP refilled to the new maximum, so units start at full health.
	/// </summary>
	protected virtual void ApplyUnitGlobalBuff()
	{
		GlobalBuffStats buffstat = new GlobalBuffStats();
		CalculateGameManager.instance.GetCalculateGame().Reset(ref buffstat);
			
		buffstat.fAdd_AttackPowerRating = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.Atk_Up);
		buffstat.fAdd_DefenseRating = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.Def_Up);
		buffstat.fAdd_MaxHPRating = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.MaxHP_Up);
		buffstat.fAdd_AttackSpeedRating = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.Attackspeed_Up);
		buffstat.fAdd_HitRating_DebuffValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.HitRD_Up);
		buffstat.fAdd_HitRateValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.HitR_Up);
		buffstat.fAdd_CriticalStrikeRatingValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.CriticalR_Up);
		buffstat.fAdd_CriticalStrikeValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.CriticalD_Up);
		buffstat.fAdd_PiercingValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(ResGlobalBuff.eClass.Piercing_Up);

		if(false == buffstat.bValid)
			return;

		for(int i=0; i<GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);

			if(false == ut.bApplyGlobalBuff)
				continue;

			if(0 != ut.GetRealTeamIndex())
				continue;

			if(null != ut.GlobalBuffStatRate)
				continue;

			ut.GlobalBuffStatRate = buffstat;

			if(0 != ut.GlobalBuffStatRate.fAdd_MaxHPRating)
			{
				ut.UpdateBuffer();
				ut.SetHP(ut.GetMaxHP());
			}
		}
	}

    /// <summary>
    /// Player units take the account's kabbalah stats and enemies take the enemy party's. While the
    /// expand content is locked and a None entry exists, every race uses that entry; otherwise each
    /// race uses its own entry. Units without a race are skipped.
    /// </summary>
    protected virtual void ApplyUnitKabbalah()
    {
        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);

            if (false == ut.bApplyGlobalBuff)
                continue;

            if (ResCreature.eRace.None == ut.res_Creature.Race)
                continue;

            KabbalahStats KbStat = null;

            if ( 0 == ut.GetRealTeamIndex() )
            {
                KbStat = Singleton<AccountInfo>.instance.Kabbalah.KabbalahStat;
            }
            else
            {
                KbStat = Singleton<AccountInfo>.instance.EnemyParty.Kabbalah.KabbalahStat;        
            }

            if ( null == KbStat)
                continue;

            if ( Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.KABBALAH_EXPAND) && KbStat.DicStats.ContainsKey(ResCreature.eRace.None) )
            {
                ut.KabbalahStatsRate = KbStat.DicStats[ResCreature.eRace.None];
            }
            else
            {
                ut.KabbalahStatsRate = KbStat.DicStats[ut.res_Creature.Race];
            }

            if (null != ut.KabbalahStatsRate && 0 != ut.KabbalahStatsRate.fAdd_MaxHPRating)
            {
                ut.UpdateBuffer();
                ut.SetHP(ut.GetMaxHP());
            }
        }
    }

    /// <summary>
    /// Recomputes both parties' constellation buffs, then attaches each side's buff to its units,
    /// refilling HP when max HP changes.
    /// </summary>
    protected virtual void ApplyUnitConstellationBuff()
    {
        Singleton<AccountInfo>.instance.PartyManager.party.UpdatePartyBuff();
        Singleton<AccountInfo>.instance.EnemyParty.UpdatePartyBuff();

        for (int i = 0; i < GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);

            ConstellationBuff buffInfo = null;

            if (0 == ut.GetRealTeamIndex())
            {
                buffInfo = Singleton<AccountInfo>.instance.ConstellationBuffInfo;
            }
            else
            {
                buffInfo = Singleton<AccountInfo>.instance.EnemyParty.ConstellationBuffInfo;
            }

            if (null == buffInfo)
                continue;

            ut.ConstellationBuffInfo = buffInfo;
            
            if (null != ut.ConstellationBuffInfo && 0 != ut.ConstellationBuffInfo.Stat.fAdd_MaxHPRating)
            {
                ut.UpdateBuffer();
                ut.SetHP(ut.GetMaxHP());
            }
        }
    }

    //친구 소환 하면 다른 친구들 쿨타임 갱신 해준다.
    public virtual void AfterSummonFriend( Unit_Friend friend )
    {
        for ( int i = 0; i < ListFriendUnit.Count; ++i )
        {
            ListFriendUnit[i].SetGlobalCoolTime();
        }

        BattleUI.callback_FriendSummon( friend );
    }
}
