/*
 * Runs the spell grant panel: a grid of spell slots for the equipment's main option and an NPC
 * model that plays when a grant succeeds. OpenPrepare stores the equipment and calls OpenUI, which
 * builds the slots once, loads and reverses the spell list, fills the slots and keeps or picks a
 * selection. A grant checks gold and spell stones and asks for confirmation before it sends the
 * request. On success a timed animation leads to SuccessGrant, which refreshes the data. A static
 * time shared by all instances limits how often spell stones are reloaded from the server.
 */
#region Using
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
#endregion

public class UIEquipments_Spell : MonoBehaviour
{
    #region NGUI
    [SerializeField]
    GlobalBuffMark Buff_Grant = null;

    [SerializeField]
    Transform ModelLocation = null;
    [SerializeField]
    UIGrid SpellGrid = null;
    /// <summary>
    /// Fixed array of slots filled once in Init; slots beyond the spell list are hidden and hold a
    /// null resSpell.
    /// </summary>
    UISpellItem[] uiSpellItems = new UISpellItem[6];
    [SerializeField]
    Transform SelectLine = null;

    [SerializeField]
    RenderQueueModifier Fx_Spark = null;
    private Animation MocachuAnim = null;
    private NpcController MocachuVoice = null;
    /// <summary>
    /// NPC clip played once per successful grant before it cross-fades back to Idle.
    /// </summary>
    private static readonly string EventAnim = "EventA";
    #endregion
    
    /// <summary>
    /// Refilled on each open by GetSpellList_Option, then reversed; slot i shows entry i.
    /// </summary>
    List<ResSpellOption> ListSpellData = new List<ResSpellOption>(6);

    bool isInit = false;
    /// <summary>
    /// Static, so the reload throttle is shared by every instance of this panel.
    /// </summary>
    static DateTime CanSpellRefreshTime = DateTime.MinValue;

    public GameObject GoRedDot = null;

    [HideInInspector]
    public ResultDelegate OpenResult = null;

    #region Data
    EquipmentInfo eInfo;
    ResSpellOption SelectedSpell = null;
    /// <summary>
    /// Optional callback run after each slot refresh so the caller can update its own red dot.
    /// </summary>
    EmptyDelegate RefreshRedDotDele = null;
    #endregion

    #region Instantiate
    /// <summary>
    /// Runs once per instance; later opens reuse the slots and the NPC model.
    /// </summary>
    void Init()
    {
        if (isInit) return;

        Transform trParent = SpellGrid.transform;
        UnityEngine.Object DefaultObject = UISpellItem.GetPrefab_UISpellItem();

        for (int cnt = 0; cnt < (int)MaxCount.SpellGrid; ++cnt)
        {
            GameObject go = Instantiate(DefaultObject) as GameObject;
            Transform tr = go.transform;
            tr.parent = trParent;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            UISpellItem Item = go.GetComponent<UISpellItem>();
            // Each slot reports clicks to OnSelect_Spell.
            Item.eventDele = OnSelect_Spell;
            uiSpellItems[cnt] = Item;
        }

        // Lets the grid lay out the newly parented slots.
        SpellGrid.repositionNow = true;

        CreateModel();

        isInit = true;
    }

    /// <summary>
    /// Builds the NPC model under ModelLocation, puts it on the material-model layer, sets its
    /// shader color and amount, and attaches the spark effect to its prop bone.
    /// </summary>
    void CreateModel()
    {
        GameObject goMocachu;
        Material mocachuMat;
        Singleton<ResourceManager>.instance.Create3DModel(UISummon.NPC_Mesh, UISummon.NPC_Mtrl, out goMocachu, out mocachuMat, false);

        Transform tr = goMocachu.transform;
        tr.parent = ModelLocation;
        tr.localScale = Vector3.one;
        tr.localRotation = Quaternion.identity;
        tr.localPosition = Vector3.zero;

        NGUITools.SetLayer(goMocachu, (int)GameLayer.MaterialModel);
        mocachuMat.SetColor(Unit.ShaderPropertyString._Color, Color.white);
        mocachuMat.SetFloat(Unit.ShaderPropertyString._Amount, 1.2f);
        ResourceManager.SetMaterial(goMocachu, mocachuMat);

        MocachuAnim = goMocachu.GetComponent<Animation>();

        Transform FxTransform = Fx_Spark.transform;
        // The spark follows the model's prop bone, so it moves with the NPC's hand animation.
        FxTransform.parent = tr.FindChild(Unit.StringKeys.BonePath_Prop1);
        FxTransform.localPosition = Vector3.zero;
        FxTransform.localScale = Vector3.one;
        FxTransform.localRotation = Quaternion.identity;
        Fx_Spark.gameObject.SetActive(false);

        MocachuVoice = NpcController.CreateComponent(goMocachu, NpcController.eNpcType.Spell);
    }
    #endregion

    #region Data Setting
    /// <summary>
    /// Public entry point; OpenUI reads eInfo, so it must be stored first.
    /// </summary>
    public void OpenPrepare(EquipmentInfo info, EmptyDelegate refreshRedDotDele = null)
    {
        eInfo = info;
        RefreshRedDotDele = refreshRedDotDele;
        OpenUI();
    }

