/*
 * Prepares a battle scene. SetMapInfo stores the map and mode in static fields before the scene's
 * Awake reads them. In Awake, the SceneCustomize entry for the mode hides and shows objects. Then
 * a game controller prefab chosen by Mode is loaded from Resources and instantiated, global buffs
 * are paused and common effects are precached. In Start, the camera's listener is replaced and
 * battle music is played. IsBattleScene treats any scene not named title, loading or main lobby as
 * a battle.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// One inspector entry per battle mode, listing the objects to hide and to show for that mode.
/// </summary>
[System.Serializable]
public class SceneCustomize
{
    public eBattleMode BattleMode;
    public List<GameObject> DeActiveList;
    public List<GameObject> ActiveList;
}

public class SceneController : MonoBehaviour
{
    private static readonly string Path_Prefabs = "Prefabs/Controller/";
    private static readonly string GCName_Default = "GameController";
    private static readonly string GCName_Raid  = "GameController_Raid";
    private static readonly string GCName_BigBoss  = "GameController_BigBoss";
    private static readonly string GCName_Constellation  = "GameController_Constellation";
    private static readonly string GCName_HeroDungeon  = "GameController_HeroDungeon";
    private static readonly string GCName_Arena = "GameController_Arena";
    private static readonly string GCName_ArenaCup = "GameController_ArenaCup";
    private static readonly string GCName_Treasure = "GameController_Treasure";
    private static readonly string GCName_Tutorial  = "GameController_Tutorial";
    private static readonly string GCName_PersonalRaid  = "GameController_PersonalRaid";
    private static readonly string GCName_GuildWar = "GameController_GuildWar";

    public static ResMap MapInfo;
    /// <summary>
    /// Static, so these values outlive scene loads. Mode is STORY until SetMapInfo changes it.
    /// </summary>
    public static eBattleMode Mode = eBattleMode.STORY;
    public static bool IsBattleScene
    {
        get
        {
            string SceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            return (string.Equals(SceneName, LoadingController.TitleScene) == false &&
                    string.Equals(SceneName, LoadingController.LoadingScene) == false && 
                    string.Equals(SceneName, LoadingController.MainLobbyScene) == false);
        }
    }

    public List<SceneCustomize> ListCustomize;

    /// <summary>
    /// Must be called before the battle scene loads, since Awake picks the controller from Mode.
    /// </summary>
    public static void SetMapInfo(ResMap rm, eBattleMode InMode)
    {
        MapInfo = rm;
        Mode = InMode;
    }

    void Start()
    {
        SetAudioListener();
        PlayBattleBGM();
    }

    void SetAudioListener()
    {
            // Turns off the camera's own listener instead of removing it, so only the new child
            // listener is active.
            var listener = Camera.main.gameObject.GetComponent<AudioListener>();
            if (listener != null)
            {
                listener.enabled = false;
            }

            var newListenr = new GameObject("Listener");
            newListenr.transform.parent = Camera.main.gameObject.transform;

            var tempVec = Vector3.zero;
            // Places the listener 5 units along the camera's local z axis, which is its forward
            // direction.
            tempVec.z = 5f;

            newListenr.transform.localPosition = tempVec;
            newListenr.transform.localRotation = Quaternion.identity;
            newListenr.transform.localScale = Vector3.zero;
            newListenr.AddComponent<AudioListener>();
    }

    void PlayBattleBGM()
    {
        if(MapInfo == null || string.IsNullOrEmpty(MapInfo.MusicName))
        {
            // With no map music, a random track number from 1 to iBattleBGMKind is appended to
            // BGM_Battle. For example, if iBattleBGMKind is 3, Range(0, 3) + 1 gives 1, 2 or 3.
            var ibgm = Random.Range(0, Music.iBattleBGMKind) + 1;
            MusicManager.instance.PlayMusic(Utility.Game.AppendString(Music.BGM_Battle, ibgm.ToString()), 1.0f);
        }
        else
        {
            MusicManager.instance.PlayMusic(MapInfo.MusicName, 1.0f);
        }
    }

    void Awake()
    {
        // Objects are toggled before the controller prefab is created.
        SceneCustomize();

        // The shared builder is cleared before and after use, so leftover text never gets into the
        // path.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Path_Prefabs);

        // For example, GUILDRAID_PRACTICE builds "Prefabs/Controller/GameController_Raid". STORY
        // and any mode not listed use the default controller.
        switch (Mode)
        {
            case eBattleMode.TREASURE:
                Utility.Game.sharedSB.Append(GCName_Treasure);
            break;

            case eBattleMode.GUILDRAID:
            case eBattleMode.GUILDRAID_PRACTICE:
                Utility.Game.sharedSB.Append(GCName_Raid);
            break;

            case eBattleMode.BIGBOSS:
                Utility.Game.sharedSB.Append(GCName_BigBoss);
            break;
            
            case eBattleMode.ARENA:
                Utility.Game.sharedSB.Append(GCName_Arena);
            break;
            
            case eBattleMode.TUTORIAL:
                Utility.Game.sharedSB.Append(GCName_Tutorial);
            break;

            case eBattleMode.STAR_AWAKEN_DUNGEON:
                Utility.Game.sharedSB.Append(GCName_Constellation);
            break;

            case eBattleMode.STAR_HERO_DUNGEON:
                Utility.Game.sharedSB.Append(GCName_HeroDungeon);
            break;

            case eBattleMode.PERSONALRAID:
                Utility.Game.sharedSB.Append(GCName_PersonalRaid);
            break;
            
            case eBattleMode.GUILDWAR:
                Utility.Game.sharedSB.Append(GCName_GuildWar);        
            break;

            case eBattleMode.ARENACUP:
                Utility.Game.sharedSB.Append(GCName_ArenaCup);
            break;

            default:
                Utility.Game.sharedSB.Append(GCName_Default);
            break;
        }

        // If no prefab exists at the path, Resources.Load returns null and Instantiate throws.
        // Every mode therefore needs a prefab under Resources.
        Instantiate(Resources.Load(Utility.Game.sharedSB.ToString()), Vector3.zero, Quaternion.identity);

        Utility.Game.sharedSB.Length = 0;

        AccountInfo.instance.PauseGlobalBuff(true);

        Singleton<EffectPool>.instance.PrecacheCommonEffect();
    }

    void SceneCustomize()
    {
        if(ListCustomize == null || ListCustomize.Count <= 0)
        {
            return;
        }

        SceneCustomize Custom = null;

        // The first entry matching Mode wins; later entries for the same mode are ignored.
        for (int i=0; i<ListCustomize.Count; i++)
        {
            if( ListCustomize[i].BattleMode != Mode )
            {
                continue;
            }

            Custom = ListCustomize[i];
            break;
        }

        if(Custom == null)
        {
            return;
        }

        // Null entries and objects already in the wanted state are skipped. Hiding runs before
        // showing, so an object listed in both ends up active.
        if(Custom.DeActiveList != null && Custom.DeActiveList.Count > 0)
        {
            for (int i=0; i<Custom.DeActiveList.Count; i++)
            {
                if(Custom.DeActiveList[i] == null)
                {
                    continue;
                }

                if(Custom.DeActiveList[i].activeSelf == false)
                {
                    continue;
                }

                Custom.DeActiveList[i].SetActive(false);
            }
        }

        if (Custom.ActiveList != null && Custom.ActiveList.Count > 0)
        {
            for (int i=0; i<Custom.ActiveList.Count; i++)
            {
                if(Custom.ActiveList[i] == null)
                {
                    continue;
                }

                if(Custom.ActiveList[i].activeSelf == true)
                {
                    continue;
                }

                Custom.ActiveList[i].SetActive(true);
            }
        }
    }
}
