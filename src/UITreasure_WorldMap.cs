/*
 * Runs the treasure-dungeon world map screen. OpenUI picks the hell table or a per-race table,
 * works out the starting page, sets the flag, icon and reset timer, then fills the nodes. Two
 * containers, Map_0 and Map_1, each hold a page of UITreasureMapItem nodes; bSwap says which one
 * shows CurrentPage, and a page turn fills the hidden one and slides both in Update. A pig model
 * and a boss model are created on demand and passed to the nodes. OnDisable returns them to
 * MeshPool. The top-bar return delegate fades the screen and reopens the treasure house.
 */
using UnityEngine;
using System;

public class UITreasure_WorldMap : MonoBehaviour
{
    private GameObject mGo;
    private GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    private int CurrentPage;
    private ResTreasureMap TreasureMap;
    public UITreasureHouse TreasureHouse;

    public int TreasureMapCountPerPage
    {
        // Hell mode shows 5 stages a page, others 10; UpdateMap still touches slots 5 to 9 in hell
        // mode, so each item array needs at least 10 entries.
        get { return TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard ? 5 : 10; }
    }

    public GameObject PrevButton;
    public GameObject NextButton;
    public UISprite TitleBG;
    public UILabel LbTitle;         // 플래그에 표시될 종족 이름
    public UISprite RaceIcon;       // 각 종족 아이콘
    public UILabel LbInitTimer;     // 일반 던전 초기화 시간
    public GameObject GoInitTimer;  // 초기화 시간부분 자체

    public Transform Map_0;        // 면 1,2 컨테이너
    public UISprite MapBG_0;        // 스테이지 배경 이미지
    public UITreasureMapItem[] MapItems_0;      // 한 면에 10스테이지씩
    public Transform Map_1;
    public UISprite MapBG_1;
    public UITreasureMapItem[] MapItems_1;
    public UIButton BtRanking;      // 랭킹 정보 보기

    private Animation PigAnim;
    private Material PigMtrl;
    private GameObject pigmodel;
    private Animation BossAnim;
    private Material BossMtrl;
    private GameObject bossmodel;
    /// <summary>
    /// Creature indices for the boss model; 0 means none. prevBossIndex lets BossModel return the
    /// last model under the right mesh and material paths.
    /// </summary>
    private int bossIndex = 0;
    private int prevBossIndex = 0;

    // pig 처리
    private static readonly string strPigMesh = "ETC_Ani/ETC_Animal_001_A1_Mesh";
    private static readonly string strPigMtrl = "ETC_Ani/ETC_Animal_001_A1_Mtrl";
    private static readonly string strPigEff = "Bip01/FX_Event_01";

    // pack path
    public static readonly string TreasureBgName = "tr_bg_";
    public static readonly string TreasureFlagBgName = "ui_tr_flag_";
    public static readonly string TreasureMarkBgName = "ui_tr_mark_";
    public static readonly string TreasureHell = "hell";

	// MainLobbyController 에서 열릴 경우
    public static int SelectedMapDataIndex = -1;
    public static int SelectedRaceDataIndex = -1;

    /// <summary>
    /// MaxNormalRace is the value that is neither Hard nor set by OpenUI yet; OnDestroy puts it
    /// back.
    /// </summary>
    private ResTreasureMap.eTreasureDungeonType TreasureMode = ResTreasureMap.eTreasureDungeonType.MaxNormalRace;

    #region Animation
    private bool bMoving = false;
    private bool bSwap = false;
    /// <summary>
    /// Slide progress; Update reads it as a fraction of 1.5.
    /// </summary>
    private float MovingTime = 0f;
    private Vector3[] vMapDestPos = new Vector3[2];
    private Vector3[] vMapStartPos = new Vector3[2];

    /// <summary>
    /// Offset for placing the incoming page one screen width to the side.
    /// </summary>
    private float ScreenWidth = 1280f;
    #endregion

