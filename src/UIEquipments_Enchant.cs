/*
 * Runs the equipment enchant panel, with a blacksmith model that plays out each server result.
 * OpenUI fills the next-level text, the costs and the stone count, then waits for a click.
 * OnClickEnchant or OnClickSpecialEnchant sends one enchant request. When it succeeds, the
 * blacksmith's PlaySimulation drives TryHammering for each hit and EndHammering at the end.
 * EndHammering refreshes prices and calls NextEnchantStep, which either returns to Wait or calls
 * OnClickEnchant again until the equipment reaches the Combo target. EnchantState sets which of
 * the confirm and stop buttons is shown.
 */
using UnityEngine;
using System.Collections;

public class UIEquipments_Enchant : MonoBehaviour
{
    #region Constant
    /// <summary>
    /// Upper bound on attempts sent in one normal enchant request; gold may lower the actual count.
    /// </summary>
    const int MaxTryEnchantCount = 2;
    /// <summary>
    /// Request type codes, passed as the first argument of the enchant packet's Send.
    /// </summary>
    const int enchantType_Enchant = 0;
    const int enchantType_Special = 1;
    #endregion

    #region Members

    /// <summary>
    /// Running gold figure shown while hammering plays; TryHammering lowers it per hit, and
    /// ResetEnchantInfo replaces it with the account's real gold.
    /// </summary>
    int iStartMyGolds = 0;
    int iCost = 0;
    int iStoneCount = 0;

    [SerializeField]
    UIEquipBonusOptions_Anim NewBonusOption;

    [SerializeField]
    UILabel LbNextOptions;

    [SerializeField]
    Transform ModelLocation;

    [SerializeField]
    Combo_UpDown Combo;

    /// <summary>
    /// Created once in CreateModel; its hammering delegates call back into this panel.
    /// </summary>
    BlackSmith Smith = null;

    EquipmentInfo eInfo;

    bool isInit = false;

    #region EquipmentEnchantStone
    [SerializeField]
    GameObject SpStoneUseCheckMark = null;

    [SerializeField]
    UIButton BtStoneUseChkBox = null;

    [SerializeField]
    UILabel LbStoneCount = null;
    #endregion

    #region BuffMark
    [SerializeField]
    GlobalBuffMark Buff_EnchantRateUp = null;
    [SerializeField]
    GlobalBuffMark Buff_EnchantCost = null;

    [SerializeField]
    GameObject BtEnchantStop = null;

    [SerializeField]
    UILabel LbEnchantStop = null;
	#endregion

    #region SpecialEnchant
    [SerializeField]
    GlobalBuffMark Buff_SpecialEnchantCost = null;

    [SerializeField]
    UILabel LbSpecialEnchantDesc = null;

    [HideInInspector]
    public GameObject GoSpecialEnchant = null;
    /// <summary>
    /// Chooses whether TryHammering spends enchant stones; special enchant never spends them.
    /// </summary>
    bool isSpecialEnchant = false;
    #endregion

    /// <summary>
    /// Cost mark for the run in progress, either the normal or the special cost; TryHammering
    /// subtracts its AppliedValue on each hit.
    /// </summary>
    GlobalBuffMark mSelectedEnchantCost;

    /// <summary>
    /// None is only the starting value; the setter has no case for it, so it changes no buttons.
    /// </summary>
    enum eEnchantState : byte
    {
        None = 0,
        Wait,
        Enchanting,
        WaitStopEnchanting,
        SpecialEnchating,
    };
    eEnchantState enchant_state = eEnchantState.None;
    /// <summary>
    /// Setting the same value returns early, so button visibility and the stop label change only on
    /// real transitions.
    /// </summary>
    eEnchantState EnchantState
    {
        get { return enchant_state; }
        set
        {
            if (enchant_state == value) return;

            enchant_state = value;
            switch (enchant_state)
            {
                case eEnchantState.Wait:
                    Popup_EquipmentsEnchant.instance.BtConfirm.SetActive(true);
                    BtEnchantStop.SetActive(false);
                    break;

                case eEnchantState.Enchanting:
                    Popup_EquipmentsEnchant.instance.BtConfirm.SetActive(false);
                    BtEnchantStop.SetActive(true);
                    LbEnchantStop.text = Localization.Get("EnchantStop");
                    break;

                case eEnchantState.WaitStopEnchanting:
                    Popup_EquipmentsEnchant.instance.BtConfirm.SetActive(false);
                    BtEnchantStop.SetActive(true);
                    LbEnchantStop.text = Localization.Get("EnchantStopC");
                    break;

                case eEnchantState.SpecialEnchating:
                    Popup_EquipmentsEnchant.instance.BtConfirm.SetActive(false);
                    BtEnchantStop.SetActive(true);
                    LbEnchantStop.text = Localization.Get("SpecialEnchanting");
                    break;
            }
        }
    }
    #endregion

