/*
 * Keeps a fixed set of up to 20 KvBlock children and brings them into play. Each SpawnTickTime it
 * claims free blocks and gives them random data from the families opened so far. Each block then
 * appears after a random delay of 0 to 2 seconds. Block data is built once in InitData from the
 * name lists into one list per family. KvGameMain raises the difficulty settings step by step, and
 * StartSpawn sets them back to their starting values. Pause stops spawning and freezes blocks;
 * ClearPool also cancels pending spawns and frees every block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KvSpawningPool : MonoBehaviour
{
    /// <summary>
    /// The order matters: Spawn picks a family index from 0 up to OpenFamily (not included).
    /// Special comes last, so it is the last family to open.
    /// </summary>
    private enum eFamilies : int
    {
        Art = 0,
        Business_QA_Design,
        Programmer,
        Special,
        Max
    }

    /// <summary>
    /// Matches the length of Blocks; any children after the twentieth are ignored.
    /// </summary>
    private const int MaxBlockCount = 20;

    private readonly string[] art_names = new string[] {
        "Avery Stone", "Blake Harper", "Casey Moreau", "Dana Whitfield", "Eli Brandt",
        "Finley Cross", "Gray Holloway", "Harper Lind", "Indy Marsh", "Jules Fenwick",
        "Kai Rowan", "Lane Ashby", "Morgan Pike", "Nico Ferris", "Oakley Dunn"
    };

    private readonly string[] design_names = new string[] {
        "Parker Vale", "Quinn Hartley", "Reese Calder", "Sage Winslow"
    };

    private readonly string[] business_names = new string[] {
        "Taylor Brook", "Umber Lowe", "Vic Tanner", "Wren Holt", "Xan Mercer",
        "Yael Corbin"
    };

    private readonly string[] program_names = new string[] {
        "Zane Archer", "Arlo Quill", "Bram Ellery", "Cody Vance", "Drew Kessler",
        "Emery Lark", "Flynn Orton", "Gale Prescott", "Hollis Reed", "Ira Sutton",
        "Jory Thorne"
    };

    private readonly string[] special_names = new string[] {
      "[BOSS]Kit Langley", "Lou Maddox",
    };

    private KvBlock[] Blocks = new KvBlock[MaxBlockCount];
    /// <summary>
    /// One data list per family, indexed by eFamilies.
    /// </summary>
    private List<KvBlockData>[] ListBlocks = new List<KvBlockData>[(int)eFamilies.Max];

    private bool bStart;
    private float fSpawnTick;
    /// <summary>
    /// Acts as an exclusive upper bound on which families Spawn can pick.
    /// </summary>
    private eFamilies OpenFamily;

    [HideInInspector]
    public int SpawnCountPerTick = 1;

    [HideInInspector]
    public float SpawnTickTime = 1.0f;

    /// <summary>
    /// Only slots below this index can be handed out by GetBlock.
    /// </summary>
    private int ActiveBlockCount = 10;

    void Awake()
    {
        Transform tr = transform;

        for (int i = 0; i < tr.childCount; i++)
        {
            if (Blocks.Length <= i)
                break;

            Blocks[i] = tr.GetChild(i).GetComponent<KvBlock>();
            Blocks[i].Clear();
        }

        InitData();
    }

    public void StartSpawn()
    {
        SpawnCountPerTick = 1;
        SpawnTickTime = 1.0f;

        // With Art (0), Random.Range(0, 0) returns 0, so at first only Art blocks spawn.
        OpenFamily = eFamilies.Art;
        ActiveBlockCount = 10;

        bStart = true;
    }

    public void Pause()
    {
        // Blocks keep isLock while paused, so they stay on screen frozen until ClearPool.
        bStart = false;

        for (int i = 0; i < Blocks.Length; i++)
        {
            if (Blocks[i] != null)
            {
                Blocks[i].isPause = true;
            }
        }
    }

    public void ClearPool()
    {
        bStart = false;
        // Cancels pending DoSpawn coroutines; otherwise they could show blocks again after Clear.
        StopAllCoroutines();

        for (int i = 0; i < Blocks.Length; i++)
        {
            if (Blocks[i] != null)
            {
                Blocks[i].Clear();
            }
        }
    }

    void Spawn(int iCount)
    {
        for (int i = 0; i < iCount; i++)
        {
            var block = GetBlock();

            // When no block is free that spawn is dropped, not put off until later.
            if (block == null)
            {
                continue;
            }

            // For example, with OpenFamily at Programmer (2) the family is 0 or 1. After
            // OpenSpecial (Max, 4) it is 0 to 3, including Special.
            int iFamilyRate = Random.Range(0, (int)OpenFamily);

            int iDataRate = Random.Range(0, ListBlocks[iFamilyRate].Count);
            var blockData = ListBlocks[iFamilyRate][iDataRate];

            block.SetData(blockData);
            // SetData has already set isLock, so this block cannot be picked again during the
            // delay.
            StartCoroutine(DoSpawn(block));
        }
    }

    IEnumerator DoSpawn(KvBlock block)
    {
        yield return new WaitForSeconds(Random.Range(0.0f, 2.0f));

        // Spawns still waiting during a pause hold here and go ahead once StartSpawn sets bStart
        // again.
        while (bStart == false)
        {
            yield return null;
        }

        block.Spawn(Random.Range(-360f, 360f));
    }

    KvBlock GetBlock()
    {
        for(int i=0; i<Blocks.Length; i++)
        {
            if(Blocks[i] == null)
            {
                continue;
            }

            // The scan stops at the first non-null slot at or past ActiveBlockCount; null slots
            // are skipped.
            if(i >= ActiveBlockCount)
            {
                return null;
            }

            if (Blocks[i].isLock == false)
            {
                return Blocks[i];
            }
        }

        return null;
    }

    public void ChangeGlobalSpeed(float GlobalSpeed)
    {
        for (int i = 0; i < Blocks.Length; i++)
        {
            if (Blocks[i] != null)
            {
                Blocks[i].GlobalSpeed = GlobalSpeed;
            }
        }
    }

    public void IncActiveRuleRate(float IncRate)
    {
        for (int i = 0; i < Blocks.Length; i++)
        {
            // Raising stops once a rate reaches 0.9; from the default 0.7 that takes about two
            // steps of 0.1.
            if (Blocks[i] != null && Blocks[i].RuleRate < 0.9f)
            {
                Blocks[i].RuleRate += IncRate;
            }
        }
    }

    void Update()
    {
        if (bStart == false)
        {
            return;
        }

        // fSpawnTick starts at 0, so the first Update after StartSpawn spawns at once.
        if (fSpawnTick < Time.time)
        {
            Spawn(SpawnCountPerTick);

            fSpawnTick = Time.time + SpawnTickTime;
        }
    }

    public bool IncOpenFamily()
    {
        // Moves from Art to Special (3), which makes families 0 to 2 selectable. Special itself
        // can only be picked after OpenSpecial, and true means this difficulty step was used up.
        if (OpenFamily < eFamilies.Special)
        {
            OpenFamily++;
            return true;
        }
        return false;
    }

    public bool IncBlockCount()
    {
        if (ActiveBlockCount < MaxBlockCount)
        {
            // Goes from 10 to 15 to 20, then returns false.
            ActiveBlockCount = Mathf.Min(MaxBlockCount, ActiveBlockCount + 5);
            return true;
        }
        return false;
    }

    void InitData()
    {
        for (int i = 0; i < (int)eFamilies.Max; i++)
        {
            ListBlocks[i] = new List<KvBlockData>();
        }

        // Fall speeds rise by family: Art 100, design 110, business 130, Programmer 140 and
        // Special 200.
        int iFamily = (int)eFamilies.Art;

        for (int i = 0; i < art_names.Length; i++)
        {
            ListBlocks[iFamily].Add(new KvBlockData(art_names[i], KvBlockData.eRule.ChangeUp, 100));
        }

        iFamily = (int)eFamilies.Business_QA_Design;

        for (int i = 0; i < design_names.Length; i++)
        {
            ListBlocks[iFamily].Add(new KvBlockData(design_names[i], KvBlockData.eRule.MoveHorizon, 110));
        }

        for (int i = 0; i < business_names.Length; i++)
        {
            ListBlocks[iFamily].Add(new KvBlockData(business_names[i], KvBlockData.eRule.Whirlwind, 130));
        }

        // NOTE: Programmer - 360돌고, 좌우로 왔다갔다함
        iFamily = (int)eFamilies.Programmer;

        for (int i = 0; i < program_names.Length; i++)
        {
            ListBlocks[iFamily].Add(new KvBlockData(program_names[i], (KvBlockData.eRule.Whirlwind | KvBlockData.eRule.MoveHorizon), 140));
        }

        // NOTE: Special - 이 셋 전부 조합 한 놈들은 다른 사람보다 엄청 빠름.
        iFamily = (int)eFamilies.Special;

        for (int i = 0; i < special_names.Length; i++)
        {
            // isSpecial makes SetData always keep all three rules and colour the label yellow.
            var specialData = new KvBlockData(special_names[i], (KvBlockData.eRule.Whirlwind | KvBlockData.eRule.ChangeUp | KvBlockData.eRule.MoveHorizon), 200);
            specialData.isSpecial = true;
            ListBlocks[iFamily].Add(specialData);
        }
    }


    public void OpenSpecial()
    {
        // Setting Max (4) makes Special selectable. After this, IncOpenFamily returns false
        // because Max is not below Special.
        OpenFamily = eFamilies.Max;
    }
}