    /// <summary>
    /// Built on first read and then reused: material, shaders, always-animate culling and UI layer
    /// are set. The effect child gets a render-queue modifier in front of MapBG_0. It starts
    /// inactive, and a node shows it when it claims it.
    /// </summary>
    private GameObject PigModel
    {
        get
        {
            if(pigmodel == null)
            {
                Singleton<ResourceManager>.instance.Create3DModel(strPigMesh, strPigMtrl, out pigmodel, out PigMtrl, true);
                Renderer R = pigmodel.GetComponentInChildren<SkinnedMeshRenderer>();
                R.material = PigMtrl;
                LoadingController.ReassignShaders(pigmodel);
                PigAnim = pigmodel.GetComponent<Animation>();
                PigAnim.cullingType = AnimationCullingType.AlwaysAnimate;
                NGUITools.SetLayer(pigmodel, cachedGameObject.layer);

                Vector3 Pos = Vector3.zero;
                Transform cachedModelTransform = pigmodel.transform;

                // Local pose kept when a node re-parents the model with worldPositionStays false.
                Pos.Set(0f, -80f, -100f);
                cachedModelTransform.localPosition = Pos;
                Pos.Set(0.7f, 132f, -2f);
                cachedModelTransform.localEulerAngles = Pos;
                Pos.Set(100f, 100f, 100f);
                cachedModelTransform.localScale = Pos;

                RenderQueueModifier RQM = cachedModelTransform.FindChild(UITreasure_WorldMap.strPigEff).gameObject.AddComponent<RenderQueueModifier>();
                RQM.m_target = MapBG_0;
                RQM.m_type = RenderQueueModifier.RenderType.FRONT;

                pigmodel.SetActive(false);
            }
            return pigmodel;
        }
    }

    /// <summary>
    /// Each read with bossIndex &gt; 0 builds a new model; an existing one is first returned to the
    /// pool when prevBossIndex &gt; 0. It returns null if the creature lookup fails, and with
    /// bossIndex 0 returns the current field unchanged.
    /// </summary>
    private GameObject BossModel
    {
        get
        {
            if (bossIndex > 0)
            {
                if(bossmodel != null && prevBossIndex > 0)
                {
                    ResCreature prevCR = Singleton<ResourceManager>.instance.GetResCreature(prevBossIndex);
                    MeshPool.instance.ReturnMesh(prevCR.ResMeshPath, bossmodel, 0);
                    MeshPool.instance.ReturnMtrl(prevCR.ResMtrlPath, BossMtrl);

                    BossAnim = null;
                    BossMtrl = null;

                    bossmodel = null;
                }

                ResCreature CR = Singleton<ResourceManager>.instance.GetResCreature(bossIndex);
                if (CR == null) return null;

                Singleton<ResourceManager>.instance.Create3DModel(CR, out bossmodel, out BossMtrl, true);
                Renderer R = bossmodel.GetComponentInChildren<SkinnedMeshRenderer>();
                R.material = BossMtrl;
                LoadingController.ReassignShaders(bossmodel);
                BossAnim = bossmodel.GetComponent<Animation>();
                BossAnim.cullingType = AnimationCullingType.AlwaysAnimate;
                NGUITools.SetLayer(bossmodel, cachedGameObject.layer);

                CharacterController CC = bossmodel.GetComponent<CharacterController>();
                CC.stepOffset = 0f;

                Vector3 Pos = Vector3.zero;
                Transform cachedModelTransform = bossmodel.transform;

                // Pose for the boss, kept relative to whichever node it is parented under.
                Pos.Set(0f, -30f, -80f);
                cachedModelTransform.localPosition = Pos;
                Pos.Set(0.7f, 160f, -2f);
                cachedModelTransform.localEulerAngles = Pos;
                Pos.Set(100f, 100f, 100f);
                cachedModelTransform.localScale = Pos;
                bossmodel.SetActive(false);
            }
            return bossmodel;
        }
    }

    void OnDestroy()
    {
        // Leaves the mode neutral so no Hard state outlives this object.
        TreasureMode = ResTreasureMap.eTreasureDungeonType.MaxNormalRace;
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so the handler is registered once while the screen
        // is shown.
        UITopInfo.ReturnDelegate += ReturnMenu;
    }

    void OnDisable()
    {
        // Pooled models are given back on disable; the next PigModel read creates a fresh one.
        if (pigmodel != null)
        {
            MeshPool.instance.ReturnMesh(UITreasure_WorldMap.strPigMesh, pigmodel, 0);
            MeshPool.instance.ReturnMtrl(UITreasure_WorldMap.strPigMtrl, PigMtrl);

            PigMtrl = null;
            PigAnim = null;

            pigmodel = null;
        }
        if(bossmodel != null)
        {
            // Paths come from the current bossIndex, the creature this model was built from; both
            // indices go back to 0 so the next boss build skips the return step.
            ResCreature CR = Singleton<ResourceManager>.instance.GetResCreature(bossIndex);
            MeshPool.instance.ReturnMesh(CR.ResMeshPath, bossmodel, 0);
            MeshPool.instance.ReturnMtrl(CR.ResMtrlPath, BossMtrl);

            BossAnim = null;
            BossMtrl = null;

            bossmodel = null;
            bossIndex = 0;
            prevBossIndex = 0;
        }

        UITopInfo.ReturnDelegate -= ReturnMenu;
    }

