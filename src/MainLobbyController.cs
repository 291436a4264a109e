using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the lobby scene: opens each menu's screen (eUI), keeps the back stack of opened
/// screens, the top info bar and the lobby map.
/// </summary>
public class MainLobbyController : MonoBehaviour
{
	public delegate void ReturnUIDelegate(SUIState NewUI, SUIState OldUI);

	public static MainLobbyController mc = null;
	/// <summary>Opened screens, the lobby at the bottom. Kept across scenes so a battle returns to its screen.</summary>
	public static Stack<SUIState> StackOpenUI = new Stack<SUIState>();

	public UITopInfo TopInfo;
	public LobbyMapController2D MapController2D;
	/// <summary>Parent of the menu screens.</summary>
	public Transform ScreenRoot;

	/// <summary>Set by UILobby when it wakes.</summary>
	[System.NonSerialized] public UILobby lobby = null;
	/// <summary>True once the lobby's first refresh is done.</summary>
	[System.NonSerialized] public bool bCompleteRefresh = false;
	/// <summary>Handlers of the back key; when set they take it instead of the back stack.</summary>
	public EmptyDelegate EscapeFunc;

	struct ScreenInfo
	{
		public System.Type type;
		public string bundle;
		public ScreenInfo(System.Type t, string b) { type = t; bundle = b; }
	}

	// The screen class (named as its prefab) and asset bundle of every menu.
	static readonly Dictionary<eUI, ScreenInfo> Screens = new Dictionary<eUI, ScreenInfo>()
	{
		{ eUI.UI_LOBBY,				new ScreenInfo(typeof(UILobby),					AssetBundleNames.UILobby) },
		{ eUI.UI_WORLD_MAP,			new ScreenInfo(typeof(UIWorldMap),				AssetBundleNames.UIWorldMap) },
		{ eUI.UI_HERO,				new ScreenInfo(typeof(UIHeroMngMain),			AssetBundleNames.UIHeroMng) },
		{ eUI.UI_HERO_SUMMON,		new ScreenInfo(typeof(UISummon),				AssetBundleNames.UIShopSummon) },
		{ eUI.UI_HERO_COMBINE,		new ScreenInfo(typeof(UIHeroCombine),			AssetBundleNames.UIHeroCombine) },
		{ eUI.UI_HERO_STATISTICS,	new ScreenInfo(typeof(UIHeroStatistics),		AssetBundleNames.UIHeroMng) },
		{ eUI.UI_PICTORIAL_BOOK,	new ScreenInfo(typeof(UIPictorialBook),			AssetBundleNames.UIHeroMng) },
		{ eUI.UI_PARTY,				new ScreenInfo(typeof(UIPartyMng_Normal),		AssetBundleNames.UIHeroMng) },
		{ eUI.UI_ARENA,				new ScreenInfo(typeof(UIArenaMng),				AssetBundleNames.UIArena) },
		{ eUI.UI_ARENA_CUP,			new ScreenInfo(typeof(UIArenaCupMng),			AssetBundleNames.UIArenaCup) },
		{ eUI.UI_ARENA_CUP_PARTY,	new ScreenInfo(typeof(UIPartyMng_ArenaCup),		AssetBundleNames.UIArenaCup) },
		{ eUI.UI_GUILD,				new ScreenInfo(typeof(UIGuildMng),				AssetBundleNames.UIGuild) },
		{ eUI.UI_GUILDRAID,			new ScreenInfo(typeof(UIGuildRaidMng),			AssetBundleNames.UIGuild) },
		{ eUI.UI_GUILDWAR,			new ScreenInfo(typeof(UIGuildWar),				AssetBundleNames.UIGuildWar) },
		{ eUI.UI_GUILDWAR_PARTY,	new ScreenInfo(typeof(UIPartyMng_GuildWar),		AssetBundleNames.UIGuildWar) },
		{ eUI.UI_STAR_DUNGEON,		new ScreenInfo(typeof(UIConstellationDungeon),	AssetBundleNames.UIConstellation) },
		{ eUI.UI_TREASURE_HOUSE,	new ScreenInfo(typeof(UITreasureHouse),			AssetBundleNames.UITreasure) },
		{ eUI.UI_TREASURE_SHOP,		new ScreenInfo(typeof(UITreasureShop),			AssetBundleNames.UITreasure) },
		{ eUI.UI_LABORATORY,		new ScreenInfo(typeof(UILaboratory),			AssetBundleNames.UILaboratory) },
		{ eUI.UI_DEATH_KNIGHT,		new ScreenInfo(typeof(UIDeathKnightMain),		AssetBundleNames.UIDeathKnight) },
		{ eUI.UI_FRIENDS,			new ScreenInfo(typeof(UIFriendMng),				AssetBundleNames.UIFriend) },
		// The Kakao friend page: its group chats tab (friends and invite rewards need a signed-in Kakao user).
		{ eUI.UI_KAKAOFRIEND,		new ScreenInfo(typeof(UIKakaoFriend_Chat),		AssetBundleNames.UIFriend) },
		{ eUI.UI_CREATOR,			new ScreenInfo(typeof(UICreator),				AssetBundleNames.UICommon) },
		{ eUI.UI_PERSONALRAID,		new ScreenInfo(typeof(UIPersonalRaidMng),		AssetBundleNames.UIGuild) },
		{ eUI.UI_ACCOUNT_SKILL,		new ScreenInfo(typeof(UIKabbalahTemple),		AssetBundleNames.UICommon) },
		{ eUI.UI_DESTINY_TEMPLE,	new ScreenInfo(typeof(UIDestinyTemple),			AssetBundleNames.UICommon) },
		// The spell house is the enchant popup's spell state: the hero screen, whose equipment opens it.
		{ eUI.UI_SPELL_HOUSE,		new ScreenInfo(typeof(UIHeroMngMain),			AssetBundleNames.UIHeroMng) },
	};

