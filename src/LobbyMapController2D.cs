/*
 * Runs a lobby map: a draggable camera over building objects that open menus when tapped, and a
 * hero 3D model the player can cycle through and turn by dragging. OnEnable rebuilds the hero list
 * sorted by grade, restores the last shown hero from encrypted prefs (or falls back to the shared
 * hero), and refreshes every map object. Each model built through ResourceManager is handed back
 * in ResetModel, which is called before a new one is built and again in OnDestroy. Model dragging
 * and the map methods share DragCamera.isDisableDrag to stop camera panning while they are active.
 */
using System.Text;
using UnityEngine;
using Utility;

public class LobbyMapController2D : MonoBehaviour
{
    protected GameObject mGo;

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            // Fills the cache on first read so later reads skip the gameObject property.
            if (mGo == null)
            {
                mGo = this.gameObject;
            }
            return mGo;
        }
    }

    [SerializeField]
    private UIDraggableCamera_Bound DragCamera;
    
    [SerializeField]
    private Transform BulidingParent;        

    [SerializeField]
    private RenderQueueModifier CharacterPosition;

    [SerializeField]
    private LobbyMapObject[] MapObjects;

    [SerializeField]
    private UIDragCamera DragBack;

    /// <summary>
    /// Captured in Awake; OpenUI restores it and CloseUI pitches the camera 180 degrees away from
    /// it.
    /// </summary>
    private Vector3 vSavedCameraRot = Vector3.zero;

    private BetterList<HeroInfo> Heroes = new BetterList<HeroInfo>();

    /// <summary>
    /// Stays -1 until EnableModel finds the shown hero in Heroes. From -1, next gives (−1+1)%n = 0
    /// and prev wraps to size−1.
    /// </summary>
    private int hero_select_index = -1;

    private GameObject Model          = null;
    private Material ModelMtrl        = null;
    private ResCreature ModelRc       = null;
    private Transform trModel         = null;

    /// <summary>
    /// vSavedRot and vTouchDownPos record the model's rotation and pointer position when a model
    /// drag starts, so each frame rotates from that start point and not cumulatively.
    /// </summary>
    private Vector3 vSavedRot = Vector3.zero;

    private Vector3 vTouchDownPos;

    /// <summary>
    /// True from a press on the model until the button is released.
    /// </summary>
    private bool bTouchDownUnit = false;

    #region MonoBehaviour
    /// <summary>
    /// Runs after Awake, once DragCamera exists, and hands each map object its world camera and the
    /// UI camera.
    /// </summary>
    void Start()
    {
        InitMapObjects();     
    }

    /// <summary>
    /// UpdateHeroes must run first because EnableModel looks up the selected index in Heroes. On
    /// the first activation Unity calls this before Start, so map objects get UpdateUI before their
    /// Init.
    /// </summary>
    void OnEnable()
    {
        UpdateHeroes();
        EnableModel();

        UpdateMapObjects();
    }

    void Awake()
    {
        vSavedCameraRot = DragCamera.transform.eulerAngles;        
    }

	public void OpenUI()
	{
        // The camera rotation is reset even when already open. The early return below means bloom
        // is switched on only when the object actually goes from inactive to active.
        DragCamera.transform.eulerAngles = vSavedCameraRot;

		if(cachedGameObject.activeSelf == true)
			return;

		cachedGameObject.SetActive(true);

		IW2_BloomOptimized.TurnOn();
	}

	public void CloseUI()
	{
        // Pitch is flipped 180 degrees from the saved value, e.g. a saved x of 30 becomes 210.
        // Bloom is turned off only on a real active to inactive change.
        DragCamera.transform.eulerAngles = new Vector3(vSavedCameraRot.x + 180f, vSavedCameraRot.y, vSavedCameraRot.z);

		if(cachedGameObject.activeSelf == false)
			return;

		cachedGameObject.SetActive(false);

		IW2_BloomOptimized.TurnOff();
	}

    void OnDestroy()
    {  
        Heroes.Release();
        // Hands the shown model's mesh and material back to ResourceManager.
        ResetModel();
    }

    public void OnClickWorldMapUI(int i)
    {
        // Static value is set before the menu opens, so the world map can read it when it opens.
        UIWorldMap.iAutoOpen = i;
        MainLobbyController.mc.OpenMenu(eUI.UI_WORLD_MAP);

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }
	
	public void OnClickSummonUI()
	{
        // The summon menu opens only from the callback once the spells book request answers.
        var packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADSPELLSBOOK, NetLoadSpellsBook) as NetWork_LoadSpellsBook;
        packet.Send();
	}

    void NetLoadSpellsBook(ErrorCode Code)
    {
        // On failure no menu opens and no sound plays.
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        MainLobbyController.mc.OpenMenu(eUI.UI_HERO_SUMMON);

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickGuildMng()
    {
        // With a guild uid above zero, guild data is refreshed first. Otherwise the callback is
        // invoked directly with SUCCESS, so the menu opens with no network round trip.
        if(0 < Singleton<AccountInfo>.instance.guild.uid)
        {
            Singleton<AccountInfo>.instance.RefreshGuildData(true, NetLoadGuild);
        }
        else
        {
            NetLoadGuild(ErrorCode.SUCCESS);
        }
    }

    void NetLoadGuild(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        MainLobbyController.mc.OpenMenu(eUI.UI_GUILD);

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickSpellHouse()
    {
        // Stores 1 under EnchantPopupState before the menu opens.
        PlayerPrefs.SetInt(Utility.PrefKeys.EnchantPopupState, 1);
        MainLobbyController.mc.OpenMenu(eUI.UI_SPELL_HOUSE);

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickArena()
    {
        // Resets the static tab choices so the arena menus open on these tabs, not on the last
        // ones used.
        UIArenaMng.eLastTab                  = UIArenaMng.eArenaTab.MyLeage;
        UIArena_Battle.eArenaBattleLastTab   = UIArena_Battle.eArenaBattleTab.Normal;
        UIArena_Rank.eArenaRankLastTab       = UIArena_Rank.eArenaRankTab.TopRanking;

        MainLobbyController.mc.OpenMenu(eUI.UI_ARENA);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickTreasureShop()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_TREASURE_SHOP);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickKabbalahTemple()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_ACCOUNT_SKILL);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickConstellation()
    {
        // Week is reset to -1 and the tab to Awaken before the menu opens.
        UIConstellationDungeon.iSelectWeek = -1;
        UIConstellationDungeon.eSelectTab  = UIConstellationDungeon.eTabs.Awaken;

        MainLobbyController.mc.OpenMenu(eUI.UI_STAR_DUNGEON);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickDestinyTemple()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_DESTINY_TEMPLE);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickHeroCombine()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_HERO_COMBINE);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickTreasureHouse()
    {
        // Also resets the world map's auto-open value, to 0, before opening.
        UIWorldMap.iAutoOpen = 0;
        MainLobbyController.mc.OpenMenu(eUI.UI_TREASURE_HOUSE);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }

    public void OnClickLaboratory()
    {
        MainLobbyController.mc.OpenMenu(eUI.UI_LABORATORY);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_building, eSoundType.SoundsUI);
    }
    #endregion //MonoBehaviour

    #region LobbyMapObject Manage
    /// <summary>
    /// Linear search that returns the first map object with the given UI type, or null if none
    /// matches.
    /// </summary>
    private LobbyMapObject FindObject(eUI ui_type)
    {
        for (int i = 0; i < MapObjects.Length; ++i)
        {
            if (MapObjects[i].UIType == ui_type)
            {
                return MapObjects[i];
            }
        }
        return null;
    }

    private void InitMapObjects()
    {
        for (int i = 0; i < MapObjects.Length; ++i)
        {
            MapObjects[i].Init(DragCamera.GetCamera(), Game.FindUiCamera());
        }
    }

    private void UpdateMapObjects()
    {
        for (int i = 0; i < MapObjects.Length; ++i)
        {
            MapObjects[i].UpdateUI();
        }
    }

    /// <summary>
    /// Does nothing when no map object has that UI type.
    /// </summary>
    public void UpdateMapObject(eUI ui_type)
    {
        LobbyMapObject obj = FindObject(ui_type);
        if (obj != null)
        {
            obj.UpdateUI();
        }
    }

    /// <summary>
    /// Every map's UIDragCamera is disabled, including exceptMap, but only the other maps lose
    /// touch. exceptMap must be non-null, since its position is read after the loop to scroll the
    /// camera to it.
    /// </summary>
    public void AllDisableMaps(LobbyMapObject exceptMap)
    {
        DragCamera.isDisableDrag = true;
        for (int i = 0; i < MapObjects.Length; ++i)
        {
            MapObjects[i].GetComponent<UIDragCamera>().enabled = false;

            if (MapObjects[i] == exceptMap)
            {
                continue;
            }

            MapObjects[i].TouchActive(false);
        }
        DragCamera.AutoScroll(exceptMap.transform.position);

        DragBack.enabled = false;
    }

    /// <summary>
    /// Reverses AllDisableMaps for every map and re-enables camera drag and DragBack.
    /// </summary>
    public void EnableAllMaps()
    {
        DragCamera.isDisableDrag = false;
        for (int i = 0; i < MapObjects.Length; ++i)
        {
            MapObjects[i].TouchActive(true);
            MapObjects[i].GetComponent<UIDragCamera>().enabled = true;
        }

        DragBack.enabled = true;
    }
    #endregion //LobbyMapObject Manage

    #region HeroChange
    /// <summary>
    /// Rebuilds the list from the account's hero dictionary values, then sorts with
    /// HeroInfo.CompareGradeFunc, so list order is grade order, not dictionary order.
    /// </summary>
    void UpdateHeroes()
    {
        Heroes.Clear();
        foreach(var data in Singleton<AccountInfo>.instance.Heroes)
        {
            Heroes.Add(data.Value);
        }
        Heroes.Sort(HeroInfo.CompareGradeFunc);
    }

    void EnableModel()
    {
        // With no heroes, no model is built and hero_select_index keeps its value.
        if (Heroes.size <= 0)   return;

        HeroInfo hero_info = null;
        // The stored uid is kept as a string; with no stored key the lookup uses 0.
        long hero_uid = EncryptedPlayerPrefs.HasKey(PrefKeys.ShowLobbyHero)    ? long.Parse(EncryptedPlayerPrefs.GetString(PrefKeys.ShowLobbyHero)) : 0;
        if( Singleton<AccountInfo>.instance.Heroes.ContainsKey(hero_uid) )
        {
            hero_info = Singleton<AccountInfo>.instance.Heroes[hero_uid];
        }
        else
        {
            // Used when the stored uid is missing or no longer in the account.
            hero_info = Singleton<AccountInfo>.instance.GetSharedHeroInfo();
        }
        
        if (hero_info == null)  return;
        // The loop does not stop at a match. If the hero is not in Heroes, hero_select_index keeps
        // its previous value.
        for(int i=0; i<Heroes.size; ++i )
        {
            if(Heroes[i].uid == hero_info.uid)
            {
                hero_select_index = i;
            }
        }
        UpdateModel(hero_info.heroIndex);
    }

    public void OnClick_NextModel()
    {
        // Wraps forward: with 5 heroes, index 4 becomes 0.
        hero_select_index = ( hero_select_index + 1 )% Heroes.size;
        // Saving the uid lets the next EnableModel restore this hero.
        EncryptedPlayerPrefs.SetString(PrefKeys.ShowLobbyHero, Heroes[hero_select_index].uid.ToString());
        UpdateModel(Heroes[hero_select_index].heroIndex);
    }

    public void OnClick_PrevModel()
    {
        hero_select_index = hero_select_index -1;
        // Wraps backward: index 0 becomes -1, then size−1.
        hero_select_index = hero_select_index < 0 ? Heroes.size - 1 : hero_select_index;
        EncryptedPlayerPrefs.SetString(PrefKeys.ShowLobbyHero, Heroes[hero_select_index].uid.ToString());
        UpdateModel(Heroes[hero_select_index].heroIndex);
    }

    public void UpdateModel(int hero_index)
    {
        // When the same creature is already shown, only the idle animation is replayed and no
        // model is rebuilt.
        if (ModelRc != null && ModelRc.Index == hero_index)
        {
            UpdateDefaultAnimation();
            return;
        }

        // Returns the old mesh and material while ModelRc still names them, before the fields are
        // overwritten.
        ResetModel();

        ModelRc = Singleton<ResourceManager>.instance.GetResCreature(hero_index);
        Singleton<ResourceManager>.instance.Create3DModel(ModelRc, out Model, out ModelMtrl);

        if (ModelMtrl != null)
        {
            // Sets the constellation color from the resource, white as the base color, and 1.2 as
            // the amount.
            ModelMtrl.SetColor(Unit.ShaderPropertyString._ConstellationColor, ModelRc.color);
            ModelMtrl.SetColor(Unit.ShaderPropertyString._Color, Color.white);
            ModelMtrl.SetFloat(Unit.ShaderPropertyString._Amount, 1.2f);

            ResourceManager.SetMaterial(Model, ModelMtrl);
        }

        trModel = Model.transform;
        // Para
        trModel.parent = CharacterPosition.transform;
        // Runs after parenting, so the new model's renderers already sit under CharacterPosition.
        CharacterPosition.UpdateRenders(true);
        // Local
        trModel.localPosition = Vector3.zero;
        trModel.localScale = new Vector3(ModelRc.viewScale, ModelRc.viewScale, ModelRc.viewScale);
        trModel.localRotation = Quaternion.AngleAxis(ModelRc.viewRotationY, Vector3.up);

        UpdateDefaultAnimation();
    }

    void UpdateDefaultAnimation()
    {
        if( Model == null ) return;

        Animation anim = Model.GetComponent<Animation>();
        // Plays the LobbyIdle clip when the model has one, otherwise Idle.
        if (anim["LobbyIdle"] != null)
        {
            anim.Play("LobbyIdle");
            return;
        }

        anim.Play("Idle");
    }

    void ResetModel()
    {
        if (Model != null)
        {
            // ModelRc is passed when returning both mesh and material, so it is nulled only after
            // both returns.
            Singleton<ResourceManager>.instance.ReturnMesh(ModelRc, Model);
        }
        if (ModelMtrl != null)
        {
            Singleton<ResourceManager>.instance.ReturnMtrl(ModelRc, ModelMtrl);
        }
        ModelRc = null;
        ModelMtrl = null;
        Model = null;
        trModel = null;
    }

    bool IsClickedUnit()
    {
        // Casts a ray from the drag camera through the pointer, with no distance limit, against
        // the SelectUnit layer only.
        int layerMask = Game.GetCustomLayerMask(Game.ECustomLayer.SelectUnit);
        Ray ray = DragCamera.GetCamera().ScreenPointToRay(Input.mousePosition);
        if( Physics.Raycast( ray, float.PositiveInfinity, layerMask ))
        {
            return true;
        }

        return false;
    }

    void Update()
    {
        // No model means no touch handling, so camera drag is left alone.
        if( Model == null || trModel == null )  return;

        if (Input.GetButtonUp(PlayerController.strFire1))
        {
            // Camera drag is re-enabled only if the press began on the model, so releases after
            // map drags leave the flag as it was.
            if (bTouchDownUnit)
            {
                DragCamera.isDisableDrag = false;
            }

            bTouchDownUnit = false;
        }
        else if (Input.GetButtonDown(PlayerController.strFire1) && !Game.IsHitUI() && IsClickedUnit())
        {
            // A model drag starts only when the press is not over UI and the ray hits a unit.
            // Camera panning is blocked for its duration.
            bTouchDownUnit = true;
            DragCamera.isDisableDrag = true;
            vTouchDownPos = Input.mousePosition;
            vSavedRot = trModel.localEulerAngles;
        }

        if (bTouchDownUnit)
        {
            // Horizontal movement is scaled to a 1280-wide reference. On a 640-pixel screen, a
            // 100-pixel drag gives 200 degrees. Dragging right lowers y, and x and z are reset to
            // 0.
            Vector3 diff = Input.mousePosition - vTouchDownPos;
            diff.x /= UnityEngine.Screen.width;
            diff.x *= 1280.0f;

            Vector3 rot = Vector3.zero;
            rot.y = vSavedRot.y - diff.x;
            trModel.localEulerAngles = rot;
        }
    }

    void FitFOV()
    {
        // Turns the vertical FOV into a horizontal angle at 16:9, then back into a vertical FOV
        // for the current aspect. For 60 degrees at 4:3: horizontal 91.49, new vertical 75.18,
        // cast to 75. The buildings then move by 23.125 × (60 − 75) = −346.875 on y.
        Camera cam = DragCamera.GetComponent<Camera>();
        float originFOV = cam.fieldOfView;
        float MasterStandardRatio = 16.0f / 9.0f;
        float originAngle = originFOV * Mathf.Deg2Rad;
        float adjustedAngle = 2f * Mathf.Atan(Mathf.Tan(originAngle / 2f) * MasterStandardRatio);
        float ratio = (float)Utility.Screen.currentwidth / Utility.Screen.currentHeight;
        float changeAngle = 2f * Mathf.Atan(Mathf.Tan(adjustedAngle / 2f) / ratio);
        cam.fieldOfView = (int)(changeAngle * Mathf.Rad2Deg);

        Vector3 pos = BulidingParent.localPosition;
        pos.y = 23.125f * (originFOV - cam.fieldOfView);
        BulidingParent.localPosition = pos;
    }
    #endregion //HeroChange
}

/// <summary>
/// Holds a target UI state with an optional BoolDelegate and a flag; the constructor defaults them
/// to null and false.
/// </summary>
public struct SUIState
{
    public BoolDelegate specialFunc;
    public eUI state;
    public bool DontDestroyPreviosUI;
    public SUIState(eUI InState, BoolDelegate InSpecialFunc = null, bool InDontDestroyPreviosUI = false)
    {
        state = InState;
        specialFunc = InSpecialFunc;
        DontDestroyPreviosUI = InDontDestroyPreviosUI;
    }
}