    #region OpenUI
    /// <summary>
    /// Refreshes the slots before choosing a selection, because SetDefaultSelectSpell reads each
    /// slot's resSpell.
    /// </summary>
    void OpenUI()
    {
        Init();

        Singleton<ResourceManager>.instance.GetSpellList_Option(ref ListSpellData, eInfo.GetMainOption().option);

        ListSpellData.Reverse();

        RefreshSpellDatas();

        // A spell picked on an earlier open is kept while it is still in the list, but its cost is
        // set again because the buff values may have changed.
        if (SelectedSpell != null && !ListSpellData.Exists(s => s.Index == SelectedSpell.Index))
            SelectedSpell = null;
        if (SelectedSpell == null)
            SetDefaultSelectSpell();
        else
            Buff_Grant.SetOriginalValue(ResGlobalBuff.eClass.Spellprice_Dec, Singleton<ResourceManager>.instance.GetSpellCost(SelectedSpell.Grade).GrantGold);
        ModelLocation.gameObject.SetActive(true);

        // Restarts the Idle clip at once, dropping any clip still running from an earlier open.
        MocachuAnim.PlayQueued("Idle", QueueMode.PlayNow);

        gameObject.SetActive(true);

        GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());

        if (TutorialManager.isTutorial)
        {
            InitTutorialObject();
        }