	readonly Dictionary<eUI, MonoBehaviour> OpenedScreens = new Dictionary<eUI, MonoBehaviour>();

	public static eUI GetCurrentUI()
	{
		return StackOpenUI.Count > 0 ? StackOpenUI.Peek().state : eUI.UI_LOBBY;
	}

	void Awake()
	{
		mc = this;
	}

	void Start()
	{
		PrepareTopInfo();
		if (StackOpenUI.Count == 0)
			StackOpenUI.Push(new SUIState(eUI.UI_LOBBY, null, false));
		// The lobby is made first (it registers itself); a battle may have left another screen on top.
		GetOrCreateUI(eUI.UI_LOBBY);
		ShowUI(StackOpenUI.Peek());
		bCompleteRefresh = true;
	}

	// The top bar shows four goods slots; a scene that brings none gets them from the ButtonGoods prefab.
	void PrepareTopInfo()
	{
		if (TopInfo == null || (TopInfo.PropertyInfos != null && TopInfo.PropertyInfos.Length >= 4))
			return;
		ButtonGoods[] slots = new ButtonGoods[4];
		GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/" + typeof(ButtonGoods).Name);
		for (int i = 0; i < slots.Length; ++i)
		{
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = TopInfo.PropertyTables.transform;
			slots[i] = go.GetComponent<ButtonGoods>();
		}
		TopInfo.PropertyInfos = slots;
	}

