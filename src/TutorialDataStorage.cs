/*
 * Serializable tutorial data. DummyHero describes a set of hero indices, levels, grades and party
 * slots, tagged with the situation it serves. ResTutorial pairs a tutorial step with a sequence of
 * TutorialData entries, each giving a behaviour, an event type, a script index and a localization
 * key. TutorialDataStorage holds these arrays along with NPC messages, and finds a dummy hero set
 * by its tag.
 */
using System;
using UnityEngine;


[Serializable]
public class DummyHero
{
    public enum eUsed
    {
        None,
        Default,
        /// <summary>
        /// 일반 튜토리얼 
        /// </summary>
        Tut_Normal,
        Tut_HeroEvolution,
        Tut_HeroAwaken,
        /// <summary>
        /// 소환 튜토리얼 
        /// </summary>
        Tut_Summon,
        Tut_Equipment,
        Tut_SpellStone,
        Tut_Laboratory,
        Tut_Laboratory_2,
        Tut_ItemCombine,
        Tut_ItemSeal_Hero,
        Tut_ItemSeal_Item,
        Tut_DeathKnight,
        Tut_HeroStatMastery
    }

    public eUsed used;
    public int[] hero_indexs;
    public int[] hero_levels;
    public int[] hero_grades;
    public int[] party_slots;
}

[Serializable]
public class ResTutorial
{
    public TutorialManager.eTutorial step;
    public TutorialData[] data;

    /// <summary>
    /// The name key is this prefix plus the enum member's name.
    /// </summary>
    public static string step_Key = "Tut_";
    public static string GetTutorialName(TutorialManager.eTutorial tutStep)
    {
        return Localization.Get(Utility.Game.AppendString(step_Key, tutStep.ToString()));
    }
}

[Serializable]
public struct TutorialData
{
    public enum eBehaviour
    {
        None,
        Message,
        Touch,
        Skip,
        RecordToServer,
        WaitSeconds,
        AutoReturn,

        WaitOtherScene,
        ClosePopup,
        WaitBattleEnd,
        Light,
        Complete,
        WaitSetNickname,
        ManaUp,
        WaitBossMovie,
        WaitBossSkill,
        OutBattleScene,
        ActiveNeedObjects,
        MoveToHeroEquipUI,
        RetryAfter
    }
    public enum eEventType
    {
        Notify,
        Contents,
        Total,
    }


    public eBehaviour behaviour_type;

    public eEventType event_type;

    public int script_index;


    public string sub_info;

    public string description_key;

    /// <summary>
    /// Looks the text up through Localization on every read; nothing is cached.
    /// </summary>
    public string description
    {
        get {
            return Localization.Get(description_key);
        }
    }
    
}

public class TutorialDataStorage : MonoBehaviour
{
    public ResTutorial[] tutorialDatas;
    public DummyHero[] dummyHeroDatas;
    public ResNpcMessage[] npcTutorialDatas;

    /// <summary>
    /// A linear scan that returns the first match.
    /// </summary>
    public DummyHero GetDummyHeros(DummyHero.eUsed used)
    {
        for (int i = 0; i < dummyHeroDatas.Length; ++i)
        {
            if (dummyHeroDatas[i].used == used)
            {
                return dummyHeroDatas[i];
            }
        }

        // With no match, a new DummyHero comes back whose used is None (the enum's 0 value) and
        // whose arrays are null.
        return new DummyHero();
    }
}
