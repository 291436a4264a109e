/*
 * Runs one round of the minigame. StartGame resets the timer and difficulty, turns on the drag
 * controls and starts the spawning pool. Update adds elapsed time, shows it on LbTimer as HH:MM:SS
 * and calls IncDifficulty every 5 seconds. EndGame, sent by a block on contact, turns off dragging
 * and freezes the pool. OnClose resets everything, clears the pool and hides this object. Each
 * difficulty step can open the special family and raise the spawn count. It then applies only one
 * of three things: open a family, enlarge the active block count, or raise the speed.
 */
using UnityEngine;
using System;


public class KvGameMain : MonoBehaviour
{
    /// <summary>
    /// Upper limit for GlobalSpeed, which is added to every block's own speed.
    /// </summary>
    private const float MaxBlockSpeed = 300.0f;

    private float GlobalSpeed;
    private bool isStartGame;

    /// <summary>
    /// Elapsed seconds of the current round; it only advances while isStartGame is true.
    /// </summary>
    private double Times;

    [SerializeField]
    private KvSpawningPool SpawningPool;
    [SerializeField]
    private UIDragObject Pig;
    [SerializeField]
    private UIDragObject BackDrag;
    [SerializeField]
    private UILabel LbTimer;
    [SerializeField]
    private GameObject BtStart;

    void Awake()
    {
        Times = 0.0;
        timeSpan = TimeSpan.Zero;
        LbTimer.text = timeSpan.ToString();

        // Dragging stays off until StartGame, so nothing can be moved before a round begins.
        Pig.enabled = false;
        BackDrag.enabled = false;
    }

    void OnEnable()
    {
        BtStart.SetActive(true);
    }

    public void OnClose()
    {
        Times = 0.0;
        timeSpan = TimeSpan.Zero;
        LbTimer.text = timeSpan.ToString();

        Pig.enabled = false;
        BackDrag.enabled = false;

        SpawningPool.ClearPool();

        isStartGame = false;

        gameObject.SetActive(false);
    }

    public void StartGame()
    {
        GlobalSpeed = 0f;
        SpawningPool.ChangeGlobalSpeed(GlobalSpeed);

        Times = 0.0;
        timeSpan = TimeSpan.Zero;
        LbTimer.text = timeSpan.ToString();
        AddSpecial = false;
        IncTickSpawnTime = 20f;

        // The first difficulty step comes 5 seconds after the start.
        DifficultyTime = Time.time + 5f;

        // ClearPool stops any spawn coroutines still pending from the last round before spawning
        // starts again.
        SpawningPool.ClearPool();
        SpawningPool.StartSpawn();

        Pig.enabled = true;
        BackDrag.enabled = true;

        BtStart.SetActive(false);

        isStartGame = true;
    }

    // NOTE: KvBlock Message
    public void EndGame(bool isWin)
    {
        // KvBlock calls this through SendMessageUpwards. Blocks freeze in place through Pause
        // instead of being cleared, and the timer stops because isStartGame becomes false.
        Pig.enabled = false;
        BackDrag.enabled = false;
        SpawningPool.Pause();

        BtStart.SetActive(true);

        isStartGame = false;
    }

    private float DifficultyTime;
    private bool AddSpecial;

    private TimeSpan timeSpan = TimeSpan.Zero;
    private System.Text.StringBuilder sb = new System.Text.StringBuilder();

    private float IncTickSpawnTime = 20f;

    void Update()
    {
        if (isStartGame == false)
        {
            return;
        }

        Times += Time.deltaTime;
        timeSpan = TimeSpan.FromSeconds(Times);
        sb.AppendFormat("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        LbTimer.text = sb.ToString();
        // Resetting the length lets the same builder be reused for the next frame's text.
        sb.Length = 0;

        // Uses real Time.time, so steps come every 5 seconds of play, for example at 5, 10 and 15
        // seconds.
        if (DifficultyTime < Time.time)
        {
            DifficultyTime = Time.time + 5f;
            IncDifficulty();
        }
    }

    void IncDifficulty()
    {
        // Runs only once per round; AddSpecial blocks any repeat until StartGame clears it.
        if (!AddSpecial && timeSpan.TotalSeconds > 60.0)
        {
            AddSpecial = true;
            SpawningPool.OpenSpecial();
        }

        // The threshold doubles each time it is crossed (20, 40, 80 seconds). It is checked only
        // on the 5-second steps.
        if (this.timeSpan.TotalSeconds > this.IncTickSpawnTime)
        {
            IncTickSpawn();
        }

        // Pool - OpenFamily
        if (SpawningPool.IncOpenFamily())
        {
            return;
        }

        // Pool - ActiveBlockCount
        if (SpawningPool.IncBlockCount())
        {
            return;
        }

        // Block - Speed
        IncGlobalSpeed();
    }

    void IncGlobalSpeed()
    {
        if (GlobalSpeed < MaxBlockSpeed)
        {
            // Rises by 50 per step, so six speed steps reach the cap of 300.
            GlobalSpeed = Mathf.Min(MaxBlockSpeed, GlobalSpeed + 50f);
            SpawningPool.ChangeGlobalSpeed(GlobalSpeed);
        }
        else if(SpawningPool.SpawnCountPerTick != 4)
        {
            SpawningPool.SpawnCountPerTick = 4;
        }
    }

    void IncTickSpawn()
    {
        this.IncTickSpawnTime *= 2;
        // Adds one spawn per tick up to 3 and raises every block's rule chance by 0.1.
        SpawningPool.SpawnCountPerTick = Mathf.Min(3, SpawningPool.SpawnCountPerTick + 1);
        SpawningPool.IncActiveRuleRate(0.1f);
    }
}