	void OnDestroy()
	{
		if (mc == this)
			mc = null;
	}

	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || ScreenChanger.isChanging || UIButton.DisableAll || WaitingIndicator.PlayIndicator)
			return;
		// The top popup closes first, as the battle's back key does.
		if (Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI())
		{
			return;
		}
		if (EscapeFunc != null)
			EscapeFunc();
		else
			PopUIStack(0.2f, 0.05f);
	}

	/// <summary>The screen of a menu if it was made, else null.</summary>
	public MonoBehaviour GetUI(eUI ui)
	{
		MonoBehaviour screen;
		OpenedScreens.TryGetValue(ui, out screen);
		return screen;
	}

	MonoBehaviour GetOrCreateUI(eUI ui)
	{
		MonoBehaviour screen = GetUI(ui);
		if (screen != null)
			return screen;
		ScreenInfo info;
		if (!Screens.TryGetValue(ui, out info))
		{
			Debug.LogWarning("MainLobbyController: no screen for " + ui);
			return null;
		}
		GameObject prefab = ResourceManager.LoadData<GameObject>(info.bundle, info.type.Name);
		if (prefab == null)
			return null;
		GameObject go = Instantiate(prefab) as GameObject;
		Transform tr = go.transform;
		tr.parent = ScreenRoot != null ? ScreenRoot : transform;
		tr.localPosition = Vector3.zero;
		tr.localScale = Vector3.one;
		screen = go.GetComponent(info.type) as MonoBehaviour;
		OpenedScreens[ui] = screen;
		return screen;
	}

	void ShowUI(SUIState state)
	{
		if (MapController2D != null)
		{
			if (state.state == eUI.UI_LOBBY)
				MapController2D.OpenUI();
			else
				MapController2D.CloseUI();
		}

		// The bar is set first: a screen's OpenUI may set its own title (a visit, a guild).
		if (TopInfo != null)
			TopInfo.ChangedUI(state.state);
		IManagerUI screen = GetOrCreateUI(state.state) as IManagerUI;
		if (screen != null)
			screen.OpenUI();
		if (state.specialFunc != null)
			state.specialFunc(true);
	}

	/// <summary>
	/// Closes a menu's screen; unless bDontDestroy keeps it, the screen is destroyed and made afresh
	/// on its next open. The lobby under every screen is always kept.
	/// </summary>
	void HideUI(eUI ui, bool bDontDestroy)
	{
		MonoBehaviour behaviour = GetUI(ui);
		IManagerUI screen = behaviour as IManagerUI;
		if (screen != null)
			screen.CloseUI(bDontDestroy);
		if (behaviour != null && !bDontDestroy && ui != eUI.UI_LOBBY)
		{
			OpenedScreens.Remove(ui);
			Destroy(behaviour.gameObject);
		}
	}

	/// <summary>Opens a menu's screen on top of the back stack.</summary>
	public void OpenMenu(eUI ui, BoolDelegate specialFunc = null, bool bDontDestroyPreviosUI = false)
	{
		if (!Screens.ContainsKey(ui))
		{
			Debug.LogWarning("MainLobbyController: no screen for " + ui);
			return;
		}
		if (StackOpenUI.Count > 0)
		{
			SUIState cur = StackOpenUI.Peek();
			if (cur.state == ui)
			{
				ShowUI(cur);
				return;
			}
			if (!bDontDestroyPreviosUI)
				HideUI(cur.state, false);
		}
		SUIState state = new SUIState(ui, specialFunc, bDontDestroyPreviosUI);
		StackOpenUI.Push(state);
		ShowUI(state);
	}

	/// <summary>Opens the party screen for a battle map and mode.</summary>
	public void OpenBattlePartyMng(ResMap map, eBattleMode mode, eUI ui = eUI.UI_PARTY)
	{
		SceneController.SetMapInfo(map, mode);
		OpenMenu(ui);
	}

	/// <summary>Closes the top screen and shows the one under it; the lobby is never popped.</summary>
	public void PopUIStack(float fFadeOut = 0f, float fFadeIn = 0f, ReturnUIDelegate callback = null)
	{
		if (StackOpenUI.Count <= 1)
			return;
		SUIState oldUI = StackOpenUI.Pop();
		SUIState newUI = StackOpenUI.Peek();
		EmptyDelegate swap = delegate
		{
			HideUI(oldUI.state, false);
			if (oldUI.specialFunc != null)
				oldUI.specialFunc(false);
			ShowUI(newUI);
			if (callback != null)
				callback(newUI, oldUI);
		};
		if (fFadeOut > 0f || fFadeIn > 0f)
			ScreenChanger.GetScreenChanger().FadeOutIn(null, null, fFadeOut, fFadeIn, null, swap);
		else
			swap();
	}

	/// <summary>Loads another player's heroes and opens the hero screen on them.</summary>
	public void DoVisitUser(long uid, int db_index)
	{
		NetWork_Visit_User packet = (NetWork_Visit_User)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_VISIT_USER, NetCallback_VisitUser);
		packet.Send(uid, db_index);
	}

	void NetCallback_VisitUser(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
			return;
		UIHeroMngMain.IsVisit = true;
		OpenMenu(eUI.UI_HERO);
		if (TopInfo != null)
			TopInfo.ChangedUI(eUI.UI_FRIENDVIST);
	}

	public void UpdateHaveMailBox()
	{
		if (TopInfo != null)
			TopInfo.UpdateHaveMailBox();
	}
}