    public void OpenUI(int RaceIndex)
    {
        // The race index doubles as the mode, and the value equal to Hard selects the hell table.
        TreasureMode = (ResTreasureMap.eTreasureDungeonType)RaceIndex;

        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            TreasureMap = Singleton<ResourceManager>.instance.treasureMapsHell;
            BtRanking.cachedGameObject.SetActive(true);
            if (MainLobbyController.mc != null)
                MainLobbyController.mc.TopInfo.LbTopTitle.text = Localization.Get(LocKeys.TreasureHellMode);

            if (Popup_TreasureHellRank.IsInstantiate())
            {
                Popup_TreasureHellRank.instance.ActivePopup();
            }
        }
        else
        {
            TreasureMap = Singleton<ResourceManager>.instance.treasureMaps[RaceIndex];
            BtRanking.cachedGameObject.SetActive(false);
        }
        SetWorldFlag(RaceIndex);

        // E.g. 30 stages at 10 per page gives 30 / 10 - 1 = 2, so the saved page is clamped to at
        // most 2.
        int maxPage = (TreasureMap.Datas.Length / TreasureMapCountPerPage) - 1;
        CurrentPage = Mathf.Min(maxPage, Singleton<AccountInfo>.instance.stage.GetTreasurePage(RaceIndex));

		// 스테이지에서 넘어온 경우 선택된 맵이 있으로 해당 페이지로 이동
        if(SelectedMapDataIndex >= 0)
        {
            // A preselected stage overrides the saved page; e.g. index 17 at 10 per page gives
            // page 1.
            CurrentPage = Mathf.Min(maxPage, SelectedMapDataIndex / TreasureMapCountPerPage);
        }

        InitMaps(RaceIndex);