    #region Instantiate

    /// <summary>
    /// Runs once per instance; later opens reuse the combo limits and the blacksmith model.
    /// </summary>
    void Init()
    {
        if (isInit) return;

        Combo.MaxCount = 20;
        CreateModel();

        isInit = true;
    }
    #endregion

    #region Data

    /// <summary>
    /// SetEquipData must run before ResetEnchantInfo and the combo reset, because prices come from
    /// eInfo and SetEquipData sets Combo.MinCount.
    /// </summary>
    public void OpenUI(EquipmentInfo info)
    {
        Init();
        // Rate-up buff starts from a base of 0, so only active buffs add to it.
        Buff_EnchantRateUp.SetOriginalValue(ResGlobalBuff.eClass.Itemencprob_Up, 0f);
        SetEquipData(info);
        SetEEStoneData();
        ResetEnchantInfo();
        Combo.ForceSetComboCount(Combo.MinCount);
        EnchantState = eEnchantState.Wait;

        ModelLocation.gameObject.SetActive(true);
        gameObject.SetActive(true);

        // When special enchant content is locked, its entry is hidden.
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.SPECIALENCHANT))
            GoSpecialEnchant.SetActive(false);
        Smith.PlayVoice(BlackSmith.eVoiceState.UserEnter);
    }

    public void CloseUI()
    {
        if (Smith != null) Smith.ClearEffect();
        ModelLocation.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    void SetEquipData(EquipmentInfo info, bool bAnim = false)
    {
        eInfo = info;
        // Target level starts one above the current level, for example enchant 7 gives MinCount 8,
        // and stays equal to it at the cap of 20.
        Combo.MinCount = eInfo.enchant + (eInfo.enchant < 20 ? 1 : 0);

        if (bAnim) NewBonusOption.AnimSetData(eInfo);
        else NewBonusOption.SetData(eInfo);

        // 다음 강화 레벨
        int iNextEnchant = info.enchant + 1;

        // At level 20 there is no next level, so the label is hidden and no text is built.
        LbNextOptions.cachedGameObject.SetActive(info.enchant < 20);
        if (LbNextOptions.cachedGameObject.activeSelf)
        {
            if (iNextEnchant >= 20)
            {
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.EquipHighIncMain));
            }
            else
            {
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.EquipIncMain));
            }

            // 다음 번 +4 타입으로
            int bNextEnchant = 0;
            // Finds the smallest multiple of 4 above the current level, for example enchant 7
            // gives 8 and enchant 8 gives 12.
            while (true)
            {
                bNextEnchant += 4;

                if (info.enchant < bNextEnchant)
                {
                    break;
                }
            }

            // The bonus line appears only when the next level is that multiple and below 20;
            // enchant 7 shows the +8 bonus, enchant 5 does not, and enchant 19 does not.
            if (bNextEnchant < 20 && bNextEnchant == iNextEnchant)
            {
                Utility.Game.sharedSB.Append("\n");
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipIncBonus), bNextEnchant);
            }

            LbNextOptions.text = Utility.Game.sharedSB.ToString();
            // The StringBuilder is shared, so it is emptied after reading for the next user.
            Utility.Game.sharedSB.Length = 0;
        }
    }
    #endregion

    #region EquipmentEnchantStone
    /// <summary>
    /// With no stone period, an expired one, or a tutorial in progress, the stone checkbox and
    /// count are left as they are.
    /// </summary>
    void SetEEStoneData()
    {
        if (Singleton<AccountInfo>.instance.EEStoneEndTime == System.DateTime.MinValue
            || Singleton<AccountInfo>.instance.EEStoneEndTime.CompareTo(AccountInfo.ServerTime) <= 0
            || TutorialManager.isTutorial)
            return;

        BtStoneUseChkBox.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.account.EquipmentEnchantStone >= 0);
        iStoneCount = Singleton<AccountInfo>.instance.account.EquipmentEnchantStone;
        UpdateEEStone(Singleton<AccountInfo>.instance.account.EquipmentEnchantStone);
    }
	
	/// <summary>
	/// The parameter hides the field of the same name; only the label and checkbox are updated
	/// here.
	/// </summary>
	void UpdateEEStone(int iStoneCount)
    {
        // When no stones are left, the box is unchecked and disabled so the next request sends 0
        // for stone use.
        if (iStoneCount <= 0)
        {
            DisableEEStoneCheckBox();
        }

        LbStoneCount.text = Utility.Game.GetMultiPlyValueFormat(iStoneCount);
    }

    void DisableEEStoneCheckBox()
    {
        if(SpStoneUseCheckMark.activeSelf)
        {
            SpStoneUseCheckMark.SetActive(false);
        }

        BtStoneUseChkBox.isEnabled = false;
    }
    
    /// <summary>
    /// Only toggles the mark; OnClickEnchant reads its active state when it sends the request.
    /// </summary>
    public void OnClick_UseEEStone()
    {
        SpStoneUseCheckMark.SetActive(!SpStoneUseCheckMark.activeSelf);
    }

    public void OnClick_EEStoneDesc()
    {
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.EEStone), Localization.Get(LocKeys.EEStoneDesc), 0, 4f);
    }
    #endregion

    #region Model
    /// <summary>
    /// Returns early if the model exists. Parents the blacksmith under ModelLocation with a reset
    /// transform, then hooks TryHammering and EndHammering, which drive the enchant loop.
    /// </summary>
    void CreateModel()
    {
        if (Smith != null) return; // Already created

        Smith = BlackSmith.GetComponent();
        Transform blacksmith = Smith.transform;
        blacksmith.parent = ModelLocation;
        blacksmith.localScale = Vector3.one;
        blacksmith.localRotation = Quaternion.identity;
        blacksmith.localPosition = Vector3.zero;

        Smith.SetMaterial();
        Smith.deleTryHammering = TryHammering;
        Smith.deleEndHammering = EndHammering;
        // Matches the model's render queue to the combo widget so it draws at the right depth
        // among the NGUI widgets.
        Smith.UpdateRenderQueue(Combo.GetComponent<UIWidget>());
        Smith.SetAnimationSpeed(1.5f);
    }
	#endregion

    #region Special Enchant
    /// <summary>
    /// Sends a single special enchant; the loop stops after it, because NextEnchantStep sends
    /// SpecialEnchating straight back to Wait.
    /// </summary>
    public void OnClickSpecialEnchant()
    {
        if (eInfo.enchant >= 20)
        {
            // 최대 강화단계인 장비는 강화 할 수 없습니다.
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Warning), Localization.Get(LocKeys.Msg_ErrorItemEnchant), 0, 2f);
            return;
        }

        mSelectedEnchantCost = Buff_SpecialEnchantCost;
        // If gold is short, the panel stays in Wait and nothing is sent.
        if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, mSelectedEnchantCost.AppliedValue))
        {
            EnchantState = eEnchantState.Wait;
            return;
        }

        // Gold and stones are snapshotted so TryHammering can count down from them while the
        // animation plays.
        iStartMyGolds = Singleton<AccountInfo>.instance.account.Gold;
        iStoneCount = Singleton<AccountInfo>.instance.account.EquipmentEnchantStone;
        EnchantState = eEnchantState.SpecialEnchating;
        isSpecialEnchant = true;

        // Blocks input until NextEnchantStep, or a failure callback, turns it off.
        Popup_EquipmentsEnchant.instance.SetActiveBlocker(true);
        NetWork_HeroItemEnchant Packet = (NetWork_HeroItemEnchant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT, NetItemSpecialEnchantCallback);
        // One attempt, and the stone flag is always 0 for this type.
        Packet.Send(enchantType_Special, eInfo.uid, 1, 0);
    }

    void NetItemSpecialEnchantCallback(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            NetWork_HeroItemEnchant Packet = (NetWork_HeroItemEnchant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT, NetItemEnchantCallback);
            // Plays the server result with the third argument set to true; the blacksmith then
            // calls TryHammering and EndHammering.
            Smith.PlaySimulation(Packet.RealEnchantCount, Packet.bSuccess, true);
        }
        else
        {
            // On failure, prices and the gold and stone displays are reset from the account, and
            // the panel unblocks and returns to Wait.
            ResetEnchantInfo();
            Popup_EquipmentsEnchant.instance.SetActiveBlocker(false);
            EnchantState = eEnchantState.Wait;
        }
    }
    #endregion

    #region Enchant
    /// <summary>
    /// Also re-entered from NextEnchantStep for each further round while the state is Enchanting.
    /// </summary>
    public void OnClickEnchant()
    {
        if (eInfo.enchant >= 20)
        {
            // 최대 강화단계인 장비는 강화 할 수 없습니다.
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Warning), Localization.Get(LocKeys.Msg_ErrorItemEnchant), 0, 2f);
            return;
        }

        mSelectedEnchantCost = Buff_EnchantCost;
        // Stops when the level already equals the chosen target, or when the account cannot pay
        // one attempt.
        if (eInfo.enchant == Combo.count || !Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Gold, mSelectedEnchantCost.AppliedValue))
        {
            EnchantState = eEnchantState.Wait;
            return;
        }

        iStartMyGolds = Singleton<AccountInfo>.instance.account.Gold;
        iStoneCount = Singleton<AccountInfo>.instance.account.EquipmentEnchantStone;

        // The tutorial raises the level locally and plays one successful hit without a server
        // request.
        if (TutorialManager.isTutorial)
        {
            ++eInfo.enchant;
            Singleton<TutorialManager>.instance.SetDummyEquipOption(eInfo);
            BtStoneUseChkBox.cachedGameObject.SetActive(false);
            Smith.PlaySimulation(1, true, false);
            return;
        }

        // 가능한 연타 횟수
        int iTryCount = Mathf.Min(MaxTryEnchantCount, mSelectedEnchantCost.AppliedValue != 0 ? Singleton<AccountInfo>.instance.account.Gold / mSelectedEnchantCost.AppliedValue : 0);
        if (iTryCount <= 0)
        {
            EnchantState = eEnchantState.Wait;
            return;
        }
        EnchantState = eEnchantState.Enchanting;
        // When gold covers fewer than the maximum tries, the run is switched to
        // WaitStopEnchanting, so NextEnchantStep ends the loop after this round.
        if (iTryCount != MaxTryEnchantCount) OnClickEnchantStop();
        isSpecialEnchant = false;

        Popup_EquipmentsEnchant.instance.SetActiveBlocker(true);
        NetWork_HeroItemEnchant Packet = (NetWork_HeroItemEnchant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT, NetItemEnchantCallback);
        Packet.Send(enchantType_Enchant, eInfo.uid, iTryCount, SpStoneUseCheckMark.activeSelf?1:0);
    }

    void NetItemEnchantCallback(ErrorCode Code)
    {
        if (Code == ErrorCode.SUCCESS)
        {
            NetWork_HeroItemEnchant Packet = (NetWork_HeroItemEnchant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT, NetItemEnchantCallback);
            Smith.PlaySimulation(Packet.RealEnchantCount, Packet.bSuccess, false);
        }
        else
        {
            ResetEnchantInfo();
            Popup_EquipmentsEnchant.instance.SetActiveBlocker(false);
            EnchantState = eEnchantState.Wait;
        }
    }

    /// <summary>
    /// Called by the blacksmith for each hammer hit, so the displayed gold and stones drop hit by
    /// hit instead of jumping at the end.
    /// </summary>
    void TryHammering(int iTryCount)
    {
		if (!TutorialManager.isTutorial)
        {
            iStartMyGolds = iStartMyGolds - mSelectedEnchantCost.AppliedValue;
            Popup_EquipmentsEnchant.instance.MyGoods.UpdateGoodsValue(iStartMyGolds);
        }

        if (!isSpecialEnchant && SpStoneUseCheckMark.activeSelf)
        {
            iStoneCount = iStoneCount - 1;
            UpdateEEStone(iStoneCount);
        }
    }

    /// <summary>
    /// Called by the blacksmith when the animation ends. On success, the new level is pushed to
    /// chat, the parent popup and this panel's labels; then prices are refreshed and the next step
    /// is chosen.
    /// </summary>
    void EndHammering(bool isSuccess)
    {
        if (isSuccess)
        {
            Singleton<ChatManager>.instance.SendSystem_ItemEnchant(eInfo);
            Popup_EquipmentsEnchant.instance.SetEquipData(eInfo, true);
            SetEquipData(eInfo, true);
        }

        ResetEnchantInfo();
        NextEnchantStep(isSuccess);
    }

    /// <summary>
    /// Recomputes both costs from the current level. The normal cost uses the price row for enchant
    /// + 1 (iPrice), and the special cost uses the row for enchant (iSpecialPrice); a missing row
    /// gives 0. It also restores the real gold and stone counts.
    /// </summary>
    void ResetEnchantInfo()
    {
        ResItemMainOption priceData = Singleton<ResourceManager>.instance.GetItemEnchantPrice(eInfo.grade, eInfo.enchant + 1);
        iCost = priceData != null ? priceData.iPrice : 0;
        Buff_EnchantCost.SetOriginalValue(ResGlobalBuff.eClass.Itemencgold_Dec, iCost);
        // Replaces the gold figure lowered locally by TryHammering with the account's real value.
        Popup_EquipmentsEnchant.instance.MyGoods.UpdateGoodsValue(Singleton<AccountInfo>.instance.account.Gold);
        iStoneCount = Singleton<AccountInfo>.instance.account.EquipmentEnchantStone;
        UpdateEEStone(Singleton<AccountInfo>.instance.account.EquipmentEnchantStone);

        priceData = Singleton<ResourceManager>.instance.GetItemEnchantPrice(eInfo.grade, eInfo.enchant);

        const int iStandard = 4;
        // Level that special enchant advertises, capped at 20; for example enchant 7 gives 8,
        // enchant 8 gives 12 and enchant 17 gives 20.
        int iMaxEnchant = Mathf.Min((eInfo.enchant / iStandard + 1) * iStandard, 20);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EnchantFormatEx), iMaxEnchant);
        LbSpecialEnchantDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
        iCost = priceData != null ? priceData.iSpecialPrice : 0;
        Buff_SpecialEnchantCost.SetOriginalValue(ResGlobalBuff.eClass.Itemencgold_Dec, iCost);

        Singleton<AccountInfo>.instance.ShowPopupRewardable();
    }
    #endregion

    #region StopEnchant
    /// <summary>
    /// The stop button toggles between these two states; the loop checks for the stop only after
    /// the current round ends, in NextEnchantStep.
    /// </summary>
    public void OnClickEnchantStop()
    {
        if (EnchantState == eEnchantState.Enchanting)
        {
            EnchantState = eEnchantState.WaitStopEnchanting;
        }
        else if (EnchantState == eEnchantState.WaitStopEnchanting)
        {
            EnchantState = eEnchantState.Enchanting;
        }
    }
    #endregion

    #region Choose Step

    /// <summary>
    /// Unblocks input, then either ends the run with a delayed voice line or starts the next round.
    /// </summary>
    void NextEnchantStep(bool isSuccess)
    {
        Popup_EquipmentsEnchant.instance.SetActiveBlocker(false);

        if (EnchantState == eEnchantState.SpecialEnchating)
        {
            EnchantState = eEnchantState.Wait;
            Combo.ForceSetComboCount(Combo.MinCount);

            StartCoroutine(PlayVoice(isSuccess));
        }
        else if (EnchantState == eEnchantState.WaitStopEnchanting || eInfo.enchant >= Combo.count)
        {
            // The loop ends when a stop was requested or the level has reached the Combo target,
            // and the combo resets to the new minimum.
            EnchantState = eEnchantState.Wait;
            Combo.ForceSetComboCount(Combo.MinCount);

            StartCoroutine(PlayVoice(isSuccess));
        }
        else
        {
            // Still Enchanting and below the target, so the next round starts and rechecks gold
            // and the level.
            OnClickEnchant();
        }
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// Waits one second so the voice line plays after the result effects.
    /// </summary>
    IEnumerator PlayVoice(bool isSuccess)
    {
        yield return new WaitForSeconds(1f);

        Smith.PlayVoice(isSuccess ? BlackSmith.eVoiceState.AfterEnchantSuccess : BlackSmith.eVoiceState.AfterEnchantFail);
    }
	#endregion
}