        MocachuVoice.PlayBehaviour(NpcController.eBehaviourState.Enter);
        OpenResult(true);
    }

    public void CloseUI()
    {
        ModelLocation.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    #endregion

    void RefreshSpellDatas()
    {
        for (int i = 0; i < uiSpellItems.Length; ++i)
        {
            // Slots without a spell are hidden.
            if (ListSpellData.Count <= i)
            {
                uiSpellItems[i].cachedGameObject.SetActive(false);
                uiSpellItems[i].resSpell = null;
                continue;
            }

            uiSpellItems[i].cachedGameObject.SetActive(true);
            // In the tutorial every slot shows 5 stones, whatever the account holds.
            uiSpellItems[i].SetData(ListSpellData[i], TutorialManager.isTutorial ? 5 : Singleton<AccountInfo>.instance.GetSpellStoneCount(ListSpellData[i].Index));
        }

        GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());

        if (RefreshRedDotDele != null) RefreshRedDotDele();
    }

    /// <summary>
    /// Selects the first slot whose spell has stones; if none has any, it selects the first slot,
    /// if that holds a spell. Selection goes through the slot's own click handler.
    /// </summary>
    void SetDefaultSelectSpell()
    {
        for (int i = 0; i < uiSpellItems.Length; ++i)
        {
            if (uiSpellItems[i].resSpell == null) continue;

            if (Singleton<AccountInfo>.instance.GetSpellStoneCount(uiSpellItems[i].resSpell.Index) > 0)
            {
                uiSpellItems[i].OnClick();
                return;
            }
        }

        // 사용 가능한 마법이 없는경우 첫번째로
        if (uiSpellItems.Length > 0 && uiSpellItems[0].resSpell != null)
            uiSpellItems[0].OnClick();
    }

    void OnSelect_Spell(ResSpellOption resSpell)
    {
        // Clicking the already selected spell does nothing, so the cost and the highlight are not
        // reset.
        if (SelectedSpell == resSpell) return;
		
        SelectedSpell = resSpell;
        Buff_Grant.SetOriginalValue(ResGlobalBuff.eClass.Spellprice_Dec, Singleton<ResourceManager>.instance.GetSpellCost(SelectedSpell.Grade).GrantGold);

        if (UISpellItem.current != null)
        {
            // Moves the highlight line under the clicked slot, with a reset position and scale.
            SelectLine.parent = UISpellItem.current.transform;
            SelectLine.localPosition = Vector3.zero;
            SelectLine.localScale = Vector3.one;
        }
    }
    #endregion

    #region Extract
    /// <summary>
    /// The tutorial skips the selection, gold and stone checks and the confirmation.
    /// </summary>
    public void OnClickSpellGrant()
    {
        if (TutorialManager.isTutorial)
        {
            Callback_Grant(true);
            return;
        }

        if (SelectedSpell == null) return;

        // Each failed check returns without a message, and no request is sent.
        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, Buff_Grant.AppliedValue)) return;

        // 소환 마법서 갯수 확인
        if (Singleton<AccountInfo>.instance.GetSpellStoneCount(SelectedSpell.Index) <= 0) return;

        // 부여하시겠습니까?<br>기존 마법은 사라집니다
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_Grant, null,
    eInfo.Spell != null ? Localization.Get("Msg_SpellGrantExist") : Localization.Get("Msg_SpellGrant"));
    }

    /// <summary>
    /// Runs after confirmation; false means the player cancelled.
    /// </summary>
    void Callback_Grant(bool bResult)
    {
        if (!bResult) return;

        if (TutorialManager.isTutorial)
        {
            // The tutorial writes the spell into the equipment locally with value 5 and reports
            // success without a request.
            eInfo.SetSpellOption(SelectedSpell.Index, (int)eInfo.GetMainOption().option, 5f);
            NetExtractGrant(ErrorCode.SUCCESS);
            return;
        }

        // Current voice sounds are cleared before the request so they do not overlap the success
        // voice.
        Singleton<SoundManager>.instance.ClearType(eSoundType.SoundsVoice);
        NetWork_SpellGrant Packet = (NetWork_SpellGrant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SPELL_GRANT, NetExtractGrant);
        Packet.Send(eInfo.uid, SelectedSpell.Index);
    }

    /// <summary>
    /// Only success is handled; on failure the panel stays as it is.
    /// </summary>
    void NetExtractGrant(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            PlayGrantEventAnim();
        }
    }
    /// <summary>
    /// Runs 0.8 seconds into the grant animation, so data refresh and the success sound follow the
    /// animation.
    /// </summary>
    void SuccessGrant()
    {
        Singleton<ChatManager>.instance.SendSystem_SpellGrant(eInfo);
        Popup_EquipmentsEnchant.instance.SetEquipData(eInfo, true);
        Popup_EquipmentsEnchant.instance.MyGoods.UpdateGoodsValue(Singleton<AccountInfo>.instance.account.Gold);
        RefreshSpellDatas();
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_enchant_success, eSoundType.SoundsUI);
    }
    #endregion

    #region SpellBox
    public void OnClickSpellBox()
    {
        Popup_SpellBox.instance.OpenPopup(ChangedSpellInfo);
    }

    /// <summary>
    /// After the spell box closes with a change, the gold and slot stone counts are refreshed.
    /// </summary>
    void ChangedSpellInfo(bool bResult)
    {
        if (!bResult) return;

        Popup_EquipmentsEnchant.instance.MyGoods.UpdateGoodsValue(Singleton<AccountInfo>.instance.account.Gold);
        RefreshSpellDatas();
    }
    #endregion

    #region Packet
    /// <summary>
    /// Inside the throttle window the caller is told success at once, without a request.
    /// </summary>
    void LoadSpellStones(NetworkDelegate CallerEvent)
    {
        if (CanSpellRefreshTime > DateTime.Now)
        {
            CallerEvent(ErrorCode.SUCCESS);
            return;
        }

        NetworkDelegate callback = new NetworkDelegate(AckLoadSpellStones);
        // Delegates combined with += run in order, so AckLoadSpellStones updates the throttle time
        // before the caller's callback runs.
        callback += CallerEvent;

        NetWork_LoadSpell Packet = (NetWork_LoadSpell)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADSPELL, callback);
        Packet.Send();
    }

    /// <summary>
    /// Only a successful load moves the next allowed refresh forward by DateRefreshTerm.Spell
    /// minutes.
    /// </summary>
    void AckLoadSpellStones(ErrorCode Code)
    {
        if (Code != ErrorCode.SUCCESS) return;

        CanSpellRefreshTime = DateTime.Now.AddMinutes((double)DateRefreshTerm.Spell);
    }
    #endregion

    #region Coroutine
    void PlayGrantEventAnim()
    {
        // All buttons are disabled globally until WaitEvent re-enables them about two seconds
        // later.
        UIButton.DisableAll = true;
        MocachuAnim.PlayQueued(EventAnim, QueueMode.PlayNow);
        // Queued behind the event clip, so Idle fades in only after EventA finishes.
        MocachuAnim.CrossFadeQueued("Idle", 0.2f, QueueMode.CompleteOthers);
        Fx_Spark.gameObject.SetActive(true);

        StartCoroutine(WaitEvent());
    }

    /// <summary>
    /// Applies the grant results after 0.8 seconds, then after a further 1.2 seconds plays the
    /// success voice, hides the spark and re-enables buttons.
    /// </summary>
    IEnumerator WaitEvent()
    {
        yield return new WaitForSeconds(0.8f);
        SuccessGrant();

        yield return new WaitForSeconds(1.2f);
        MocachuVoice.PlayBehaviour(NpcController.eBehaviourState.Success);
        Fx_Spark.gameObject.SetActive(false);
        UIButton.DisableAll = false;
    }
    #endregion

    #region Tutorial - 튜토리얼 마법 부여
    /// <summary>
    /// Marks the tutorial slot as the tutorial target, then sets a fixed position and clip offset
    /// on the grid's parent panel for the tutorial layout.
    /// </summary>
    void InitTutorialObject()
    {
        TutorialManager.CreateTutorialObject<TutorialObject>(uiSpellItems[(int)eTutorialSpellPos.TutorialSpell].gameObject, (int)TargetObjectKind.Equipment__Spell);

        // EnchantScroll 위치 잡아주기
        UIPanel SpellUIPanel = SpellGrid.transform.parent.GetComponent<UIPanel>();
        Vector3 v3Pos = SpellUIPanel.transform.localPosition;
        v3Pos.y = 117f;
        SpellUIPanel.transform.localPosition = v3Pos;
        Vector4 v4Clip = SpellUIPanel.clipOffset;
        v4Clip.y = -240f;
        SpellUIPanel.clipOffset = v4Clip;
    }
    #endregion
}
