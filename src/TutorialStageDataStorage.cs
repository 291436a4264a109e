/*
 * Serializable data that ties unlockable game features to stages. Each ResLockContents entry pairs
 * a content value with a stage index, and GetContentsName builds its localized display name.
 * TutorialStageDataStorage holds the tutorial stage records and the feature-lock entries as
 * arrays.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public struct ResLockContents
{
    public enum eContents
    {
        None,

        UI_HERO_Skill,
        UI_HERO_Equip,
        UI_HERO_Growup,
        UI_HERO_Enchant,
        UI_GUILD,
        UI_HERO_Evolution,
        UI_STAR_DUNGEON,
        UI_HERO_Awaken,
        UI_ARENA,
        UI_TREASURE_SHOP,
        UI_TREASURE_HOUSE,
        UI_ACCOUNT_SKILL,
        UI_SPELL_HOUSE,
        UI_LOBBY,
        UI_HERO,
        UI_SHOP,
        UI_DAILY_QUEST,
        UI_FRIENDS,
        UI_HALL_OF_FAME,
        UI_HERO_SUMMON,
        UI_WORLD_MAP,
        UI_PARTY,
        UI_GUILDRAID,
        UI_HERO_WIKI,
        UI_PICTORIAL_BOOK,
        UI_FRIENDVIST,
        UI_AUTO_SKILL,
        UI_AUTO_START,
        UI_MOP_UP,
        UI_DESTINY_TEMPLE,
        UI_STAR_DUNGEON_HERO,
        UI_HERO_COMBINE,
        UI_Disable,
        UI_LABORATORY,
        UI_ITEM_COMBINE,
        UI_ITEM_SEAL,
        UI_DEATH_KNIGHT,
        UI_HERO_STAT_MASTERY
    }
    public static string lockey_Contents = "Cont_";
    public string GetContentsName()
    {
        // The shared builder is emptied first, so text left over from earlier use does not end up
        // in the key.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(lockey_Contents);
        // Appends the enum member's name: UI_ARENA gives the key "Cont_UI_ARENA".
        Utility.Game.sharedSB.Append(content);
        return Localization.Get(Utility.Game.sharedSB.ToString());
    }
    public eContents content;
    public int stage_index;
}


public class TutorialStageDataStorage : MonoBehaviour
{
    public ResTutorialStage[] tutorialStageDatas;
    public ResLockContents[] contentsLockDatas;
}