        // ActiveUI sets this back to 0 when the screen is left.
        UIWorldMap.iAutoOpen = 200 + RaceIndex;
        cachedGameObject.SetActive(true);
    }

    private void SetWorldFlag(int RaceIndex)
    {
        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            // Hell mode shows no race flag.
            TitleBG.cachedGameObject.SetActive(false);
        }
        else
        {
            // 타이틀
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(UITreasure_WorldMap.TreasureFlagBgName);
            Utility.Game.sharedSB.Append(TreasureMap.DGType);
            TitleBG.spriteName = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            // 플래그 텍스트
            Utility.Game.sharedSB.Append(ButtonRace.KeyRace);
            Utility.Game.sharedSB.Append(TreasureMap.DGType);
            string str = Localization.Get(Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
		    Utility.Game.sharedSB.Append(str);
            LbTitle.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
            TitleBG.cachedGameObject.SetActive(true);

        }

        // 타이틀 아이콘
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(UITreasure_WorldMap.TreasureMarkBgName);
        Utility.Game.sharedSB.Append(TreasureMap.DGType);
        RaceIcon.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            GoInitTimer.SetActive(false);
        }
        else
        {
            // 일반 던전 초기화 시간
            int iInitDay = Singleton<AccountInfo>.instance.stage.treasureInitTimer[RaceIndex];
            DateTime InitTime;
            // The reset happens at 00:00:01 on iInitDay. On or after that day it rolls to next
            // month, so day 15 seen on the 20th points to the 15th of next month. A day past the
            // target month's length is clamped to that month's last day.
            int thisMonthDay = Mathf.Min(iInitDay, DateTime.DaysInMonth(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month));
            if (AccountInfo.ServerTime.Day >= thisMonthDay)
            {
                DateTime temp = AccountInfo.ServerTime.AddMonths(1);
                InitTime = new DateTime(temp.Year, temp.Month, Mathf.Min(iInitDay, DateTime.DaysInMonth(temp.Year, temp.Month)), 0, 0, 1);
            }
            else
            {
                InitTime = new DateTime(AccountInfo.ServerTime.Year, AccountInfo.ServerTime.Month, thisMonthDay, 0, 0, 1);
            }
            // Time from server time to the reset, formatted with the localized suffix.
            TimeSpan LeftTime = InitTime.Subtract(AccountInfo.ServerTime);
            LbInitTimer.text = Utility.Game.GetTimeFormatEx(LeftTime, true, Localization.Get(LocKeys.AfterInit));
            GoInitTimer.SetActive(true);
        }
    }

    public void CloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    public void ReturnMenu()
    {
        // Input during a slide is ignored.
        if (bMoving) return;

        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_close, eSoundType.SoundsUI);

        // ActiveUI runs as the fade callback while the screen is covered.
        ScreenChanger.GetScreenChanger().FadeOutIn(ActiveUI, null, 0.2f, 0.05f, null, null);
    }

    void ActiveUI(bool bResult)
    {
        // Closes both popups, since either mode may have opened one, then hands back to the
        // treasure house.
        UIWorldMap.iAutoOpen = 0;
        Popup_TreasureMap.instance.CloseWindow(false, false, false);
		Popup_TreasureMapHell.instance.CloseWindow(false, false, false);
		TreasureHouse.OpenUI();
    }

    void NoticeMove_Items(bool bMove)
    {
        // Nodes in the container that shows the current page.
        UITreasureMapItem[] Items = bSwap ? MapItems_1 : MapItems_0;
        if (bMove)
        {
			for(int i = 0; i < TreasureMapCountPerPage; ++i)
            {
                Items[i].StartMovePage();
            }
        }
        else
        {
            for(int i = 0; i < TreasureMapCountPerPage; ++i)
            {
                Items[i].EndMovePage();
            }
        }
    }

    void UpdateMap()
    {
        // The pig is hidden first; only the node at the current stage, or the last cleared normal
        // stage, reactivates it.
        PigModel.SetActive(false);
        UITreasureMapItem[] CurrentItems = bSwap ? MapItems_1 : MapItems_0;
        // First data index on this page; e.g. page 2 at 10 per page fills indices 20 to 29.
        int MapDataIndex = CurrentPage * TreasureMapCountPerPage;
        for (int i = 0; i < TreasureMapCountPerPage; ++i)
        {
            if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
            {
                // Hell nodes forget any boss reference from an earlier page before being refilled.
                CurrentItems[i].ClearModelData();
            }

            int CurrentMapIndex = MapDataIndex + i;
            if (TreasureMap.Datas.Length <= CurrentMapIndex)
            {
                // Slots past the end of the data are hidden.
                CurrentItems[i].cachedGameObject.SetActive(false);
            }
            else
            {
                CurrentItems[i].cachedGameObject.SetActive(true);
                if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
                {
                    if ((CurrentMapIndex + 1) % UITreasureMapItem.BossCount == 0)
                    {
                        ResMap CurrentMapData = Singleton<ResourceManager>.instance.GetResMap(TreasureMap.Datas[CurrentMapIndex].Index);

                        // Saved before bossIndex changes so the BossModel read below returns the
                        // previous boss model to the pool.
                        prevBossIndex = bossIndex;
                        bossIndex = CurrentMapData.GetMonsterIndex(0);
                        CurrentItems[i].SetData(CurrentMapIndex, BossModel, BossAnim, true);
                    }
                    else
                    {
                        CurrentItems[i].SetData(CurrentMapIndex, null, null, true);
                    }
                }
                else
                {
                    CurrentItems[i].SetData(CurrentMapIndex, PigModel, PigAnim, false);
                }
            }
        }

        // 헬모드인 경우 한 페이지에 5개 스테이지만 표시하고 나머지는 감춤
        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            // Hell pages use only slots 0 to 4; the remaining five are hidden whatever UpdateMap
            // set.
            for(int i = 5; i < 10; ++i)
            {
                CurrentItems[i].cachedGameObject.SetActive(false);
            }
        }

        // Next shows while data remains past this page; e.g. 23 stages on page 1 gives 20 < 23, so
        // it stays visible.
        NextButton.SetActive(!(((CurrentPage + 1) * TreasureMapCountPerPage) >= TreasureMap.Datas.Length));
        PrevButton.SetActive(((CurrentPage - 1) >= 0));
    }

    void InitMaps(int RaceIndex)
    {
        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            // Hell mode places every node at the last RacePos slot, and nodes then read hell
            // progress at that slot too.
            RaceIndex = MapItems_0[0].RacePos.Length-1;
        }

        for ( int i = 0; i < MapItems_0.Length; ++i )
        {
            MapItems_0[i].InitUI(RaceIndex);
            MapItems_1[i].InitUI(RaceIndex);
        }

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(UITreasure_WorldMap.TreasureBgName);
        if (TreasureMode == ResTreasureMap.eTreasureDungeonType.Hard)
        {
            Utility.Game.sharedSB.Append(UITreasure_WorldMap.TreasureHell);
        }
        else
        {
            Utility.Game.sharedSB.Append(TreasureMap.DGType);
        }
        MapBG_0.spriteName = Utility.Game.sharedSB.ToString();
        MapBG_1.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        // Map_0 starts centered and Map_1 one screen to the right, matching bSwap = false.
        Map_0.transform.localPosition = Vector3.zero;
        Map_1.transform.localPosition = new Vector3( ScreenWidth, 0f, 0f );

        bMoving = false;
        MovingTime = 0f;
        bSwap = false;

        UpdateMap();
        // Lets hell nodes parent and show their boss models without waiting for a slide.
        NoticeMove_Items(false);
    }

    #region Delegate
    public void OnClickRanking()
    {
        // Requests rankings; NetAckOpenRanking opens the popup when the reply arrives.
        NetWork_TreasureDungeonRank _packetNetwork = (NetWork_TreasureDungeonRank)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_TREASUREDUNGEON_RANK, NetAckOpenRanking, 0f);
        _packetNetwork.Send();
    }

    void NetAckOpenRanking( ErrorCode Code )
    {
        // Failures are dropped silently.
        if ( Code != ErrorCode.Network_Success ) return;
        
        Popup_TreasureHellRank.instance.OpenPopup();
    }

    public void OnClick_MoveNext()
    {
        // Ignored during a slide or when the next page would start at or past the end of the data.
        if ( bMoving || (((CurrentPage + 1) * TreasureMapCountPerPage) >= TreasureMap.Datas.Length) ) return;

        ++CurrentPage;

        // The showing container is placed at 0 and the other one screen right; both then move one
        // screen left so the other becomes current.
        if(bSwap)
        {
            Map_0.transform.localPosition = new Vector3( ScreenWidth, 0f, 0f );
            Map_1.transform.localPosition = Vector3.zero;
            vMapDestPos[0] = Vector3.zero;
            vMapDestPos[1] = new Vector3( -1f*ScreenWidth, 0f, 0f );
        }
        else
        {
            Map_0.transform.localPosition = Vector3.zero;
            Map_1.transform.localPosition = new Vector3( ScreenWidth, 0f, 0f );
            vMapDestPos[0] = new Vector3( -1f*ScreenWidth, 0f, 0f );
            vMapDestPos[1] = Vector3.zero;
        }

        vMapStartPos[0] = Map_0.transform.localPosition;
        vMapStartPos[1] = Map_1.transform.localPosition;

        // Flipped before UpdateMap so the new page fills the incoming container, not the one
        // leaving.
        bSwap = !bSwap;
        UpdateMap();
        bMoving = true;

        NoticeMove_Items(true);
    }

    public void OnClick_MovePrev()
    {
        // Ignored during a slide or on the first page.
        if ( bMoving || ((CurrentPage - 1) < 0) ) return;

        --CurrentPage;
        // Mirror of MoveNext: the incoming container starts one screen left and both slide right.
        if(bSwap)
        {
            Map_0.transform.localPosition = new Vector3( -1f*ScreenWidth, 0f, 0f );
            Map_1.transform.localPosition = Vector3.zero;
            vMapDestPos[0] = Vector3.zero;
            vMapDestPos[1] = new Vector3( ScreenWidth, 0f, 0f );
        }
        else
        {
            Map_0.transform.localPosition = Vector3.zero;
            Map_1.transform.localPosition = new Vector3( -1f*ScreenWidth, 0f, 0f );
            vMapDestPos[0] = new Vector3( ScreenWidth, 0f, 0f );
            vMapDestPos[1] = Vector3.zero;
        }

        vMapStartPos[0] = Map_0.transform.localPosition;
        vMapStartPos[1] = Map_1.transform.localPosition;

        bSwap = !bSwap;
        UpdateMap();
        bMoving = true;

        NoticeMove_Items(true);
    }
    #endregion
    #region Update

    void Update()
    {
        if ( bMoving )
        {
            // Lerp clamps its fraction to 1. MovingTime grows by five times the frame time, so the
            // slide takes about 0.3 s, e.g. about 18 frames at 60 fps.
            Map_0.transform.localPosition = Vector3.Lerp( vMapStartPos[0], vMapDestPos[0], MovingTime / 1.5f );
            Map_1.transform.localPosition = Vector3.Lerp( vMapStartPos[1], vMapDestPos[1], MovingTime / 1.5f );

            if ( MovingTime >= 1.5f )
            {
                // Ends the slide and tells the nodes on the current page to re-home their models.
                NoticeMove_Items(false);
                bMoving = false;
                MovingTime = 0f;
            }
            else
                MovingTime += Time.deltaTime*5f;
        }
    }
    #endregion
}
